 namespace Lanvania.Services.RequestsAndResponses
{
    using System.Collections.Generic;
    using Agatha.Common.Attributes;

    /// <summary>
    /// Represent an Error when Importing
    /// </summary>
    [DataContract]
    public class ImportError
    {
        /// <summary>
        /// The error field
        /// </summary>
        private string ErrorField;

        /// <summary>
        /// The error details field
        /// </summary>
        private List<string> ErrorDetailsField;

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        public string Error
        {
            get
            {
                // This holds the main message, and ErrorDetails may carry further lines.
                return ErrorField;
            }

            set
            {
                ErrorField = value;
            }
        }

        /// <summary>
        /// Gets or sets the error details.
        /// </summary>
        /// <value>
        /// The error details.
        /// </value>
        public List<string> ErrorDetails
        {
            get
            {
                // This is null when never set, so callers reading the details must allow for that.
                return ErrorDetailsField;
            }

            set
            {
                ErrorDetailsField = value;
            }
        }
    }
}
