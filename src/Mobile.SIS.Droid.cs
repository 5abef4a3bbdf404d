using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Mobile.SIS.Droid.Entidades;
using Mobile.SIS.Droid.Referencias;
using Mobile.SIS.Droid.WebReference;
using Android.OS;
using Mobile.SIS.Droid.Entidades.Seguimientos;
using Android.Util;
using Android.Content;
using Android.App;
using Android.Net;
using Mobile.SIS.Droid.ORM;
using SQLite;

namespace Mobile.SIS.Droid.CALRENO
{
    public static class SIS_CALRENO
    {
        /// <summary>
        /// Returns the authenticated user, or null when the credentials match neither a cached user
        /// nor the server. Example: offline, with "ana" cached and a wrong password, it returns
        /// null without any network call. Offline with an unknown name, isnew stays true and the
        /// server POST is still attempted.
        /// </summary>
        public static Usuario getUsuario(string usuario, string password)
        {
            var db = DBRepository.GetInstance;
            var result = db.Table<Usuario>();
            var isnew = true;
            Usuario user = null;
            // ActiveNetworkInfo is null when no network is available, so both the null check and
            // IsConnected are needed to decide IsOnline.
            var activeConnection = ((ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
            bool IsOnline = (activeConnection != null) && activeConnection.IsConnected;
            // check if user is already saved in the db and offline
            var pass = Helper.EncryptIt(password);
            // Cached credentials are used only when the table has at least one row and the device
            // is offline. When online, the server is consulted even for users already stored
            // locally.
            if (result.Count() > 0 && !IsOnline)
            {
                if (result.Where(w => w.UserName == usuario).Count() > 0)
                {
                    isnew = false;
                    user = result.Where(w => w.UserName == usuario && w.Pass == pass).FirstOrDefault();
                    // Returning here skips the PreserveLogin reset loop below, so the other cached
                    // users keep their flags after a wrong offline password.
                    if (user == null) return null;
                    user.PreserveLogin = "SI";
                    db.InsertOrReplace(user);

                }
            }

            // Reached when online, when the local table is empty, or when the name isn't cached
            // while offline.
            if (isnew)
            {
                var param = new UsuarioNuevo { User = usuario, Pass = pass };
                var URL = URLSERVICES.USUARIO_LOGIN;
                // A null response leaves user null, so the method returns null and the reset loop
                // changes nothing.
                var newUser = HttpProcess.POST<Usuario, UsuarioNuevo>(URL, param);
                if (newUser != null)
                {
                    newUser.PreserveLogin = "SI";
                    newUser.Pass = pass;
                    db.InsertOrReplace(newUser);
                    user = newUser;
                }

            }


            // Re-reads the table so the user just inserted is included. The loop sets every other
            // row to "NO", leaving the current user as the single preserved login.
            result = db.Table<Usuario>();
            foreach (var u in result)
            {
                if (user != null)
                    if (u.IdUsuario != user.IdUsuario)
                    {
                        u.PreserveLogin = "NO";
                        db.InsertOrReplace(u);
                    }
            }


            return user;
        }

        /// <summary>
        /// Saves the in-memory user held in AppReferences back to the local table, so changes made
        /// to that object outlast the session. Call it after editing the referenced user.
        /// </summary>
        public static void UpdateUsuario()
        {
            var db = DBRepository.GetInstance;

            var user = AppReferences.GetReferencia("usuario") as Usuario;

            db.InsertOrReplace(user);
        }

        /// <summary>
        /// Sends the registration data without a session token and returns the server's string
        /// reply. On failure it returns the exception message instead, so callers can only tell the
        /// two apart by content.
        /// </summary>
        public static string NuevoUsuario(UsuarioNuevo nuevo)
        {
            var param = nuevo;
            string url = URLSERVICES.USUARIO_NUEVO;
            // Spaces in the URL become '+'. The same replacement is repeated in the other account
            // calls.
            url = url.Replace(" ", "+");
            try
            {
                var result = HttpProcess.POST<UsuarioNuevo>(url, param);
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The token is appended as the last path segment. This throws before the try if no user is
        /// stored under "usuario".
        /// </summary>
        public static string SendSugerenciaCerrar(Sugerencia sugerencia)
        {
            var user = AppReferences.GetReferencia("usuario") as Usuario;

            string url = URLSERVICES.SUGERENCIAS_CERRAR + "/" + user.TokenSession;
            url = url.Replace(" ", "+");

            try
            {
                var result = HttpProcess.POST<Sugerencia>(url, sugerencia);
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        /// <summary>
        /// Needs no session token, since it is used to recover an account; the raw string is posted
        /// as the body.
        /// </summary>
        public static string RecuperarUsuario(string nuevo)
        {
            string url = URLSERVICES.USUARIO_RECUPERAR;
            url = url.Replace(" ", "+");
            try
            {
                var result = HttpProcess.POST<string>(url, nuevo);
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public static string CambiarPass(string nuevaPass)
        {
            var user = AppReferences.GetReferencia("usuario") as Usuario;

            string url = URLSERVICES.USUARIO_CAMBIARPASS + "/" + user.TokenSession;
            url = url.Replace(" ", "+");
            try
            {

                // The new password is encrypted with the same Helper.EncryptIt used at login
                // before it is sent.
                var result = HttpProcess.POST<string>(url, Helper.EncryptIt(nuevaPass));
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public static string CambiarNombre(string nuevoNombre)
        {
            var user = AppReferences.GetReferencia("usuario") as Usuario;

            string url = URLSERVICES.USUARIO_CAMBIARNOMBRE + "/" + user.TokenSession;
            url = url.Replace(" ", "+");
            try
            {

                var result = HttpProcess.POST<string>(url, nuevoNombre);
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #region Rol

        /// <summary>
        /// Returns the server's role list, or an empty list if the request throws; the exception is
        /// swallowed without logging.
        /// </summary>
        public static List<Rol> GetRolesWeB()
        {
            var result = new List<Rol>();

            var user = AppReferences.GetReferencia("usuario");

            string url = URLSERVICES.MAESTRO_ROLES;
            try
            {
                result = HttpProcess.GET<Rol>(url);

            }
            catch (Exception ex)
            {
            }
            return result;
        }

        /// <summary>
        /// InsertOrReplace upserts by primary key, so saving a role that is already stored replaces
        /// it. A failure is logged to the console and reported as false.
        /// </summary>
        public static bool SetRol(Rol rol)
        {
            var db = DBRepository.GetInstance;

            try
            {
                db.InsertOrReplace(rol);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Null means either that no row has that IdRol or that the query threw, because both paths
        /// return null.
        /// </summary>
        public static Rol GetRol(int idRol)
        {
            var db = DBRepository.GetInstance;
            try
            {
                return db.Table<Rol>().Where(w => w.IdRol == idRol).FirstOrDefault();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// An empty table yields an empty list, while a query error yields null, so callers must
        /// handle both.
        /// </summary>
        public static List<Rol> GetRoles()
        {
            var db = DBRepository.GetInstance;
            try
            {
                return db.Table<Rol>().ToList();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        #endregion

        #region Sector

        /// <summary>
        /// Both ids become path segments without escaping. For example, "3" and "7" give
        /// MAESTRO_SECTORES + "/3/7".
        /// </summary>
        public static List<Sector> GetSectoresWeB(string idEntidad, string idCentro)
        {
            var result = new List<Sector>();

            var user = AppReferences.GetReferencia("usuario");

            string url = URLSERVICES.MAESTRO_SECTORES + "/"
                + idEntidad + "/" + idCentro;
            try
            {
                result = HttpProcess.GET<Sector>(url);

            }
            catch (Exception ex)
            {
            }
            return result;
        }

        /// <summary>
        /// Upserts one sector locally, returning false after logging when the write throws.
        /// </summary>
        public static bool SetSector(Sector sector)
        {
            var db = DBRepository.GetInstance;

            try
            {
                db.InsertOrReplace(sector);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Empty list for no rows, null on a query error.
        /// </summary>
        public static List<Sector> GetSectores()
        {
            var db = DBRepository.GetInstance;
            try
            {
                return db.Table<Sector>().ToList();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Null when no sector has the id or when the query throws.
        /// </summary>
        public static Sector GetSector(int idSector)
        {
            var db = DBRepository.GetInstance;
            try
            {
                return db.Table<Sector>().Where(w => w.IdSector == idSector).FirstOrDefault();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        #endregion

        #region Entidad

        /// <summary>
        /// Returns the server's entity list, or an empty list when the request throws.
        /// </summary>
        public static List<Entidad> GetEntidadesWeB()
        {
            var result = new List<Entidad>();

            var user = AppReferences.GetReferencia("usuario");

            string url = URLSERVICES.MAESTRO_ENTIDADES;
            try
            {
                result = HttpProcess.GET<Entidad>(url);

            }
            catch (Exception ex)
            {
            }
            return result;
        }

        /// <summary>
        /// Upserts the entity by primary key; false means the write threw and the message was
        /// logged.
        /// </summary>
        public static bool SetEntidad(Entidad entidad)
        {
            var db = DBRepository.GetInstance;

            try
            {
                db.InsertOrReplace(entidad);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return false;
        }


        /// <summary>
        /// Null covers both a missing IdEntidad and a query failure.
        /// </summary>
        public static Entidad GetEntidad(int idEntidad)
        {
            var db = DBRepository.GetInstance;
            try
            {
                return db.Table<Entidad>().Where(w => w.IdEntidad == idEntidad).FirstOrDefault();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same empty-versus-null contract as the other local list reads.
        /// </summary>
        public static List<Entidad> GetEntidades()
        {
            var db = DBRepository.GetInstance;
            try
            {
                return db.Table<Entidad>().ToList();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        #endregion

        #region Centro

        /// <summary>
        /// Fetches the whole centre list; there is no per-entity variant here, so filtering happens
        /// locally.
        /// </summary>
        public static List<Centro> GetCentrosWeB()
        {
            var result = new List<Centro>();

            var user = AppReferences.GetReferencia("usuario");

            string url = URLSERVICES.MAESTRO_CENTROS;
            try
            {
                result = HttpProcess.GET<Centro>(url);

            }
            catch (Exception ex)
            {
            }
            return result;
        }

        /// <summary>
        /// Upserts one centre; false after a logged exception.
        /// </summary>
        public static bool SetCentro(Centro centro)
        {
            var db = DBRepository.GetInstance;

            try
            {
                db.InsertOrReplace(centro);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Null when no centre has the id or the query throws.
        /// </summary>
        public static Centro GetCentro(int idCentro)
        {
            var db = DBRepository.GetInstance;
            try
            {
                return db.Table<Centro>().Where(w => w.IdCentro == idCentro).FirstOrDefault();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        public static List<Centro> GetCentros()
        {
            var db = DBRepository.GetInstance;
            try
            {
                return db.Table<Centro>().ToList();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Overload that filters the local centres by their IdEntidad, for example to list the
        /// centres of the entity the user selected. No match gives an empty list.
        /// </summary>
        public static List<Centro> GetCentros(int IdEntidad)
        {
            var db = DBRepository.GetInstance;
            try
            {
                return db.Table<Centro>().Where(w => w.IdEntidad == IdEntidad).ToList();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        #endregion

        #region Categoria

        /// <summary>
        /// Returns the server's category list, or an empty list on an exception. Nothing here
        /// stores categories locally.
        /// </summary>
        public static List<Categoria> GetCategoriasWeB()
        {
            var result = new List<Categoria>();

            var user = AppReferences.GetReferencia("usuario");

            string url = URLSERVICES.MAESTRO_CATEGORIAS;
            try
            {
                result = HttpProcess.GET<Categoria>(url);

            }
            catch (Exception ex)
            {
            }
            return result;
        }
        #endregion

        #region Sugerencia

        /// <summary>
        /// Fetches suggestions for the given state under the current session and orders them newest
        /// first by their formatted creation date. The token lookup happens before the try, so a
        /// missing user throws.
        /// </summary>
        public static List<Sugerencia> GetSugerenciasWeB(string Estado)
        {
            var result = new List<Sugerencia>();

            var user = AppReferences.GetReferencia("usuario") as Usuario;

            string url = URLSERVICES.SUGERENCIAS +
                "/" + user.TokenSession + "/" + Estado;
            try
            {
                result = HttpProcess.GET<Sugerencia>(url);
                // Sorting is inside the try, so a failure while ordering keeps the unsorted list
                // already assigned.
                result = result.OrderByDescending(w => w.GetFechaCreacionFormato()).ToList();

            }
            catch (Exception ex)
            {
            }
            return result;

        }

        /// <summary>
        /// Unlike the account calls, this URL is not space-replaced before posting.
        /// </summary>
        public static string SendSugerenciaNueva(Sugerencia_New sugNuevo)
        {
            var user = AppReferences.GetReferencia("usuario") as Usuario;
            var param = sugNuevo;
            string url = URLSERVICES.SUGERENCIAS_NEW + "/" + user.TokenSession;

            try
            {
                var result = HttpProcess.POST<Sugerencia_New>(url, param);
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }

        #endregion

        #region Sugerencia Detalle

        /// <summary>
        /// Loads the comments of one suggestion, ordered newest first by their formatted comment
        /// date.
        /// </summary>
        public static List<Sugerencia_Det> GetSugerenciasDetWeB(string IdSugerencia)
        {
            var result = new List<Sugerencia_Det>();

            var user = AppReferences.GetReferencia("usuario") as Usuario;

            string url = URLSERVICES.SUGERENCIAS_DET + "/" +
                user.TokenSession + "/" + IdSugerencia;
            try
            {
                result = HttpProcess.GET<Sugerencia_Det>(url);
                result = result.OrderByDescending(w => w.GetFechaComentarioFormato()).ToList();
            }
            catch (Exception ex)
            {
            }
            return result;
        }

        /// <summary>
        /// Returns the strings the server lists for the attachments of one suggestion detail. Both
        /// ids go into the path, after the token.
        /// </summary>
        public static List<string> GetSugerenciasDetAdjWeB(string IdSugerencia, string IdSugerenciaDet)
        {
            var result = new List<string>();

            var user = AppReferences.GetReferencia("usuario") as Usuario;

            string url = URLSERVICES.SUGERENCIAS_DET_ADJ + "/" +
                user.TokenSession + "/" + IdSugerencia + "/" + IdSugerenciaDet;
            try
            {
                result = HttpProcess.GET<string>(url);
            }
            catch (Exception ex)
            {
            }
            return result;
        }

        /// <summary>
        /// Posts a new comment under the current session and returns the reply or the exception
        /// message.
        /// </summary>
        public static string SendSugerenciaComentario(Sugerencia_Det sugNuevoComentario)
        {
            var user = AppReferences.GetReferencia("usuario") as Usuario;
            var param = sugNuevoComentario;
            string url = URLSERVICES.SUGERENCIAS_ADD + "/" + user.TokenSession;

            try
            {
                var result = HttpProcess.POST<Sugerencia_Det>(url, param);
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }
        #endregion

        #region Transferencia

        /// <summary>
        /// Posts the transfer payload under the session token; the reply or the error text comes
        /// back as a string.
        /// </summary>
        public static string SendTransferencia(Transferencia trans)
        {
            var user = AppReferences.GetReferencia("usuario") as Usuario;
            var param = trans;
            string url = URLSERVICES.SUGERENCIAS_TRANSFERIR + "/" + user.TokenSession;

            try
            {
                var result = HttpProcess.POST<Transferencia>(url, param);
                return result;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

        }



        #endregion

        #region Adjunto

        /// <summary>
        /// This overload uploads nothing: it only upserts each attachment into the local table. An
        /// empty list does nothing.
        /// </summary>
        public static void SendUploadAdjunto(List<SugerenciaAdjunto> adjunto)
        {
            var user = AppReferences.GetReferencia("usuario");

            foreach (var item in adjunto)
            {
                var db = DBRepository.GetInstance;
                db.InsertOrReplace(item);

            }
        }

        /// <summary>
        /// Reads the file named by PathFile fully into memory, then posts the raw bytes. The file's
        /// base name and extension, plus the suggestion ids, are sent as URL segments.
        /// </summary>
        public static string SendUploadAdjunto(SugerenciaAdjunto adjunto)
        {
            var user = AppReferences.GetReferencia("usuario") as Usuario;

            //Obtengo Bytes
            Android.Net.Uri imageUri = Android.Net.Uri.Parse(adjunto.PathFile);
            byte[] byteArray;

            string[] partesNombre;
            string nombreArchivo;

            // Opens the path component of the parsed URI. A missing file throws here, outside the
            // try, so the caller gets the exception rather than a message string.
            using (FileStream sourceStream = File.OpenRead(imageUri.Path))
            {
                sourceStream.Seek(0, SeekOrigin.Begin);
                byteArray = new byte[sourceStream.Length];

                int count = 0;

                // The loop runs exactly Length times, so ReadByte never reaches its end-of-stream
                // value of -1 before the loop stops.
                while (count < sourceStream.Length)
                {
                    byteArray[count++] = Convert.ToByte(sourceStream.ReadByte());
                }

                //nombre de archivo
                var partesRuta = sourceStream.Name.Split('/');
                // Takes the segment after the last '/' of the stream's path as the file name.
                var originalName = partesRuta[partesRuta.Length - 1];
                // For "foto.jpg" this gives "foto" and "jpg". For "a.b.jpg" only "a" and "b" are
                // used below. A name with no dot leaves a single part, so partesNombre[1] throws
                // before the try.
                partesNombre = originalName.Split('.');

            }


            // Example: token T, file "foto.jpg", suggestion 5 and detail 9 give
            // SUGERENCIAS_ADJUNTO + "/T/foto/jpg/5/9".
            string url = string.Format("{0}/{1}/{2}/{3}/{4}/{5}",
                                                URLSERVICES.SUGERENCIAS_ADJUNTO,
                                                                user.TokenSession, partesNombre[0], partesNombre[1],
                                                                    adjunto.IdSugerencia, adjunto.IdSugerenciaDet);

            try
            {
                // Upload errors are logged to the console and also returned as the result string.
                var result = HttpProcess.PostFileUpload(url, byteArray);
                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return ex.Message;
            }
        }
        #endregion
    }
}
