namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// The institution move request, used to move institutions around the hierarchy.
    /// </summary>
    [DataContract]
    public class MoveInstitutionRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The institutions
        /// </summary>
        private InstitutionEx[] InstitutionsField;

        /// <summary>
        /// The parent
        /// </summary>
        private InstitutionEx ParentField;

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
                // One Parent is given for the whole array, so institutions bound for different
                // parents need separate requests.
                return InstitutionsField;
            }

            set
            {
                InstitutionsField = value;
            }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public InstitutionEx Parent
        {
            get
            {
                // The parent is sent as a full InstitutionEx rather than as an id.
                return ParentField;
            }

            set
            {
                ParentField = value;
            }
        }
    }
}
