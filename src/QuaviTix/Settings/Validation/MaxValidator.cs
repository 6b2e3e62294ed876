using System;
using System.Xml.Serialization;
using QuaviTix.Logging;

namespace QuaviTix.Settings.Validation {
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read each concrete validator wherever ValidatorBase
    /// is the declared type; a new subclass needs its own entry.
    /// </summary>
    [XmlInclude(typeof(MaxValidator))]
    [XmlInclude(typeof(PathValidator))]
    [XmlInclude(typeof(MinValidator))]
    [XmlInclude(typeof(NotNullOrEmptyValidator))]
    public abstract class ValidatorBase {
        public abstract bool IsValid(object value);
        public abstract string GetErrorMessage();
        public abstract ValidatorBase Copy();
    }

    /// <summary>
    /// Specifies that the value must be less than or equal to the value specified.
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
    public class MaxValidator : ValidatorBase {
        public long MaxValue { get; set; }

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; MaxValue is then set from the XML.
        /// </summary>
        public MaxValidator() { }

        public MaxValidator(long maxValue) {
            MaxValue = maxValue;
        }

        public override bool IsValid(object value) {
            try {
                // Convert.ToInt64 rounds to even (2.5 gives 2, 1.5 gives 2), parses integer
                // strings and turns null into 0; overflow or unparsable input lands in the catch
                // and fails.
                var val = Convert.ToInt64(value);
                return val <= MaxValue;
            } catch {
                return false;
            }
        }

        public override string GetErrorMessage() {
            return string.Format("The value must be less than {0}", MaxValue);
        }

        public override ValidatorBase Copy() {
            return new MaxValidator(MaxValue);
        }

        public override string ToString() {
            return string.Format("Must be {0} or less", MaxValue);
        }
    }
}
