namespace Lanvania.Services.RequestsAndResponses
{
    using System;
    using Agatha.Common;
    using Agatha.Common.Attributes;

    /// <summary>
    /// Request for a setting after a certain date
    /// </summary>
    [DataContract]
    public class LoadSettingsAfterRequest : LanvaniaRequest
    {
        /// <summary>
        /// The time stamp
        /// </summary>
        private DateTime TimeStampField;

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>The start.</value>
        public DateTime TimeStamp
        {
            get
            {
                // When unset, this is DateTime.MinValue, the earliest value a DateTime can hold.
                return TimeStampField;
            }

            set
            {
                TimeStampField = value;
            }
        }
    }
}
