namespace Lanvania.Services.RequestsAndResponses
{
    using System;
    using System.Collections.Generic;
    using Agatha.Common.Attributes;
    using QuaviTix.Settings.Data;

    /// <summary>
    /// Response for a serialized setting
    /// </summary>
    [DataContract]
    public class LoadSettingsAfterReponse : LanvaniaResponse
    {
        /// <summary>
        /// The last modified time
        /// </summary>
        private DateTime LastModifiedTimeField;

        /// <summary>
        /// The setting/value dictionary
        /// </summary>
        private Dictionary<string, ObjectValue> SettingLookupField;

        /// <summary>
        /// Gets or sets the setting lookup.
        /// </summary>
        /// <value>The setting lookup.</value>
        public Dictionary<string, ObjectValue> SettingLookup
        {
            get
            {
                // XmlSerializer cannot handle a property whose type implements IDictionary, so
                // this response needs the DataContractSerializer path, with useXmlSerializer set
                // to false.
                return SettingLookupField;
            }

            set
            {
                SettingLookupField = value;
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
                // This is a single time for the whole batch, not one per setting.
                return LastModifiedTimeField;
            }

            set
            {
                LastModifiedTimeField = value;
            }
        }
    }
}
