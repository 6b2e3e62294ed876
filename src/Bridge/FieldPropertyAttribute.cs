/*
 * Declares a data-free attribute allowed only on properties, once each.
 */
using System;

namespace Bridge
{
    [External]
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FieldPropertyAttribute : Attribute
    {
        public FieldPropertyAttribute()
		{
		}
    }
}
