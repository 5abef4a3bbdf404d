/*
 * Tests the new-suggestion screen: its field checks, attaching up to four pictures from the camera
 * or the gallery, and the background upload of those pictures. AbrirNueva logs in a new user with
 * the given sector, waits for masters and for any running upload to end, then opens the screen
 * from the menu; Registrar fills in the text fields and submits. After submitting, each picture
 * becomes a SugerenciaAdjunto row in the local database, and ServicioEnviarRespuesta removes rows
 * as their uploads succeed. Encolados reads that queue for one suggestion, and IdDe finds the id
 * the server gave by its subject.
 */
using System.Linq;
using Android.App;
using Mobile.SIS.Droid.Entidades.Seguimientos;
using Mobile.SIS.Droid.ORM;
using Mobile.SIS.Droid.Servicio;
using Xunit;

namespace Mobile.SIS.Droid.Tests
{
    // A new suggestion with pictures, and their upload in the background.
    public class NuevaSugerenciaTests : Prueba
    {
        static string AbrirNueva(int idSector = 1)
        {
            Ingresar(NuevoUsuario(1, 1, idSector));
            EsperarMaestros(1, idSector);
            // The upload service has to be stopped first, so that seeing it running after the
            // submit proves the submit started it.
            Esperar(() => !Device.Services.ContainsKey(typeof(ServicioEnviarRespuesta)));
            return Run("menu action_nueva");
        }

        static string Registrar(string asunto)
        {
            // The toast and the list come back in the same screen as the click, so the submit does
            // not wait for the uploads.
            var pantalla = Run("type txt_AsuntoEdt " + asunto, "type txt_Comentario Texto con fotos", "click btn_Registrar");
            Assert.Contains("toast: Enviando Adjuntos, Puede continuar trabajando...", pantalla);
            Assert.Contains("[SugerenciasActivity]", pantalla);
            return pantalla;
        }

        [Fact]
        public void Nueva_ConFotoDeCamaraYDeGaleria_SeEnviaYEncolaLasFotos()
        {
            // Sector 2 is Mantenimiento, and it comes preselected in ddl_Sector as the user's own
            // sector.
            var pantalla = AbrirNueva(2);
            Assert.Contains("[SugerenciasNewActivity] Nuevo Registro", pantalla);
            Assert.Contains("lbl_Entidad TextView \"Municipalidad de San Martín\"", pantalla);
            Assert.Contains("lbl_Sector TextView \"Mantenimiento\"", pantalla);
            Assert.Contains("ddl_Centro Spinner [*Centro Norte* | Centro Sur]", pantalla);
            Assert.Contains("ddl_Sector Spinner [Administración | *Mantenimiento*]", pantalla);
            Assert.Contains("ddl_Categorias Spinner [*Sugerencia* | Reclamo | Felicitación]", pantalla);
            Assert.Contains("imagen1 ImageView hidden", pantalla);

            Assert.Contains("camera open", Run("menu action_camera"));
            pantalla = Run("camera " + Imagen("grande.png", 2048, 1536));
            // A 2048x1536 camera picture is shown scaled down to 107x80, keeping roughly its 4:3
            // ratio, while the 100x50 gallery picture keeps its size.
            Assert.Contains("imagen1 ImageView 107x80", pantalla);
            Assert.Contains("gallery open", Run("menu action_adjunto"));
            pantalla = Run("pick " + Imagen("galeria.png", 100, 50));
            Assert.Contains("imagen2 ImageView 100x50", pantalla);

            Registrar("Con dos fotos");
            int id = IdDe("Con dos fotos");
            var cola = Encolados(id).OrderBy(a => a.Posicion).ToList();
            int idDet = Servidor.Sugerencias.Single(s => s.IdSugerencia == id).Comentarios[0].IdSugerenciaDet;
            // Both rows carry the suggestion id and the id of its first comment, with positions 0
            // and 1 in the order the pictures were taken.
            Assert.Equal(new[] { (id, idDet, 0), (id, idDet, 1) }, cola.Select(a => (a.IdSugerencia, a.IdSugerenciaDet, a.Posicion)));
            // The camera picture is queued as a .jpg path, while the gallery picture keeps the
            // path of the file that was picked.
            Assert.EndsWith(".jpg", cola[0].PathFile);
            Assert.EndsWith("galeria.png", cola[1].PathFile);
            Assert.True(Device.Services.ContainsKey(typeof(ServicioEnviarRespuesta)));
            // Up to 20 seconds for the service to upload both and empty this suggestion's queue.
            Esperar(() => Encolados(id).Count == 0, 20);
        }

