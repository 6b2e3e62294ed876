using System;
using System.Linq;

namespace QuaviTix.Util
{
    /// <summary>
    /// Finds types by the names that serialized settings record for them.
    /// </summary>
    public static class AssemblyUtil
    {
        /// <summary>
        /// Finds the type among the loaded assemblies. The assembly may be given by its full name
        /// or only by its simple name; the version it names is not required to match.
        /// </summary>
        public static Type GetType(string typeName, string assemblyName)
        {
            var simpleName = AssemblyNameUtility.GetName(assemblyName).Trim();
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.GetName().Name == simpleName);

            var type = assembly != null
                ? assembly.GetType(typeName)
                : Type.GetType(typeName + ", " + simpleName);

            if (type == null)
            {
                throw new TypeLoadException(string.Format("Type '{0}' was not found in assembly '{1}'", typeName, assemblyName));
            }

            return type;
        }
    }
}
