/*
 * Declares an attribute that carries no data. It may be applied more than once to classes,
 * structs, enums, constructors, methods, properties, interfaces and delegates, and it is marked
 * with itself.
 */
using System;

namespace Bridge
{
    [External]
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Interface | System.AttributeTargets.Delegate, AllowMultiple = true)]
    public sealed class ExternalAttribute : Attribute
    {
        public ExternalAttribute()
        {
        }
    }
}
