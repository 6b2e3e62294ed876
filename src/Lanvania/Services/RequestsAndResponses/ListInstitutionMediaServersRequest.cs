namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// Gets a list of media servers for an institution
    /// </summary>
    [DataContract]
    public class ListInstitutionMediaServersRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The institution to get the media servers from
        /// </summary>
        private Institution InstitutionField;

        /// <summary>
        /// Gets or sets the institution to get the media servers from
        /// </summary>
        /// <value>
        /// The institution.
        /// </value>
        public Institution Institution
        {
            get
            {
                // This identifies the institution by a full Institution object.
                // ListMediaServersByTokenRequest looks servers up from a token instead.
                return InstitutionField;
            }

            set
            {
                InstitutionField = value;
            }
        }
    }
}
