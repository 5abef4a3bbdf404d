/*
 * Drives the account screens end to end on the test device: the app start, logging in, wrong and
 * offline logins, registration, password recovery and editing one's own data. Each test sends text
 * commands through Run, gets the rendered screen back as a string and checks it, using Esperar
 * wherever services or server calls finish in the background. Users come from NuevoUsuario with
 * password "clave", and Iniciar or Ingresar resets PreserveLogin so each test begins at the login
 * screen. All tests share one server and one device storage folder through the SIS collection, so
 * registered names and local Usuario rows carry over between tests.
 */
extern alias servidor;
using System.Linq;
using Android.App;
using Mobile.SIS.Droid.CALRENO;
using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.ORM;
using Mobile.SIS.Droid.Referencias;
using Mobile.SIS.Droid.Servicio;
using Xunit;

namespace Mobile.SIS.Droid.Tests
{
    // Start, login, registro, olvido, usuario.
    public class CuentaTests : Prueba
    {
        [Fact]
        public void Inicio_MuestraElLoginYArrancaLaSincronizacion_ODirectoALaListaSiHayUsuarioGuardado()
        {
            // Waits for any sync from an earlier test to end, so the check that ServicioGetDatos
            // is running afterwards proves this start launched it.
            Esperar(() => !Device.Services.ContainsKey(typeof(ServicioGetDatos)));
            var pantalla = Iniciar();

            // The screen begins with the activity in brackets and its title; each view follows as
            // id, type and flags, and the progress bar must start hidden.
            Assert.StartsWith("[LoginActivity] SIS Dorlebex", pantalla);
            foreach (var vista in new[] { "txt_usuario EditText", "txt_password EditText", "btnIngresar Button", "btnRegistrar Button", "btnrecuperar Button", "pbrCargando ProgressBar hidden" })
                Assert.Contains(vista, pantalla);
            Assert.True(Device.Services.ContainsKey(typeof(ServicioGetDatos)));

            // Ingresar leaves this user kept with PreserveLogin "SI", and Device.Start skips
            // Iniciar's reset, so the login screen goes straight on to the list.
            Ingresar(NuevoUsuario());
            Assert.Contains("[SugerenciasActivity]", Device.Start(typeof(LoginActivity)));
        }

        [Fact]
        public void Login_GuardaAlUsuarioConPreserveLoginYAbreLaLista()
        {
            var otro = NuevoUsuario();
            Ingresar(otro);
            // Waits for the upload service started by the first login to stop, so its presence at
            // the end is due to the second login.
            Esperar(() => !Device.Services.ContainsKey(typeof(ServicioEnviarRespuesta)));
            var user = NuevoUsuario();
            Ingresar(user);

            var usuarios = DBRepository.GetInstance.Table<Usuario>().ToList();
            // Only the latest login stays kept: the earlier user drops to "NO", and exactly one
            // row holds "SI".
            Assert.Equal("SI", usuarios.Single(u => u.UserName == user).PreserveLogin);
            Assert.Equal("NO", usuarios.Single(u => u.UserName == otro).PreserveLogin);
            Assert.Single(usuarios, u => u.PreserveLogin == "SI");
            Assert.True(Device.Services.ContainsKey(typeof(ServicioEnviarRespuesta)));
            Assert.IsType<Seguimientos.SugerenciasActivity>(Device.Current);
            // Back from the list leaves an empty stack, so the login screen was finished, not left
            // underneath.
            Assert.EndsWith("(no activity)", Run("back"));
        }

        [Fact]
        public void Login_ConContraseñaIncorrecta_AvisaYVuelveAHabilitarElFormulario()
        {
            var user = NuevoUsuario();
            Iniciar();
            // The user exists with password "clave", so "otra" must be refused.
            Run("type txt_usuario " + user, "type txt_password otra", "click btnIngresar");

            var pantalla = Esperar("toast: Nombre de Usuario o Contraseña incorrectos");
            Assert.Contains("txt_usuario EditText \"" + user + "\"\n", pantalla);
            // The newline right after the button text means no "hidden" or "disabled" flag
            // follows, so the form can be used again.
            Assert.Contains("btnIngresar Button \"Ingresar\"\n", pantalla);
            // Asks the server directly, confirming it also rejects these credentials.
            Assert.Null(SIS_CALRENO.getUsuario(user, "otra"));
        }

