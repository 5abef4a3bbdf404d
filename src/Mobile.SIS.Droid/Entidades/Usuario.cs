using SQLite;

namespace Mobile.SIS.Droid.Entidades
{
    public class Usuario
    {
        /// <summary>
        /// IdUsuario is the SQLite primary key, so the table holds one row per user id.
        /// </summary>
        [PrimaryKey]
        public int IdUsuario { get; set; }
        public string UserName { get; set; }
        public string Nombre { get; set; }
        public string Email { get; set; }
        public int IdEntidad { get; set; }
        public int IdCentro { get; set; }
        public int IdSector { get; set; }
        public int IdRol { get; set; }
        public string TokenSession { get; set; }
        /// <summary>
        /// LoginActivity restores the session at startup only when this holds exactly "SI".
        /// </summary>
        public string PreserveLogin { get; set; }
        public string Pass { get; set; }
    }
}
