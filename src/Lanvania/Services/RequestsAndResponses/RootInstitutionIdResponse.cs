namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// The root institution response
    /// </summary>
    [DataContract]
    public class RootInstitutionIdResponse : LanvaniaResponse
    {
        /// <summary>
        /// ID of the root institution
        /// </summary>
        private long IdField;

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public long Id
        {
            get
            {
                // This is a long, so a response that never set it reads as 0.
                return IdField;
            }

            set
            {
                IdField = value;
            }
        }
    }
}
