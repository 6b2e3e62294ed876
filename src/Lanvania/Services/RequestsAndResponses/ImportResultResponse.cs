namespace Lanvania.Services.RequestsAndResponses
{
    using System.Collections.Generic;
    using Agatha.Common.Attributes;

    /// <summary>
    /// The import student and results response
    /// </summary>
    [DataContract(IsReference = true)]
    public class ImportResultResponse: LanvaniaResponse
    {
        /// <summary>
        /// The report title
        /// </summary>
        private string ImportReportTitleField;

        /// <summary>
        /// The engine server
        /// </summary>
        private string EngineServerField;

        /// <summary>
        /// The engine version
        /// </summary>
        private string EngineVersionField;

        /// <summary>
        /// The table header
        /// </summary>
        private List<string> ImportReportTableHeaderField;

        /// <summary>
        /// The table of data
        /// </summary>
        private List<List<string>> ImportReportTableField;      

        /// <summary>
        /// Gets or sets the import report title.
        /// </summary>
        /// <value>
        /// The import report title.
        /// </value>
        public string ImportReportTitle
        {
            // All fields start as null. Nothing here builds default lists, so readers must check
            // each one before using it.
            get
            {
                return ImportReportTitleField;
            }

            set
            {
                ImportReportTitleField = value;
            }
        }

        /// <summary>
        /// Gets or sets the engine server.
        /// </summary>
        /// <value>
        /// The engine server.
        /// </value>
        public string EngineServer
        {
            get
            {
                // The engine fields are plain strings, and no format is enforced on them here.
                return EngineServerField;
            }

            set
            {
                EngineServerField = value;
            }
        }

        /// <summary>
        /// Gets or sets the engine version.
        /// </summary>
        /// <value>
        /// The engine version.
        /// </value>
        public string EngineVersion
        {
            get
            {
                return EngineVersionField;
            }

            set
            {
                EngineVersionField = value;
            }
        }

        /// <summary>
        /// Gets or sets the import report table header.
        /// </summary>
        /// <value>
        /// The import report table header.
        /// </value>
        public List<string> ImportReportTableHeader
        {
            get
            {
                // This holds the column captions of the report. The list is stored by reference,
                // so later changes made by the caller show through.
                return ImportReportTableHeaderField;
            }

            set
            {
                ImportReportTableHeaderField = value;
            }
        }

        /// <summary>
        /// Gets or sets the import report table.
        /// </summary>
        /// <value>
        /// The import report table.
        /// </value>
        public List<List<string>> ImportReportTable
        {
            get
            {
                // The outer list holds rows and each inner list holds the cells of one row. Row
                // length is not checked against ImportReportTableHeader.
                return ImportReportTableField;
            }

            set
            {
                ImportReportTableField = value;
            }
        }
    }
}
