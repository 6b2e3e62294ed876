namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// A request for UI Metadata
    /// </summary>
    [DataContract]
    public class GetStudentUiMetaDataForEditRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The item identifier field.
        /// </summary>
        private long ItemIdField;

        /// <summary>
        /// The item parent group identifier field.
        /// </summary>
        private long ItemParentGroupIdField;

        /// <summary>
        /// The item lex change user identifier field.
        /// </summary>
        private long? ItemLexChangeUserIdField;

        /// <summary>
        /// The item lex change institution identifier field.
        /// </summary>
        private long? ItemLexChangeInstitutionIdField;

        /// <summary>
        /// Gets or sets the item identifier.
        /// </summary>
        /// <value>
        /// The item identifier.
        /// </value>
        public long ItemId
        {
            get
            {
                // ItemId is a plain long, so an unset value is sent as 0 rather than left out.
                return ItemIdField;
            }

            set
            {
                ItemIdField = value;
            }
        }

        /// <summary>
        /// Gets or sets the item parent group identifier.
        /// </summary>
        /// <value>
        /// The item parent group identifier.
        /// </value>
        public long ItemParentGroupId
        {
            get
            {
                // ItemParentGroupId is likewise a plain long, so 0 is what the server sees when
                // the caller forgets to set it.
                return ItemParentGroupIdField;
            }

            set
            {
                ItemParentGroupIdField = value;
            }
        }

        /// <summary>
        /// Gets or sets the item lex change user identifier.
        /// </summary>
        /// <value>
        /// The item lex change user identifier.
        /// </value>
        public long? ItemLexChangeUserId
        {
            get
            {
                // Unlike the two ids above, this may be null, and null is a distinct value from 0.
                return ItemLexChangeUserIdField;
            }

            set
            {
                ItemLexChangeUserIdField = value;
            }
        }

        /// <summary>
        /// Gets or sets the item lex change institution identifier.
        /// </summary>
        /// <value>
        /// The item lex change institution identifier.
        /// </value>
        public long? ItemLexChangeInstitutionId
        {
            get
            {
                // This is also nullable and independent of ItemLexChangeUserId. Either one may be
                // set without the other.
                return ItemLexChangeInstitutionIdField;
            }

            set
            {
                ItemLexChangeInstitutionIdField = value;
            }
        }
    }
}
