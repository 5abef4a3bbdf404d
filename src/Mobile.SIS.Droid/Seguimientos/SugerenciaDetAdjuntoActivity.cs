/*
 * Shows the attachments of the suggestion detail stored under the "sugerenciaDet" reference, one
 * list row per HTML string fetched from the web service. OnCreate binds an empty list to a
 * SugerenciasDetAdjuntoAdapter. Each OnResume starts a background thread that fetches the items
 * and passes them to the adapter through RunOnUiThread.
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
using Android.Support.V7.App;
using Android.Support.V7.Widget;

using Mobile.SIS.Droid.Referencias;
using Mobile.SIS.Droid.WebReference;
using Mobile.SIS.Droid.Entidades.Seguimientos;

namespace Mobile.SIS.Droid.Seguimientos
{
    [Activity(Label = "SugerenciaDetAdjuntoActivity"
         , ParentActivity = typeof(SugerenciasDetContentActivity))]

    [MetaData("android.support.PARENT_ACTIVITY", Value = "Mobile.SIS.Droid.Seguimientos.SugerenciasDetContentActivity")]
    public class SugerenciaDetAdjuntoActivity : AppCompatActivity
    {
        private Android.Support.V7.Widget.Toolbar toolbar;

        private ListView list;
        private SugerenciasDetAdjuntoAdapter adapter;

        private List<string> items;

        private string IdSugerencia;
        private string IdSugerenciaDet;


       
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.sugerenciaDetAdjuntoLayout);

            IncializarToolbar();

            items = new List<string>();




            list = FindViewById<ListView>(Resource.Id.list_cmtdgv_opciones);

            adapter = new SugerenciasDetAdjuntoAdapter(this, items);

            list.Adapter = adapter;



        }
        protected void IncializarToolbar()
        {
            // initialize our toolBar
            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolBar);
            // set our toolBar into activity
            SetSupportActionBar(toolbar);
            // set the home item int he toolBar -- User icon etc
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            var sugerencia = AppReferences.GetReferencia("sugerencia");

            Title = "Ver Adjuntos";
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The fetch runs on its own thread because it waits on the network. It repeats on
            // every resume, so coming back to the screen reloads the list.
            new Thread(CargarAdjuntos).Start();
        }


        protected void CargarAdjuntos()
        {





            // Relies on a Sugerencia_Det having been stored under this key before this screen is
            // shown.
            var sugerenciaDet = AppReferences.GetReferencia("sugerenciaDet") as Sugerencia_Det;

            IdSugerencia = sugerenciaDet.IdSugerencia.ToString();
            IdSugerenciaDet = sugerenciaDet.IdSugerenciaDet.ToString();





            // Clearing first makes the old rows disappear while the new fetch runs, and they stay
            // cleared if the fetch comes back empty.
            RunOnUiThread(() => adapter.UpdateItems(new List<string>()));
            items = SIS_CALRENO.GetSugerenciasDetAdjWeB(IdSugerencia, IdSugerenciaDet);
            if (items.Count() == 0)
            {
                // A toast has to be shown from the UI thread. The return leaves the cleared list
                // on screen.
                RunOnUiThread(() => Toast.MakeText(this, "No hay comentarios en el registro ", ToastLength.Short).Show());
                return;
            }






            // The adapter is updated only on the UI thread because NotifyDataSetChanged refreshes
            // the ListView.
            RunOnUiThread(() => adapter.UpdateItems(items));
        }

    }




}
