// Stand-in for Mono.Android (the Android device): activities, services, attributes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App;

public class Activity : Context
{
    internal View Root;
    internal Menu Menu;
    internal bool Resumed;
    internal readonly List<Android.Support.V4.App.Fragment> Frags = new();
    public Intent Intent { get; set; }
    public string Title { get; set; }
    public bool IsFinishing { get; internal set; }
    public MenuInflater MenuInflater => new MenuInflater();
    public LayoutInflater LayoutInflater => new LayoutInflater(this);
    protected internal virtual void OnCreate(Bundle savedInstanceState) { }
    protected internal virtual void OnResume() { }
    protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
    public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
    public virtual bool OnOptionsItemSelected(IMenuItem item)
    {
        if (item.ItemId != Android.Resource.Id.Home) return false;
        Finish();
        return true;
    }
    public virtual void OnBackPressed() => Finish();
    public void SetContentView(int layoutResID) => Root = Device.Inflate(this, layoutResID, null);
    public T FindViewById<T>(int id) where T : View => Root?.FindViewById<T>(id);
    /// <summary>
    /// Runs the action at once on the caller's thread under the device lock, unlike Android, which
    /// queues it for the UI thread when called from another thread.
    /// </summary>
    public void RunOnUiThread(Action action) { lock (Device.Ui) action(); }
    public void StartActivityForResult(Intent intent, int requestCode) => Device.ForResult(this, intent, requestCode);
    public void Finish() => Device.Finish(this);
}

public abstract class Service : Context
{
    internal int Starts;
    public virtual void OnCreate() { }
    public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
    public abstract IBinder OnBind(Intent intent);
    public virtual void OnDestroy() { }
    public void StopSelf() => Device.StopService(this);
}

public class Application : Context
{
    public static Context Context => Device.AppContext;
}

public class ActivityAttribute : Attribute
{
    public string Label, Icon;
    public bool MainLauncher;
    public Type ParentActivity;
    public Android.Content.PM.ScreenOrientation ScreenOrientation;
}

public class MetaDataAttribute : Attribute
{
    /// <summary>
    /// Drops the name, unlike Xamarin, whose attribute keeps it.
    /// </summary>
    public MetaDataAttribute(string name) { }
    public string Value;
}

public class ServiceAttribute : Attribute { }

public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }
