/*
 * Declares an empty Stubs class in the WCF namespace and a SharedCodeVersion class that holds two
 * public, mutable static version strings.
 */
using System.Xml.Serialization;
using QuaviTix.Util;

namespace Agatha.Common.WCF
{
    public class Stubs
    {
    }
}
namespace QuaviTix.Util
{
    public class SharedCodeVersion
    {
        /// <summary>
        /// Last breaking change
        /// </summary>
        public static string CurrentSharedCodeVersion = "13.5.35.4";
        public static string CurrentSharedCodeDate = "05/19/2014";

        public SharedCodeVersion()
        { }
    }
}
