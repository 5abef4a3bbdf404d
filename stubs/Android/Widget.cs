// Stand-in for Mono.Android (the Android device): widgets, adapters, toasts.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget;

public class TextView : View { public string Text { get; set; } = ""; }
public class EditText : TextView { }
public class Button : TextView { }
public class ProgressBar : View { }
public class LinearLayout : ViewGroup { }
public class FrameLayout : ViewGroup { }

public class ImageView : View
{
    internal Bitmap Bitmap;
    public void SetImageBitmap(Bitmap bm) => Bitmap = bm;
}

public class AdapterView : ViewGroup
{
    public BaseAdapter Adapter { get; set; }
    internal virtual void Choose(int position) { }
    public class ItemClickEventArgs : EventArgs { public int Position { get; internal set; } }
    public class ItemSelectedEventArgs : EventArgs { public int Position { get; internal set; } }
}

public class ListView : AdapterView
{
    public event EventHandler<ItemClickEventArgs> ItemClick;
    internal override void Choose(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs { Position = position });
}

public class Spinner : AdapterView
{
    int sel;
    BaseAdapter selIn;
    /// <summary>
    /// An empty spinner reports -1 here, as on Android.
    /// </summary>
    public int SelectedItemPosition => Adapter == null || Adapter.Count == 0 ? -1 : selIn == Adapter ? sel : 0;
    public void SetSelection(int position) { sel = position; selIn = Adapter; }
    public event EventHandler<ItemSelectedEventArgs> ItemSelected;
    internal override void Choose(int position)
    {
        SetSelection(position);
        ItemSelected?.Invoke(this, new ItemSelectedEventArgs { Position = position });
    }
}

public abstract class BaseAdapter : Java.Lang.Object
{
    public abstract int Count { get; }
    public abstract long GetItemId(int position);
    public abstract View GetView(int position, View convertView, ViewGroup parent);
    /// <summary>
    /// Does nothing, unlike Android, which redraws the attached list.
    /// </summary>
    public void NotifyDataSetChanged() { }
}

public abstract class BaseAdapter<T> : BaseAdapter
{
    public abstract T this[int position] { get; }
}

public enum ToastLength { Short = 0, Long = 1 }

public class Toast
{
    string text;
    public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
    /// <summary>
    /// Records the text for the device instead of showing it, and the duration is ignored.
    /// </summary>
    public void Show() { lock (Device.Ui) Device.Toasts.Add(text); }
}
