/*
 * Marker attribute with no data, applicable once to a property or field and inherited by derived
 * members.
 */
using System;

namespace QuaviTix.Settings
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ExternalStoreAttribute : Attribute
    {
        public ExternalStoreAttribute()
            : base()
        { }
    }
}
