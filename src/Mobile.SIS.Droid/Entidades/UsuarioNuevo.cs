/*
 * Registration data for a new user: credentials, name, email, DNI and the chosen entidad, centro
 * and sector ids.
 */
namespace Mobile.SIS.Droid.Entidades
{
    public class UsuarioNuevo
    {
        public string User { get; set; }
        public string Pass { get; set; }
        public string Nombre { get; set; }
        public string Email { get; set; }
        public int IdEntidad { get; set; }
        public int IdCentro { get; set; }
        public int IdSector { get; set; }
        public string DNI { get; set; }
    }
}
