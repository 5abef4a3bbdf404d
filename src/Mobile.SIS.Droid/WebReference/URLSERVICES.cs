namespace Mobile.SIS.Droid.WebReference
{
    /// <summary>
    /// Define urls de los web services
    /// </summary>
    public static class URLSERVICES
    {

        #region Usuarios
        public const string USUARIO_LOGIN = "https://suggestions-api.example/Maestros.svc/Login";
        public const string USUARIO_NUEVO = "https://suggestions-api.example/Maestros.svc/NuevoUsuario";
        public const string USUARIO_RECUPERAR = "https://suggestions-api.example/Maestros.svc/RecuperarUsuario";
        public const string USUARIO_CAMBIARPASS = "https://suggestions-api.example/Maestros.svc/CambiarPass";
        public const string USUARIO_CAMBIARNOMBRE = "https://suggestions-api.example/Maestros.svc/CambiarNombre";
        #endregion

        #region Maestros
        public const string MAESTRO_ROLES = "https://suggestions-api.example/Maestros.svc/Roles";
        public const string MAESTRO_SECTORES = "https://suggestions-api.example/Maestros.svc/Sectores";
        public const string MAESTRO_ENTIDADES = "https://suggestions-api.example/Maestros.svc/Entidades";
        public const string MAESTRO_CENTROS = "https://suggestions-api.example/Maestros.svc/Centros";
        public const string MAESTRO_CATEGORIAS = "https://suggestions-api.example/Maestros.svc/Categorias";
        #endregion

        #region Sugerencias
        public const string SUGERENCIAS = "https://suggestions-api.example/Sugerencias.svc/Sugerencias";
        public const string SUGERENCIAS_DET = "https://suggestions-api.example/Sugerencias.svc/SugerenciasDet";
        public const string SUGERENCIAS_NEW = "https://suggestions-api.example/Sugerencias.svc/NuevaSugerencia";
        public const string SUGERENCIAS_ADD = "https://suggestions-api.example/Sugerencias.svc/NuevoComentario";
        public const string SUGERENCIAS_TRANSFERIR = "https://suggestions-api.example/Sugerencias.svc/Transferencia";
        public const string SUGERENCIAS_ADJUNTO = "https://suggestions-api.example/Sugerencias/UploadAdjunto";
        public const string SUGERENCIAS_CERRAR = "https://suggestions-api.example/Sugerencias.svc/CerrarSugerencia";
        public const string SUGERENCIAS_DET_ADJ = "https://suggestions-api.example/Sugerencias.svc/SugerenciasDetAdjuntos";
        #endregion
    }
}
