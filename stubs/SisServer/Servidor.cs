// Stand-in for the SIS web services (Maestros.svc, Sugerencias.svc): keeps its data in memory, for local tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.Entidades.Seguimientos;
using Mobile.SIS.Droid.Referencias;
using Newtonsoft.Json;

namespace SisServer
{
    public class Adjunto { public string Nombre, Extension; public byte[] Datos; }

    public class Comentario
    {
        public int IdSugerenciaDet, IdUsuario;
        public string Texto;
        public DateTime Fecha = DateTime.Now;
        public List<Adjunto> Adjuntos = new List<Adjunto>();
    }

    public class SugerenciaGuardada
    {
        public int IdSugerencia, IdUsuario, IdCentroDirigido, IdSectorDirigido, IdCategoria;
        public string Asunto, Estado = "ABIERTA", Alerta;
        public DateTime FechaCreacion = DateTime.Now;
        public List<Comentario> Comentarios = new List<Comentario>();
    }

    public class Servidor
    {
        const string SinSesion = "Sesión inválida o vencida, ingrese de nuevo";
        const string SinAcceso = "La sugerencia no existe o no está a su alcance";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly HttpListener listener = new HttpListener();
        public readonly object Cerrojo = new object();
        public List<string> Outbox = new List<string>();
        public List<Entidad> Entidades = new List<Entidad>();
        public List<Centro> Centros = new List<Centro>();
        public List<Sector> Sectores = new List<Sector>();
        public List<Rol> Roles = new List<Rol>();
        public List<Categoria> Categorias = new List<Categoria>();
        public List<Usuario> Usuarios = new List<Usuario>();
        public Dictionary<int, string> Claves = new Dictionary<int, string>();
        public Dictionary<string, Usuario> Sesiones = new Dictionary<string, Usuario>();
        public List<SugerenciaGuardada> Sugerencias = new List<SugerenciaGuardada>();

