 namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// Creates an institution
    /// </summary>
    [DataContract]
    public class CreateInstitutionResponse : LanvaniaResponse
    {
        /// <summary>
        /// Id of the added institution
        /// </summary>
        private long IdField;      

        /// <summary>
        /// Gets or sets the id of the new institution
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public long Id
        {
            get
            {
                // This is a long, so a response that never set the id reads 0 rather than null.
                return IdField;
            }

            set
            {
                IdField = value;
            }
        }
    }
}
