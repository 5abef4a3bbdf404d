/*
 * Process-wide store that hands objects between screens by string key, such as "usuario" and
 * "sugerencia". The ConcurrentDictionary keeps access from different threads consistent.
 */
using System.Collections.Concurrent;

namespace Mobile.SIS.Droid.Referencias
{
    public static class AppReferences
    {
        private static readonly ConcurrentDictionary<string, object> referencias = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// An unknown key gives null rather than throwing, and setting an existing key overwrites
        /// it.
        /// </summary>
        public static object GetReferencia(string clave)
        {
            object valor;
            return referencias.TryGetValue(clave, out valor) ? valor : null;
        }

        public static void SetReferencia(string clave, object valor)
        {
            referencias[clave] = valor;
        }
    }
}
