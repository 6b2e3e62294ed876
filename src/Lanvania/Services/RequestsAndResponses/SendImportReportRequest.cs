namespace Lanvania.Services.RequestsAndResponses
{    
    using Agatha.Common.Attributes;

    /// <summary>
    /// Send results to Receiver
    /// </summary>
    [DataContract]
    public class SendImportReportRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The report field
        /// </summary>
        private ImportResultResponse ReportField;

        /// <summary>
        /// Gets or sets the report.
        /// </summary>
        /// <value>
        /// The report.
        /// </value>
        public ImportResultResponse Report
        {
            get
            {
                // This reuses the ImportResultResponse type as its payload, so the report keeps
                // that contract's shape on the wire.
                return ReportField;
            }

            set
            {
                ReportField = value;
            }
        }
    }
}
