/*
 * Loads client settings from an optional server connection and from a local JSON file, then writes
 * each recognized setting into preferences together with a matching "Override" flag.
 * GetAndProcessSettingsBundle first clears six override flags. When a server connection was
 * injected, it chains ProcessSettings on the server result and then ReadLocalSettings, so values
 * from the local file are applied last and replace server values for the same keys. Without a
 * server, it reads the local file at once and returns an already completed task. Both sources go
 * through ProcessSettings, which renames some keys to their "_sync" form, stores int, bool or
 * string values, and rebuilds the session's media server list from a "mediaservers" entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaviTix;
using QuaviTix.Tasks;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using Zenject;

namespace Assets.Source.Framework.ServerCommunication
{
    public class SettingsProcessor : ISettingsProcessor
    {
        private readonly IServerCommunication _serverCommunication;
        private readonly IMediaPathResolver _mediaPathResolver;
        private readonly ILogger _logger;
        private readonly IFile _file;
        private readonly IApplication _application;
        private readonly IPreferences _preferences;
        private readonly ISessionData _sessionData;
        private readonly IDynamicDataProvider _dynamicDataProvider;

        /// <summary>
        /// The name of the local settings file, chosen once in the constructor from the product
        /// feature.
        /// </summary>
        private readonly string _settingsFileName;

        public SettingsProcessor(
            [InjectOptional]IServerCommunication serverCommunication,
            IPreferences preferences,
            ISessionData sessionData, 
            IDynamicDataProvider dynamicDataProvider,
            IMediaPathResolver mediaPathResolver,
            ILogger logger,
            IFile file,
            IApplication application,
            IProductFeatureInfo productFeatureInfo)
        {
            _serverCommunication = serverCommunication;
            _mediaPathResolver = mediaPathResolver;
            _logger = logger;
            _file = file;
            _application = application;
            _preferences = preferences;
            _sessionData = sessionData;
            _dynamicDataProvider = dynamicDataProvider;
            // Product.English uses "client_settings.json"; every other product value uses the
            // espanol file.
            _settingsFileName = productFeatureInfo.ProductFeature == Product.English ? "client_settings.json" : "client_settings_espanol.json";
        }

        /// <summary>
        /// Resets all preference overrides and then attempts to fetch settings from the server. 
        /// If it successfully fetches settings AND there are actually setting on the server it will enable the preference overrides.
        /// Then it will read from a local settings file and if found use those preference overrides.
        /// </summary>
        public Task GetAndProcessSettingsBundle()
        {
            // The flags are cleared before any source is read, so an override from an earlier run
            // does not stay on when neither source sends that setting again. The names match what
            // ProcessSettings writes, such as "EngineAddress_sync" plus "Override".
            _preferences.DeleteKey("DebugLoggingOverride");
            _preferences.DeleteKey("CachingModeOverride");
            _preferences.DeleteKey("EngineAddress_syncOverride");
            _preferences.DeleteKey("CloudSiteCode_syncOverride");
            _preferences.DeleteKey("EnableHttpsOverride");
            _preferences.DeleteKey("SimpleSequenceEnabledOverride");
            
            // The server connection is injected as optional and can be null, so in that case only
            // the local file is consulted.
            if (_serverCommunication != null)
            {
                // The second continuation uses default options, so it runs whether the first one
                // finished or faulted. This means the local file is still read when the server
                // result cannot be processed. The task returned to the caller is that second
                // continuation.
                return _serverCommunication.GetSettingsBundle().ContinueWith((x) => ProcessSettings(x.Result), TaskContinuationOptions.ExecuteSynchronously)
                    .ContinueWith(x => ReadLocalSettings(), TaskContinuationOptions.ExecuteSynchronously);
            }

            // Without a server the local read is synchronous, so the settings are already applied
            // when the completed task is returned.
            ReadLocalSettings();
            return Task.FromResult(true);
        }

        private void ReadLocalSettings()
        {
            // No local settings file is read on ChromeBook or web player builds.
            if (_application.IsChromeBook || _application.IsWebPlayer)
            {
                return;
            }

            // For example, the default local path joined with "client_settings.json".
            var settingsFilePath = Path.Combine(_mediaPathResolver.DefaultLocalPath, _settingsFileName);
            if (_file.Exists(settingsFilePath))
            {
                var settingsContent = _file.ReadAllText(settingsFilePath);
                _logger.Info("Local settings present in " + settingsFilePath + ": \n" + settingsContent);
                _dynamicDataProvider.LoadJson(settingsContent);
                // Only a non-empty parse is applied. It is wrapped as a successful result, so it
                // takes the same path as server data. The cast requires ParsedObjects to be a
                // Dictionary<string, object> at runtime.
                if (_dynamicDataProvider.ParsedObjects != null && _dynamicDataProvider.ParsedObjects.Keys.Any())
                {
                    ProcessSettings(new SettingsRequestResult(true) { Settings = (Dictionary<string, object>)_dynamicDataProvider.ParsedObjects });
                }
            }
        }

        /// <summary>
        /// Builds a new dictionary, or returns null for null input. A key is renamed when its
        /// "_sync" form is a known preference key. For example, "EngineAddress" becomes
        /// "EngineAddress_sync" if PreferenceKeys.AllKeys contains "EngineAddress_sync". If both
        /// "X" and "X_sync" arrive, both write to "X_sync" and the one enumerated later wins.
        /// </summary>
        private Dictionary<string, object> AddSyncToSpecialCaseSettings(Dictionary<string, object> settings)
        {
            if (settings == null)
            {
                return null;
            }

            var result = new Dictionary<string, object>();
            foreach (var keyValuePair in settings)
            {
                if (PreferenceKeys.AllKeys.Contains(keyValuePair.Key + "_sync"))
                {
                    result[keyValuePair.Key + "_sync"] = keyValuePair.Value;
                }
                else
                {
                    result[keyValuePair.Key] = keyValuePair.Value;
                }
            }

            return result;
        }

        private void ProcessSettings(SettingsRequestResult settingsRequestResult)
        {
            // The renamed dictionary replaces Settings on the caller's result object before any
            // checks are made.
            settingsRequestResult.Settings = AddSyncToSpecialCaseSettings(settingsRequestResult.Settings);
            if (settingsRequestResult.Success && settingsRequestResult.Settings != null && settingsRequestResult.Settings.Any())
            {
                foreach (var keyValuePair in settingsRequestResult.Settings)
                {
                    // If we got a settings back for 'SettingName', we create/update the preferences 'SettingNameOverride'.
                    _preferences.SetBoolean(keyValuePair.Key + "Override", true);

                    if (PreferenceKeys.AllKeys.Contains(keyValuePair.Key))
                    {
                        _logger.Debug("We have a match on " + keyValuePair.Key + " for value " + keyValuePair.Value);

                        // The type checks run in order: int, then bool, then string. A known key
                        // whose value is none of these keeps its override flag but gets no stored
                        // value.
                        var intValue = keyValuePair.Value as int?;
                        if (intValue != null)
                        {
                            _preferences.SetInt(keyValuePair.Key, (int)intValue);
                            continue;
                        }

                        var booleanValue = keyValuePair.Value as bool?;
                        if (booleanValue != null)
                        {
                            _preferences.SetBoolean(keyValuePair.Key, (bool)booleanValue);
                            continue;
                        }

                        var stringValue = keyValuePair.Value as string;
                        if (stringValue != null)
                        {
                            // A CachingMode string is stored only if Enum.Parse accepts it as a
                            // CachingMode name or number. Otherwise the entry is skipped, and the
                            // stored preference keeps its previous value.
                            if ("CachingMode" == keyValuePair.Key)
                            {
                                try
                                {
                                    Enum.Parse(typeof(CachingMode), stringValue);
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            _preferences.SetString(keyValuePair.Key, stringValue);
                        }
                    }

                    // This check does not depend on PreferenceKeys, and it ignores case, so
                    // "MediaServers" and "mediaservers" are treated the same.
                    if (keyValuePair.Key.ToLower() == "mediaservers")
                    {
                        var mediaServerInfo = _dynamicDataProvider.GetFromJson<MediaServerObject[]>(keyValuePair.Value);
                        if (mediaServerInfo != null && mediaServerInfo.Any())
                        {
                            // The existing server list is cleared only when at least one entry was
                            // parsed. An empty or unparseable value leaves the current list as it
                            // is.
                            _sessionData.MediaServerInfo.Reset();
                            foreach (var mediaServerObject in mediaServerInfo)
                            {
                                if (mediaServerObject.Urls != null)
                                {
                                    foreach (var url in mediaServerObject.Urls)
                                    {
                                        var endUrl = url.EndsWith("/") ? url : url + "/";
                                        _sessionData.MediaServerInfo.MediaServers.Add(new MediaServer { Priority = mediaServerObject.Priority, Url = endUrl });
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The shape each element of the "mediaservers" JSON array is converted into. Priority is a
        /// byte and Urls may be null, in which case the entry adds nothing.
        /// </summary>
        private class MediaServerObject
        {
            public MediaServerObject()
            {
            }

            public byte Priority { get; set; }

            public string[] Urls { get; set; }
        }
    }
}
