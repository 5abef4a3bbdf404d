/*
 * Shows the comments of one suggestion, one SugerenciasDetItem row each, with author name, date
 * and text; UpdateItems swaps in a new list and notifies the attached view so it rebuilds its
 * rows.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;

using Mobile.SIS.Droid.Entidades.Seguimientos;

namespace Mobile.SIS.Droid.Seguimientos
{
    public class SugerenciasDetAdapter : BaseAdapter<Sugerencia_Det>
    {
        Activity context;
        List<Sugerencia_Det> items;

        public SugerenciasDetAdapter(Activity context, List<Sugerencia_Det> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public void UpdateItems(List<Sugerencia_Det> items)
        {
            // The list must not be null, since Count and GetView index into it on the next redraw.
            this.items = items;
            NotifyDataSetChanged();
        }

        public override Sugerencia_Det this[int index] => items[index];

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // No row recycling: convertView is not reused, so every call inflates a new layout.
            View view = View.Inflate(context, Resource.Layout.SugerenciasDetItem, null);
            Sugerencia_Det item = items[position];

            view.FindViewById<TextView>(Resource.Id.lbl_Usuario).Text = item.NombreUsuario;
            view.FindViewById<TextView>(Resource.Id.lbl_Fecha).Text = item.FechaComentario;
            view.FindViewById<TextView>(Resource.Id.lbl_Comentario).Text = item.Comentario;
            return view;
        }

        public override int Count => items.Count;
    }
}
