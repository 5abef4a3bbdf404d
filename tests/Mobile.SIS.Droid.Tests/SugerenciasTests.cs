/*
 * Drives the app's suggestion screens through text commands and checks the rendered screen text
 * against an in-memory server. Each test logs users in with Ingresar, creates suggestions with
 * Crear, and reads or changes them through both the UI (Run with menu, tap, type, click, dialog)
 * and direct SIS_CALRENO calls. Abrir is shared by most tests to reach the detail screen. Lists
 * and comments are expected newest first, and transfer and close leave a coloured alert on the
 * detail.
 */
using System;
using System.Linq;
using Android.App;
using Mobile.SIS.Droid.CALRENO;
using Mobile.SIS.Droid.Entidades.Seguimientos;
using Mobile.SIS.Droid.Referencias;
using Mobile.SIS.Droid.Seguimientos;
using Xunit;

namespace Mobile.SIS.Droid.Tests
{
    // The list by estado, the detail, attachments, comment, transfer and close.
    public class SugerenciasTests : Prueba
    {
        /// <summary>
        /// Opens the ABIERTA list and taps the row that Fila finds for the asunto, returning the
        /// detail screen; the logged-in user must see that asunto in the list.
        /// </summary>
        static string Abrir(string asunto)
        {
            var pantalla = Run("menu action_abiertas");
            return Run("tap list_Sugerencias " + Fila(pantalla, asunto));
        }

        [Fact]
        public void Lista_MuestraLasDelSectorPorEstado_YSuMenuAbreLasPantallas()
        {
            // The suggestion is created toward the sector given by Crear's last two arguments,
            // which the second user's last two arguments match and the third user's do not.
            var creador = NuevoUsuario(1, 2, 3);
            var sector = NuevoUsuario(1, 2, 4);
            var vacio = NuevoUsuario(2, 4, 8);
            Ingresar(creador);
            int id = Crear("Para otro sector", 2, 4);

            // The creator still sees the suggestion in its own open list even though it targets
            // another sector.
            Assert.Contains(": " + id + " | Para otro sector | Nombre " + creador + " - " + creador + "@sis.test", Run("menu action_abiertas"));
            var pantalla = Ingresar(sector);
            Assert.Contains("[SugerenciasActivity] Sugerencias ABIERTA", pantalla);
            Assert.Contains(": " + id + " | Para otro sector", pantalla);

            pantalla = Run("menu action_cerradas");
            Assert.Contains("toast: No hay sugerencias en estado CERRADA\n[SugerenciasActivity] Sugerencias CERRADA", pantalla);
            Assert.DoesNotContain("Para otro sector", pantalla);
            Assert.Contains("[SugerenciasNewActivity]", Run("menu action_nueva"));
            // Run takes several commands in order; back returns from the new-suggestion screen
            // before opening the user menu.
            Assert.Contains("[UsuarioActivity]", Run("back", "menu action_usuario"));

            pantalla = Run("back", "menu action_abiertas");
            Assert.Contains("[SugerenciasActivity] Sugerencias ABIERTA", pantalla);
            pantalla = Run("tap list_Sugerencias " + Fila(pantalla, "Para otro sector"));
            Assert.Contains("[SugerenciasDetContentActivity]", pantalla);
            // Tapping a row stores the chosen Sugerencia as the "sugerencia" reference, which the
            // detail screen reads.
            Assert.Equal(id, ((Sugerencia)AppReferences.GetReferencia("sugerencia")).IdSugerencia);

            // A user with nothing in its sector gets the empty-list toast right at login.
            pantalla = Ingresar(vacio);
            Assert.Contains("toast: No hay sugerencias en estado ABIERTA", pantalla);
        }

