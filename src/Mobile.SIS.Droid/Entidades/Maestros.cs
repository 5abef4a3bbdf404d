/*
 * SQLite table rows for the master data (entidades, centros, sectores, roles and categorías) plus
 * a row holding the database version. Centro and Sector refer to their parents only through plain
 * integer ids.
 */
using SQLite;

namespace Mobile.SIS.Droid.Entidades
{
    public class Entidad
    {
        [PrimaryKey]
        public int IdEntidad { get; set; }
        public string Nombre { get; set; }
    }

    public class Centro
    {
        [PrimaryKey]
        public int IdCentro { get; set; }
        public int IdEntidad { get; set; }
        public string Nombre { get; set; }
    }

    public class Sector
    {
        [PrimaryKey]
        public int IdSector { get; set; }
        public int IdEntidad { get; set; }
        public int IdCentro { get; set; }
        public string NombreSector { get; set; }
    }

    public class Rol
    {
        [PrimaryKey]
        public int IdRol { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// Unlike the other tables, Categoria has no [PrimaryKey] attribute.
    /// </summary>
    public class Categoria
    {
        public int IdCategoria { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>
    /// The version text itself is the key, so each distinct version string can be stored only once.
    /// </summary>
    public class VersionDB
    {
        [PrimaryKey]
        public string Version { get; set; }
    }
}
