namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;
    using Lanvania.Business.Model;
    using QuaviTix.Attributes;

    /// <summary>
    /// The institution media list response
    /// </summary>
    [DataContract]
    public class ListInstitutionMediaServersResponse : LanvaniaResponse
    {
        /// <summary>
        /// The media server URLs field
        /// </summary>
        private string[] MediaServerUrlsField;

        /// <summary>
        /// The media servers
        /// </summary>
        private InstitutionMediaServer[] MediaServersField;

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
                // Both properties stay on the contract and are set independently. Nothing here
                // keeps MediaServerUrls in step with MediaServers.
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
                // Prefer this property, since plain URL strings cannot carry a priority order. It
                // may be null when only the older property is filled.
                return MediaServersField;
            }

            set
            {
                MediaServersField = value;
            }
        }
    }
}
