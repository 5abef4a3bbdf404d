/*
 * Client side of a binding. When the service connects, it unwraps the ServicioBinder<T> to reach
 * the service object and raises OnBindServer with it.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Support.V4.App;

namespace Mobile.SIS.Droid.Servicio
{
    public class ServicioConnection<T> : Java.Lang.Object, IServiceConnection
    {

        public delegate void BindServer(T Service);
        public event BindServer OnBindServer;

        public T Service { get; set; }

        public ServicioBinder<T> Binder { get; set; }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // A binder of any other type gives null, and then nothing is stored or raised.
            Binder = service as ServicioBinder<T>;
            if (Binder != null)
            {
                Service = Binder.Service;
                // Handlers run before IsBound becomes true. The event is raised directly, so a
                // handler must be attached before binding.
                OnBindServer(Service);
                Binder.IsBound = true;
            }




        }

        public void OnServiceDisconnected(ComponentName name)
        {
            Binder.IsBound = false;
        }
    }
}
