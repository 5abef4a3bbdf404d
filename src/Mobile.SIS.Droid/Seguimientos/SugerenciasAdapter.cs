/*
 * Shows a list of Sugerencia summaries, one SugerenciasItem row each, with id and subject, creator
 * name and email, creation date and state. UpdateItems replaces the whole list and calls
 * NotifyDataSetChanged, which makes the attached view ask Count and GetView again.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;

using Mobile.SIS.Droid.Entidades.Seguimientos;

namespace Mobile.SIS.Droid.Seguimientos
{
    public class SugerenciasAdapter : BaseAdapter<Sugerencia>
    {
        Activity context;
        List<Sugerencia> items;

        public SugerenciasAdapter(Activity context, List<Sugerencia> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public void UpdateItems(List<Sugerencia> items)
        {
            // Count reads items.Count, so passing null here makes the next refresh throw.
            this.items = items;
            NotifyDataSetChanged();
        }

        public override Sugerencia this[int index] => items[index];

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = View.Inflate(context, Resource.Layout.SugerenciasItem, null);
            Sugerencia item = items[position];

            // Example: id 12 with subject "Luz" shows "12 | Luz"; string concatenation turns a
            // null subject or name into empty text rather than failing.
            view.FindViewById<TextView>(Resource.Id.lbl_AsuntoInt).Text = item.IdSugerencia.ToString() + " | " + item.Asunto;
            view.FindViewById<TextView>(Resource.Id.lbl_UsuarioEmail).Text = item.NombreUsuario + " - " + item.EmailUsuario;
            view.FindViewById<TextView>(Resource.Id.lbl_Fecha).Text = item.FechaCreacion;
            view.FindViewById<TextView>(Resource.Id.lbl_Estado).Text = item.Estado;
            return view;
        }

        public override int Count => items.Count;
    }
}
