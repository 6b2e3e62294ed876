namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;
    using QuaviTix.Attributes;

    /// <summary>
    /// The institution media update request
    /// </summary>
    [DataContract]
    public class UpdateInstitutionMediaServersRequest : LanvaniaSecureRequest
    {
        /// <summary>
        /// The institution identifier field
        /// </summary>
        private long InstitutionIdField;

        /// <summary>
        /// The media server URLs field
        /// </summary>
        private string[] MediaServerUrlsField;

        /// <summary>
        /// The media servers
        /// </summary>
        private InstitutionMediaServer[] MediaServersField;

        /// <summary>
        /// Gets or sets the institution id.
        /// </summary>
        /// <value>
        /// The institution id.
        /// </value>
        public long InstitutionId
        {
            get
            {
                // This is a plain long, so 0 is sent when it is unset.
                return InstitutionIdField;
            }

            set
            {
                InstitutionIdField = value;
            }
        }

        /// <summary>
        /// Gets or sets the media server URLs.
        /// </summary>
        /// <value>
        /// The media server URLs.
        /// </value>
        [DeprecatedSharedCode("Use MediaServers property instead of MediaServerUrls as it communicates media server priority", "5/12/2014", "13.3.26.2")]
        public string[] MediaServerUrls
        {
            get
            {
                // This is kept alongside MediaServers, and nothing here copies one into the other.
                // A caller that sets only one leaves the other null on the wire.
                return MediaServerUrlsField;
            }

            set
            {
                MediaServerUrlsField = value;
            }
        }
        /// <summary>
        /// Gets or sets the media servers.
        /// </summary>
        /// <value>
        /// The media servers.
        /// </value>
        public InstitutionMediaServer[] MediaServers
        {
            get
            {
                // This is the property that carries server priority. Set it even when
                // MediaServerUrls is also filled, since the two are independent.
                return MediaServersField;
            }

            set
            {
                MediaServersField = value;
            }
        }
    }
}
