// Stand-in for the Android device itself (not a Mono.Android type): back stack, services, layouts and
// menus from the app's Resources folder, toasts, dialogs, network, camera, gallery, and the command loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Provider;
using Android.Support.V7.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.App;

public static class Device
{
    public static string Root = Path.Combine(Path.GetTempPath(), "sis-device");
    public static bool Online = true, CameraApp = true;
    public static readonly Dictionary<Type, Service> Services = new();
    internal static readonly object Ui = new();
    internal static readonly List<Activity> Stack = new();
    internal static readonly List<string> Toasts = new();
    internal static readonly Dictionary<string, string> Media = new();
    internal static readonly Context AppContext = new Application();
    internal static AlertDialog Dialog;
    static Assembly app;
    static Type res;
    static Activity requester;
    static Intent request;
    static int requestCode;
    static string pending;
    static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

    public static Activity Current { get { lock (Ui) return Stack.LastOrDefault(); } }

    public static string Start(Assembly app)
        => Start(app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));

    public static string Start(Type activity) => Guard(() =>
    {
        app = activity.Assembly;
        Stack.Clear(); Toasts.Clear(); Dialog = null; pending = null; requester = null; Online = CameraApp = true;
        // HOME = the app's private folder, where SpecialFolder.Personal (the XDG documents folder) points too
        string data = Directory.CreateDirectory(Path.Combine(Root, "data")).FullName, cfg = Directory.CreateDirectory(Path.Combine(Root, "config")).FullName;
        File.WriteAllText(Path.Combine(cfg, "user-dirs.dirs"), $"XDG_DOCUMENTS_DIR=\"{data}\"\n");
        System.Environment.SetEnvironmentVariable("HOME", data);
        System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", cfg);
        StartActivity(new Intent(AppContext, activity));
        return null;
    });

    public static void Loop(TextReader input, TextWriter output)
    {
        for (string line; (line = input.ReadLine()) != null && line.Trim() != "quit"; output.Flush())
            output.WriteLine(Run(line));
    }

    public static string Run(string line)
    {
        var w = line.Trim().Split(' ', 2);
        string c = w[0], rest = w.Length > 1 ? w[1].Trim() : "";
        if (c == "quit") return "";
        if (c == "wait" && double.TryParse(rest, CultureInfo.InvariantCulture, out var secs))
            Thread.Sleep(TimeSpan.FromSeconds(secs));
        return Guard(() => Do(c, rest));
    }

    static string Guard(Func<string> action)
    {
        lock (Ui)
        {
            string msg;
            try { msg = action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                msg = "crash: " + e.GetType().Name + ": " + e.Message;
            }
            return (msg == null ? "" : msg + "\n") + Screen();
        }
    }

    static string Do(string c, string rest)
    {
        var a = Current;
        var w = rest.Split(' ', 2);
        string id = w[0], arg = w.Length > 1 ? w[1] : "";
        if (c is "" or "show" or "wait") return null;
        if (c is "offline" or "online") { Online = c == "online"; return null; }
        if (a == null) return "no activity";
        switch (c)
        {
            case "back": a.OnBackPressed(); return null;
            case "up": a.OnOptionsItemSelected(new MenuItem { ItemId = Android.Resource.Id.Home }); return null;
            case "menu":
                var item = a.Menu?.Items.FirstOrDefault(m => Name("Id", m.ItemId) == id);
                if (item == null) return "no menu item " + id;
                a.OnOptionsItemSelected(item);
                return null;
            case "dialog":
                var d = Dialog;
                if (d == null) return "no dialog";
                Dialog = null;
                (id == "yes" ? d.Yes : d.No)?.Invoke(d, new DialogClickEventArgs());
                return null;
            case "cancel" or "camera" or "pick":
                string want = c == "cancel" ? pending ?? "camera or gallery" : c == "camera" ? "camera" : "gallery";
                if (pending != want) return "no " + want + " open";
                if (c == "cancel") { Deliver(Result.Canceled, null); return null; }
                if (!File.Exists(rest)) return "no file " + rest;
                string n = (Media.Count + 1).ToString(), to = c == "camera"
                    ? ((Android.Net.Uri)request.Extras[MediaStore.ExtraOutput]).Path
                    : Path.Combine(Root, "sdcard", "DCIM", Path.GetFileName(rest));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(rest, to, true);
                if (c == "camera") { Deliver(Result.Ok, null); return null; }
                Media[n] = to;
                Deliver(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse("content://com.android.providers.media.documents/document/image:" + n)));
                return null;
            case "type" or "click" or "select" or "tap":
                var f = Res("Id").GetField(id);
                var v = f == null ? null : a.FindViewById<View>((int)f.GetValue(null));
                if (v == null) return "no view " + id;
                for (var p = v; p != null; p = p.Parent)
                    if (p.Visibility != ViewStates.Visible) return id + " is hidden";
                if (!v.Enabled) return id + " is disabled";
                var kind = c == "type" ? typeof(EditText) : c == "select" ? typeof(Spinner) : c == "tap" ? typeof(ListView) : typeof(View);
                if (!kind.IsInstanceOfType(v)) return id + " is a " + v.GetType().Name;
                if (c == "click") v.PerformClick();
                else if (v is EditText t) t.Text = arg;
                else if (v is AdapterView av && int.TryParse(arg, out int k) && k >= 0 && k < (av.Adapter?.Count ?? 0)) av.Choose(k);
                else return "no item " + arg + " in " + id;
                return null;
        }
        return "unknown command " + c;
    }

    internal static void StartActivity(Intent intent)
    {
        lock (Ui)
        {
            var t = intent.Component;
            // Unlike Android, the activity is created and its OnCreate runs synchronously here
            // with a null bundle, OnStart is never called, and OnResume follows at once if the
            // activity is still on top.
            var a = (Activity)Activator.CreateInstance(t);
            a.Intent = intent;
            a.Title = t.GetCustomAttribute<ActivityAttribute>()?.Label ?? t.Name;
            if (Stack.Count > 0) Stack[^1].Resumed = false;
            Stack.Add(a);
            a.OnCreate(null);
            if (a.IsFinishing) return;
            var m = new Menu();
            if (a.OnCreateOptionsMenu(m)) a.Menu = m;
            if (Current == a) Resume(a);
        }
    }

    static void Resume(Activity a)
    {
        a.Resumed = true;
        a.OnResume();
        foreach (var f in a.Frags.ToList()) f.OnResume();
    }

    internal static void Finish(Activity a)
    {
        lock (Ui)
        {
            // Unlike Android, finishing removes the activity at once and calls no OnPause, OnStop
            // or OnDestroy; the activity below is resumed only if the finished one was on top.
            a.IsFinishing = true;
            a.Resumed = false;
            if (requester == a) pending = null;
            int i = Stack.IndexOf(a);
            if (i < 0) return;
            Stack.RemoveAt(i);
            if (i == Stack.Count && i > 0) Resume(Stack[i - 1]);
        }
    }

    internal static void ForResult(Activity a, Intent intent, int code)
    {
        lock (Ui)
        {
            // Only camera and gallery intents wait for a command; any other intent just starts an
            // activity, and unlike Android no result ever comes back to the requester's
            // OnActivityResult for it.
            if (intent.Action == MediaStore.ActionImageCapture) pending = "camera";
            else if (intent.Action is Intent.ActionChooser or Intent.ActionGetContent) pending = "gallery";
            else { StartActivity(intent); return; }
            requester = a; request = intent; requestCode = code;
            a.Resumed = false;
        }
    }

    static void Deliver(Result result, Intent data)
    {
        var a = requester;
        pending = null; requester = null;
        a.OnActivityResult(requestCode, result, data);
        if (Current == a) Resume(a);
    }

    internal static Service Service(Intent intent)
    {
        lock (Services)
        {
            if (Services.TryGetValue(intent.Component, out var s)) return s;
            Services[intent.Component] = s = (Service)Activator.CreateInstance(intent.Component);
            s.OnCreate();
            return s;
        }
    }

    internal static void StopService(Service s)
    {
        lock (Services)
            if (Services.GetValueOrDefault(s.GetType()) != s || !Services.Remove(s.GetType())) return;
        s.OnDestroy();
    }

    static Type Res(string nested)
    {
        if (res?.Assembly != app) res = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
        return res.GetNestedType(nested);
    }

    static int Val(string cls, string name)
        => (int)(Res(cls).GetField(name) ?? throw new ArgumentException("no Resource." + cls + "." + name)).GetValue(null);

    static string Name(string cls, int value) => Res(cls).GetFields().FirstOrDefault(f => f.GetValue(null) is int i && i == value)?.Name;

    static int IdOf(XElement e) => (string)e.Attribute(A + "id") is string s ? Val("Id", s.Substring(s.IndexOf('/') + 1)) : 0;

    static XElement Load(string folder, string cls, int value)
        => XElement.Load(Path.Combine(Path.GetDirectoryName(app.Location), "Resources", folder, Name(cls, value) + (folder == "menu" ? ".xml" : ".axml")));

    internal static View Inflate(Context context, int layout, ViewGroup root)
    {
        var v = Build(Load("layout", "Layout", layout), context);
        if (root == null) return v;
        root.Add(v);
        return root;
    }

    static View Build(XElement e, Context context)
    {
        string tag = e.Name.LocalName.Split('.').Last(), s = (string)e.Attribute(A + "visibility");
        // Unknown tags become a plain View, or a ViewGroup if they have children, where Android's
        // inflater would throw.
        var t = typeof(View).Assembly.GetTypes().FirstOrDefault(x => x.Name == tag && typeof(View).IsAssignableFrom(x))
            ?? (e.HasElements ? typeof(ViewGroup) : typeof(View));
        var v = (View)Activator.CreateInstance(t);
        v.Context = context;
        v.Id = IdOf(e);
        if (v is TextView tv) tv.Text = (string)e.Attribute(A + "text") ?? "";
        v.Width = Dp(e, "layout_width");
        v.Height = Dp(e, "layout_height");
        v.Visibility = s == "gone" ? ViewStates.Gone : s == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
        v.Enabled = (string)e.Attribute(A + "enabled") != "false";
        foreach (var c in e.Elements()) ((ViewGroup)v).Add(Build(c, context));
        return v;
    }

    /// <summary>
    /// Only leading digits count, so "48dp" gives 48 while match_parent and wrap_content give 0;
    /// Android maps those two to special values and scales dp by screen density.
    /// </summary>
    static int Dp(XElement e, string name)
        => int.TryParse(new string(((string)e.Attribute(A + name) ?? "").TakeWhile(char.IsDigit).ToArray()), out int d) ? d : 0;

    internal static void InflateMenu(int menuRes, Menu menu)
        => menu.Items.AddRange(Load("menu", "Menu", menuRes).Descendants("item")
            .Select(e => new MenuItem { ItemId = IdOf(e), Title = (string)e.Attribute(A + "title") }));

    static string Screen()
    {
        var sb = new StringBuilder();
        foreach (var t in Toasts) sb.Append("toast: ").Append(t).Append('\n');
        Toasts.Clear();
        var a = Current;
        if (a == null) return sb.Append("(no activity)").ToString();
        sb.Append('[').Append(a.GetType().Name).Append("] ").Append(a.Title);
        Dump(a.Root, sb);
        if (a.Menu?.Items.Count > 0) sb.Append("\n  menu: ").Append(string.Join(", ", a.Menu.Items.Select(m => Name("Id", m.ItemId))));
        if (Dialog != null) sb.Append("\n  dialog: ").Append(Dialog.Title).Append(" - ").Append(Dialog.Message);
        if (pending != null) sb.Append("\n  ").Append(pending).Append(" open");
        return sb.ToString();
    }

    static void Dump(View v, StringBuilder sb)
    {
        if (v?.Id > 0)
        {
            sb.Append("\n  ").Append(Name("Id", v.Id)).Append(' ').Append(v.GetType().Name);
            if (v is TextView t) sb.Append(" \"").Append(t.Text).Append('"');
            if (v.Visibility != ViewStates.Visible) sb.Append(" hidden");
            if (!v.Enabled) sb.Append(" disabled");
            if (v.Bg is Android.Graphics.Color c) sb.Append($" bg=#{c.R:X2}{c.G:X2}{c.B:X2}");
            if (v is ImageView iv && iv.Bitmap != null) sb.Append($" {iv.Bitmap.Width}x{iv.Bitmap.Height}");
            if (v is AdapterView av && av.Adapter != null)
            {
                var items = Enumerable.Range(0, av.Adapter.Count).Select(i => Texts(av.Adapter.GetView(i, null, av))).ToList();
                if (v is Spinner s)
                    sb.Append(" [").Append(string.Join(" | ", items.Select((x, i) => i == s.SelectedItemPosition ? "*" + x + "*" : x))).Append(']');
                else
                    for (int i = 0; i < items.Count; i++) sb.Append("\n    ").Append(i).Append(": ").Append(items[i]);
            }
        }
        if (v is ViewGroup g) g.Kids.ForEach(k => Dump(k, sb));
    }

    static string Texts(View v)
        => string.Join(" | ", All(v).Select(x => x is TextView t ? t.Text : (x as WebView)?.Data).Where(x => x != null));

    static IEnumerable<View> All(View v) => new[] { v }.Concat(v is ViewGroup g ? g.Kids.SelectMany(All) : Enumerable.Empty<View>());
}