        [Fact]
        public void Login_SinConexion_IngresaConElUsuarioYLaContraseñaGuardadosSinPreguntarAlServidor()
        {
            var user = NuevoUsuario();
            // An online login first, which stores the user and password on the device for the
            // offline check.
            Ingresar(user);
            Iniciar();
            // Offline, the wrong password is still refused by comparing it with the stored one.
            Run("offline", "type txt_usuario " + user, "type txt_password cualquiera", "click btnIngresar");
            Esperar("toast: Nombre de Usuario o Contraseña incorrectos");
            Run("type txt_password clave", "click btnIngresar");
            Esperar("[SugerenciasActivity]");
            // The offline login also publishes the user under the "usuario" reference.
            Assert.Equal(user, ((Usuario)AppReferences.GetReferencia("usuario")).UserName);

            Run("online");
            // Back online, the server still refuses "cualquiera", so the offline attempt changed
            // nothing there.
            Assert.Null(SIS_CALRENO.getUsuario(user, "cualquiera"));
        }

        [Fact]
        public void Registro_CargaEntidadesCentrosYSectores_YCreaElUsuario()
        {
            Iniciar();
            var pantalla = Run("click btnRegistrar");
            // Spinners list their items split by " | ", with the selected one between asterisks;
            // on opening, the first entidad and its centros are loaded.
            Assert.Contains("ddl_Entidad Spinner [*Municipalidad de San Martín* | Cooperativa Los Andes]", pantalla);
            Assert.Contains("ddl_Centro Spinner [*Centro Norte* | Centro Sur]", pantalla);
            Assert.Contains("ddl_Sector Spinner [*Administración* | Mantenimiento", pantalla);

            // Positions start at zero, so 1 is the second entidad, and the centros list is
            // reloaded with that entidad's centros.
            pantalla = Run("select ddl_Entidad 1");
            Assert.Contains("ddl_Centro Spinner [*Sede Mendoza* | Sede San Juan]", pantalla);

            Run("type txt_Usuario registro1", "type txt_Password clave", "type txt_Nombre Rita Registro", "type txt_Email rita@sis.test", "type txt_DNI 9", "select ddl_Centro 1", "select ddl_Sector 7");
            // The server is held, so the click must return at once with the button hidden, which
            // shows the call runs off the UI thread.
            ConElServidorOcupado("click btn_Registrar", "btn_Registrar Button \"Registrar\" hidden");
            Esperar("toast: \"Usuario creado\"");
            Esperar("[LoginActivity]");
            var creado = Servidor.Usuarios.Single(u => u.UserName == "registro1");
            // Traced from the selections: entidad position 1 gives id 2, centro position 1 (Sede
            // San Juan) gives id 4, and sector position 7 gives id 8.
            Assert.Equal((2, 4, 8), (creado.IdEntidad, creado.IdCentro, creado.IdSector));

            Run("click btnRegistrar", "type txt_Usuario registro1", "type txt_Password clave", "type txt_Nombre Otra", "type txt_Email otra@sis.test", "click btn_Registrar");
            // A repeated user name gets the server's refusal as a toast, and the app stays on
            // RegistroActivity.
            Assert.Contains("[RegistroActivity]", Esperar("toast: \"Ese nombre de usuario ya está en uso\""));
            Assert.DoesNotContain("disabled", Esperar("btn_Registrar Button \"Registrar\"\n"));

            // An entidad with no centros: nothing is selected in ddl_Centro, and the server says why not
            lock (Servidor.Cerrojo) Servidor.Entidades.Add(new servidor::Mobile.SIS.Droid.Entidades.Entidad { IdEntidad = 3, Nombre = "Sin centros" });
            // Position 2 is the entidad just added, so the form is sent with no centro selected.
            Run("back", "click btnRegistrar", "select ddl_Entidad 2", "type txt_Usuario registro2", "type txt_Password clave", "type txt_Nombre Sin Centro", "type txt_Email sc@sis.test", "click btn_Registrar");
            // Removed before the assertion, so the shared server goes back to its two entidades
            // even if the wait fails.
            lock (Servidor.Cerrojo) Servidor.Entidades.RemoveAt(2);
            Assert.Contains("[RegistroActivity]", Esperar("toast: \"El sector no pertenece al centro elegido\""));
        }

