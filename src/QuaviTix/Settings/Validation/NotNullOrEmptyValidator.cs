/*
 * A validator that accepts only non-empty strings. It has no fields, so Copy and the message
 * methods carry no state.
 */
using QuaviTix.Logging;

namespace QuaviTix.Settings.Validation {
    /// <summary>
    /// Specifies that the value should not be null or empty.
    /// </summary>
    public class NotNullOrEmptyValidator : ValidatorBase {

        public override bool IsValid(object value) {
            // Any value that is not a string, such as the int 5, becomes null here and is
            // rejected.
            var strValue = value as string;
            return !string.IsNullOrEmpty(strValue);
        }

        public override string GetErrorMessage() {
            return "The value cannot be null or empty";
        }

        public override ValidatorBase Copy() {
            return new NotNullOrEmptyValidator();
        }

        public override string ToString() {
            return "Cannot be null or blank";
        }
    }
}
