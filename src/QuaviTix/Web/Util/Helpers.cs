/*
 * Exposes the invariant culture as a shared field for formatting and parsing that does not depend
 * on culture.
 */
using System.Globalization;
using QuaviTix.Tasks;

namespace QuaviTix.Web.Util {
    class Helpers {
        /// <summary>
        /// The invariant culture.
        /// </summary>
        public static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
    }
}
