/*
 * Lists suggestions in one state, either open or closed, and reloads them each time the screen
 * resumes, so returning from the detail or new-suggestion screens shows fresh data. The menu
 * switches the state filter or opens other screens. A tap stores the chosen suggestion in
 * AppReferences under "sugerencia" before opening the detail screen, which reads it back from
 * there.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;

using Mobile.SIS.Droid.Referencias;
using Mobile.SIS.Droid.Entidades.Seguimientos;

namespace Mobile.SIS.Droid.Seguimientos
{
    [Activity(Label = "SIS - Dorlebex")]
    public class SugerenciasActivity : AppCompatActivity
    {
        Android.Support.V7.Widget.Toolbar toolbar;

        private ListView list_Sugerencias;
        private SugerenciasAdapter adapter;
        private List<Sugerencia> items;

        /// <summary>
        /// Only "ABIERTA" and "CERRADA" are ever assigned. The value is sent to the web call and
        /// also shown in the title.
        /// </summary>
        private string Estado = "ABIERTA";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Sugerencias);

            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            // The adapter starts on an empty list. Real data arrives in OnResume, which Android
            // calls after OnCreate.
            items = new List<Sugerencia>();
            list_Sugerencias = FindViewById<ListView>(Resource.Id.list_Sugerencias);
            adapter = new SugerenciasAdapter(this, items);
            list_Sugerencias.Adapter = adapter;

            list_Sugerencias.ItemClick += (sender, e) =>
            {
                // Taken from the adapter rather than from items, and stored before StartActivity
                // so the detail screen finds it when it starts.
                AppReferences.SetReferencia("sugerencia", adapter[e.Position]);
                StartActivity(new Intent(this, typeof(SugerenciasDetContentActivity)));
            };
        }

        protected override void OnResume()
        {
            base.OnResume();
            CargarSugerencias();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MenuSugerencias, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Resource.Id.action_abiertas || id == Resource.Id.action_cerradas)
            {
                // Both filter items share this branch, and only the chosen id decides the state
                // before reloading.
                Estado = id == Resource.Id.action_abiertas ? "ABIERTA" : "CERRADA";
                CargarSugerencias();
                return true;
            }
            else if (id == Resource.Id.action_nueva)
            {
                StartActivity(new Intent(this, typeof(SugerenciasNewActivity)));
                return true;
            }
            else if (id == Resource.Id.action_usuario)
            {
                StartActivity(new Intent(this, typeof(UsuarioActivity)));
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected void CargarSugerencias()
        {
            Title = "Sugerencias " + Estado;

            // Replaces the whole list and hands it to the adapter. Items and the adapter must stay
            // in step, because taps read from the adapter.
            items = SIS_CALRENO.GetSugerenciasWeB(Estado);
            adapter.UpdateItems(items);

            // An empty result keeps the list empty and only adds a short notice.
            if (items.Count == 0)
            {
                Toast.MakeText(this, "No hay sugerencias en estado " + Estado, ToastLength.Short).Show();
            }
        }
    }
}
