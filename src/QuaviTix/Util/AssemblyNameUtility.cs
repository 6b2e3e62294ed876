/*
 * Takes the simple name and the version out of a comma-separated assembly full name.
 */
using System;

namespace QuaviTix.Util {
    public static class AssemblyNameUtility {
        public static string GetName(string fullname) {
            return fullname.Split(',')[0];
        }

        public static Version GetVersion(string fullname) {
            string[] splitName = fullname.Split(',');
            foreach (string element in splitName) {
                if (element.Trim().StartsWith("Version")) {
                    return new Version(element.Split('=')[1]);
                }
            }
            throw new ArgumentException("Invalid Assembly Name Format");
        }
    }
}
