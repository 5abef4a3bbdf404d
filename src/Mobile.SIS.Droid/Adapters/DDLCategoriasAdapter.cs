/*
 * Turns a list of Categoria records into adapter rows: each row is inflated from the ddlsectores
 * layout with the category's Nombre, the row position doubles as the item id, and GetPosition maps
 * a category id back to its row index.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

using Mobile.SIS.Droid.Entidades;

namespace Mobile.SIS.Droid.Adapters
{
    /// <summary>
    /// Clase para adapter de DDL Categorias
    /// </summary>
    public class DDLCategoriasAdapter : BaseAdapter<Categoria>
    {
        Activity context;
        List<Categoria> items;

        public DDLCategoriasAdapter(Activity context, List<Categoria> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Obtiene la posición de la categoria
        /// </summary>
        /// <param name="idCategoria">ID de la categoria</param>
        public int GetPosition(int idCategoria)
        {
            // FindIndex returns the first matching row, so with duplicate ids the earliest one
            // wins; it returns -1 when no category has that id.
            return items.FindIndex(w => w.IdCategoria == idCategoria);
        }

        public override Categoria this[int index] => this.items[index];

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new view is inflated on every call and convertView is not reused, so each row
            // shown costs one inflation.
            View view = View.Inflate(context, Resource.Layout.ddlsectores, null);
            view.FindViewById<TextView>(Resource.Id.ddlsectores_nombre).Text = items[position].Nombre;
            return view;
        }

        public override int Count => items.Count;
    }
}
