using System;

namespace QuaviTix.Settings {
    /// <summary>
    /// Indicates that the remote setting resolution should immediately replace the local setting
    /// with the remote setting (even if the settings to not differ or if the remote setting
    /// is not valid).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class UseRemoteReplaceLocalAttribute : Attribute {
        /// <summary>
        /// Carries no data; applying it to a property or field is the whole signal.
        /// </summary>
        public UseRemoteReplaceLocalAttribute() { }
    }
}
