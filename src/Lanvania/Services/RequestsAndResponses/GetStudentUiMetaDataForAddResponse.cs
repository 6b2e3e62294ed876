namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// A response containing UI metadata
    /// </summary>
    [DataContract]
    public class GetStudentUiMetaDataForAddResponse : LanvaniaResponse
    {
        /// <summary>
        /// The institution ex field
        /// </summary>
        private InstitutionEx InstitutionExField;

        /// <summary>
        /// Gets or sets the institution ex.
        /// </summary>
        /// <value>
        /// The institution ex.
        /// </value>
        public InstitutionEx InstitutionEx
        {
            get
            {
                // Only institution data comes back here. Unlike the edit response, no last-change
                // display names are returned.
                return InstitutionExField;
            }

            set
            {
                InstitutionExField = value;
            }
        }
    }
}
