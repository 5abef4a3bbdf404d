/*
 * Shows one record taken from AppReferences under "sugerencia": its header fields, plus a list of
 * its detail entries. OnCreateView inflates the layout and binds the ListView to an adapter over
 * an empty list. OnResume calls CargarSugerencias, so the header and the rows are reloaded each
 * time the fragment comes back to the foreground, including after returning from the attachment
 * screen. Tapping a row hands that entry to AppReferences under "sugerenciaDet" and then opens
 * SugerenciaDetAdjuntoActivity.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

using Mobile.SIS.Droid.Adapters;
using Mobile.SIS.Droid.Referencias;

using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.Entidades.Seguimientos;


namespace Mobile.SIS.Droid.Seguimientos
{
	public class SugerenciasDetFragment : Android.Support.V4.App.Fragment
	{
		View view;

		ListView list_SugerenciasDet;
		SugerenciasDetAdapter adapter;
		List<Sugerencia_Det> items;

		public SugerenciasDetFragment()
		{

		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			view = inflater.Inflate(Resource.Layout.SugerenciasDetNew, container, false);

			items = new List<Sugerencia_Det>();

			list_SugerenciasDet = view.FindViewById<ListView>(Resource.Id.list_SugerenciasDetHome);
			// The adapter starts with an empty list. Rows only arrive later, when
			// CargarSugerencias calls UpdateItems.
			adapter = new SugerenciasDetAdapter(this.Activity, items);
			
			list_SugerenciasDet.Adapter = adapter;

			list_SugerenciasDet.ItemClick += (sender, e) =>
			{
				verDetalle(e.Position);
			};

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();
			// This runs after OnCreateView, so the fragment's View, which CargarSugerencias
			// searches for its labels, already exists.
			CargarSugerencias();
		}
		
		protected void verDetalle(int position)
		{
			// The position comes from ItemClick and indexes the adapter's current rows. The entry
			// is stored under "sugerenciaDet" before the activity starts, so it is there when the
			// new screen opens.
			var sugerencia = adapter[position];
			AppReferences.SetReferencia("sugerenciaDet", sugerencia);
			Intent myIntent = new Intent(Context, typeof(SugerenciaDetAdjuntoActivity));
			StartActivity(myIntent);
		}


		protected void CargarSugerencias()
		{
			// The key must hold a Sugerencia. If it holds anything else, the as-cast yields null
			// and the first member access below throws.
			var sugerencia = AppReferences.GetReferencia("sugerencia") as Sugerencia;

			var lbl_AsuntoInt = View.FindViewById<TextView>(Resource.Id.lbl_AsuntoInt);
			var lbl_Usuario = View.FindViewById<TextView>(Resource.Id.lbl_UsuarioEmail);
			var lbl_Respuestas = View.FindViewById<TextView>(Resource.Id.lbl_Respuestas);
			var lbl_Fecha = View.FindViewById<TextView>(Resource.Id.lbl_Fecha);
			var lbl_Hora = View.FindViewById<TextView>(Resource.Id.lbl_Hora);
			var lbl_Estado = View.FindViewById<TextView>(Resource.Id.lbl_Estado);

			var lbl_Sector = View.FindViewById<TextView>(Resource.Id.lbl_Sector);
			var lbl_Alerta = View.FindViewById<TextView>(Resource.Id.lbl_Alerta);
			var lbl_Categoria = View.FindViewById<TextView>(Resource.Id.lbl_Categoria);


			var fecha = sugerencia.GetFechaCreacionFormato();

			lbl_AsuntoInt.Text = sugerencia.IdSugerencia.ToString() + " | " + sugerencia.Asunto;
			lbl_Usuario.Text = sugerencia.NombreUsuario + " - " + sugerencia.EmailUsuario;
			lbl_Respuestas.Text = sugerencia.Respuestas.ToString() + " Comentarios";
			// Date and time share one value. They are split into day/month/year and a 24-hour
			// hour:minute label.
			lbl_Fecha.Text = fecha.ToString("dd/MM/yyyy");
			lbl_Hora.Text = fecha.ToString("HH:mm");
			lbl_Estado.Text = sugerencia.Estado;
			lbl_Sector.Text = sugerencia.SectorDirigido;
			lbl_Alerta.Text = sugerencia.GetAlerta();
			lbl_Categoria.Text = sugerencia.Categoria;



			// Empty alert text hides the label but keeps its space. Text containing "Cierre" gets
			// a red background and text containing "Aprobación" gets an orange one. Any other
			// non-empty text leaves visibility and background unchanged.
			if (lbl_Alerta.Text == "")
			{
				lbl_Alerta.Visibility = ViewStates.Invisible;
			}
			else if (lbl_Alerta.Text.Contains("Cierre"))
			{
				lbl_Alerta.Visibility = ViewStates.Visible;
				lbl_Alerta.SetBackgroundColor(Android.Graphics.Color.Rgb(237, 85, 101));
			}
			else if (lbl_Alerta.Text.Contains("Aprobación"))
			{
				lbl_Alerta.Visibility = ViewStates.Visible;
				lbl_Alerta.SetBackgroundColor(Android.Graphics.Color.Rgb(248, 172, 89));
			}

			items.Clear();

			// The field is replaced by the list returned from the web call. The adapter only sees
			// it through UpdateItems.
			items = SIS_CALRENO.GetSugerenciasDetWeB(sugerencia.IdSugerencia.ToString());

			// When there are no entries, a toast is shown and the method returns, so the adapter
			// keeps whatever rows it displayed before.
			if (items.Count() == 0)
			{
				Toast.MakeText(Activity, "No hay comentarios en el registro ", ToastLength.Short).Show();
				return;
			}	
			else
			{	
				adapter.UpdateItems(items);	
			}
		}
	}
}
