namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// The institution list response
    /// </summary>
    [DataContract]
    public class ListInstitutionsExResponse: LanvaniaResponse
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
                // This carries InstitutionEx items, unlike ListInstitutionsResponse. It may be
                // null, since the field has no default.
                return InstitutionsField;
            }

            set
            {
                InstitutionsField = value;
            }
        }
    }
}
