namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common;
    using Agatha.Common.Attributes;

    /// <summary>
    /// Request for a serialized setting
    /// </summary>
    [DataContract]
    public class LoadSerializedSettingRequest : LanvaniaRequest
    {
        /// <summary>
        /// The setting name field
        /// </summary>
        private string SettingNameField;

        /// <summary>
        /// Gets or sets the name of the setting.
        /// </summary>
        /// <value>The name of the setting.</value>
        public string SettingName
        {
            get
            {
                // The name is passed as given, with no trimming or case change here.
                return SettingNameField;
            }

            set
            {
                SettingNameField = value;
            }
        }
    }
}
