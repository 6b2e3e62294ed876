using System;

namespace QuaviTix.Settings.Validation {
    /// <summary>
    /// Used to validate that a settings value represents a file that exists on a disk.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false,
        Inherited = true)]
    public class PathAttribute : Attribute, IValidationAttribute {
        /// <summary>
        /// Sets whether the path allows empty.
        /// </summary>
        /// <remarks>Null or a blank string are both considered empty for this property.</remarks>
        public bool AllowEmpty;

        /// <summary>
        /// A string array representing all of the extensions (including the .) that are allowed to be accepted by this property into the settings.
        /// </summary>
        public string[] AllowedExtensions;

        /// <summary>
        /// The validator receives the same AllowedExtensions array, not a copy, so later changes to
        /// it are seen by both.
        /// </summary>
        public ValidatorBase GetValidator() {
            return new PathValidator
            {
                AllowEmpty = AllowEmpty,
                AllowedExtensions = AllowedExtensions
            };
        }
    }
}
