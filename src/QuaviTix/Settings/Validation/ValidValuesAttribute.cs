using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.Logging;

namespace QuaviTix.Settings.Validation {
    /// <summary>
    /// Define a set of values that will be used to validate a setting value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ValidValuesAttribute : Attribute {
        /// <summary>
        /// A list of valid values, or param the required data type is not a string, null.
        /// </summary>
        public List<string> ValidValues { get; private set; }

        /// <summary>
        /// Values are kept as strings; this attribute is not an IValidationAttribute, so it
        /// produces no validator.
        /// </summary>
        public ValidValuesAttribute(params string[] values) {
            ValidValues = values.ToList();
        }
    }
}
