namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;    

    /// <summary>
    /// The fetch all photos request
    /// </summary>
    [DataContract]
    public class ListPhotosRequest : LanvaniaRequest
    {
        /// <summary>
        /// The start field
        /// </summary>
        private int StartOffsetField;

        /// <summary>
        /// The count field
        /// </summary>
        private int CountField;

        /// <summary>
        /// The institition unique identifier field
        /// </summary>
        private long InstitutionIDField;

        /// <summary>
        /// Gets or sets the start offset.
        /// </summary>
        /// <value>
        /// The start offset.
        /// </value>
        public int StartOffset
        {
            get
            {
                // StartOffset and Count are ints with no range check here, so zero or negative
                // values pass through unchanged.
                return StartOffsetField;
            }

            set
            {
                StartOffsetField = value;
            }
        }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count
        {
            get
            {
                // For example, StartOffset 40 with Count 20 names the window holding items 40 to
                // 59.
                return CountField;
            }

            set
            {
                CountField = value;
            }
        }

        /// <summary>
        /// Gets or sets the institution unique identifier.
        /// </summary>
        /// <value>
        /// The institution unique identifier.
        /// </value>
        public long InstitutionID
        {
            get
            {
                // This is a plain long, and this request derives from LanvaniaRequest rather than
                // the secure base.
                return InstitutionIDField;
            }

            set
            {
                InstitutionIDField = value;
            }
        }       
    }
}
