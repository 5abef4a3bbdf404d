/*
 * Builds the absolute addresses of the remote web service operations by joining one server base
 * address with fixed operation paths. Every property is recomputed on each read, so callers always
 * get the current base. When the SIS_SERVIDOR environment variable is unset, a fixed default base
 * is used.
 */
namespace Mobile.SIS.Droid.WebReference
{
    /// <summary>
    /// Define urls de los web services
    /// </summary>
    public static class URLSERVICES
    {
        public static string SERVIDOR => System.Environment.GetEnvironmentVariable("SIS_SERVIDOR") ?? "https://suggestions-api.example";

        #region Usuarios
        /// <summary>
        /// User account operations share the Maestros.svc service with the lookup lists below.
        /// </summary>
        public static string USUARIO_LOGIN => SERVIDOR + "/Maestros.svc/Login";
        public static string USUARIO_NUEVO => SERVIDOR + "/Maestros.svc/NuevoUsuario";
        public static string USUARIO_RECUPERAR => SERVIDOR + "/Maestros.svc/RecuperarUsuario";
        public static string USUARIO_CAMBIARPASS => SERVIDOR + "/Maestros.svc/CambiarPass";
        public static string USUARIO_CAMBIARNOMBRE => SERVIDOR + "/Maestros.svc/CambiarNombre";
        #endregion

        #region Maestros
        public static string MAESTRO_ROLES => SERVIDOR + "/Maestros.svc/Roles";
        public static string MAESTRO_SECTORES => SERVIDOR + "/Maestros.svc/Sectores";
        public static string MAESTRO_ENTIDADES => SERVIDOR + "/Maestros.svc/Entidades";
        public static string MAESTRO_CENTROS => SERVIDOR + "/Maestros.svc/Centros";
        public static string MAESTRO_CATEGORIAS => SERVIDOR + "/Maestros.svc/Categorias";
        #endregion

        #region Sugerencias
        /// <summary>
        /// Suggestion operations, including details, comments, transfer, closing and attachments.
        /// </summary>
        public static string SUGERENCIAS => SERVIDOR + "/Sugerencias.svc/Sugerencias";
        public static string SUGERENCIAS_DET => SERVIDOR + "/Sugerencias.svc/SugerenciasDet";
        public static string SUGERENCIAS_NEW => SERVIDOR + "/Sugerencias.svc/NuevaSugerencia";
        public static string SUGERENCIAS_ADD => SERVIDOR + "/Sugerencias.svc/NuevoComentario";
        public static string SUGERENCIAS_TRANSFERIR => SERVIDOR + "/Sugerencias.svc/Transferencia";
        public static string SUGERENCIAS_ADJUNTO => SERVIDOR + "/Sugerencias/UploadAdjunto";
        public static string SUGERENCIAS_CERRAR => SERVIDOR + "/Sugerencias.svc/CerrarSugerencia";
        public static string SUGERENCIAS_DET_ADJ => SERVIDOR + "/Sugerencias.svc/SugerenciasDetAdjuntos";
        #endregion
    }
}
