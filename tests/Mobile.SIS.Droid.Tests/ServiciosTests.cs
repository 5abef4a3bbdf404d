/*
 * Checks the masters sync done by ServicioGetDatos, the generic HttpProcess.GET, service binding
 * through ServicioConnection, and how DBRepository rebuilds its SQLite database. The sync tests
 * read stored entidades, centros, roles and sectores back through SIS_CALRENO, and also run
 * OnCreate and Tarea directly, outside the service's usual start. The database test makes
 * RepositorioNuevo instances to run DBRepository's constructor again against a stored or missing
 * VersionDB row.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Mobile.SIS.Droid.CALRENO;
using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.ORM;
using Mobile.SIS.Droid.Servicio;
using Mobile.SIS.Droid.WebReference;
using Xunit;

namespace Mobile.SIS.Droid.Tests
{
    // The masters sync, binding a service, the local database.
    public class ServiciosTests : Prueba
    {
        /// <summary>
        /// Constructing it runs DBRepository's constructor again, and its version check then shows
        /// through GetInstance.
        /// </summary>
        class RepositorioNuevo : DBRepository { }

        [Fact]
        public void Sincronizacion_GuardaLosMaestrosEnSQLite_YSeDetiene()
        {
            // Starting from an empty database means everything read below was written by this
            // sync.
            DBRepository.DestoyDB();
            Ingresar(NuevoUsuario(2, 3, 5));
            // Sector 5 is the new user's sector; once it is stored, the sync has got that far.
            Esperar(() => SIS_CALRENO.GetSector(5) != null);

            Assert.Equal("Cooperativa Los Andes", SIS_CALRENO.GetEntidad(2).Nombre);
            Assert.Equal(2, SIS_CALRENO.GetEntidades().Count);
            Assert.Equal(new[] { "Sede Mendoza", "Sede San Juan" }, SIS_CALRENO.GetCentros(2).Select(c => c.Nombre));
            Assert.Equal(4, SIS_CALRENO.GetCentros().Count);
            Assert.Equal("Sede Mendoza", SIS_CALRENO.GetCentro(3).Nombre);
            Assert.Equal(2, SIS_CALRENO.GetRoles().Count);
            Assert.NotNull(SIS_CALRENO.GetRol(1));
            Assert.Equal(new[] { "Compras", "Atención al Público" }, SIS_CALRENO.GetSectores().Select(s => s.NombreSector));
            // The service stops itself once the sync ends.
            Esperar(() => !Device.Services.ContainsKey(typeof(ServicioGetDatos)));

            var servicio = new ServicioGetDatos();
            var progreso = new System.Collections.Generic.List<decimal>();
            servicio.OnCreate();
            // The handler goes on after OnCreate and before Tarea, so the last progress reported
            // by a full run is 100.
            servicio.OnUpdateProgreso += p => progreso.Add(p);
            servicio.Tarea();
            Assert.Equal(100m, progreso.Last());
        }

        [Fact]
        public void Sincronizacion_ConElServidorVacioOCaido_DejaLosMaestrosComoEstaban()
        {
            Ingresar(NuevoUsuario(1, 1, 1));
            EsperarMaestros(1, 1);
            var antes = SIS_CALRENO.GetEntidades().Select(e => e.Nombre).ToList();
            var servidor = Environment.GetEnvironmentVariable("SIS_SERVIDOR");
            var entidades = Servidor.Entidades.ToList();
            try
            {
                // An empty server, then at 507 an address where nothing listens; neither run may
                // change the stored masters.
                lock (Servidor.Cerrojo) Servidor.Entidades.Clear();
                var servicio = new ServicioGetDatos();
                servicio.OnCreate();
                servicio.Tarea();
                Environment.SetEnvironmentVariable("SIS_SERVIDOR", "http://127.0.0.1:1");
                servicio.Tarea();
            }
            finally
            {
                // Restored in finally so later tests still reach the server and see both
                // entidades.
                Environment.SetEnvironmentVariable("SIS_SERVIDOR", servidor);
                lock (Servidor.Cerrojo) Servidor.Entidades.AddRange(entidades);
            }
            Assert.Equal(antes, SIS_CALRENO.GetEntidades().Select(e => e.Nombre));
            Assert.Equal(2, SIS_CALRENO.GetCentros(1).Count);
        }

        [Fact]
        public void HttpProcessGET_CuandoLaRespuestaNoEsUnaLista_DevuelveEseUnico()
        {
            var listener = new HttpListener();
            string url = "http://127.0.0.1:" + Entorno.PuertoLibre() + "/unico/";
            listener.Prefixes.Add(url);
            listener.Start();
            // Answers the one request with a single JSON object instead of an array.
            Task.Run(() =>
            {
                var c = listener.GetContext();
                var b = Encoding.UTF8.GetBytes("{\"IdEntidad\":7,\"Nombre\":\"Sola\"}");
                c.Response.OutputStream.Write(b, 0, b.Length);
                c.Response.Close();
            });
            // GET still returns a list, holding that one object.
            var lista = HttpProcess.GET<Entidad>(url);
            listener.Stop();
            Assert.Equal((7, "Sola"), (lista.Single().IdEntidad, lista.Single().Nombre));
        }

        [Fact]
        public void Conexion_AlEnlazarUnServicio_EntregaElServicioYSigueElEnlace()
        {
            Device.Start(typeof(LoginActivity));
            var conexion = new ServicioConnection<ServicioGetDatos>();
            ServicioGetDatos recibido = null;
            conexion.OnBindServer += s => recibido = s;

            // AutoCreate starts the service, and the connection hands on the same instance the
            // device keeps.
            Assert.True(Application.Context.BindService(new Intent(Application.Context, typeof(ServicioGetDatos)), conexion, Bind.AutoCreate));
            Assert.Same(Device.Services[typeof(ServicioGetDatos)], recibido);
            Assert.Same(recibido, conexion.Service);
            Assert.True(conexion.Binder.IsBound);

            // Called directly, since disconnection only marks the binder as no longer bound.
            conexion.OnServiceDisconnected(null);
            Assert.False(conexion.Binder.IsBound);
        }

        [Fact]
        public void BaseDeDatos_SeRehaceSiLaVersionDifiereOFalta_YDestoyDBLaVacia()
        {
            var db = DBRepository.GetInstance;
            // The Usuario columns, in table order.
            Assert.Equal(new[] { "IdUsuario", "UserName", "Nombre", "Email", "IdEntidad", "IdCentro", "IdSector", "IdRol", "TokenSession", "PreserveLogin", "Pass" },
                db.GetTableInfo("Usuario").Select(c => c.Name));

            // Version "4" differs from the expected "5", and null means the VersionDB table is
            // missing; both must rebuild the database.
            foreach (var version in new[] { "4", null })
            {
                // A user row that shows whether the rebuild wiped the data.
                DBRepository.GetInstance.InsertOrReplace(new Usuario { IdUsuario = 999, UserName = "viejo", Nombre = "", Email = "", TokenSession = "" });
                DBRepository.GetInstance.DeleteAll<VersionDB>();
                if (version == null) DBRepository.GetInstance.DropTable<VersionDB>();
                else DBRepository.GetInstance.Insert(new VersionDB { Version = version });

                new RepositorioNuevo();
                Assert.Empty(DBRepository.GetInstance.Table<Usuario>().ToList());
                // After the rebuild, Usuario is empty and the version row reads "5".
                Assert.Equal("5", DBRepository.GetInstance.Table<VersionDB>().Single().Version);
            }

            DBRepository.GetInstance.InsertOrReplace(new Usuario { IdUsuario = 999, UserName = "viejo", Nombre = "", Email = "", TokenSession = "" });
            // With version "5" already stored, the constructor keeps the data.
            new RepositorioNuevo();
            Assert.Single(DBRepository.GetInstance.Table<Usuario>().ToList());
            DBRepository.DestoyDB();
            // DestoyDB empties the tables, and GetInstance still works on them.
            Assert.Empty(DBRepository.GetInstance.Table<Usuario>().ToList());
        }
    }
}