        [Fact]
        public void Lista_YComentarios_VanDelMasNuevoAlMasViejoPorFecha()
        {
            Ingresar(NuevoUsuario(1, 1, 1));
            int vieja = Crear("Creada primero", 1, 1), nueva = Crear("Creada despues", 1, 1);
            // The server lists are edited under the server's lock.
            lock (Servidor.Cerrojo)
            {
                // Worked example: nueva is backdated a day, so vieja is now the newer one and must
                // come first; vieja's first comment is moved a day ahead, so it must precede
                // today's comment.
                Servidor.Sugerencias.Single(s => s.IdSugerencia == nueva).FechaCreacion = DateTime.Now.AddDays(-1);
                Servidor.Sugerencias.Single(s => s.IdSugerencia == vieja).Comentarios[0].Fecha = DateTime.Now.AddDays(1);
            }
            SIS_CALRENO.SendSugerenciaComentario(new Sugerencia_Det { IdSugerencia = vieja, Comentario = "Comentario de hoy" });

            var lista = SIS_CALRENO.GetSugerenciasWeB("ABIERTA");
            Assert.True(lista.FindIndex(s => s.IdSugerencia == vieja) < lista.FindIndex(s => s.IdSugerencia == nueva));
            Assert.Equal(new[] { "Texto de Creada primero", "Comentario de hoy" }, SIS_CALRENO.GetSugerenciasDetWeB(vieja.ToString()).Select(d => d.Comentario));
        }

        [Fact]
        public void Detalle_MuestraLaCabeceraYLosComentariosDelMasNuevo()
        {
            var creador = NuevoUsuario(1, 1, 1);
            var otro = NuevoUsuario(1, 1, 2);
            Ingresar(creador);
            int id = Crear("Con detalle", 1, 2);
            Ingresar(otro);
            SIS_CALRENO.SendSugerenciaComentario(new Sugerencia_Det { IdSugerencia = id, Comentario = "Respuesta del sector" });

            var pantalla = Abrir("Con detalle");
            Assert.Contains("lbl_AsuntoInt TextView \"" + id + " | Con detalle\"", pantalla);
            Assert.Contains("lbl_UsuarioEmail TextView \"Nombre " + creador + " - " + creador + "@sis.test\"", pantalla);
            Assert.Contains("lbl_Respuestas TextView \"2 Comentarios\"", pantalla);
            Assert.Contains("lbl_Fecha TextView \"" + DateTime.Now.ToString("dd/MM/yyyy") + "\"", pantalla);
            Assert.Contains("lbl_Estado TextView \"ABIERTA\"", pantalla);
            Assert.Contains("lbl_Sector TextView \"Mantenimiento\"", pantalla);
            Assert.Contains("lbl_Categoria TextView \"Sugerencia\"", pantalla);
            Assert.Contains("lbl_Alerta TextView \"\" hidden", pantalla);
            Assert.Contains("    0: Nombre " + otro + " | ", pantalla);
            Assert.Contains("    1: Nombre " + creador + " | ", pantalla);
            Assert.EndsWith(" | Texto de Con detalle", pantalla.Split('\n').First(l => l.StartsWith("    1: ")));
        }

        [Fact]
        public void Adjuntos_DeUnComentario_SeVenEnWebViews_YSinAdjuntosAvisa()
        {
            Ingresar(NuevoUsuario(1, 1, 1));
            int id = Crear("Con adjunto", 1, 1);
            // Right after Crear the suggestion has exactly one detail, the creation text, and the
            // attachment is hung on it.
            int idDet = SIS_CALRENO.GetSugerenciasDetWeB(id.ToString()).Single().IdSugerenciaDet;
            Assert.Contains("success", SIS_CALRENO.SendUploadAdjunto(new SugerenciaAdjunto(id, idDet, Imagen("foto.png", 10, 10), 0)));

            Abrir("Con adjunto");
            // The tap is made while the server is held busy, and the attachments screen must
            // already show before the data arrives.
            ConElServidorOcupado("tap list_SugerenciasDetHome 0", "[SugerenciaDetAdjuntoActivity] Ver Adjuntos");
            // Each attachment renders as an inline base64 image; only one row is expected.
            var pantalla = Esperar("    0: <img src=\"data:image/png;base64,");
            Assert.DoesNotContain("    1: ", pantalla);

            Run("back");
            SIS_CALRENO.SendSugerenciaComentario(new Sugerencia_Det { IdSugerencia = id, Comentario = "Sin fotos" });
            // The new comment becomes row 0 as the newest, so tapping row 0 now opens a comment
            // with no attachments.
            Run("up", "tap list_Sugerencias " + Fila(Run("show"), "Con adjunto"), "tap list_SugerenciasDetHome 0");
            Esperar("toast: No hay comentarios en el registro \n[SugerenciaDetAdjuntoActivity]");
        }

