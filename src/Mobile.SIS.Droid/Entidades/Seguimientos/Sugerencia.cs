/*
 * Data carriers for the suggestion workflow: list rows, a new suggestion, comments, attachments
 * and transfers. Dates arrive as text and are parsed only on request, each with a fixed
 * invariant-culture format.
 */
using System;
using System.Globalization;

namespace Mobile.SIS.Droid.Entidades.Seguimientos
{
    public class Sugerencia
    {
        public int IdSugerencia { get; set; }
        public string Asunto { get; set; }
        public string NombreUsuario { get; set; }
        public string EmailUsuario { get; set; }
        public int Respuestas { get; set; }
        public string FechaCreacion { get; set; }
        public string Estado { get; set; }
        public string SectorDirigido { get; set; }
        public string Categoria { get; set; }
        public string Alerta { get; set; }

        /// <summary>
        /// Expects day/month/four-digit year followed by 24-hour time to the minute. Any other
        /// layout, including one with seconds, throws FormatException, and a null FechaCreacion
        /// throws ArgumentNullException.
        /// </summary>
        public DateTime GetFechaCreacionFormato()
        {
            return DateTime.ParseExact(FechaCreacion, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A null Alerta becomes an empty string, so callers can compare or concatenate it without
        /// a null check.
        /// </summary>
        public string GetAlerta()
        {
            return Alerta ?? "";
        }
    }

    /// <summary>
    /// Holds both the sender's ids (user, centro, entidad, sector) and the target sector and
    /// centro, plus the category, subject and text.
    /// </summary>
    public class Sugerencia_New
    {
        public int idUsuario { get; set; }
        public int idCentro { get; set; }
        public int idEntidad { get; set; }
        public int idSectorUsuario { get; set; }
        public int idSectorDirigido { get; set; }
        public int idCentroDirigido { get; set; }
        public int idCategoria { get; set; }
        public string Asunto { get; set; }
        public string Comentario { get; set; }
    }

    public class Sugerencia_Det
    {
        public int IdSugerencia { get; set; }
        public int IdSugerenciaDet { get; set; }
        public string NombreUsuario { get; set; }
        public string Comentario { get; set; }
        public string FechaComentario { get; set; }

        /// <summary>
        /// Unlike the creation date, comment dates include seconds, so the same text parsed with
        /// the other method's format would throw.
        /// </summary>
        public DateTime GetFechaComentarioFormato()
        {
            return DateTime.ParseExact(FechaComentario, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }

    public class SugerenciaAdjunto
    {
        public int IdSugerenciaDet { get; set; }
        public int IdSugerencia { get; set; }
        public int Posicion { get; set; }
        public string PathFile { get; set; }

        public SugerenciaAdjunto()
        {
        }

        /// <summary>
        /// The parameter order (suggestion, detail, path, position) differs from the property
        /// order, so callers must pass the arguments by this signature.
        /// </summary>
        public SugerenciaAdjunto(int idSugerencia, int idSugerenciaDet, string pathFile, int posicion)
        {
            IdSugerencia = idSugerencia;
            IdSugerenciaDet = idSugerenciaDet;
            PathFile = pathFile;
            Posicion = posicion;
        }
    }

    /// <summary>
    /// Built by the detail screen from the chosen centro and sector to move a suggestion to them.
    /// </summary>
    public class Transferencia
    {
        public int IdSugerencia { get; set; }
        public int IdCentroDirigido { get; set; }
        public int IdSectorDirigido { get; set; }
    }
}
