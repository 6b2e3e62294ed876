/*
 * Data holder for single sign-on settings: loaded and enabled flags, realm and dispatcher page.
 */
using ValneRex.WireEntities;

namespace ValneRex.Framework
{
    public class SingleSignOnDetailsResult
    {
        public bool SettingsLoaded { get; set; }
        public string Realm { get; set; }
        public string DispatcherPage { get; set; }
        public bool SsoEnabled { get; set; }
    }
}
