namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// Retrieves a list of institutions.
    /// </summary>
    [DataContract]
    public class ListInstitutionsExRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// If set to true, only sub-institutions contained within the Secure Token's institution will be returned.
        /// Thus, if a user is retrieving a list of institutions that they can view below their own, and the institutions
        /// they have security access to are not contained under their own institution, then InstitutionIds will be null
        /// but a list of the descendants will be returned.
        /// If this is set to false, then the normal institution security isn't enforced. The DirectDesendantsOnly property
        /// would almost always be set to true.
        /// </summary>
        private bool DirectDescendantsOnlyField;

        /// <summary>
        /// A list of institutions to find sub-institutions below.
        /// </summary>        
        private long[] InstitutionIdsField;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ListInstitutionsExRequest"/> is
        /// DirectDescendantsOnly. If set to true, only sub-institutions contained within the Secure Token's institution will be returned.
        /// Thus, if a user is retrieving a list of institutions that they can view below their own, and the institutions
        /// they have security access to are not contained under their own institution, then InstitutionIds will be null
        /// but a list of the descendants will be returned.
        /// If this is set to false, then the normal institution security isn't enforced. The DirectDesendantsOnly property
        /// would almost always be set to true.
        /// </summary>
        /// <value>
        ///   <c>true</c> if direct descendants only; otherwise, <c>false</c>.
        /// </value>
        public bool DirectDescendantsOnly
        {
            get
            {
                // This defaults to false, which the remarks above call the unusual setting.
                // Callers wanting the usual behaviour must set it to true explicitly, or normal
                // institution security is not applied.
                return DirectDescendantsOnlyField;
            }

            set
            {
                DirectDescendantsOnlyField = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of institutions to find sub-institutions below.
        /// </summary>
        /// <value>
        /// The institution ids.
        /// </value>
        public long[] InstitutionIds
        {
            get
            {
                // This may be null, as the remarks above allow when DirectDescendantsOnly is true.
                // On the wire, an empty array and null are written differently, so they are not
                // interchangeable.
                return InstitutionIdsField;
            }

            set
            {
                InstitutionIdsField = value;
            }
        }
    }
}
