using System;

namespace QuaviTix.Settings.Validation {
    /// <summary>
    /// Specifies that the value must be less than or equal to the value specified.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false,
        Inherited = true)]
    public class MaxAttribute : Attribute, IValidationAttribute {
        private readonly long _maxValue;

        /// <summary>
        /// The limit is stored as long and passed into a new MaxValidator on each GetValidator
        /// call.
        /// </summary>
        public MaxAttribute(long maxValue) {
            _maxValue = maxValue;
        }

        public ValidatorBase GetValidator() {
            return new MaxValidator(_maxValue);
        }
    }
}
