 namespace Lanvania.Services.RequestsAndResponses
{
    using System.Collections.Generic;
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;

    /// <summary>
    /// The import complete result response
    /// </summary>
    [DataContract(IsReference = true)]
    public class ImportCompleteResultResponse: LanvaniaResponse
    {
        /// <summary>
        /// The students created
        /// </summary>
        private List<StudentEx> StudentsCreatedField;

        /// <summary>
        /// The errors
        /// </summary>
        private List<ImportError> ErrorsField;      

        /// <summary>
        /// Gets or sets the students created.
        /// </summary>
        /// <value>
        /// The students created.
        /// </value>
        public List<StudentEx> StudentsCreated
        {
            // IsReference makes the DataContractSerializer write each object once and refer to it
            // by id after that.
            get
            {
                return StudentsCreatedField;
            }

            set
            {
                StudentsCreatedField = value;
            }
        }

        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        /// <value>
        /// The errors.
        /// </value>
        public List<ImportError> Errors
        {
            get
            {
                // Errors and StudentsCreated are independent lists. Either may be null, since
                // neither field is initialized.
                return ErrorsField;
            }

            set
            {
                ErrorsField = value;
            }
        }       
    }
}
