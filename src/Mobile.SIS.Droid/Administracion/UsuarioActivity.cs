/*
 * Shows and edits the profile of the user stored under the key "usuario" in AppReferences.
 * OnCreate binds the views and reads that user, then CargarUI fills the labels. It looks up
 * entity, center and sector by id, and on any exception filters the full web lists instead; a
 * label keeps its layout text when no match is found. Each button runs its handler on a new
 * thread. Guardar sends the trimmed name through CambiarNombre; Cambiar checks that both password
 * fields match before calling CambiarPass. A reply containing "OK" in any case shows a toast and
 * closes the screen; any other reply re-enables the form.
 */
using System;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.Adapters;
using Mobile.SIS.Droid.Seguimientos;

using Mobile.SIS.Droid;

using Newtonsoft.Json;
using Android.Support.V7.App;

namespace Mobile.SIS.Droid
{
    [Activity(Label = "SIS - Dorlebex", ParentActivity = typeof(SugerenciasActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "Mobile.SIS.Droid.LoginActivity")]
    public class UsuarioActivity : AppCompatActivity
    {
        //UI
        EditText txt_Nombre;
        TextView lbl_Entidad;
        TextView lbl_Centro;
        TextView lbl_Sector;
        TextView lbl_Email;
        Button btn_Guardar;

        EditText txt_Pass;
        EditText txt_NuevaPass;
        Button btn_Cambiar;

        //LOADING
        ProgressBar pgrs_Loading;

        //REFERENCES
        Entidades.Usuario user;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            // Create your application here
            SetContentView(Resource.Layout.activity_Usuario);

            // InicializarUI sets user as its last step, and CargarUI reads user immediately, so
            // these two calls must stay in this order.
            InicializarUI();

            CargarUI();
        }

        /// <summary>
        /// Inicialización de los componentes visibles
        /// </summary>
        protected void InicializarUI()
        {
            //GENERAL
            txt_Nombre = this.FindViewById<EditText>(Resource.Id.txt_Nombre);
            lbl_Entidad = this.FindViewById<TextView>(Resource.Id.lbl_Entidad);
            lbl_Centro = this.FindViewById<TextView>(Resource.Id.lbl_Centro);
            lbl_Sector = this.FindViewById<TextView>(Resource.Id.lbl_Sector);
            lbl_Email = this.FindViewById<TextView>(Resource.Id.lbl_Email);
            btn_Guardar = this.FindViewById<Button>(Resource.Id.btn_Guardar);
            // Unlike the other screens, the lambda starts the thread, so the whole body of
            // Btn_Guardar_Click, including its network call, runs off the UI thread.
            btn_Guardar.Click += (s, e) => new Thread(() => Btn_Guardar_Click(s, e)).Start();

            txt_Pass = this.FindViewById<EditText>(Resource.Id.txt_Pass);
            txt_NuevaPass = this.FindViewById<EditText>(Resource.Id.txt_NuevaPass);
            btn_Cambiar = this.FindViewById<Button>(Resource.Id.btn_Cambiar);
            // Btn_Cambiar_Click is started on its own new thread in the same way, so its blocking
            // CambiarPass call also stays off the UI thread.
            btn_Cambiar.Click += (s, e) => new Thread(() => Btn_Cambiar_Click(s, e)).Start();

            //LOADING
            pgrs_Loading = this.FindViewById<ProgressBar>(Resource.Id.pgrs_Loading);
            // The `as` cast below yields null when the stored reference is not a Usuario.
            pgrs_Loading.Visibility = ViewStates.Invisible;

            //USER
            user = Referencias.AppReferences.GetReferencia("usuario") as Entidades.Usuario;
        }

        /// <summary>
        /// Rellena los datos del sector en la UI
        /// </summary>
        protected void CargarUI()
        {
            // These start as null, so a lookup that fails leaves the matching label with its
            // layout text instead of clearing it.
            Entidades.Entidad entidad = null;
            Entidades.Centro centro = null;
            Entidades.Sector sector = null;

            try
            {
                entidad = CALRENO.SIS_CALRENO.GetEntidad(user.IdEntidad);
                centro = CALRENO.SIS_CALRENO.GetCentro(user.IdCentro);
                sector = CALRENO.SIS_CALRENO.GetSector(user.IdSector);
            }
            catch
            {
                // Second attempt: fetch whole lists and filter them by the user's ids. The sector
                // list is requested with the entity and center ids as strings. FirstOrDefault
                // gives null when no item matches.
                try
                {
                    entidad = CALRENO.SIS_CALRENO.GetEntidadesWeB().Where(w => w.IdEntidad == user.IdEntidad).FirstOrDefault();
                    centro = CALRENO.SIS_CALRENO.GetCentrosWeB().Where(w => w.IdCentro == user.IdCentro).FirstOrDefault();
                    sector = CALRENO.SIS_CALRENO.GetSectoresWeB(user.IdEntidad.ToString(), user.IdCentro.ToString()).Where(w => w.IdSector == user.IdSector).FirstOrDefault();
                }
                catch { }
            }

            // Name and email come from the stored user itself, so they show even when every lookup
            // failed.
            txt_Nombre.Text = user.Nombre;

            if (entidad != null)
            {
                lbl_Entidad.Text = entidad.Nombre;
            }
            if (centro != null)
            {
                lbl_Centro.Text = centro.Nombre;
            }
            if (sector != null)
            {
                lbl_Sector.Text = sector.NombreSector;
            }
            lbl_Email.Text = user.Email;            
        }
        
        /// <summary>
        /// Accion del botón Cambiar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Btn_Cambiar_Click(object sender, EventArgs e)
        {
            // Both fields are compared after trimming, so " abc" and "abc " count as equal; only
            // matching values go on to the server.
            if(txt_NuevaPass.Text.Trim()== txt_Pass.Text.Trim())
            {
                RunOnUiThread(() =>
                {
                    txt_Nombre.Enabled = false;
                    txt_Pass.Enabled = false;
                    txt_NuevaPass.Enabled = false;

                    pgrs_Loading.Visibility = ViewStates.Visible;
                    btn_Guardar.Visibility = ViewStates.Invisible;
                    btn_Cambiar.Visibility = ViewStates.Invisible;
                });

                // Only the value of txt_NuevaPass is sent.
                var respuesta = CALRENO.SIS_CALRENO.CambiarPass(txt_NuevaPass.Text.Trim());

                if (respuesta.ToUpper().Contains("OK".ToUpper()))
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "Su contraseña fue actualizada.", ToastLength.Long).Show();
                    });
                    // On success the fields stay disabled, because the activity is finishing.
                    this.Finish();
                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        txt_Nombre.Enabled = true;
                        txt_Pass.Enabled = true;
                        txt_NuevaPass.Enabled = true;

