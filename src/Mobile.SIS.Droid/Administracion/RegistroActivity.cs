/*
 * Registers a new user. InicializarUI loads the entity and sector lists from SIS_CALRENO on the UI
 * thread while building the form, and binds each list to its spinner through an adapter. The
 * center list is rebuilt, holding only the centers of the selected entity, each time the entity
 * selection changes. The register button runs Ingresar on a worker thread. It locks the form,
 * builds a UsuarioNuevo from the trimmed texts and the ids of the selected items, sends it to
 * NuevoUsuario and always shows the reply. The spinner positions index straight into Entidades,
 * Centros and Sectores, so each list must keep its adapter's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;

using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.Referencias;
using Mobile.SIS.Droid.Adapters;

using Newtonsoft.Json;
using Android.Support.V7.App;
using Android.Support.V7.Widget;  //Compatibilidad con Toolbar - Android 8

namespace Mobile.SIS.Droid
{
    [Activity(Label = "SIS - Dorlebex", ParentActivity = typeof(LoginActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "Mobile.SIS.Droid.LoginActivity")]
    public class RegistroActivity : AppCompatActivity
    {
        //UI
        EditText txt_Nombre;
        EditText txt_Email;        
        EditText txt_Usuario;
        EditText txt_Password;
        EditText txt_DNI;        

        Spinner ddl_Entidad;
        Spinner ddl_Centro;
        Spinner ddl_Sector;

        Button btn_Registrar;

        Android.Support.V7.Widget.Toolbar toolbar;

        //LOADING
        ProgressBar pgrs_Loading;

        //LISTAS
        List<Entidades.Entidad> Entidades;        
        List<Entidades.Sector> Sectores;

        /// <summary>
        /// Replaced as a whole by CargarCentros, which also gives ddl_Centro a new adapter over the
        /// new list, so center positions always refer to the current list.
        /// </summary>
        List<Entidades.Centro> Centros;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.activity_Registro);

            // InicializarUI both finds the views and loads data over the network, so the screen
            // appears only after those calls return.
            InicializarUI();
        }

        /// <summary>
        /// inicializacion de la UI
        /// </summary>
        protected void InicializarUI()
        {
            //GENERAL
            txt_Usuario = this.FindViewById<EditText>(Resource.Id.txt_Usuario);
            txt_Password = this.FindViewById<EditText>(Resource.Id.txt_Password);

            txt_Nombre = this.FindViewById<EditText>(Resource.Id.txt_Nombre);
            txt_Email = this.FindViewById<EditText>(Resource.Id.txt_Email);
            txt_DNI = this.FindViewById<EditText>(Resource.Id.txt_DNI);
            
            ddl_Entidad = this.FindViewById<Spinner>(Resource.Id.ddl_Entidad);
            ddl_Centro = this.FindViewById<Spinner>(Resource.Id.ddl_Centro);
            ddl_Sector = this.FindViewById<Spinner>(Resource.Id.ddl_Sector);
            
            //Entidades                     
            Entidades = CALRENO.SIS_CALRENO.GetEntidadesWeB();
            // The adapter is created here but only attached at the end of this block, after
            // CargarCentros has already run.
            DDLEntidadesAdapter adapterEntidades = new DDLEntidadesAdapter(this, Entidades);
            
            //Centros                        
            this.CargarCentros();
            
            //Sectores
            Sectores = CALRENO.SIS_CALRENO.GetSectoresWeB("none", "none");
            DDLSectoresAdapter adapterSectores = new DDLSectoresAdapter(this, Sectores);
            
            ddl_Entidad.Adapter = adapterEntidades;            
            ddl_Entidad.ItemSelected += Ddl_Entidad_ItemSelected;

            ddl_Sector.Adapter = adapterSectores;
            
            btn_Registrar = this.FindViewById<Button>(Resource.Id.btn_Registrar);
            btn_Registrar.Click += Btn_Registrar_Click;

            //LOADING
            pgrs_Loading = this.FindViewById<ProgressBar>(Resource.Id.pgrs_Loading);
            pgrs_Loading.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Acción del botón registrar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Btn_Registrar_Click(object sender, EventArgs e)
        {
            new Thread(Ingresar).Start();
        }

        /// <summary>
        /// Acción al seleccionar una entidad
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Ddl_Entidad_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Any change of entity rebuilds the center spinner, so the center chosen before is
            // replaced by the first center of the new entity.
            this.CargarCentros();
        }

        /// <summary>
        /// Centros
        /// </summary>
        protected void CargarCentros()
        {
            try
            {
                // If the position is out of range, for example -1 before the adapter is attached,
                // the exception sends control to the catch below.
                var entidadSelect = Entidades[ddl_Entidad.SelectedItemPosition];

                // GetCentrosWeB returns every center, and only those whose IdEntidad equals the
                // chosen entity's are kept; for an entity with IdEntidad 3, only centers with
                // IdEntidad 3 remain.
                Centros = CALRENO.SIS_CALRENO.GetCentrosWeB().Where(w => w.IdEntidad == entidadSelect.IdEntidad).ToList();
            }
            catch
            {
                // Falls back to the first entity; with an empty entity list this index throws as
                // well, and the exception leaves CargarCentros.
                var entidadSelect = Entidades[0];

                Centros = CALRENO.SIS_CALRENO.GetCentrosWeB().Where(w => w.IdEntidad == entidadSelect.IdEntidad).ToList();
            }

            DDLCentrosAdapter adapterCentros = new DDLCentrosAdapter(this, Centros);
            // A new adapter resets the center spinner's selection to its first item.
            ddl_Centro.Adapter = adapterCentros;
        }

        /// <summary>
        /// Ingreso
        /// </summary>
        protected void Ingresar()
        {
            RunOnUiThread(() =>
            {
                txt_Usuario.Enabled = false;
                txt_Password.Enabled = false;
                txt_Email.Enabled = false;
                txt_Nombre.Enabled = false;
                txt_DNI.Enabled = false;

                ddl_Entidad.Enabled = false;
                ddl_Centro.Enabled = false;
                ddl_Sector.Enabled = false;
                

                pgrs_Loading.Visibility = ViewStates.Visible;
                btn_Registrar.Visibility = ViewStates.Invisible;
            });
                        
            // Entity and sector are indexed directly and need a valid selection. The center uses
            // ElementAtOrDefault with a fallback to a new Centro, so an entity with no centers
            // sends that object's default IdCentro.
            Entidades.Entidad entidad = Entidades[ddl_Entidad.SelectedItemPosition];
            Entidades.Centro centro = Centros.ElementAtOrDefault(ddl_Centro.SelectedItemPosition) ?? new Entidades.Centro();
            Entidades.Sector sector = Sectores[ddl_Sector.SelectedItemPosition];

            // Every text is trimmed, including the password, so leading and trailing spaces are
            // never sent.
            UsuarioNuevo usuarioNuevo = new UsuarioNuevo()
            {
                User = txt_Usuario.Text.Trim(),
                Pass = txt_Password.Text.Trim(),
                Nombre = txt_Nombre.Text.Trim(),
                Email = txt_Email.Text.Trim(),
                IdEntidad = entidad.IdEntidad,
                IdCentro = centro.IdCentro,
                IdSector = sector.IdSector,
                DNI = txt_DNI.Text.Trim()
            };

            var respuesta = CALRENO.SIS_CALRENO.NuevoUsuario(usuarioNuevo);

            // The server reply is shown as the toast text on both success and failure.
            RunOnUiThread(() =>
            {
                Toast.MakeText(this, respuesta, ToastLength.Long).Show();
            });

            // Success is detected by a case-insensitive search for "Usuario creado" anywhere in
            // the reply; any other text, such as an error message, unlocks the form again.
            if(respuesta.ToUpper().Contains("Usuario creado".ToUpper()))
            {
                this.Finish();
            }
            else
            {
                // Re-enables every input that was disabled above and swaps the progress bar back
                // for the button, so the user can correct the data and retry.
                RunOnUiThread(() =>
                {
                    txt_Usuario.Enabled = true;
                    txt_Password.Enabled = true;
                    txt_Email.Enabled = true;
                    txt_Nombre.Enabled = true;
                    txt_DNI.Enabled = true;

                    ddl_Entidad.Enabled = true;
                    ddl_Centro.Enabled = true;
                    ddl_Sector.Enabled = true;


                    pgrs_Loading.Visibility = ViewStates.Invisible;
                    btn_Registrar.Visibility = ViewStates.Visible;
                });
            }
        }
    }
}
