namespace Lanvania.Services.RequestsAndResponses
{
    using System;
    using Agatha.Common.Attributes;
    using QuaviTix.Settings.Data;

    /// <summary>
    /// Loads a single, native type setting
    /// </summary>
    [DataContract]
    public class LoadSettingResponse : LanvaniaResponse
    {
        /// <summary>
        /// The setting name
        /// </summary>
        private string SettingNameField;

        /// <summary>
        /// The last time this setting was modified
        /// </summary>
        private DateTime LastModifiedTimeField;

        /// <summary>
        /// The contained native type
        /// </summary>
        private ObjectValue SettingValueField;

        /// <summary>
        /// Gets or sets the name of the setting.
        /// </summary>
        /// <value>The name of the setting.</value>
        public string SettingName
        {
            get
            {
                // This may differ from the requested name if the server changes it. Nothing here
                // checks that the two match.
                return SettingNameField;
            }

            set
            {
                SettingNameField = value;
            }
        }

        /// <summary>
        /// Gets or sets the last time this value was modified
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
        /// Gets or sets the setting value.
        /// </summary>
        /// <value>The setting value.</value>
        public ObjectValue SettingValue
        {
            get
            {
                // The value stays typed as ObjectValue, unlike LoadSerializedSettingResponse,
                // which carries the value as a string.
                return SettingValueField;
            }

            set
            {
                SettingValueField = value;
            }
        }
    }
}
