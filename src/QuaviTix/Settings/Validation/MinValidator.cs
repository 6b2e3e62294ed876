using System;
using System.Xml.Serialization;
using QuaviTix.Logging;

namespace QuaviTix.Settings.Validation {
    /// <summary>
    /// Specifies that the value must be greater than or equal to the value specified.
    /// </summary>
    /// <remarks>
    /// At current time it uses IConvertible to achieve maximum value comparison functionality.  Be aware this 
    /// function could potentially do a cast and comparison that the developer does not expect.  e.g.:
    ///         // "1.4" comparison >= "1"
    ///         decimal f = 1.4m;
    ///         IConvertable c = f;
    ///         long l = c.ToInt64(System.Globalization.CultureInfo.CurrentCulture));
    ///         if (1 >= l) {
    ///             MessageBox.Show("This is true");
    ///         }
    /// Because of this '[Max(1)] public decimal f = 1.4m;' Will always return true when tested with 'IsValid(object value)' all
    /// values will be cast to a Int64.
    /// </remarks>
    public class MinValidator : ValidatorBase {
        public long MinValue { get; set; }

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; MinValue is then set from the XML.
        /// </summary>
        public MinValidator() { }

        public MinValidator(long minValue) {
            MinValue = minValue;
        }

        public override bool IsValid(object value) {
            try {
                // Same conversion as MaxValidator: 2.5 becomes 2 and null becomes 0, so null
                // passes whenever MinValue is 0 or less; conversion errors return false.
                var val = Convert.ToInt64(value);
                return val >= MinValue;
            } catch {
                return false;
            }
        }

        public override string GetErrorMessage() {
            return string.Format("The value must be greater than {0}", MinValue);
        }

        public override ValidatorBase Copy() {
            return new MinValidator(MinValue);
        }

        public override string ToString() {
            return string.Format("Must be {0} or greater", MinValue);
        }
    }
}
