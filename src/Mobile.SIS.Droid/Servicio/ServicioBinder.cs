/*
 * Binder that carries a reference to the service object itself, so a client bound in the same
 * process can call the service directly. ServicioConnection sets and clears IsBound.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Support.V4.App;


namespace Mobile.SIS.Droid.Servicio
{
    public class ServicioBinder<T> : Binder
    {
        public bool IsBound { get; set; }

        protected T service;

        public T Service
        {
            get { return service; }
        }

        public ServicioBinder(T service)
        {

            this.service = service;
        }


    }
}
