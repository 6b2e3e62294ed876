using System;

namespace QuaviTix.Settings.Validation {
    /// <summary>
    /// Specifies that the value must be greater than or equal to the value specified.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false,
        Inherited = true)]
    public class MinAttribute : Attribute, IValidationAttribute {
        private readonly long _minValue;

        /// <summary>
        /// The limit is stored as long and passed into a new MinValidator on each GetValidator
        /// call.
        /// </summary>
        public MinAttribute(long minValue) {
            _minValue = minValue;
        }

        public ValidatorBase GetValidator() {
            return new MinValidator(_minValue);
        }
    }
}
