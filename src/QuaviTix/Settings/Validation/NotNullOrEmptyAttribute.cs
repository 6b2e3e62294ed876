using System;

namespace QuaviTix.Settings.Validation {
    /// <summary>
    /// Specifies that the value should not be null or empty.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false,
        Inherited = true)]
    public class NotNullOrEmptyAttribute : Attribute, IValidationAttribute {
        /// <summary>
        /// Stateless, so each call yields an equivalent new validator.
        /// </summary>
        public ValidatorBase GetValidator() {
            return new NotNullOrEmptyValidator();
        }
    }
}
