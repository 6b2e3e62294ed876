namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// The institution list response
    /// </summary>
    [DataContract]
    public class ListInstitutionsResponse : LanvaniaResponse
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
                // This carries plain Institution items, not InstitutionEx as in
                // ListInstitutionsExResponse. It may be null, since the field has no default.
                return InstitutionsField;
            }

            set
            {
                InstitutionsField = value;
            }
        }
    }
}
