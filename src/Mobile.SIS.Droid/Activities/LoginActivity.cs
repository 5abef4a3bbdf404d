/*
 * Signs a user in and hands off to the suggestions screen. On creation it builds the form, starts
 * the ServicioGetDatos service and, if the local database holds a user with PreserveLogin set to
 * "SI", logs that user in without asking. Tapping the sign-in button runs Ingresar on a new
 * thread. Ingresar locks the form, checks the typed credentials through SIS_CALRENO.getUsuario,
 * and then either calls Login or restores the form with an error toast. Login is the shared exit
 * for both paths: it stores the user as a reference, starts the ServicioEnviarRespuesta service,
 * opens SugerenciasActivity and finishes this screen.
 */
using System;
using System.Linq;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.ORM;
using Mobile.SIS.Droid.Referencias;
using Mobile.SIS.Droid.Servicio;

namespace Mobile.SIS.Droid
{
    /// <summary>
    /// Marked as the launcher, so this screen is where the app starts.
    /// </summary>
    [Activity (Label = "SIS Dorlebex", MainLauncher = true, Icon = "@mipmap/ic_launcher")]
    
    public class LoginActivity : AppCompatActivity
    {
        private EditText txt_Usuario;
        private EditText txt_Password;
        private Button btn_Ingresar;
        private Button btn_Registarse;
        private Button btn_Recuperar;
        private ProgressBar pgrs_Loading;

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

            SetContentView (Resource.Layout.login);

            InicializarUI();

            var servicio = new Intent(this, typeof(ServicioGetDatos));
            this.StartService(servicio);

            // Runs after the data service has started, so a remembered user skips the form but the
            // service is already running.
            CargarUltimoUsuario();
        }

        protected void CargarUltimoUsuario()
        {
            // Only users saved with PreserveLogin equal to "SI" match; if several match, the first
            // one returned is used.
            var query = DBRepository.GetInstance.Table<Usuario>().Where(w => w.PreserveLogin == "SI");

            if (query.Count() > 0)
            {
                Login(query.FirstOrDefault());
            }
        }

        protected void InicializarUI()
        {
            //BUSCAR ITEM
            txt_Usuario = FindViewById<EditText>(Resource.Id.txt_usuario);
            txt_Password = FindViewById<EditText>(Resource.Id.txt_password);

            btn_Ingresar = FindViewById<Button>(Resource.Id.btnIngresar);
            btn_Ingresar.Click += Btn_Ingresar_Click;

            btn_Registarse = FindViewById<Button>(Resource.Id.btnRegistrar);
            btn_Registarse.Click += Btn_Registarse_Click;

            btn_Recuperar = FindViewById<Button>(Resource.Id.btnrecuperar);
            btn_Recuperar.Click += Btn_Recuperar_Click;

            pgrs_Loading = FindViewById<ProgressBar>(Resource.Id.pbrCargando);

            // The spinner stays hidden until a sign-in attempt begins.
            pgrs_Loading.Visibility = ViewStates.Invisible;
        }

        private void Btn_Recuperar_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(OlvidoActivity));

            StartActivity(intent);
        }

        private void Btn_Registarse_Click(object sender, EventArgs e)
        {

            var intent = new Intent(this, typeof(RegistroActivity));

            StartActivity(intent);
        }

        private void Btn_Ingresar_Click(object sender, EventArgs e)
        {
            // The credential check runs off the UI thread, so every view change inside Ingresar
            // goes through RunOnUiThread.
            new Thread(Ingresar).Start();
        }

        protected void Ingresar()
        {
            RunOnUiThread(() => {
                txt_Usuario.Enabled = false;
                txt_Password.Enabled = false;
                pgrs_Loading.Visibility = ViewStates.Visible;
                // Hiding the button stops further taps from starting a second sign-in thread while
                // one is running.
                btn_Ingresar.Visibility = ViewStates.Invisible;
            });

            var usuario = txt_Usuario.Text;
            var password = txt_Password.Text;

            // A null result means the credentials were rejected.
            Usuario user = SIS_CALRENO.getUsuario(usuario, password);

            if (user != null)
            {
                Login(user);
            }
            else
            {
                RunOnUiThread(() => { 
                    txt_Usuario.Enabled = true;
                    txt_Password.Enabled = true;
                    pgrs_Loading.Visibility = ViewStates.Invisible;
                    btn_Ingresar.Visibility = ViewStates.Visible;
                    Toast.MakeText(this, "Nombre de Usuario o Contraseña incorrectos", ToastLength.Short).Show();
                });
            }
        }

        protected void Login(Usuario user)
        {
            // Stores the user under the "usuario" key before the service and the next screen
            // start.
            AppReferences.SetReferencia("usuario", user);

            var servicio = new Intent(this, typeof(ServicioEnviarRespuesta));
            this.StartService(servicio);

            var intent = new Intent(this, typeof(Seguimientos.SugerenciasActivity));

            StartActivity(intent);

            // Finishing removes the login screen, so Back from the suggestions screen does not
            // return here.
            this.Finish();
        }
    }
}
