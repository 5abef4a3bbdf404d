/*
 * Provides a form for creating a new record. It shows the signed-in user's name, entity, sector
 * and email, offers centre, sector and category pickers, and takes a subject and comment. Up to
 * four images can be attached from the camera or the gallery. Each pick first adds an AppFile
 * placeholder to Adjuntos and sets Accion. OnActivityResult then removes the placeholder on
 * cancel, or fills it in and shows a preview in the next free ImageView. Send posts the record
 * through SIS_CALRENO and reads the new ids from the reply. It then passes numbered
 * SugerenciaAdjunto items to SendUploadAdjunto and starts ServicioEnviarRespuesta. Back, Up and
 * Cancel all go through Dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System.IO;
using Newtonsoft.Json;

using Java.Lang;


using Mobile.SIS.Droid.Adapters;
using Mobile.SIS.Droid.Referencias;

using Mobile.SIS.Droid.Entidades.Seguimientos;
using Mobile.SIS.Droid.Entidades;

using Java.IO;
using Mobile.SIS.Droid.Servicio;
using Mobile.SIS.Droid.Base;

namespace Mobile.SIS.Droid.Seguimientos
{
    [Activity(Label = "SugerenciasNewActivity", ParentActivity = typeof(SugerenciasActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "Mobile.SIS.Droid.Seguimientos.SugerenciasActivity")]
    public class SugerenciasNewActivity : AppCompatActivity
    {
        Android.Support.V7.Widget.Toolbar toolbar;

        private TextView lbl_Nombre;
        private TextView lbl_Entidad;
        private TextView lbl_Sector;
        private TextView lbl_UsuarioEmail;

        private Spinner ddl_Sector;
        private Spinner ddl_Centro;
        private Spinner ddl_Categorias;

        private EditText txt_Asunto;
        private EditText txt_Comentario;

        private ProgressBar pgrs_Loading;

        Button btn_Registrar;
        Button btn_Cancelar;

        private List<Centro> Centros;
        private List<Sector> Sectores;
        private List<Categoria> Categorias;

        private ImageView imagen1, imagen2, imagen3, imagen4;
        LinearLayout layout_images;

        /// <summary>
        /// Only created when a camera app exists; TakeAPicture writes its photo files here.
        /// </summary>
        Java.IO.File _dir;

        /// <summary>
        /// Order matters: the count after a pick decides which of the four ImageViews shows it, and
        /// the index becomes the attachment's position when sending.
        /// </summary>
        private List<AppFile> Adjuntos = new List<AppFile>();
        /// <summary>
        /// Matches the four preview ImageViews; a fifth attachment would have no view to show it.
        /// </summary>
        int MaxFiles = 4;

        /// <summary>
        /// Holds "TomarFoto" or "SeleccionarFoto" while a pick is pending, so OnActivityResult
        /// knows where the image came from. An empty value means nothing is pending.
        /// </summary>
        string Accion = "";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Crearsugerencia);

            // The picture directory is created before the views are set up, and only when a camera
            // app exists.
            if (IsThereAnAppToTakePictures())
            {
                CreateDirectoryForPictures();
            }
            IncializarToolbar();
            Inicializar();
        }

        #region ADJUNTOS
        private void CreateDirectoryForPictures()
        {
            // Uses a "SISCamera" folder under the public Pictures directory; Mkdirs also creates
            // any missing parent folders.
            _dir = new Java.IO.File(
                Android.OS.Environment.GetExternalStoragePublicDirectory(
                    Android.OS.Environment.DirectoryPictures), "SISCamera");
            if (!_dir.Exists())
            {
                _dir.Mkdirs();
            }
        }

        private bool IsThereAnAppToTakePictures()
        {
            Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
            // Returns true as soon as at least one activity can handle the image-capture intent.
            IList<Android.Content.PM.ResolveInfo> availableActivities = PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            return availableActivities != null && availableActivities.Count > 0;
        }

        /// <summary>
        /// Has an event-handler signature but is called from the menu with null arguments. The
        /// placeholder is added before the camera starts, so the count includes pending picks. With
        /// 3 attached, a fourth pick is allowed and the count becomes 4, after which further picks
        /// are refused.
        /// </summary>
        private void TakeAPicture(object sender, EventArgs eventArgs)
        {
            if (Adjuntos.Count == MaxFiles)
            {
                Toast.MakeText(this, "Solo puede adjuntar " + MaxFiles + " imagenes.", ToastLength.Long).Show();
                return;
            }

            var file = new AppFile();
            Adjuntos.Add(file);

            Accion = "TomarFoto";

            Intent intent = new Intent(MediaStore.ActionImageCapture);
            // The file name is built from the current time down to the second.
            var fileX = new Java.IO.File(_dir, string.Format("SIS_{0}.jpg", DateTime.Now.ToString("yyyyMMddHHmmss")));
            // The camera writes the image into the file passed as ExtraOutput. OnActivityResult
            // therefore reads the uri and path from this placeholder, not from the result intent.
            file.uri = Android.Net.Uri.FromFile(fileX);
            file.FullPath = fileX.AbsolutePath;
            intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(fileX));
            // Both pick paths use request code 0; OnActivityResult tells them apart through
            // Accion.
            StartActivityForResult(intent, 0);
        }

        private void SeleccionarImagen()
        {
            if (Adjuntos.Count == MaxFiles)
            {
                Toast.MakeText(this, "Solo puede adjuntar " + MaxFiles + " imagenes.", ToastLength.Long).Show();
                return;
            }

            var file = new AppFile();
            Adjuntos.Add(file);

            Accion = "SeleccionarFoto";

            // Asks for any image through a chooser. The returned content uri is turned into a file
            // path later by GetPathToImage.
            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            StartActivityForResult(Intent.CreateChooser(intent, "Selecciona una imagen"), 0);
        }
		
		#endregion
		

        #region Metodos Locales

        protected void IncializarToolbar()
        {
            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            // The toolbar must be set as the support action bar before SupportActionBar can be
            // used below.
            SetSupportActionBar(toolbar);
            Title = "Nuevo Registro";
            
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        public override void OnBackPressed()
        {
            // The hardware back button gets the same confirmation as Cancel and the Up arrow.
            Dialog();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.MenuSugerenciasNew, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Resource.Id.action_adjunto)
            {
                SeleccionarImagen();
                return true;
            }
            else if (id == Resource.Id.action_camera)
            {
                // Passes nulls because TakeAPicture ignores its handler arguments.
                TakeAPicture(null, null);
                return true;
            }

            else if (id == Android.Resource.Id.Home)
            {
                Dialog();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        #endregion

        protected void Dialog()
        {
            // Confirmation is asked only when the subject or comment holds non-blank text. The
            // dialog has only a Yes button, so dismissing it keeps the form open with its
            // contents.
            if (txt_Asunto.Text.Trim() != "" || txt_Comentario.Text.Trim() != "")
            {
                new Android.Support.V7.App.AlertDialog.Builder(this)
                    .SetTitle("Cancelar Nuevo Registro")
                    .SetMessage("Se encuentra seguro de cancelar el ingreso del nuevo registro?")
                    .SetPositiveButton(Android.Resource.String.Yes, (senderAlert, args) =>
                    {
                        Finish();
                    })
                    .Show();
            }
            else
            {
                Finish();
            }
        }


        protected void Inicializar()
        {
            lbl_Nombre = FindViewById<TextView>(Resource.Id.lbl_Nombre);
            lbl_Entidad = FindViewById<TextView>(Resource.Id.lbl_Entidad);
            lbl_Sector = FindViewById<TextView>(Resource.Id.lbl_Sector);
            lbl_UsuarioEmail = FindViewById<TextView>(Resource.Id.lbl_UsuarioEmail);

            ddl_Sector = FindViewById<Spinner>(Resource.Id.ddl_Sector);
            ddl_Centro = FindViewById<Spinner>(Resource.Id.ddl_Centro);
            ddl_Categorias = FindViewById<Spinner>(Resource.Id.ddl_Categorias);

            txt_Asunto = FindViewById<EditText>(Resource.Id.txt_AsuntoEdt);
            txt_Comentario = FindViewById<EditText>(Resource.Id.txt_Comentario);

            btn_Registrar = FindViewById<Button>(Resource.Id.btn_Registrar);
            btn_Cancelar = FindViewById<Button>(Resource.Id.btn_Cancelar);

            pgrs_Loading = FindViewById<ProgressBar>(Resource.Id.pgrs_Loading);
            // Stays hidden until Send replaces the buttons with it.
            pgrs_Loading.Visibility = ViewStates.Invisible;

            btn_Registrar.Click += Btn_Registrar_Click;
            btn_Cancelar.Click += Btn_Cancelar_Click;

            CargarUI();


            layout_images = FindViewById<LinearLayout>(Resource.Id.layout_image);
            imagen1 = FindViewById<ImageView>(Resource.Id.imagen1);
            imagen2 = FindViewById<ImageView>(Resource.Id.imagen2);
            imagen3 = FindViewById<ImageView>(Resource.Id.imagen3);
            imagen4 = FindViewById<ImageView>(Resource.Id.imagen4);
            // All four previews start hidden; OnActivityResult reveals each one as its attachment
            // arrives.
            imagen1.Visibility = ViewStates.Invisible;
            imagen2.Visibility = ViewStates.Invisible;
            imagen3.Visibility = ViewStates.Invisible;
            imagen4.Visibility = ViewStates.Invisible;
        }

        protected void CargarUI()
        {
            var user = AppReferences.GetReferencia("usuario") as Usuario;

            // The entity and the sector are looked up locally first, with a web list as fallback.
            // One of the two lookups must succeed, or the Nombre/NombreSector reads below throw.
            var entidad = SIS_CALRENO.GetEntidad(user.IdEntidad);

            var sec = SIS_CALRENO.GetSectores().Where(w => w.IdSector == user.IdSector).FirstOrDefault();

            if (entidad == null)
            {
                entidad = SIS_CALRENO.GetEntidadesWeB().Where(w => w.IdEntidad == user.IdEntidad).FirstOrDefault();
            }

            if(sec == null)
            {
                sec = SIS_CALRENO.GetSectoresWeB(user.IdEntidad.ToString(), user.IdCentro.ToString()).Where(w => w.IdSector == user.IdSector).FirstOrDefault();
            }

            lbl_Nombre.Text = user.Nombre;
            lbl_Entidad.Text = entidad.Nombre;
            lbl_Sector.Text = sec.NombreSector;
            lbl_UsuarioEmail.Text = user.Email;


            // Kept in fields because Send indexes these lists by spinner position, so their order
            // must stay the same as each adapter's order.
            Centros = SIS_CALRENO.GetCentros(user.IdEntidad);
            Sectores = SIS_CALRENO.GetSectoresWeB(user.IdEntidad.ToString(), user.IdCentro.ToString());
            Categorias = SIS_CALRENO.GetCategoriasWeB();

            DDLCentrosAdapter centroAdapter = new DDLCentrosAdapter(this, Centros);
            DDLSectoresAdapter sectorAdapter = new DDLSectoresAdapter(this, Sectores);
            DDLCategoriasAdapter categoriaAdapter = new DDLCategoriasAdapter(this, Categorias);

            ddl_Centro.Adapter = centroAdapter;
            ddl_Sector.Adapter = sectorAdapter;
            ddl_Categorias.Adapter = categoriaAdapter;

            // Preselects the user's own centre and sector, using the adapter's GetPosition with
            // the id.
            int cenIndex = centroAdapter.GetPosition(user.IdCentro);
            ddl_Centro.SetSelection(cenIndex);

            int secIndex = sectorAdapter.GetPosition(user.IdSector);
            ddl_Sector.SetSelection(secIndex);

            // Preselects the first category whose upper-cased name contains "SUGERENCIA". If none
            // matches, categoria is null, the exception is swallowed and the spinner keeps its
            // default selection.
            try
            {
                var categoria = Categorias.Where(c => c.Nombre.ToUpper().Contains("SUGERENCIA")).FirstOrDefault();
                int catIndex = categoriaAdapter.GetPosition(categoria.IdCategoria);
                ddl_Categorias.SetSelection(catIndex);
            }
            catch { }
        }

        void Btn_Cancelar_Click(object sender, EventArgs e)
        {
            Dialog();
        }


        private void Send()
        {
            // A subject longer than 30 characters after trimming is rejected before any control is
            // disabled.
            if (txt_Asunto.Text.Trim().Length > 30)
            {
                Toast.MakeText(this, "El asunto solo puede tener un máximo de 30 caracteres.", ToastLength.Short).Show();
                return;
            }

            // Locks the inputs and swaps both buttons for the progress bar while the record is
            // sent.
            RunOnUiThread(() =>
            {
                ddl_Sector.Enabled = false;
                ddl_Centro.Enabled = false;
                txt_Asunto.Enabled = false;
                txt_Comentario.Enabled = false;

                pgrs_Loading.Visibility = ViewStates.Visible;
                btn_Registrar.Visibility = ViewStates.Invisible;
                btn_Cancelar.Visibility = ViewStates.Invisible;
            });

            var user = AppReferences.GetReferencia("usuario") as Usuario;

            // Each spinner position indexes the list that backs its adapter.
            var centro = Centros[ddl_Centro.SelectedItemPosition];
            var sector = Sectores[ddl_Sector.SelectedItemPosition];
            var categoria = Categorias[ddl_Categorias.SelectedItemPosition];

            // The sender's ids come from the signed-in user; the target sector, target centre and
            // category come from the spinners.
            Sugerencia_New sugerencia = new Sugerencia_New()
            {
                idUsuario = user.IdUsuario,
                idCentro = user.IdCentro,
                idEntidad = user.IdEntidad,
                idSectorUsuario = user.IdSector,

                idSectorDirigido = sector.IdSector,
                idCentroDirigido = centro.IdCentro,
                idCategoria = categoria.IdCategoria,
                Asunto = txt_Asunto.Text.Trim(),
                Comentario = txt_Comentario.Text.Trim()
            };
            var respuesta = SIS_CALRENO.SendSugerenciaNueva(sugerencia);

            // Example: a reply of OK:"15-27" splits on ':' to "15-27" (with quotes) and then on
            // '-' to two parts. After stripping quotes, idSugerencia is 15 and idSugerenciaDet is
            // 27. A reply with no '-' gives the same number for both.
            if (respuesta.Contains("OK"))
            {
                //Se cargan los adjuntos en fondo
                var id = respuesta.Split(':')[1].Trim().Split('-');
                var idSugerencia = Convert.ToInt32(id[0].Replace("\"", "").Trim());
                var idSugerenciaDet = Convert.ToInt32(id[id.Length - 1].Replace("\"", "").Trim());
                try
                {
                    List<SugerenciaAdjunto> adjuntos = new List<SugerenciaAdjunto>();

                    // Zero-based, following the order of Adjuntos.
                    int posicion = 0;
                    foreach (var adj in this.Adjuntos)
                    {
                        SugerenciaAdjunto attch = new SugerenciaAdjunto(idSugerencia, idSugerenciaDet, adj.FullPath, posicion);
                        posicion++;
                        adjuntos.Add(attch);
                    }

                    // After the attachments are handed over, the service is started and the toast
                    // tells the user the attachments are still being sent.
                    SIS_CALRENO.SendUploadAdjunto(adjuntos);
					
					Intent intent = new Intent(this, typeof(ServicioEnviarRespuesta));
					this.StartService(intent);
					
					Toast.MakeText(this, "Enviando Adjuntos, Puede continuar trabajando...", ToastLength.Long).Show();
					
                }
                catch (System.Exception ex)
                {
                    Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
                }

                // Closes the form after any "OK" reply, whether or not the attachment step failed.
                Finish();
            }
            else
            {
                // On any other reply, the reply text is shown and the inputs and buttons are
                // restored so the user can retry.
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, respuesta, ToastLength.Long).Show();

                    ddl_Sector.Enabled = true;
                    ddl_Centro.Enabled = true;
                    txt_Asunto.Enabled = true;
                    txt_Comentario.Enabled = true;

                    pgrs_Loading.Visibility = ViewStates.Invisible;
                    btn_Registrar.Visibility = ViewStates.Visible;
                    btn_Cancelar.Visibility = ViewStates.Visible;
                });
            }
        }


        void Btn_Registrar_Click(object sender, EventArgs e)
        {
            // Both fields are required after trimming; Send is only reached when both are
            // non-blank.
            if (txt_Asunto.Text.Trim() != "" && txt_Comentario.Text.Trim() != "")
            {
                Send();
            }
            else
            {
                Toast.MakeText(this, "El asunto y el texto del registro son campos obligatorios.", ToastLength.Long).Show();
            }
        }

        #region ADJUNTO

        /// <summary>
        /// Resolves a gallery uri in two queries. The first reads column 0 of the uri's row and
        /// keeps the text after the last ':' as an id, so "image:42" gives "42". The second looks
        /// up that _ID in MediaStore's external images and returns its Data column, or null if that
        /// query returns no cursor.
        /// </summary>
        private string GetPathToImage(Android.Net.Uri uri)
        {
            string doc_id = "";
            using (var c1 = ContentResolver.Query(uri, null, null, null, null))
            {
                c1.MoveToFirst();
                string document_id = c1.GetString(0);
                doc_id = document_id.Substring(document_id.LastIndexOf(":") + 1);
            }

            string path = null;

            string selection = Android.Provider.MediaStore.Images.Media.InterfaceConsts.Id + " =? ";
            using (var cursor = ContentResolver.Query(Android.Provider.MediaStore.Images.Media.ExternalContentUri, null, selection, new string[] { doc_id }, null))
            {
                if (cursor == null) return path;
                var columnIndex = cursor.GetColumnIndexOrThrow(Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data);
                cursor.MoveToFirst();
                path = cursor.GetString(columnIndex);
            }
            return path;
        }


        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled pick removes the placeholder added before launching, so the count again
            // equals the number of previews shown.
            if (resultCode == Result.Canceled)
            {
                var file = Adjuntos.Last();
                Adjuntos.Remove(file);
                return;
            }
            else if (resultCode == Result.Ok)
            {
                // An OK result with no pending pick is ignored.
                if (this.Accion != "")
                {
                    int ScaleWidth = 1024;
                    int ScaleHeight = 768;

                    var file = Adjuntos.Last();
                    // The count includes the new placeholder, so it runs from 1 to 4 and picks the
                    // matching preview view.
                    int size = Adjuntos.Count();

                    Intent mediaScanIntent = new Intent("android.intent.action.MEDIA_SCANNER_SCAN_FILE");
                    Android.Net.Uri currentUri = null;

                    // A gallery pick fills the placeholder from the returned uri. A camera pick
                    // already has its uri and path and only broadcasts a media scan so the new
                    // photo becomes visible to other apps.
                    if (this.Accion == "SeleccionarFoto")
                    {
                        currentUri = data.Data;
                        file.uri = currentUri;
                        file.FullPath = GetPathToImage(currentUri);
                    }
                    else if (this.Accion == "TomarFoto")
                    {
                        currentUri = file.uri;
                        mediaScanIntent.SetData(currentUri);
                        SendBroadcast(mediaScanIntent);
                    }

                    // Calls BitmapHelpers.ScaledBitmap with the attachment's path and a 1024 by
                    // 768 size before the preview is loaded.
                    BitmapHelpers.ScaledBitmap(file.FullPath, ScaleWidth, ScaleHeight);

                    // En base al adjunto que se obtuvo cambia el image view donde se muestra el image
                    ImageView imagen = imagen1;

                    if (size == 1)
                    {
                        imagen = imagen1;
                    }
                    else if (size == 2)
                    {
                        imagen = imagen2;
                    }
                    else if (size == 3)
                    {
                        imagen = imagen3;
                    }
                    else if (size == 4)
                    {
                        imagen = imagen4;
                    }
                    // The view's width is used for both dimensions, so the preview is loaded
                    // against a square target.
                    int height = imagen.Width;
                    int width = imagen.Width;

                    Bitmap bitmap = BitmapHelpers.LoadAndResizeBitmap(file.FullPath, width, height);
                    imagen.SetImageBitmap(bitmap);
                    imagen.Visibility = ViewStates.Visible;
                                       
                    // Cleared so a later OK result without a new pick is skipped.
                    Accion = "";
                    bitmap = null;

                    // Forces a collection once the local reference is dropped; the ImageView still
                    // holds the bitmap it displays.
                    GC.Collect();
                }



            }
        }
        #endregion ADJUNTO
    }
}
