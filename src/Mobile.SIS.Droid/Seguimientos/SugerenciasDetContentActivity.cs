/*
 * Shows one suggestion's detail in a fragment and lets the user comment on it, transfer it or
 * close it. The suggestion and the user come from AppReferences ("sugerencia" set by the list
 * screen, and "usuario"). Each action sends one request through SIS_CALRENO and passes the reply
 * text to Recargar. Recargar treats a reply containing "OK" in any case as success, refreshes the
 * stored suggestion and makes the fragment reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;

using Mobile.SIS.Droid.Adapters;
using Mobile.SIS.Droid.Referencias;
using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.Entidades.Seguimientos;

namespace Mobile.SIS.Droid.Seguimientos
{
    /// <summary>
    /// Both the attribute and the support-library meta-data name the list screen as the
    /// Up-navigation target.
    /// </summary>
    [Activity(Label = "SIS - Dorlebex", ParentActivity = typeof(SugerenciasActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "Mobile.SIS.Droid.Seguimientos.SugerenciasActivity")]
    public class SugerenciasDetContentActivity : AppCompatActivity
    {
        Android.Support.V7.Widget.Toolbar toolbar;

        private SugerenciasDetFragment fragment;

        private EditText txt_Comentario;
        private Spinner ddl_Centro;
        private Spinner ddl_Sector;

        /// <summary>
        /// Kept so that spinner positions can be mapped back to ids in Btn_Transferir_Click. The
        /// adapters must show these lists in the same order.
        /// </summary>
        private List<Centro> Centros;
        private List<Sector> Sectores;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SugerenciasDetContent);

            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            Title = "Detalle";

            fragment = new SugerenciasDetFragment();
            // The field keeps this fragment instance so Recargar can later make it refresh.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, fragment).Commit();

            txt_Comentario = FindViewById<EditText>(Resource.Id.txt_Comentario);
            FindViewById<Button>(Resource.Id.btn_Comentar).Click += Btn_Comentar_Click;

            //Transferencia con los maestros locales
            var user = AppReferences.GetReferencia("usuario") as Usuario;
            // Requires "usuario" to be set beforehand, because a missing user makes user null and
            // this line throws. Centros are filtered by the user's entidad, but GetSectores takes
            // no argument, so the sector list does not follow the chosen centro.
            Centros = SIS_CALRENO.GetCentros(user.IdEntidad);
            Sectores = SIS_CALRENO.GetSectores();

            ddl_Centro = FindViewById<Spinner>(Resource.Id.ddl_Centro);
            ddl_Centro.Adapter = new DDLCentrosAdapter(this, Centros);
            ddl_Sector = FindViewById<Spinner>(Resource.Id.ddl_Sector);
            ddl_Sector.Adapter = new DDLSectoresAdapter(this, Sectores);
            FindViewById<Button>(Resource.Id.btn_Transferir).Click += Btn_Transferir_Click;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MenuSugerenciasDet, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_cerrar)
            {
                new Android.Support.V7.App.AlertDialog.Builder(this)
                    .SetTitle("Cerrar Sugerencia")
                    .SetMessage("Se encuentra seguro de cerrar la sugerencia?")
                    .SetPositiveButton(Android.Resource.String.Yes, (senderAlert, args) =>
                    {
                        // Only the Yes button sends the close request. No does nothing, and the
                        // dialog just closes.
                        Recargar(SIS_CALRENO.SendSugerenciaCerrar(AppReferences.GetReferencia("sugerencia") as Sugerencia));
                    })
                    .SetNegativeButton(Android.Resource.String.No, (senderAlert, args) => { })
                    .Show();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        void Btn_Comentar_Click(object sender, EventArgs e)
        {
            var sugerencia = AppReferences.GetReferencia("sugerencia") as Sugerencia;

            // Only the suggestion id and the trimmed text are filled in. The user name and comment
            // date stay null on the client.
            Sugerencia_Det comentario = new Sugerencia_Det()
            {
                IdSugerencia = sugerencia.IdSugerencia,
                Comentario = txt_Comentario.Text.Trim()
            };

            var respuesta = SIS_CALRENO.SendSugerenciaComentario(comentario);
            // The box is cleared only on success, so after a failed send the user's text remains
            // for another try.
            if (respuesta.ToUpper().Contains("OK"))
            {
                txt_Comentario.Text = "";
            }
            Recargar(respuesta);
        }

        void Btn_Transferir_Click(object sender, EventArgs e)
        {
            var sugerencia = AppReferences.GetReferencia("sugerencia") as Sugerencia;

            Transferencia transferencia = new Transferencia()
            {
                IdSugerencia = sugerencia.IdSugerencia,
                IdCentroDirigido = Centros[ddl_Centro.SelectedItemPosition].IdCentro,
                IdSectorDirigido = Sectores[ddl_Sector.SelectedItemPosition].IdSector
            };

            Recargar(SIS_CALRENO.SendTransferencia(transferencia));
        }

        /// <summary>
        /// Muestra el error o vuelve a cargar la sugerencia y sus comentarios
        /// </summary>
        protected void Recargar(string respuesta)
        {
            // A failure shows the reply itself and leaves the stored suggestion and the fragment
            // as they were.
            if (!respuesta.ToUpper().Contains("OK"))
            {
                Toast.MakeText(this, respuesta, ToastLength.Long).Show();
                return;
            }

            var sugerencia = AppReferences.GetReferencia("sugerencia") as Sugerencia;
            // Searches both the open and the closed lists, two web calls, because the action may
            // have changed the state. For example, closing moves the suggestion to CERRADA. The
            // first match by id wins.
            var actual = new[] { "ABIERTA", "CERRADA" }.SelectMany(SIS_CALRENO.GetSugerenciasWeB)
                .Where(w => w.IdSugerencia == sugerencia.IdSugerencia).FirstOrDefault();
            // If the suggestion is in neither list, the previously stored object stays in place.
            if (actual != null)
            {
                AppReferences.SetReferencia("sugerencia", actual);
            }

            // Calls the fragment's OnResume directly so it reloads now, without waiting for a
            // lifecycle resume.
            fragment.OnResume();
        }
    }
}