        [Fact]
        public void Comentario_SeEnviaYApareceEnLaLista()
        {
            Ingresar(NuevoUsuario(1, 1, 1));
            Crear("Para comentar", 1, 1);
            Abrir("Para comentar");

            // After sending, the new comment is row 0, the count counts it with the creation text,
            // and the text box is cleared.
            var pantalla = Run("type txt_Comentario Un comentario nuevo", "click btn_Comentar");
            Assert.Contains("    0: ", pantalla);
            Assert.EndsWith(" | Un comentario nuevo", pantalla.Split('\n').First(l => l.StartsWith("    0: ")));
            Assert.Contains("lbl_Respuestas TextView \"2 Comentarios\"", pantalla);
            Assert.Contains("txt_Comentario EditText \"\"", pantalla);
        }

        [Fact]
        public void Transferencia_CambiaElSectorConAlertaNaranja_YLaVeElOtroSector()
        {
            var creador = NuevoUsuario(1, 1, 1);
            var otro = NuevoUsuario(1, 1, 2);
            Ingresar(creador);
            // Called before the detail opens so its screen is captured after this wait.
            EsperarMaestros(1, 2);
            Crear("Para transferir", 1, 1);
            var pantalla = Abrir("Para transferir");

            // Opcion reads the option index from the screen captured before the selections, and
            // both dropdowns are set before Transferir.
            pantalla = Run("select ddl_Centro " + Opcion(pantalla, "ddl_Centro", "Centro Norte"), "select ddl_Sector " + Opcion(pantalla, "ddl_Sector", "Mantenimiento"), "click btn_Transferir");
            Assert.Contains("lbl_Sector TextView \"Mantenimiento\"", pantalla);
            // A transfer leaves an orange pending-approval alert and adds a comment naming the new
            // sector.
            Assert.Contains("lbl_Alerta TextView \"Pendiente de Aprobación\" bg=#F8AC59", pantalla);
            Assert.Contains(" | Sugerencia transferida al sector Mantenimiento", pantalla);

            Assert.Contains("Para transferir", Ingresar(otro));
        }

        [Fact]
        public void Cierre_ConfirmadoPorElCreadorLaCierra_YPorOtroQuedaPendienteEnRojo()
        {
            var creador = NuevoUsuario(1, 1, 1);
            var otro = NuevoUsuario(1, 1, 2);
            Ingresar(creador);
            Crear("Para cerrar", 1, 2);

            Ingresar(otro);
            Abrir("Para cerrar");
            // Closing asks for confirmation first; answering no leaves the alert hidden.
            Assert.Contains("dialog: Cerrar Sugerencia", Run("menu action_cerrar"));
            var pantalla = Run("dialog no");
            Assert.Contains("lbl_Alerta TextView \"\" hidden", pantalla);
            // Confirmed by a user who is not the creator, the close only marks it pending in red
            // and the state stays ABIERTA.
            pantalla = Run("menu action_cerrar", "dialog yes");
            Assert.Contains("lbl_Alerta TextView \"Pendiente de Cierre\" bg=#ED5565", pantalla);
            Assert.Contains("lbl_Estado TextView \"ABIERTA\"", pantalla);

            Ingresar(creador);
            pantalla = Abrir("Para cerrar");
            // Confirmed by the creator, the close takes effect, so the suggestion leaves the open
            // list and shows among the closed ones.
            pantalla = Run("menu action_cerrar", "dialog yes");
            Assert.Contains("lbl_Estado TextView \"CERRADA\"", pantalla);
            Assert.DoesNotContain("Para cerrar", Run("up"));
            Assert.Contains("Para cerrar", Run("menu action_cerradas"));
        }
    }
}
