namespace Mobile.SIS.Droid.Base
{
    /// <summary>
    /// Archivo adjunto: uri y ruta completa
    /// </summary>
    public class AppFile
    {
        public Android.Net.Uri uri;
        public string FullPath;
    }
}
