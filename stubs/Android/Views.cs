// Stand-in for Mono.Android (the Android device): views, inflaters, menus.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Views;

public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

public class View : Java.Lang.Object
{
    internal ViewGroup Parent;
    internal Color? Bg;
    public Context Context { get; internal set; }
    public int Id { get; set; }
    public ViewStates Visibility { get; set; }
    public bool Enabled { get; set; } = true;
    public int Width { get; internal set; }
    public int Height { get; internal set; }
    public event EventHandler Click;
    internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    public void SetBackgroundColor(Color color) => Bg = color;
    public T FindViewById<T>(int id) where T : View => Find(id) as T;
    internal virtual View Find(int id) => Id == id ? this : null;
    public static View Inflate(Context context, int resource, ViewGroup root) => Device.Inflate(context, resource, root);
}

public class ViewGroup : View
{
    internal readonly List<View> Kids = new();
    internal void Add(View v) { v.Parent = this; Kids.Add(v); }
    internal override View Find(int id) => base.Find(id) ?? Kids.Select(k => k.Find(id)).FirstOrDefault(v => v != null);
}

public class LayoutInflater
{
    readonly Context context;
    internal LayoutInflater(Context context) { this.context = context; }
    /// <summary>
    /// With attachToRoot false the root is dropped entirely, whereas Android still uses it for
    /// layout parameters.
    /// </summary>
    public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Device.Inflate(context, resource, attachToRoot ? root : null);
}

public class MenuInflater
{
    /// <summary>
    /// Accepts only the stub's own Menu type, because the argument is cast to it.
    /// </summary>
    public void Inflate(int menuRes, IMenu menu) => Device.InflateMenu(menuRes, (Menu)menu);
}

public interface IMenu { }

public interface IMenuItem
{
    int ItemId { get; }
    string Title { get; }
}

class Menu : IMenu { internal readonly List<IMenuItem> Items = new(); }

class MenuItem : IMenuItem
{
    public int ItemId { get; set; }
    public string Title { get; set; }
}
