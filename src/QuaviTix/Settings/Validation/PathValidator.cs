using System;
using System.IO;
using System.Linq;

namespace QuaviTix.Settings.Validation {
    public class PathValidator : ValidatorBase {
        /// <summary>
        /// Sets whether the path allows empty.
        /// </summary>
        /// <remarks>Null or a blank string are both considered empty for this property.</remarks>
        public bool AllowEmpty { get; set; }

        /// <summary>
        /// A string array representing all of the extensions (including the .) that are allowed to be accepted by this property into the settings.
        /// </summary>
        public string[] AllowedExtensions { get; set; }

        /// <summary>
        /// Checks run type, emptiness, extension, then disk; empty returns AllowEmpty early. The
        /// extension loses its dot, so "a\b.PNG" compares "PNG" case-insensitively. A directory
        /// fails File.Exists.
        /// </summary>
        public override bool IsValid(object value) {
            // Cast value to path string
            var path = value as string;

            // If cast fails or is a empty string
            if (path == null)
                return false;
            if (string.IsNullOrEmpty(path))
                return AllowEmpty;

            // Validate allowed extensions
            // Remove all dots from the beginning of the "Filter Extension"
            if (!AllowedExtensions.Any(extension => extension.TrimStart('.').Equals(
                    Path.GetExtension(path).TrimStart('.'), StringComparison.InvariantCultureIgnoreCase)))
                return false;

            // Test if file exists
            return File.Exists(path);
        }

        public override string GetErrorMessage() {
            return "Path must point to a file that exists.";
        }

        /// <summary>
        /// Shares the AllowedExtensions array with the original instead of copying it.
        /// </summary>
        public override ValidatorBase Copy() {
            return new PathValidator
            {
                AllowEmpty = AllowEmpty,
                AllowedExtensions = AllowedExtensions
            };
        }
    }
}
