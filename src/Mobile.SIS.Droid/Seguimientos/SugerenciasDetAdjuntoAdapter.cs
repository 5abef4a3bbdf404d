/*
 * Feeds a ListView with strings, each rendered as HTML in its own WebView row. The activity
 * replaces the whole list through UpdateItems, which swaps the stored reference and asks the
 * ListView to redraw.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Mobile.SIS.Droid.Referencias;
using Android.Support.V4.App;

using Android.Graphics;
using Android.Support.V7.Widget;

namespace Mobile.SIS.Droid.Seguimientos
{
    [Activity(Label = "SugerenciasAdapter")]
    public class SugerenciasDetAdjuntoAdapter : BaseAdapter<string>
    {

        Activity context;
        List<string> items;



        public SugerenciasDetAdjuntoAdapter(Activity context, List<string> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }
        public void UpdateItems(List<string> items)
        {
            // Keeps the caller's list object itself, so Count and the indexer read whatever that
            // list holds.
            this.items = items;

            NotifyDataSetChanged();
        }
        public override string this[int index]
        {


            get
            {
                return items[index];
            }


        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so they change when the list is replaced.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {



            View view = View.Inflate(context, Resource.Layout.sugerenciaDetAdjunto, null);

       



            string item = items[position];


            WebView webconversacion = view.FindViewById<WebView>(Resource.Id.webConversacion);

            // The item string is loaded as page content with MIME type text/html, so any markup in
            // it is rendered rather than shown as text.
            webconversacion.LoadData(item, "text/html", null);






            return view;
        }

        public override int Count
        {
            get { 
                return items.Count;
            }
        }



    }
}
