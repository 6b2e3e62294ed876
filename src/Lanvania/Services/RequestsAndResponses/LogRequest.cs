using QuaviTix.Network;

namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using QuaviTix.Logging;

    /// <summary>
    /// Sends log entries to the server
    /// </summary>
    [DataContract]
    [BackgroundRequest]
    public class LogRequest : LanvaniaRequest
    {
        /// <summary>
        /// The entries
        /// </summary>
        private RawLogEntry[] EntriesField;

        /// <summary>
        /// Gets or sets the entries.
        /// </summary>
        /// <value>
        /// The entries.
        /// </value>
        public RawLogEntry[] Entries
        {
            get
            {
                // The class is marked BackgroundRequest and derives from LanvaniaRequest rather
                // than the secure base type.
                return EntriesField;
            }

            set
            {
                EntriesField = value;
            }
        }
    }
}
