/*
 * Attaches one text to a class, property or field. The text is fixed at construction, and a
 * derived attribute can pass a composed string through this constructor.
 */
using System;

namespace QuaviTix.Settings
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class DescriptionAttribute : Attribute
    {
        public string Text { get; private set; }

        public DescriptionAttribute(string text)
        {
            Text = text;
        }
    }
}
