/*
 * Declares a parameterless marker attribute that can be placed on fields or properties.
 */
using System;

namespace QuaviTix.Settings {
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class UseRemoteKeepLocalAttribute : Attribute {
        public UseRemoteKeepLocalAttribute() { }
    }
}
