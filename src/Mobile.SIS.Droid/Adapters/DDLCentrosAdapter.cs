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
    /// <summary>
    /// Clase para adapter de DDL Centros
    /// </summary>
    public class DDLCentrosAdapter : BaseAdapter<Centro>
    {
        Activity context;
        List<Centro> items;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context">Actividad actual</param>
        /// <param name="items">Listado a cargar</param>
        public DDLCentrosAdapter(Activity context, List<Centro> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Actualiza el listado
        /// </summary>
        /// <param name="items">Nuevo listado</param>
        public void UpdateItems(List<Centro> items)
        {
            this.items = items;
            // Without this notification the dropdown keeps drawing rows from the previous list.
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Obtiene la posición del centro
        /// </summary>
        /// <param name="idCentro">ID del centro</param>
        public int GetPosition(int idCentro)
        {
            // Linear search that returns the index of the first centro with this IdCentro, so with
            // duplicates the earlier one wins.
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].IdCentro == idCentro)
                {
                    return i;
                }
            }
            // Reached when the list is empty or no centro matches, and -1 is never a valid
            // position.
            return -1;
        }

        public override Centro this[int index] => this.items[index];

        /// <summary>
        /// The id is the row position, not IdCentro, so it shifts when UpdateItems replaces the
        /// list.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = View.Inflate(context, Resource.Layout.ddlentidades, null);
            Centro item = items[position];
            view.FindViewById<TextView>(Resource.Id.ddlentidades_nombre).Text = item.Nombre;
            return view;
        }

        public override int Count => items.Count;
    }
}
