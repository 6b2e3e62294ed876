namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// Gets a list of institution
    /// </summary>
    [DataContract]
    public class ListInstitutionsRequest : LanvaniaRequest
    {
        /// <summary>
        /// An institution ID token. This should be null if you wish to retrieve a list of institutions.
        /// </summary>
        private byte[] InstitutionIdTokenField;

        /// <summary>
        /// Gets or sets an institution ID token. This should be null if you wish to retrieve a list of institutions.
        /// </summary>
        /// <value>
        /// An institution ID token. This should be null if you wish to retrieve a list of institutions.
        /// </value>
        public byte[] InstitutionIdToken
        {
            get
            {
                // Unlike most requests here, this one derives from LanvaniaRequest, not
                // LanvaniaSecureRequest. The token array is held by reference, not copied.
                return InstitutionIdTokenField;
            }

            set
            {
                InstitutionIdTokenField = value;
            }
        }
    }
}
