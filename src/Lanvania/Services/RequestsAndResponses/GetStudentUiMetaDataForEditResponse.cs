namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// A response containing UI metadata
    /// </summary>
    [DataContract]
    public class GetStudentUiMetaDataForEditResponse : LanvaniaResponse
    {
        /// <summary>
        /// The institution ex field
        /// </summary>
        private InstitutionEx InstitutionExField;

        /// <summary>
        /// The lex change user NME field
        /// </summary>
        private string LexChangeUserDisplayNameField;

        /// <summary>
        /// The lex change institution NME field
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
                // The object is returned by reference, not copied, so changes made through it
                // alter this response.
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
                // This is a plain string that stays null when never set. Callers displaying it
                // must allow for a missing name.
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