        [Fact]
        public void Olvido_EnviaElMailYCierra_OMuestraLaRespuestaDelServidor()
        {
            var user = NuevoUsuario();
            Iniciar();

            Run("click btnrecuperar", "type txt_Email nadie@sis.test");
            // With the server held, the click must return at once and hide the button.
            ConElServidorOcupado("click btn_Recuperar", "btn_Recuperar Button \"Recuperar\" hidden");
            // The server's own message is shown, and the screen stays open for another try.
            Assert.Contains("[OlvidoActivity]", Esperar("toast: \"Ningún usuario tiene ese email\""));

            // Waits for the button to come back before retrying.
            Esperar("btn_Recuperar Button \"Recuperar\"\n");
            Run("type txt_Email " + user + "@sis.test", "click btn_Recuperar");
            Esperar("toast: Se envió un Email con sus datos.");
            Esperar("[LoginActivity]");
            var mail = Servidor.Outbox.Last();
            Assert.Contains(user, mail);
            // The mail line starts with "Nueva contraseña: ", 18 characters that are skipped,
            // which leaves the new password.
            var nueva = mail.Split('\n').Single(l => l.StartsWith("Nueva contraseña: ")).Substring(18).Trim();
            Assert.NotNull(SIS_CALRENO.getUsuario(user, nueva));
        }

        [Fact]
        public void Usuario_MuestraSusDatos_CambiaNombreYContraseña()
        {
            // Entidad 1, centro 2, sector 4, which show up below as Municipalidad de San Martín,
            // Centro Sur and Sistemas.
            var user = NuevoUsuario(1, 2, 4);
            Ingresar(user);
            // The user screen takes these names from the local masters, so it waits for the sync
            // to store them.
            EsperarMaestros(1, 4);

            var pantalla = Run("menu action_usuario");
            Assert.Contains("txt_Nombre EditText \"Nombre " + user + "\"", pantalla);
            Assert.Contains("lbl_Entidad TextView \"Municipalidad de San Martín\"", pantalla);
            Assert.Contains("lbl_Centro TextView \"Centro Sur\"", pantalla);
            Assert.Contains("lbl_Sector TextView \"Sistemas\"", pantalla);
            Assert.Contains("lbl_Email TextView \"" + user + "@sis.test\"", pantalla);

            Run("type txt_Nombre Nuevo Nombre");
            ConElServidorOcupado("click btn_Guardar", "btn_Guardar Button \"Guardar\" hidden");
            Esperar("toast: Su nombre fue actualizado.");
            Esperar("[SugerenciasActivity]");
            Assert.Equal("Nuevo Nombre", Servidor.Usuarios.Single(u => u.UserName == user).Nombre);
            // The new name is saved both on the server and in the local Usuario row.
            Assert.Equal("Nuevo Nombre", DBRepository.GetInstance.Table<Usuario>().Single(u => u.UserName == user).Nombre);

            Run("menu action_usuario", "type txt_Pass nueva1", "type txt_NuevaPass nueva2", "click btn_Cambiar");
            // Mismatched passwords are caught on the device: the toast appears and the screen
            // stays open.
            Esperar("toast: Las contraseñas no coinciden.\n[UsuarioActivity]");
            // The old password still works, since nothing was sent.
            Assert.NotNull(SIS_CALRENO.getUsuario(user, "clave"));

            Run("back", "menu action_usuario", "type txt_Pass nueva1", "type txt_NuevaPass nueva1");
            ConElServidorOcupado("click btn_Cambiar", "btn_Cambiar Button \"Cambiar\" hidden");
            Esperar("toast: Su contraseña fue actualizada.");
            Esperar("[SugerenciasActivity]");
            // After a successful change only the new password is accepted.
            Assert.Null(SIS_CALRENO.getUsuario(user, "clave"));
            Assert.NotNull(SIS_CALRENO.getUsuario(user, "nueva1"));
        }
    }
}
