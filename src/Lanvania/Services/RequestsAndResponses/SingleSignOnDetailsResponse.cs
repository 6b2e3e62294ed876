namespace Lanvania.Services.RequestsAndResponses
{
    using Agatha.Common.Attributes;

    /// <summary>
    /// The engine's single sign on settings
    /// </summary>
    [DataContract]
    public class SingleSignOnDetailsResponse : LanvaniaResponse
    {
        /// <summary>
        /// Gets or sets whether single sign on is enabled.
        /// </summary>
        public bool SsoEnabled { get; set; }

        /// <summary>
        /// Gets or sets the page that dispatches single sign on logins.
        /// </summary>
        public string DispatcherPageUrl { get; set; }

        /// <summary>
        /// Gets or sets the realm sent to the dispatcher page.
        /// </summary>
        public string Realm { get; set; }
    }
}