        static System.Collections.Generic.List<SugerenciaAdjunto> Encolados(int idSugerencia)
            => DBRepository.GetInstance.Table<SugerenciaAdjunto>().Where(a => a.IdSugerencia == idSugerencia).ToList();

        static int IdDe(string asunto)
        {
            // Read under the same lock the tests hold to pause the server.
            lock (Servidor.Cerrojo) return Servidor.Sugerencias.Single(s => s.Asunto == asunto).IdSugerencia;
        }

        [Fact]
        public void Nueva_PideAsuntoYTextoDeHasta30Caracteres_YConfirmaAlSalirConTexto()
        {
            AbrirNueva();
            // A subject without text is refused.
            Assert.Contains("toast: El asunto y el texto del registro son campos obligatorios.", Run("type txt_AsuntoEdt Solo asunto", "click btn_Registrar"));
            var pantalla = Run("type txt_AsuntoEdt " + new string('a', 31), "type txt_Comentario Texto", "click btn_Registrar");
            // 31 characters is one past the 30 allowed, and the screen stays open.
            Assert.Contains("toast: El asunto solo puede tener un máximo de 30 caracteres.\n[SugerenciasNewActivity]", pantalla);

            pantalla = Run("back");
            // Leaving with text typed asks for confirmation first.
            Assert.Contains("dialog: Cancelar Nuevo Registro", pantalla);
            Assert.Contains("[SugerenciasActivity]", Run("dialog yes"));
            Device.CameraApp = false;
            Assert.Contains("lbl_Sector TextView \"Administración\"", Run("menu action_nueva"));
            // With nothing typed, back leaves at once without a dialog.
            Assert.Contains("[SugerenciasActivity]", Run("back"));
        }

        [Fact]
        public void Nueva_AdmiteCuatroFotos_YCancelarDescartaLaPendiente()
        {
            AbrirNueva();
            // Cancelling the camera leaves no camera open.
            Assert.DoesNotContain("camera open", Run("menu action_camera", "cancel"));
            var foto = Imagen("foto.png", 40, 30);
            var pantalla = "";
            // The same file is picked four times, filling imagen1 to imagen4.
            for (int i = 0; i < 4; i++) pantalla = Run("menu action_adjunto", "pick " + foto);
            Assert.Contains("imagen4 ImageView 40x30", pantalla);

            pantalla = Run("menu action_camera");
            // A fifth picture is refused before the camera is launched.
            Assert.Contains("toast: Solo puede adjuntar 4 imagenes.", pantalla);
            Assert.DoesNotContain("camera open", pantalla);
        }

        [Fact]
        public void EnvioDeAdjuntos_SubeLasFotosEncoladas_YSeVenEnElComentario()
        {
            AbrirNueva();
            Run("menu action_adjunto", "pick " + Imagen("subida.png", 64, 48));
            Registrar("Con foto subida");
            int id = IdDe("Con foto subida");

            Esperar(() => Encolados(id).Count == 0, 20);
            lock (Servidor.Cerrojo)
            {
                var adjunto = Servidor.Sugerencias.Single(s => s.IdSugerencia == id).Comentarios[0].Adjuntos.Single();
                // The server gets the name and extension separately and all 33 bytes of the file.
                Assert.Equal(("subida", "png", 33), (adjunto.Nombre, adjunto.Extension, adjunto.Datos.Length));
            }

            // Fila finds the suggestion's row in the open list, and tapping row 0 of the detail
            // opens the first comment's pictures.
            Run("tap list_Sugerencias " + Fila(Run("menu action_abiertas"), "Con foto subida"), "tap list_SugerenciasDetHome 0");
            // The uploaded picture is shown inline as base64 PNG data.
            Assert.Contains("[SugerenciaDetAdjuntoActivity]", Esperar("    0: <img src=\"data:image/png;base64,"));

            // One the server refuses stays queued, and the service ends
            Esperar(() => !Device.Services.ContainsKey(typeof(ServicioEnviarRespuesta)));
            // No suggestion on the server has id + 1000, so this row's upload is refused.
            DBRepository.GetInstance.Insert(new SugerenciaAdjunto(id + 1000, 1, Imagen("rechazada.png", 8, 8), 0));
            Application.Context.StartService(new Android.Content.Intent(Application.Context, typeof(ServicioEnviarRespuesta)));
            Esperar(() => !Device.Services.ContainsKey(typeof(ServicioEnviarRespuesta)));
            // The refused row is still in the queue after the service stops.
            Assert.Single(Encolados(id + 1000));
            // Empties the queue so the refused row does not run in later tests.
            DBRepository.GetInstance.Execute("DELETE FROM SugerenciaAdjunto");
        }
    }
}
