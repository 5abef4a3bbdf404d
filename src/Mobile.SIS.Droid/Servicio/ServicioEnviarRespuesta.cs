/*
 * Background service that drains the local SugerenciaAdjunto queue, uploading each queued
 * attachment and deleting its row once the upload reports success. Tarea reads the whole table and
 * tries every row. It then reads the table again and repeats while each pass removes at least one
 * row. Clients bind through OnBind, which returns a ServicioBinder wrapping this service.
 */
using System;


using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Support.V4.App;
using System.Collections.Generic;

using Mobile.SIS.Droid.Referencias;
using System.Timers;





using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.ORM;
using System.Linq;
using Mobile.SIS.Droid.Entidades.Seguimientos;

namespace Mobile.SIS.Droid.Servicio
{
    [Service]
    public class ServicioEnviarRespuesta : ServicioBase
    {
        public delegate void UpdateProgreso(decimal Progreso);
        public event UpdateProgreso OnUpdateProgreso;

        public delegate void UpdateEstado(string Estado);
        public event UpdateEstado OnUpdateEstado;


        public delegate void UpdateSubEstado(string SubEstado);
        public event UpdateSubEstado OnUpdateSubEstado;

        public override IBinder OnBind(Intent intent)
        {
            Log.Debug(TAG, "Service OnBind");
            binder = new ServicioBinder<ServicioEnviarRespuesta>(this);
            return binder;
        }
        private void AddProgreso(decimal Progreso)
        {
            ProgresoTotal += Progreso;
            OnUpdateProgreso(ProgresoTotal);
        }

        private void SetProgresoTotal(decimal Progreso)
        {
            ProgresoTotal = Progreso;
            OnUpdateProgreso(ProgresoTotal);
        }
        public override void Tarea()
        {
            try
            {
            

                SQLite.SQLiteConnection conn = DBRepository.GetInstance;




                List<Mobile.SIS.Droid.Entidades.Seguimientos.SugerenciaAdjunto> sugerenciaadjunto = conn.Table<Mobile.SIS.Droid.Entidades.Seguimientos.SugerenciaAdjunto>().ToList();
               

             

                while (sugerenciaadjunto.Count > 0)
                {
                    int enviados = 0;

                    foreach (var sugerenciadjunto in sugerenciaadjunto)
                    {
                        try
                        {
                            string Envio="";

                            // A row without a path has nothing to upload, so Envio stays empty and
                            // only the empty-path test below lets that row be deleted.
                            if (!String.IsNullOrEmpty(sugerenciadjunto.PathFile))

                                Envio = SIS_CALRENO.SendUploadAdjunto(sugerenciadjunto);

                            // A row leaves the queue only when its path is empty or the reply
                            // contains "success"; any other reply keeps it for a later pass.
                            // Execute returns the number of rows deleted on the three-column key,
                            // which is added to enviados.
                            if (Envio.Contains("success") || string.IsNullOrEmpty(sugerenciadjunto.PathFile))
                                enviados += conn.Execute("DELETE FROM SugerenciaAdjunto  WHERE  IdSugerenciaDet=?  AND IdSugerencia=?  AND Posicion=? ", sugerenciadjunto.IdSugerenciaDet, sugerenciadjunto.IdSugerencia, sugerenciadjunto.Posicion);
                        }
                        catch (Exception ex)
                        {
                            // A failing row is logged and skipped so that the rest of the pass
                            // still runs.
                            System.Console.WriteLine(ex.Message);
                        }

                    }

                    // Lo que no se pudo enviar queda en la cola hasta el próximo inicio del servicio
                    if (enviados == 0)
                        break;

                    // Re-reading picks up the rows still queued, plus any added during the pass.
                    // Example: with 3 rows where 2 uploads succeed, the pass deletes 2 and the
                    // re-read returns 1. If that row fails again, the next pass deletes 0 and the
                    // loop ends.
                    sugerenciaadjunto = conn.Table<Mobile.SIS.Droid.Entidades.Seguimientos.SugerenciaAdjunto>().ToList();

                }
            }catch(Exception ex)
            {
                // Catches failures outside the per-row handler, such as getting the connection.
                // The base class still clears isRunning and stops the service after Tarea returns.
                System.Console.WriteLine(ex.Message);
            }
        }



      
        private void EnviarArchivos()
        {


        }


    }
}
