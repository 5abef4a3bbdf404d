/*
 * Background service that refreshes local reference data from the web service, in order: entities,
 * centres, roles, then sectors. Tarea calls the four update steps in that order and gives each a
 * progress share of 25. Each step splits its share evenly over the records it stores and adds it
 * to ProgresoTotal one record at a time. When the sum reaches 100, the base class handler stops
 * the service; the base class also stops it once Tarea returns.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Support.V4.App;
using System.Collections.Generic;

using Mobile.SIS.Droid.Referencias;
using Mobile.SIS.Droid.Entidades.Seguimientos;
using System.Timers;


using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.ORM;

namespace Mobile.SIS.Droid.Servicio
{
    [Service]
    public class ServicioGetDatos : ServicioBase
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
            binder = new ServicioBinder<ServicioGetDatos>(this);
            return binder;
        }
        private void AddProgreso(decimal Progreso)
        {
            ProgresoTotal += Progreso;
            OnUpdateProgreso?.Invoke(ProgresoTotal);
        }

        private void SetProgresoTotal(decimal Progreso)
        {
            ProgresoTotal = Progreso;
            OnUpdateProgreso(ProgresoTotal);
        }
        public override void Tarea()
        {
            // Resets the total so that progress from an earlier run on the same service instance
            // does not count toward the 100.
            ProgresoTotal = 0;
            decimal progreso = 25;
            try
            {


                // Four steps of 25 add up to 100. A step that throws outside its own try, for
                // example when its web call fails, jumps to the catch below and skips the steps
                // after it.
                UpdateEntidades(progreso);
                UpdateCentros(progreso);
                UpdateRoles(progreso);
                UpdateSectores(progreso);







}
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }




        }


        //Entidades
        private void UpdateEntidades( decimal ProgresoMax)
        {
            // Fetched outside the try, so a failure here leaves this method and reaches the catch
            // in Tarea.
            List<Mobile.SIS.Droid.Entidades.Entidad> Entidades = SIS_CALRENO.GetEntidadesWeB();




            int total = Entidades.Count;
            int actualizados = 0;
            int errores = 0;




            try
            {

                // Each record's part of the 25 points; for example, 4 entities give 6.25 per
                // record. An empty list makes this a division by zero, which the empty catch
                // swallows, so that step adds no progress.
                decimal sumaProgreso = ProgresoMax / total;

                foreach (Mobile.SIS.Droid.Entidades.Entidad Entidad in Entidades)
                {


                    // The result only moves the counters. Progress is added for every record,
                    // whether storing it worked or not.
                    if (SIS_CALRENO.SetEntidad(Entidad))
                        actualizados++;
                    else
                        errores++;
                    AddProgreso(sumaProgreso);


                   
                }




            }
            catch { }
        }

        //Centros
        private void UpdateCentros(decimal ProgresoMax)
        {
            List<Mobile.SIS.Droid.Entidades.Centro> Centros = SIS_CALRENO.GetCentrosWeB();




            int total = Centros.Count;
            int actualizados = 0;
            int errores = 0;




            try
            {

                // Same split as for entities; for example, 5 centres give 5 per record.
                decimal sumaProgreso = ProgresoMax / total;

                foreach (Mobile.SIS.Droid.Entidades.Centro Centro in Centros)
                {


                    if (SIS_CALRENO.SetCentro(Centro))
                        actualizados++;
                    else
                        errores++;
                    AddProgreso(sumaProgreso);


                }




            }
            catch { }
        }



        //Roles
        private void UpdateRoles(decimal ProgresoMax)
        {
            List<Mobile.SIS.Droid.Entidades.Rol> Roles = SIS_CALRENO.GetRolesWeB();




            int total = Roles.Count;
            int actualizados = 0;
            int errores = 0;




            try
            {

                // Same per-record split of the share, applied to roles.
                decimal sumaProgreso = ProgresoMax / total;

                foreach (Mobile.SIS.Droid.Entidades.Rol Rol in Roles)
                {



                    if (SIS_CALRENO.SetRol(Rol))
                        actualizados++;
                    else
                        errores++;
                    AddProgreso(sumaProgreso);


                }




            }
            catch { }
        }


        private void UpdateSectores(decimal ProgresoMax)
        {

            // Sectors are fetched for the logged-in user's entity and centre, read from the
            // "usuario" reference. This runs outside the try, so a missing user ends the step
            // through the catch in Tarea.
            Usuario usuario = AppReferences.GetReferencia("usuario") as Usuario;
            List<Mobile.SIS.Droid.Entidades.Sector> Sectores = SIS_CALRENO.GetSectoresWeB(usuario.IdEntidad.ToString(),usuario.IdCentro.ToString());




            int total = Sectores.Count;
            int actualizados = 0;
            int errores = 0;




            try
            {

                decimal sumaProgreso = ProgresoMax / total;

                foreach (Mobile.SIS.Droid.Entidades.Sector Sector in Sectores)
                {



                    if (SIS_CALRENO.SetSector(Sector))
                        actualizados++;
                    else
                        errores++;
                    // When the shares divide evenly, the last record here brings the total to 100,
                    // which triggers the stop in the base class.
                    AddProgreso(sumaProgreso);


                }




            }
            catch { }
        }

        private string GenerarSubEstado(string Ruta, string Stops, string Productividad, string Manifiestos, string Irregularidades, string Detalles)
        {


            return string.Format(" Ruta: {0} \n Stop Importados: {1} \n Productividad Importada : {2} \n Manifiestos Importados: {3} \n Irregularidades Importadas: {4} \n Detalle Importados : {5} ", Ruta, Stops, Productividad, Manifiestos, Irregularidades, Detalles);
        }
    }
}
