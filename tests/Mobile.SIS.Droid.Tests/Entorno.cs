extern alias servidor;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Mobile.SIS.Droid.CALRENO;
using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.Entidades.Seguimientos;
using Mobile.SIS.Droid.ORM;
using Xunit;

namespace Mobile.SIS.Droid.Tests
{
    // The server stand-in on a free 127.0.0.1 port, and the device's storage in a new folder.
    public class Entorno : IDisposable
    {
        public static servidor::SisServer.Servidor Servidor;

        public Entorno()
        {
            int puerto = PuertoLibre();
            Environment.SetEnvironmentVariable("SIS_SERVIDOR", "http://127.0.0.1:" + puerto);
            // A new folder on each run, so no database or file from an earlier run is read.
            Device.Root = Path.Combine(Path.GetTempPath(), "sis-tests-" + Guid.NewGuid().ToString("N"));
            // HttpListener takes only prefixes that end in '/'.
            Servidor = new servidor::SisServer.Servidor("http://127.0.0.1:" + puerto + "/");
            Servidor.Iniciar();
            Device.Start(typeof(LoginActivity));
        }

        public void Dispose() => Servidor.Detener();

        /// <summary>
        /// Port 0 lets the system choose an unused port; the listener is stopped so the server can
        /// bind that port.
        /// </summary>
        public static int PuertoLibre()
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            return puerto;
        }
    }

    /// <summary>
    /// xUnit never runs tests of one collection in parallel, and they share one Entorno, because
    /// Device and Servidor are static.
    /// </summary>
    [CollectionDefinition("SIS")]
    public class ColeccionSis : ICollectionFixture<Entorno> { }

    [Collection("SIS")]
    public abstract class Prueba
    {
        /// <summary>
        /// Gives each new user a different name within the run.
        /// </summary>
        static int usuarios;

        protected static servidor::SisServer.Servidor Servidor => Entorno.Servidor;

        protected static string Run(params string[] comandos)
        {
            string pantalla = null;
            // Only the screen after the last command is returned.
            foreach (var c in comandos) pantalla = Device.Run(c);
            return pantalla;
        }

        // Shows the screen until it holds the text (app threads and services work in the background).
        protected static string Esperar(string texto, int segundos = 15)
        {
            string pantalla = "";
            for (var fin = DateTime.Now.AddSeconds(segundos); DateTime.Now < fin; Thread.Sleep(100))
                if ((pantalla = Device.Run("show")).Contains(texto)) return pantalla;
            Assert.Fail("\"" + texto + "\" no apareció en:\n" + pantalla);
            return pantalla;
        }

        // Runs the command while the server holds its answers: the screen comes back at once and shows the
        // app waiting only if the app calls the server off the UI thread; the answers go on afterwards.
        protected static string ConElServidorOcupado(string comando, string esperando)
        {
            // The server thread takes this lock for each request, so none is answered until this
            // block ends.
            lock (Servidor.Cerrojo)
            {
                Assert.True(Task.Run(() => Run(comando)).Wait(5000), comando + ": la interfaz esperó al servidor");
                return Esperar(esperando);
            }
        }

        protected static void Esperar(Func<bool> condicion, int segundos = 15)
        {
            // The condition is checked first; the assert fails only after the time runs out.
            for (var fin = DateTime.Now.AddSeconds(segundos); !condicion(); Thread.Sleep(100))
                Assert.True(DateTime.Now < fin, "la condición no se cumplió a tiempo");
        }

        // A user registered through the app's own call; answers the user name (password "clave").
        protected static string NuevoUsuario(int idEntidad = 1, int idCentro = 1, int idSector = 1)
        {
            string user = "usuario" + Interlocked.Increment(ref usuarios);
            // The answer is a JSON string, quotes included, so Contains is used rather than Equal.
            Assert.Contains("Usuario creado", SIS_CALRENO.NuevoUsuario(new UsuarioNuevo
            {
                User = user, Pass = "clave", Nombre = "Nombre " + user, Email = user + "@sis.test",
                IdEntidad = idEntidad, IdCentro = idCentro, IdSector = idSector, DNI = "1"
            }));
            return user;
        }

        // The app from its start with no user kept logged in: the login screen.
        protected static string Iniciar()
        {
            // Clears the kept login of every user, so the start shows the login screen.
            DBRepository.GetInstance.Execute("UPDATE Usuario SET PreserveLogin = 'NO'");
            return Device.Start(typeof(LoginActivity));
        }

        // The app from its start, logged in as that user.
        protected static string Ingresar(string user, string pass = "clave")
        {
            Iniciar();
            var login = Device.Current;
            Run("type txt_usuario " + user, "type txt_password " + pass, "click btnIngresar");
            // Waits for the login screen to close before looking for the list.
            Esperar(() => login.IsFinishing);
            return Esperar("[SugerenciasActivity]");
        }

        // Waits for the masters sync that LoginActivity starts (entidades, centros, sectores of the user).
        protected static void EsperarMaestros(int idEntidad = 1, int idSector = 1)
            => Esperar(() => SIS_CALRENO.GetCentros(idEntidad)?.Count > 0 && SIS_CALRENO.GetSector(idSector) != null);

        // A suggestion of the logged-in user, sent with the app's own call; answers its id.
        protected static int Crear(string asunto, int idCentro, int idSector)
        {
            var respuesta = SIS_CALRENO.SendSugerenciaNueva(new Sugerencia_New
            {
                Asunto = asunto, Comentario = "Texto de " + asunto, idCentroDirigido = idCentro, idSectorDirigido = idSector, idCategoria = 1
            });
            // "\"OK: 12-30\"" gives "OK: 12-30", then " 12-30", then " 12", and int.Parse accepts
            // the leading space: 12.
            return int.Parse(respuesta.Trim('"').Split(':')[1].Split('-')[0]);
        }

        // The row of a list on the screen that holds the text.
        protected static int Fila(string pantalla, string texto)
            => int.Parse(pantalla.Split('\n').First(l => l.StartsWith("    ") && l.Contains(texto)).Trim().Split(':')[0]);

        // The position of an item of a spinner on the screen.
        protected static int Opcion(string pantalla, string spinner, string texto)
        {
            var linea = pantalla.Split('\n').First(l => l.Contains(spinner + " Spinner ["));
            // "ddl_Centro Spinner [*Centro Norte* | Centro Sur]" with "Centro Sur" gives 1; text
            // not in the list gives -1.
            return linea.Substring(linea.IndexOf('[') + 1).TrimEnd(']').Split(" | ").Select(x => x.Trim('*')).ToList().IndexOf(texto);
        }

        // A picture file: a PNG header of that size is all the device's bitmaps read.
        protected static string Imagen(string nombre, int ancho, int alto)
        {
            // 33 bytes: the 8-byte signature, the IHDR length (13) and type, its 13 data bytes and
            // 4 CRC bytes, left zero.
            var b = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
            // PNG stores width and height big-endian at offsets 16 and 20.
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(ancho)).CopyTo(b, 16);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(alto)).CopyTo(b, 20);
            string ruta = Path.Combine(Device.Root, nombre);
            Directory.CreateDirectory(Device.Root);
            File.WriteAllBytes(ruta, b);
            return ruta;
        }
    }
}
