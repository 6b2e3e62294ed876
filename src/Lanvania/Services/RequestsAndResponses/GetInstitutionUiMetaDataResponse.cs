namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// A response containing UI metadata
    /// </summary>
    [DataContract]
    public class GetInstitutionUiMetaDataResponse : LanvaniaResponse
    {
        /// <summary>
        /// The institution ex field
        /// </summary>
        private InstitutionEx InstitutionExField;

        /// <summary>
        /// The lex change user name field
        /// </summary>
        private string LexChangeUserDisplayNameField;

        /// <summary>
        /// The lex change institution name field
        /// </summary>
        private string LexChangeInstitutionDisplayNameField;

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
                // This has the same shape as GetStudentUiMetaDataForEditResponse, but it is a
                // separate type, so edits to one do not reach the other.
                return InstitutionExField;
            }

            set
            {
                InstitutionExField = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the lex change user NME.
        /// </summary>
        /// <value>
        /// The name of the lex change user NME.
        /// </value>
        public string LexChangeUserDisplayName
        {
            get
            {
                // This is a plain string that stays null when never set. Callers must allow for a
                // missing name.
                return LexChangeUserDisplayNameField;
            }

            set
            {
                LexChangeUserDisplayNameField = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the lex change institution NME.
        /// </summary>
        /// <value>
        /// The name of the lex change institution NME.
        /// </value>
        public string LexChangeInstitutionDisplayName
        {
            get
            {
                // This is independent of LexChangeUserDisplayName. Either one may be null while
                // the other is filled.
                return LexChangeInstitutionDisplayNameField;
            }

            set
            {
                LexChangeInstitutionDisplayNameField = value;
            }
        }
    }
}
