/*
 * Base for background services that run one job, Tarea, about five seconds after each start
 * request and then stop themselves. OnStartCommand launches the job on a Task, and isRunning stops
 * a second start from running it while one is in progress. Setting ProgresoTotal to 100 or more
 * also stops the service, through the handler that OnCreate subscribes. Subclasses supply Tarea
 * and, to allow binding, an OnBind that returns a binder.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Support.V4.App;

using Mobile.SIS.Droid.Referencias;

namespace Mobile.SIS.Droid.Servicio
{
    [Service]
    public abstract class ServicioBase : Service
    {
        protected IBinder binder;

        public delegate void ProgresoComplete(decimal Progreso);
        public event ProgresoComplete OnProgresoComplete;
        private decimal _progreso;
        public decimal ProgresoTotal
        {
            get { return _progreso; }
            set {
                _progreso = value;
                // The event is raised on every set. The subscription made in OnCreate means at
                // least one handler exists once the service has been created.
                OnProgresoComplete(_progreso);
            }
        }
        public bool isRunning;
        protected static string TAG = "ServicioBase";

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override void OnDestroy()
        {
            isRunning = false;
            Log.Debug(TAG, "Service Destroy");

        }

        public override void OnCreate()
        {
            base.OnCreate();
            Log.Debug(TAG, "Service OnCreate");


            OnProgresoComplete += ServicioBase_OnProgresoComplete;
        }


  
        private void ServicioBase_OnProgresoComplete(decimal Progreso)
        {
            // A job can end the service early by bringing the total to 100, for example with four
            // steps of 25.
            if (_progreso >= 100)
            {

                isRunning = false;
                try
                {
                    StopSelf();
                }
                catch { }
            }
        }




        public abstract void Tarea();

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            Log.Debug(TAG, "Service OnStartCommand");


            new Task(() =>
            {
                // Waits five seconds before starting. A start request that arrives while a job is
                // running finds isRunning true and does nothing.
                Thread.Sleep(5000);

                if (!isRunning)
                {
                    isRunning = true;
                    Tarea();





                    try
                    {
                        // Once Tarea returns, the flag is cleared and the service is stopped, even
                        // if progress never reached 100.
                        isRunning = false;


                        StopSelf();

                    }
                    catch { }
                }


            }).Start();


            // Sticky asks Android to recreate the service after it is killed, which calls
            // OnStartCommand again and so runs the job again.
            return StartCommandResult.Sticky;
        }
    }
}
