/*
 * Turns a list of Sector records into adapter rows showing NombreSector in the ddlsectores layout;
 * the row position is the item id, and GetPosition finds the row of a given sector id.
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
    /// Clase para adapter de DDL Sectores
    /// </summary>
    public class DDLSectoresAdapter : BaseAdapter<Sector>
    {
        Activity context;
        /// <summary>
        /// The caller's list is kept by reference, so later changes to it show up in Count and
        /// GetView without a new adapter.
        /// </summary>
        List<Sector> items;

        public DDLSectoresAdapter(Activity context, List<Sector> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// Obtiene la posición del sector
        /// </summary>
        /// <param name="idSector">ID del sector</param>
        public int GetPosition(int idSector)
        {
            // Gives the first row whose IdSector matches, or -1 when none does; with duplicate ids
            // the earlier row wins.
            return items.FindIndex(w => w.IdSector == idSector);
        }

        public override Sector this[int index] => this.items[index];

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = View.Inflate(context, Resource.Layout.ddlsectores, null);
            view.FindViewById<TextView>(Resource.Id.ddlsectores_nombre).Text = items[position].NombreSector;
            return view;
        }

        public override int Count => items.Count;
    }
}
