namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// The institution update request
    /// </summary>
    [DataContract]
    public class UpdateInstitutionRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The institutions
        /// </summary>
        private InstitutionEx[] InstitutionsField;

        /// <summary>
        /// Gets or sets the institutions.
        /// </summary>
        /// <value>
        /// The institutions.
        /// </value>
        public InstitutionEx[] Institutions
        {
            get
            {
                // This is an array, so several institutions can go in one request. Null and empty
                // arrays are not rejected here.
                return InstitutionsField;
            }

            set
            {
                InstitutionsField = value;
            }
        }
    }
}