                        pgrs_Loading.Visibility = ViewStates.Invisible;
                        btn_Guardar.Visibility = ViewStates.Visible;
                        btn_Cambiar.Visibility = ViewStates.Visible;


                    });
                }
                
            }
            else
            {
                // On a mismatch nothing was disabled, so only the toast is shown and the form
                // stays editable.
                RunOnUiThread(() => Toast.MakeText(this, "Las contraseñas no coinciden.", ToastLength.Long).Show());
            }
        }

        /// <summary>
        /// Accion del botón Guardar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Btn_Guardar_Click(object sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                txt_Nombre.Enabled = false;
                txt_Pass.Enabled = false;
                txt_NuevaPass.Enabled = false;

                pgrs_Loading.Visibility = ViewStates.Visible;
                btn_Guardar.Visibility = ViewStates.Invisible;
                btn_Cambiar.Visibility = ViewStates.Invisible;
            });

            // The name is read from the field and trimmed here, on the worker thread, and read
            // again inside the success block below.
            var respuesta = CALRENO.SIS_CALRENO.CambiarNombre(txt_Nombre.Text.Trim());

            if (respuesta.ToUpper().Contains("OK".ToUpper()))
            {
                RunOnUiThread(() =>
                {
                    // The stored user object gets the new name only after the server reply
                    // contains "OK"; UpdateUsuario is called afterwards so that it sees the new
                    // value.
                    user.Nombre = txt_Nombre.Text.Trim();
                    CALRENO.SIS_CALRENO.UpdateUsuario();

                    Toast.MakeText(this, "Su nombre fue actualizado.", ToastLength.Long).Show();
                });
                // Finish is called right after posting; the posted block runs later on the UI
                // thread, and the update and toast still take place.
                this.Finish();
            }
            else
            {
                // A failed reply brings back the inputs, both buttons and the hidden progress bar,
                // but no toast shows the server text here.
                RunOnUiThread(() =>
                {
                    txt_Nombre.Enabled = true;
                    txt_Pass.Enabled = true;
                    txt_NuevaPass.Enabled = true;

                    pgrs_Loading.Visibility = ViewStates.Invisible;
                    btn_Guardar.Visibility = ViewStates.Visible;
                    btn_Cambiar.Visibility = ViewStates.Visible;
                });

                
            }
        }
    }
}
