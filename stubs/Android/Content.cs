// Stand-in for Mono.Android (the Android device): context, intents, content resolver.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Database;
using Android.Provider;

namespace Android.Content;

public class Context : Java.Lang.Object
{
    public const string ConnectivityService = "connectivity";
    /// <summary>
    /// Only "connectivity" gives a service here and any other name gives null, whereas Android
    /// returns real managers for many service names.
    /// </summary>
    public Java.Lang.Object GetSystemService(string name) => name == ConnectivityService ? new Android.Net.ConnectivityManager() : null;
    public void StartActivity(Intent intent) => Device.StartActivity(intent);
    public ComponentName StartService(Intent service)
    {
        var s = Device.Service(service);
        s.OnStartCommand(service, 0, ++s.Starts);
        return new ComponentName(null, service.Component.FullName);
    }

    public bool BindService(Intent service, IServiceConnection conn, Bind flags)
    {
        // OnServiceConnected runs before BindService returns, whereas Android connects later on
        // the main thread.
        conn.OnServiceConnected(new ComponentName(null, service.Component.FullName), Device.Service(service).OnBind(service));
        return true;
    }
    public ContentResolver ContentResolver => new ContentResolver();
    public Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.PackageManager();
    /// <summary>
    /// Does nothing, unlike Android, which delivers the intent to matching receivers.
    /// </summary>
    public void SendBroadcast(Intent intent) { }
}

public class Intent : Java.Lang.Object
{
    public const string ActionGetContent = "android.intent.action.GET_CONTENT", ActionChooser = "android.intent.action.CHOOSER";
    internal System.Type Component;
    internal readonly Dictionary<string, Java.Lang.Object> Extras = new();
    public Intent() { }
    public Intent(string action) { Action = action; }
    public Intent(Context packageContext, System.Type type) { Component = type; }
    public string Action { get; set; }
    public Android.Net.Uri Data { get; set; }
    /// <summary>
    /// Ignores the type, whereas Android stores the MIME type on the intent.
    /// </summary>
    public Intent SetType(string type) => this;
    public Intent SetAction(string action) { Action = action; return this; }
    public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
    public Intent PutExtra(string name, Java.Lang.Object value) { Extras[name] = value; return this; }
    public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra("android.intent.extra.INTENT", target);
}

public class ComponentName : Java.Lang.Object
{
    public ComponentName(string pkg, string cls) { }
}

public interface IServiceConnection
{
    void OnServiceConnected(ComponentName name, Android.OS.IBinder service);
    void OnServiceDisconnected(ComponentName name);
}

[Flags] public enum Bind { AutoCreate = 1 }

public class DialogClickEventArgs : EventArgs { }

public class ContentResolver
{
    public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
    {
        string s = uri.ToString(), id = selectionArgs?.FirstOrDefault() ?? "";
        if (s.StartsWith("content://com.android.providers.media.documents/document/"))
            return new Cursor(new[] { "document_id" }, s.Substring(s.LastIndexOf('/') + 1));
        if (s == MediaStore.Images.Media.ExternalContentUri.ToString() && Device.Media.TryGetValue(id, out var path))
            return new Cursor(new[] { "_id", "_data" }, id, path);
        return null;
    }
}
