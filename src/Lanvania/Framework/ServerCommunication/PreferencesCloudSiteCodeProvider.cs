/*
 * Reads the cloud site code from preferences. On construction it moves an old-style setting: if
 * EngineAddress_sync contains "cloud" in any case, DomainId becomes the site code and both old
 * keys are deleted.
 */
using ValneRex.Primitives;

namespace Lanvania.Framework.ServerCommunication
{
    public class PreferencesCloudSiteCodeProvider : ICloudSiteCodeProvider
    {
        private readonly IPreferences _preferences;

        public PreferencesCloudSiteCodeProvider(IPreferences preferences)
        {
            _preferences = preferences;
            var serverName = _preferences.GetString("EngineAddress_sync");
            if (serverName != null && serverName.ToLower().Contains(@"cloud"))
            {
                var domainId = _preferences.GetString("DomainId") ?? string.Empty;
                // Only the name testcloud, in any case, gets the @TEST suffix; for example
                // DomainId 1234 becomes 1234@TEST.
                if (serverName.ToLower() == @"testcloud")
                    domainId += @"@TEST";

                _preferences.SetString("CloudSiteCode_sync", domainId);
                _preferences.DeleteKey("DomainId");
                _preferences.DeleteKey("EngineAddress_sync");
            }
        }

        public bool HasValidSiteCode
        {
            get { return !string.IsNullOrEmpty(_preferences.GetString("CloudSiteCode_sync")); }
        }

        public string SiteCode
        {
            // SiteCode and EnvironmentPrefix read and parse the stored value again on each access.
            get { return SiteCodeInfo.Parse(_preferences.GetString("CloudSiteCode_sync")).SiteCode; }
        }

        public string EnvironmentPrefix
        {
            get { return SiteCodeInfo.Parse(_preferences.GetString("CloudSiteCode_sync")).EnvironmentPrefix; }
        }
    }
}