        public Servidor(string prefix)
        {
            listener.Prefixes.Add(prefix);
            JsonConvert.PopulateObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "maestros.json")), this);
        }

        public void Iniciar()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch { break; }
                    lock (Cerrojo) try { Atender(c); } catch (Exception e) { Console.Error.WriteLine(e.Message); }
                }
            }) { IsBackground = true }.Start();
        }

        public void Detener() { if (listener.IsListening) listener.Stop(); }

        void Atender(HttpListenerContext c)
        {
            var ms = new MemoryStream();
            c.Request.InputStream.CopyTo(ms);
            var seg = c.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            string r;
            try { r = Ruta(c.Request.HttpMethod, seg, ms.ToArray()); }
            catch (JsonException) { c.Response.StatusCode = 400; r = J("Datos recibidos inválidos"); }
            catch (Exception e) { Console.Error.WriteLine(e); c.Response.StatusCode = 500; r = J("Error del servidor"); }
            if (r == null) { c.Response.StatusCode = 404; r = J("Ruta desconocida"); }
            var b = Encoding.UTF8.GetBytes(r);
            c.Response.ContentType = "application/json; charset=utf-8";
            c.Response.ContentLength64 = b.Length;
            c.Response.OutputStream.Write(b, 0, b.Length);
            c.Response.Close();
        }

        static string J(object o) => JsonConvert.SerializeObject(o);
        static bool Vacio(string t) => string.IsNullOrWhiteSpace(t);
        static int N(string s) => int.TryParse(s, out var n) ? n : -1;
        static bool Igual(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        SugerenciaGuardada Ver(Usuario u, int id) =>
            Sugerencias.FirstOrDefault(g => g.IdSugerencia == id && (g.IdUsuario == u.IdUsuario || g.IdSectorDirigido == u.IdSector));

        string Comentar(SugerenciaGuardada g, Usuario u, string texto)
        {
            var det = Sugerencias.SelectMany(x => x.Comentarios).Select(x => x.IdSugerenciaDet).DefaultIfEmpty().Max() + 1;
            g.Comentarios.Add(new Comentario { IdSugerenciaDet = det, IdUsuario = u.IdUsuario, Texto = texto });
            return J($"OK: {g.IdSugerencia}-{det}");
        }

        Sugerencia Vista(SugerenciaGuardada g)
        {
            var c = Usuarios.FirstOrDefault(x => x.IdUsuario == g.IdUsuario);
            return new Sugerencia
            {
                IdSugerencia = g.IdSugerencia, Asunto = g.Asunto, NombreUsuario = c?.Nombre, EmailUsuario = c?.Email,
                Respuestas = g.Comentarios.Count, FechaCreacion = g.FechaCreacion.ToString("dd/MM/yyyy HH:mm", Inv), Estado = g.Estado,
                SectorDirigido = Sectores.FirstOrDefault(x => x.IdSector == g.IdSectorDirigido)?.NombreSector,
                Categoria = Categorias.FirstOrDefault(x => x.IdCategoria == g.IdCategoria)?.Nombre, Alerta = g.Alerta
            };
        }

        string Ruta(string metodo, string[] s, byte[] datos)
        {
            if (s.Length < 2) return null;
            var texto = Encoding.UTF8.GetString(datos);
            T B<T>() => JsonConvert.DeserializeObject<T>(texto) ?? throw new JsonException();
            var u = s.Length > 2 && Sesiones.TryGetValue(s[2], out var x) ? x : null;
            Func<string> f = $"{metodo} {s[0]}/{s[1]} {s.Length}" switch
            {
                "POST Maestros.svc/Login 2" => () =>
                {
                    var b = B<UsuarioNuevo>();
                    var l = Usuarios.FirstOrDefault(v => Igual(v.UserName, b.User) && Claves.GetValueOrDefault(v.IdUsuario) == b.Pass);
                    if (l == null) return "";
                    l.TokenSession = Guid.NewGuid().ToString("N");
                    Sesiones[l.TokenSession] = l;
                    return J(l);
                },
                "POST Maestros.svc/NuevoUsuario 2" => () =>
                {
                    var b = B<UsuarioNuevo>();
                    if (Vacio(b.User)) return J("Falta el nombre de usuario");
                    if (Vacio(b.Pass)) return J("Falta la contraseña");
                    if (Vacio(b.Nombre)) return J("Falta el nombre");
                    if (Vacio(b.Email)) return J("Falta el email");
                    if (Usuarios.Any(v => Igual(v.UserName, b.User))) return J("Ese nombre de usuario ya está en uso");
                    if (Usuarios.Any(v => Igual(v.Email, b.Email))) return J("Ese email ya está registrado");
                    if (!Sectores.Any(v => v.IdSector == b.IdSector && v.IdEntidad == b.IdEntidad && v.IdCentro == b.IdCentro)) return J("El sector no pertenece al centro elegido");
                    var n = new Usuario
                    {
                        IdUsuario = Usuarios.Select(v => v.IdUsuario).DefaultIfEmpty().Max() + 1, UserName = b.User, Nombre = b.Nombre,
                        Email = b.Email, IdEntidad = b.IdEntidad, IdCentro = b.IdCentro, IdSector = b.IdSector, IdRol = Roles.First().IdRol
                    };
                    Usuarios.Add(n);
                    Claves[n.IdUsuario] = Helper.EncryptIt(b.Pass);
                    return J("Usuario creado");
                },
                "POST Maestros.svc/RecuperarUsuario 2" => () =>
                {
                    var mail = B<string>().Trim();
                    var v = Usuarios.FirstOrDefault(w => Igual(w.Email, mail));
                    if (v == null) return J("Ningún usuario tiene ese email");
                    var pass = new string(Enumerable.Range(0, 8).Select(i => "abcdefghjkmnpqrstuvwxyz23456789"[Random.Shared.Next(31)]).ToArray());
                    Claves[v.IdUsuario] = Helper.EncryptIt(pass);
                    var correo = $"Para: {v.Email}\nAsunto: Recuperación de usuario SIS\nUsuario: {v.UserName}\nNueva contraseña: {pass}";
                    Outbox.Add(correo);
                    Console.WriteLine(correo);
                    return J("OK");
                },
                "POST Maestros.svc/CambiarPass 3" => () =>
                {
                    Claves[u.IdUsuario] = B<string>();
                    return J("OK");
                },
                "POST Maestros.svc/CambiarNombre 3" => () =>
                {
                    var p = B<string>();
                    if (Vacio(p)) return J("Falta el nombre");
                    u.Nombre = p.Trim();
                    return J("OK");
                },
                "GET Maestros.svc/Roles 2" => () => J(Roles),
                "GET Maestros.svc/Entidades 2" => () => J(Entidades),
                "GET Maestros.svc/Centros 2" => () => J(Centros),
                "GET Maestros.svc/Categorias 2" => () => J(Categorias),
                "GET Maestros.svc/Sectores 4" => () => J(Sectores.Where(v => (s[2] == "none" || v.IdEntidad == N(s[2])) && (s[3] == "none" || v.IdCentro == N(s[3])))),
                "GET Sugerencias.svc/Sugerencias 4" => () => J(Sugerencias.Where(g => Igual(g.Estado, s[3]) && Ver(u, g.IdSugerencia) != null)
                        .OrderByDescending(g => g.IdSugerencia).Select(Vista)),
                "GET Sugerencias.svc/SugerenciasDet 4" => () => J(Ver(u, N(s[3]))?.Comentarios.AsEnumerable().Reverse().Select(c => new Sugerencia_Det
                    {
                        IdSugerencia = N(s[3]), IdSugerenciaDet = c.IdSugerenciaDet, Comentario = c.Texto,
                        NombreUsuario = Usuarios.FirstOrDefault(v => v.IdUsuario == c.IdUsuario)?.Nombre,
                        FechaComentario = c.Fecha.ToString("dd/MM/yyyy HH:mm:ss", Inv)
                    }) ?? Enumerable.Empty<Sugerencia_Det>()),
                "GET Sugerencias.svc/SugerenciasDetAdjuntos 5" => () => J(Ver(u, N(s[3]))?.Comentarios.FirstOrDefault(c => c.IdSugerenciaDet == N(s[4]))?.Adjuntos.Select(a =>
                        $"<img src=\"data:image/{(Igual(a.Extension, "jpg") ? "jpeg" : a.Extension.ToLowerInvariant())};base64,{Convert.ToBase64String(a.Datos)}\" />")
                        ?? Enumerable.Empty<string>()),
                "POST Sugerencias.svc/NuevaSugerencia 3" => () =>
                {
                    var b = B<Sugerencia_New>();
                    if (Vacio(b.Asunto)) return J("Falta el asunto");
                    if (Vacio(b.Comentario)) return J("Falta el comentario");
                    if (!Sectores.Any(v => v.IdSector == b.idSectorDirigido && v.IdCentro == b.idCentroDirigido)) return J("El sector no existe en ese centro");
                    if (!Categorias.Any(v => v.IdCategoria == b.idCategoria)) return J("La categoría no existe");
                    var g = new SugerenciaGuardada
                    {
                        IdSugerencia = Sugerencias.Select(v => v.IdSugerencia).DefaultIfEmpty().Max() + 1, IdUsuario = u.IdUsuario, Asunto = b.Asunto,
                        IdCentroDirigido = b.idCentroDirigido, IdSectorDirigido = b.idSectorDirigido, IdCategoria = b.idCategoria
                    };
                    Sugerencias.Add(g);
                    return Comentar(g, u, b.Comentario);
                },
                "POST Sugerencias.svc/NuevoComentario 3" => () =>
                {
                    var b = B<Sugerencia_Det>();
                    var g = Ver(u, b.IdSugerencia);
                    if (g == null) return J(SinAcceso);
                    if (Vacio(b.Comentario)) return J("Falta el comentario");
                    if (g.Alerta == "Pendiente de Aprobación") g.Alerta = null;
                    return Comentar(g, u, b.Comentario);
                },
                "POST Sugerencias.svc/Transferencia 3" => () =>
                {
                    var b = B<Transferencia>();
                    var g = Ver(u, b.IdSugerencia);
                    if (g == null) return J(SinAcceso);
                    var sec = Sectores.FirstOrDefault(v => v.IdSector == b.IdSectorDirigido && v.IdCentro == b.IdCentroDirigido);
                    if (sec == null) return J("El sector no existe en ese centro");
                    g.IdCentroDirigido = sec.IdCentro;
                    g.IdSectorDirigido = sec.IdSector;
                    Comentar(g, u, "Sugerencia transferida al sector " + sec.NombreSector);
                    g.Alerta = "Pendiente de Aprobación";
                    return J("OK");
                },
                "POST Sugerencias.svc/CerrarSugerencia 3" => () =>
                {
                    var g = Ver(u, B<Sugerencia>().IdSugerencia);
                    if (g == null) return J(SinAcceso);
                    if (g.IdUsuario == u.IdUsuario) { g.Estado = "CERRADA"; g.Alerta = null; }
                    else g.Alerta = "Pendiente de Cierre";
                    return J("OK");
                },
                "POST Sugerencias/UploadAdjunto 7" => () =>
                {
                    var c = Ver(u, N(s[5]))?.Comentarios.FirstOrDefault(v => v.IdSugerenciaDet == N(s[6]));
                    if (c == null) return J("El comentario no existe o no está a su alcance");
                    if (datos.Length == 0) return J("El archivo está vacío");
                    c.Adjuntos.Add(new Adjunto { Nombre = s[3], Extension = s[4], Datos = datos });
                    return J("success");
                },
                _ => null
            };
            if (f == null || u != null || s.Length == 2 || s[1] == "Sectores") return f?.Invoke();
            return metodo == "GET" ? "[]" : J(SinSesion);
        }
    }
}
