using System;
using System.Globalization;
using System.Reflection;
using QuaviTix.Settings.Data;

namespace QuaviTix.Settings
{
    public static class PrimitiveParser
    {
        public static object Parse(SimpleValue value)
        {
            return Parse(value, value.Value);
        }

        public static object Parse(SimpleValue typeInformation, string value)
        {
            // Type.GetType returns null when the name cannot be resolved, and the call below then
            // throws.
            var type = Type.GetType(typeInformation.Type.TypeName);
            if(type.IsPrimitive || type == typeof(TimeSpan))
            {
                // Picks the static Parse(string, IFormatProvider) overload where the type has one,
                // so numbers are read in the invariant culture they are written in; else Parse(string).
                var arguments = type.GetMethod("Parse", new[] {typeof(string), typeof(IFormatProvider)}) == null ? new object[] {value} : new object[] {value, CultureInfo.InvariantCulture};
                return type.InvokeMember("Parse", BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, arguments);
            }
            throw new ArgumentException("Value provided was not a simple type");
        }

        public static bool IsPrimitive(SimpleValue value)
        {
            var type = Type.GetType(value.Type.TypeName);
            return type.IsPrimitive || type == typeof(TimeSpan);
        }
    }
}
