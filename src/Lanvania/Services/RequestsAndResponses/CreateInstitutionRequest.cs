namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// Creates an institution
    /// </summary>
    [DataContract]
    public class CreateInstitutionRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The institution to create
        /// </summary>
        private InstitutionEx InstitutionField;

        /// <summary>
        /// The email for the admin user to create for that institution (Can be empty)
        /// </summary>
        private string AdminUserField;

        /// <summary>
        /// Gets or sets the institution.
        /// </summary>
        /// <value>
        /// The institution.
        /// </value>
        public InstitutionEx Institution
        {
            get
            {
                // The new institution's id comes back separately in CreateInstitutionResponse.Id.
                return InstitutionField;
            }

            set
            {
                InstitutionField = value;
            }
        }

        /// <summary>
        /// Gets or sets the email for the admin user to create for that institution (can be empty)
        /// </summary>
        /// <value>
        /// The admin user's email.
        /// </value>
        public string AdminUser
        {
            get
            {
                // No format check is made on this text here. Any string, including null or empty,
                // passes through unchanged.
                return AdminUserField;
            }

            set
            {
                AdminUserField = value;
            }
        }
    }
}
