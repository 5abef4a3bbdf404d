// Stand-in for Mono.Android (the Android device): PM, cursor, OS, net, media store, web view, log, Java.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Views;

namespace Android.Content.PM
{
    public class ResolveInfo : Java.Lang.Object { }
    public enum PackageInfoFlags { MatchDefaultOnly = 65536 }
    public enum ScreenOrientation { Portrait = 1 }

    public class PackageManager
    {
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
            => intent.Action == MediaStore.ActionImageCapture && Device.CameraApp ? new List<ResolveInfo> { new ResolveInfo() } : new List<ResolveInfo>();
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        string GetString(int columnIndex);
        int GetColumnIndexOrThrow(string columnName);
    }

    class Cursor : ICursor
    {
        readonly string[] cols, row;
        public Cursor(string[] cols, params string[] row) { this.cols = cols; this.row = row; }
        /// <summary>
        /// Always true, even with no rows; Android's cursor returns false when it is empty.
        /// </summary>
        public bool MoveToFirst() => true;
        public string GetString(int columnIndex) => row[columnIndex];
        public int GetColumnIndexOrThrow(string columnName)
            => Array.IndexOf(cols, columnName) is int i && i >= 0 ? i : throw new ArgumentException("no column " + columnName);
        public void Dispose() { }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }
    public interface IBinder { }
    public class Binder : Java.Lang.Object, IBinder { }
    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }
    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
            => new Java.IO.File(System.IO.Path.Combine(Device.Root, "sdcard", type));
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string s;
        Uri(string s) { this.s = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public string Path
        {
            get
            {
                // Returns the raw text after the authority, query and fragment included and
                // nothing decoded, whereas Android's getPath decodes the path and drops them.
                int i = s.IndexOf("://"), j = i < 0 ? 0 : s.IndexOf('/', i + 3);
                return j < 0 ? "" : s.Substring(j);
            }
        }
        public override string ToString() => s;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => Device.Online ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Always true here, so offline shows only as a null ActiveNetworkInfo; on Android a
        /// network can be present yet not connected.
        /// </summary>
        public bool IsConnected => true;
    }
}

namespace Android.Provider
{
    public class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE", ExtraOutput = "output";

        public class Images
        {
            public class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
                public class InterfaceConsts { public const string Id = "_id", Data = "_data"; }
            }
        }
    }
}

namespace Android.Webkit
{
    public class WebView : View
    {
        internal string Data;
        public void LoadData(string data, string mimeType, string encoding) => Data = data;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => 0;
    }
}

namespace Android.Runtime
{
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android
{
    public static class Resource
    {
        public static class Id { public const int Home = 16908332; }
        public static class String { public const int Yes = 17039379, No = 17039369; }
    }
}

namespace Java.Lang
{
    public class Object { }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;
        public File(string pathname) { path = pathname; }
        public File(File parent, string child) { path = System.IO.Path.Combine(parent.path, child); }
        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public bool Exists() => System.IO.File.Exists(path) || System.IO.Directory.Exists(path);
        /// <summary>
        /// Always true here; Android's mkdirs returns false when the folder already exists.
        /// </summary>
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(path); return true; }
    }
}
