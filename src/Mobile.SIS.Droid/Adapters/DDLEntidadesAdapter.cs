/*
 * Shows a list of Entidad items in a dropdown, one text row per item with its Nombre. Callers
 * replace the list through UpdateItems, which makes the bound view redraw.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Mobile.SIS.Droid.Entidades;

namespace Mobile.SIS.Droid.Adapters
{
    public class DDLEntidadesAdapter : BaseAdapter<Entidad>
    {
        Activity context;
        List<Entidad> items;

        public DDLEntidadesAdapter(Activity context, List<Entidad> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Keeps the caller's list reference; NotifyDataSetChanged makes the bound view re-read
        /// Count and rows.
        /// </summary>
        public void UpdateItems(List<Entidad> items)
        {
            this.items = items;
            NotifyDataSetChanged();
        }

        public override Entidad this[int index] => this.items[index];

        /// <summary>
        /// Ids are just positions, so they shift whenever the list is replaced.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new row is inflated on each call, whatever convertView holds.
            View view = View.Inflate(context, Resource.Layout.ddlsectores, null);
            Entidad item = items[position];
            view.FindViewById<TextView>(Resource.Id.ddlsectores_nombre).Text = item.Nombre;
            return view;
        }

        public override int Count => items.Count;
    }
}
