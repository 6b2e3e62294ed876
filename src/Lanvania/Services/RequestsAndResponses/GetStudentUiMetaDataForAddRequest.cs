namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// A request for UI Metadata
    /// </summary>
    [DataContract]
    public class GetStudentUiMetaDataForAddRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The institution identifier field.
        /// </summary>
        private long InstitutionIdField;

        /// <summary>
        /// Gets or sets the institution identifier.
        /// </summary>
        /// <value>
        /// The institution identifier.
        /// </value>
        public long InstitutionId
        {
            get
            {
                // Only an institution id is taken here, unlike the edit request, which also takes
                // item and group ids. An unset value reads as 0.
                return InstitutionIdField;
            }

            set
            {
                InstitutionIdField = value;
            }
        }
    }
}
