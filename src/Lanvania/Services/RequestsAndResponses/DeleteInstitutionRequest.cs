namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// The institution delete request
    /// </summary>
    [DataContract]
    public class DeleteInstitutionRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The institutions
        /// </summary>
        private Institution[] InstitutionsField;

        /// <summary>
        /// Gets or sets the institutions.
        /// </summary>
        /// <value>
        /// The institutions.
        /// </value>
        public Institution[] Institutions
        {
            get
            {
                // This takes plain Institution items, whereas the update and move requests take
                // InstitutionEx.
                return InstitutionsField;
            }

            set
            {
                InstitutionsField = value;
            }
        }
    }
}
