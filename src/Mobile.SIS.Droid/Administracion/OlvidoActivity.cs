/*
 * Lets a user ask for their access data to be recovered by email. The button starts a worker
 * thread that locks the email field, swaps the button for the progress bar and passes the trimmed
 * email to SIS_CALRENO.RecuperarUsuario, which returns a string. A reply containing "OK" in any
 * case shows a confirmation toast and closes the screen. Any other reply becomes the toast text,
 * and the form is unlocked for another try.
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
using Android.Util;

using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.CALRENO;
using Mobile.SIS.Droid.Referencias;

using Newtonsoft.Json;
using Android.Support.V7.App;

namespace Mobile.SIS.Droid
{
    /// <summary>
    /// Both attributes declare LoginActivity as the screen that Up navigation returns to.
    /// </summary>
    [Activity(Label = "SIS - Dorlebex", ParentActivity = typeof(LoginActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "Mobile.SIS.Droid.LoginActivity")]
    public class OlvidoActivity : AppCompatActivity
    {
        //UI
        EditText txt_Email;
        Button btn_Recuperar;

        //LOADING
        ProgressBar pgrs_Loading;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.activity_Olvido);

            // Must run after SetContentView, because FindViewById only searches the layout that
            // has already been inflated.
            InicializarUI();
        }

        /// <summary>
        /// Inicialización de los componentes visibles
        /// </summary>
        protected void InicializarUI()
        {
            //GENERAL
            txt_Email = this.FindViewById<EditText>(Resource.Id.txt_Email);
            btn_Recuperar = this.FindViewById<Button>(Resource.Id.btn_Recuperar);
            // The handler only starts a thread, so the blocking network call in Ingresar never
            // runs on the UI thread.
            btn_Recuperar.Click += Btn_Recuperar_Click;

            //LOADING
            pgrs_Loading = this.FindViewById<ProgressBar>(Resource.Id.pgrs_Loading);
            // Invisible rather than Gone keeps the bar's space in the layout, so the button and
            // bar swap places without shifting the form.
            pgrs_Loading.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Acción del botón recuperar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Btn_Recuperar_Click(object sender, EventArgs e)
        {
            // Each tap starts a new thread; the button stays visible until Ingresar's first posted
            // UI block runs and hides it.
            new Thread(Ingresar).Start();
        }

        /// <summary>
        /// Ingreso
        /// </summary>
        protected void Ingresar()
        {
            // Ingresar runs on a worker thread, and views may only be changed on the UI thread, so
            // every change is posted through RunOnUiThread.
            RunOnUiThread(() =>
            {
                txt_Email.Enabled = false;

                pgrs_Loading.Visibility = ViewStates.Visible;
                btn_Recuperar.Visibility = ViewStates.Invisible;
            });

            var respuesta = CALRENO.SIS_CALRENO.RecuperarUsuario(txt_Email.Text.Trim());

            // Success is a case-insensitive substring test, so a reply such as "ok, enviado"
            // counts as success.
            if (respuesta.ToUpper().Contains("OK".ToUpper()))
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Se envió un Email con sus datos.", ToastLength.Long).Show();
                });
                // Finish is called right after posting the toast; the toast still shows after the
                // screen closes.
                this.Finish();
            }
            else
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, respuesta, ToastLength.Long).Show();
                });
                
                // The form is restored only on failure, because the success path closes the
                // activity.
                RunOnUiThread(() =>
                {
                    txt_Email.Enabled = true;

                    pgrs_Loading.Visibility = ViewStates.Invisible;
                    btn_Recuperar.Visibility = ViewStates.Visible;
                });
            }
        }
    }
}
