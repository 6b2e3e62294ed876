namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// Uploads a new license
    /// </summary>
    [DataContract]
    public class UploadLicenseRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The license to upload
        /// </summary>
        private byte[] LicenseField;

        /// <summary>
        /// Gets or sets the license.
        /// </summary>
        /// <value>
        /// The license.
        /// </value>
        public byte[] License
        {
            get
            {
                // The licence bytes are held by reference and written as base64 on the
                // XmlSerializer path.
                return LicenseField;
            }

            set
            {
                LicenseField = value;
            }
        }
    }
}
