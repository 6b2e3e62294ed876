using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel
{
    /// <summary>
    /// Fills the analytics custom dimensions: the server the program talks to (the cloud site code
    /// when one is set, else the engine address) and the media server chosen for the session.
    /// </summary>
    public class CustomDimensionsProvider
    {
        private readonly IAnalytics _analytics;
        private readonly ISessionData _sessionData;
        private readonly IPreferences _preferences;

        public CustomDimensionsProvider(IAnalytics analytics, ISessionData sessionData, IPreferences preferences)
        {
            _analytics = analytics;
            _sessionData = sessionData;
            _preferences = preferences;
        }

        public void PopulateDimensions()
        {
            var siteCode = _preferences.GetString("CloudSiteCode_sync");
            var server = string.IsNullOrEmpty(siteCode) ? _preferences.GetString("EngineAddress_sync") : siteCode;
            _analytics.AddDimension(AnalyticsDimension.Server, server ?? string.Empty);
            _analytics.AddDimension(AnalyticsDimension.MediaServer, _sessionData.MediaServerInfo.BestMediaServer ?? string.Empty);
        }
    }
}
