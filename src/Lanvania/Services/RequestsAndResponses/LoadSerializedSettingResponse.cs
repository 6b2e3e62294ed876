namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using System;

    /// <summary>
    /// Response for a serialized setting
    /// </summary>
    [DataContract]
    public class LoadSerializedSettingResponse : LanvaniaResponse
    {
        /// <summary>
        /// The setting name
        /// </summary>
        private string SettingNameField;

        /// <summary>
        /// The last modified time
        /// </summary>
        private DateTime LastModifiedTimeField;

        /// <summary>
        /// The serialized setting
        /// </summary>
        private string SerializedSettingValueField;

        /// <summary>
        /// Gets or sets the name of the setting.
        /// </summary>
        /// <value>The name of the setting.</value>
        public string SettingName
        {
            get
            {
                // Nothing here checks this name against the one in the request.
                return SettingNameField;
            }

            set
            {
                SettingNameField = value;
            }
        }

        /// <summary>
        /// Gets or sets the last modified time for the setting
        /// </summary>
        /// <value>The last modified time.</value>
        public DateTime LastModifiedTime
        {
            get
            {
                // DateTime is a struct, so an unset value is DateTime.MinValue rather than null.
                return LastModifiedTimeField;
            }

            set
            {
                LastModifiedTimeField = value;
            }
        }

        /// <summary>
        /// Gets or sets the serialized setting value
        /// </summary>
        /// <value>The serialized setting value.</value>
        public string SerializedSettingValue
        {
            get
            {
                // The value is kept as text, and turning it back into a typed value is left to the
                // caller. It may be null when never set.
                return SerializedSettingValueField;
            }

            set
            {
                SerializedSettingValueField = value;
            }
        }
    }
}
