 namespace Lanvania.Services.RequestsAndResponses
{    
    using System.Collections.Generic;
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// Send results to Receiver
    /// </summary>
    [DataContract]
    public class ImportCompleteResultRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The students field.
        /// </summary>
        private List<StudentEx> StudentsToCreateField;

        /// <summary>
        /// The file field.
        /// </summary>
        private byte[] FileField;

        /// <summary>
        /// The institution Id field.
        /// </summary>
        private long InstitutionIDField;

        /// <summary>
        /// The group id field.
        /// </summary>
        private long? GroupIDField;      

        /// <summary>
        /// Gets or sets the students to create.
        /// </summary>
        /// <value>
        /// The students to create.
        /// </value>
        public List<StudentEx> StudentsToCreate
        {
            get
            {
                // Null and empty lists pass through as given. No duplicate check is made here.
                return StudentsToCreateField;
            }

            set
            {
                StudentsToCreateField = value;
            }
        }

        /// <summary>
        /// Gets or sets the file.
        /// </summary>
        /// <value>
        /// The file.
        /// </value>
        public byte[] File
        {
            get
            {
                // The array is held by reference, not copied. Changes made to it before the
                // request is serialized are carried with it.
                return FileField;
            }

            set
            {
                FileField = value;
            }
        }

        /// <summary>
        /// Gets or sets the institution ID.
        /// </summary>
        /// <value>
        /// The institution ID.
        /// </value>
        public long InstitutionID
        {
            get
            {
                // This is a plain long, so an unset value reads as 0 rather than null.
                return InstitutionIDField;
            }

            set
            {
                InstitutionIDField = value;
            }
        }

        /// <summary>
        /// Gets or sets the group ID.
        /// </summary>
        /// <value>
        /// The group ID.
        /// </value>
        public long? GroupID
        {
            get
            {
                // This is nullable, so null means no group was given. InstitutionID differs: when
                // unset it reads as 0.
                return GroupIDField;
            }

            set
            {
                GroupIDField = value;
            }
        }      
    }
}
