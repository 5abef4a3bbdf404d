// Stand-in for Mono.Android (the Android device): the Android Support libraries.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        internal int ContainerId;
        public Android.App.Activity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnResume() { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public class FragmentManager
    {
        internal Android.App.Activity Host;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction { Host = Host };
    }

    public class FragmentTransaction
    {
        internal Android.App.Activity Host;
        readonly List<(int, Fragment)> ops = new();
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { ops.Add((containerViewId, fragment)); return this; }
        public int Commit()
        {
            // Runs the fragment's creation at once inside Commit, whereas Android schedules
            // committed transactions to run later on the main thread.
            lock (Android.App.Device.Ui)
                foreach (var (id, f) in ops)
                {
                    var c = Host.FindViewById<ViewGroup>(id);
                    f.Activity = Host;
                    f.ContainerId = id;
                    f.OnCreate(null);
                    f.View = f.OnCreateView(Host.LayoutInflater, c, null);
                    c.Kids.Clear();
                    if (f.View != null) c.Add(f.View);
                    Host.Frags.RemoveAll(x => x.ContainerId == id);
                    Host.Frags.Add(f);
                    if (Host.Resumed) f.OnResume();
                }
            return 0;
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        public ActionBar SupportActionBar { get; } = new ActionBar();
        /// <summary>
        /// The toolbar is ignored, so it does not become the action bar as it would on Android.
        /// </summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { }
        public Android.Support.V4.App.FragmentManager SupportFragmentManager => new Android.Support.V4.App.FragmentManager { Host = this };
    }

    public class ActionBar
    {
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
    }

    public class AlertDialog
    {
        internal string Title, Message;
        internal EventHandler<DialogClickEventArgs> Yes, No;

        public class Builder
        {
            readonly AlertDialog d = new AlertDialog();
            public Builder(Context context) { }
            public Builder SetTitle(string title) { d.Title = title; return this; }
            public Builder SetMessage(string message) { d.Message = message; return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { d.Yes = handler; return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { d.No = handler; return this; }
            /// <summary>
            /// Stores the dialog for the device loop instead of drawing it on screen.
            /// </summary>
            public AlertDialog Show() { lock (Android.App.Device.Ui) Android.App.Device.Dialog = d; return d; }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup { }
}
