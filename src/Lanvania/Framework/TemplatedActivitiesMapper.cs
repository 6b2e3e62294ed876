/*
 * Builds and caches the list of templated activity descriptions from an activity map. On the first
 * request it loads the map file through the dynamic data provider. If nothing was parsed, it falls
 * back to the embedded JSON string. Each entry becomes an ActivityMetaData with cumulative stage
 * flags, an optional product feature and parsed automation modes. In preview mode it also adds a
 * hidden entry for each template class that has no activity named Preview plus that class name.
 * Later calls only filter the cached list by product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using Newtonsoft.Json;
using Uniject.Impl;
using Zenject;
using SelvoVel;

    namespace Lanvania.Framework {

        public class TemplatedActivitiesMapper {
            /// <summary>
            /// Path handed to LoadJsonFile. The embedded ActivityTemplateJson is used only when
            /// this load leaves ParsedObjects null.
            /// </summary>
            public static readonly string ActivityTemplateMapPath = "ActivityTemplateMap.json";
            
            /// This is set in code for tests as an easier way to override the map for unit tests.
            public static string ActivityTemplateJson =
                "{\"Activities\":[{\"ActivityName\":\"UnderwaterAdventure2\",\"SequenceActivityName\":\"UnderwaterAdventure2\",\"TemplateName\":\"MovingClickableObjectTemplate\",\"ActivityJsonFile\":\"UnderwaterAdventure2.activity\",\"DatasetJsonFile\":\"UnderwaterAdventure2\",\"IsInAlpha\":0,\"IsInBeta\":0,\"IsRelease\":1,\"IsSequenced\":0,\"IsInMenu\":1,\"IsAutomationTest\":0,\"IsAutomationActivity\":0},{\"ActivityName\":\"VowelDrop2\",\"SequenceActivityName\":\"VowelDrop2\",\"TemplateName\":\"MovingClickableObjectTemplate\",\"ActivityJsonFile\":\"VowelDrop2.activity\",\"DatasetJsonFile\":\"VowelDrop2\",\"IsInAlpha\":0,\"IsInBeta\":0,\"IsRelease\":1,\"IsSequenced\":0,\"IsInMenu\":1,\"IsAutomationTest\":0,\"IsAutomationActivity\":0},{\"ActivityName\":\"SoundTrain\",\"SequenceActivityName\":\"SoundTrain\",\"TemplateName\":\"MovingClickableObjectTemplate\",\"ActivityJsonFile\":\"SoundTrain.activity\",\"DatasetJsonFile\":\"SoundTrain\",\"IsInAlpha\":1,\"IsInBeta\":0,\"IsRelease\":0,\"IsSequenced\":0,\"IsInMenu\":1,\"IsAutomationTest\":0,\"IsAutomationActivity\":0}]}";
            
		    [Inject] private IDynamicDataProvider _dynamicDataProvider;
	        [Inject] private IPreferences _preferences;
		    private List<ActivityMetaData> _templatedActivities;
		    private JsonSerializerSettings _settings;

            /// <summary>
            /// A null provider is replaced by a DynamicDataProvider built on a fresh container with
            /// a no-op logger. A null preferences argument leaves _preferences as injection set it,
            /// and with no preferences at all preview mode is off.
            /// </summary>
            public TemplatedActivitiesMapper(IDynamicDataProvider dynamicDataProvider, IPreferences preferences) {
                if (dynamicDataProvider == null) {
                    dynamicDataProvider = new DynamicDataProvider(new UnityResourceLoader(new UnityComponentProvider(new DiContainer())), new NoopLogger());
                }

                if (preferences != null) {
                    _preferences = preferences;
                }

                _dynamicDataProvider = dynamicDataProvider;
                _templatedActivities = new List<ActivityMetaData>();
            }

            /// <summary>
            /// With no product, or a product the switch does not name, the cached list itself is
            /// returned rather than a copy, so a caller's changes to it show up in later calls.
            /// Named products get new filtered lists. Animation also takes entries with no
            /// ProductFeature, while Riddles and Fluency take only exact matches.
            /// </summary>
            public List<ActivityMetaData> GetTemplatedActivities(Product? productFeature = null) {

				// The map is parsed only while the cache is empty, so a map that yields no entries
				// is parsed again on the next call.
				if (_templatedActivities.Count == 0) {
			        InitTemplatedActivitiesList();
				}

                if (productFeature.HasValue) {
                    switch (productFeature.Value) {
                        case Product.Animation:
                            return _templatedActivities.Where(x => x.ProductFeature == null || (x.ProductFeature == Product.Animation)).ToList();
                        case Product.Riddles:
                            return _templatedActivities.Where(x => x.ProductFeature == Product.Riddles).ToList();
                        case Product.Fluency:
                            // The Spanish list takes only the Fluency entries; the English list
                            // already has the rest, and a name listed twice cannot be found.
                            return _templatedActivities.Where(x => x.ProductFeature == Product.Fluency).ToList();
                    }
                }

                return _templatedActivities;
            }

            private void InitTemplatedActivitiesList() {
	            // Preview mode needs the PreviewMode key to exist and to hold true.
	            var _previewMode = _preferences != null && _preferences.HasKey("PreviewMode") && _preferences.GetBoolean("PreviewMode");
                _dynamicDataProvider.LoadJsonFile(ActivityTemplateMapPath);
                if (_dynamicDataProvider.ParsedObjects == null) {
                    _dynamicDataProvider.LoadJson(ActivityTemplateJson);
                }

                // The Activities node is written back to JSON text and parsed again so the
                // provider can turn it into one dictionary per activity.
                var json = _dynamicDataProvider.ParsedObjects["Activities"].ToString();

                var activities = JsonConvert.DeserializeObject(json);
                var activitylist = _dynamicDataProvider.ToArrayOfDictionaries(activities);
                var previewActivityFound = new Dictionary<string, bool>();

                foreach (var activity in activitylist) {

                    // The stage flags cascade: release implies beta, and beta implies alpha. In
                    // the embedded map SoundTrain has only IsInAlpha set, so it is alpha but
                    // neither beta nor released. VowelDrop2, with IsRelease 1, is all three.
                    var isReleased = (long)activity["IsRelease"] > 0;
                    var isInBeta = isReleased || (long)activity["IsInBeta"] > 0;
                    var isInAlpha = isInBeta || (long)activity["IsInAlpha"] > 0;
                    var isAutomationTest = (long)activity["IsAutomationTest"] > 0;
                    var isAutomationActivity = (long)activity["IsAutomationActivity"] > 0;
                    var className = (string)activity["TemplateName"];
                    var datasetJsonFile = (string)activity["DatasetJsonFile"];
                    var activityName = (string) activity["ActivityName"];
                    // ProductFeature is optional. When present, its text goes through Enum.Parse,
                    // which throws for a name that Product does not define.
                    Product? productFeature = activity.ContainsKey("ProductFeature") ? (Product?)Enum.Parse(typeof(Product), (string)activity["ProductFeature"]) : null;

                    if (_previewMode) {

                        // Once a class is marked found, it stays true. Until then, each entry of
                        // that class overwrites the mark with whether its name is Preview plus the
                        // class name. For MovingClickableObjectTemplate, only an entry named
                        // PreviewMovingClickableObjectTemplate sets it.
                        if (!previewActivityFound.ContainsKey(className) || previewActivityFound[className] == false) {
                            previewActivityFound[className] = (activityName == "Preview" + className);
                        }
                    }

                    var automationModeAttributes = new List<AutomationModeAttribute>();
                    if (activity.ContainsKey("AutomationAttributes")) {
                        // The comma-separated names are parsed one at a time. A name that
                        // TestModes does not define is dropped by the empty catch, and the rest
                        // are kept with the flag true.
                        foreach (var s in activity["AutomationAttributes"].ToString().Split(new[] {','})) {
                            try {
                                automationModeAttributes.Add(new AutomationModeAttribute((TestModes)Enum.Parse(typeof(TestModes), s), true));
                            }
                            catch {
                            }
                        }
                    }

                    _templatedActivities.Add(new ActivityMetaData{
                        ActivityName = activityName,
                        ClassName = className,
                        NameSpace = "SelvoVel." + className,
                        SequenceActivityName = (string)activity["SequenceActivityName"],
                        IsInAlpha = isInAlpha,
                        IsInBeta = isInBeta,
                        IsReleased = isReleased,
                        IsSequenced = ((long)activity["IsSequenced"]) > 0,
                        IsInMenu = ((long)activity["IsInMenu"]) > 0,
                        IsTemplatedActivity = true,
                        ActivityJsonFile = (string)activity["ActivityJsonFile"],
                        DatasetJsonFile = datasetJsonFile,
                        ProductFeature = productFeature,
                        IsAutomationTest = isAutomationTest,
                        IsAutomationActivity = isAutomationActivity,
                        AutomationModeAttributes = automationModeAttributes
                    });
                }

                // Each template class seen in preview mode without its own preview entry gets one
                // here, after all map entries. It is marked alpha and beta but not released or in
                // the menu, with empty activity and dataset files.
                foreach (var previewActivity in previewActivityFound) {
                    if (previewActivity.Value) {
                        continue;
                    }

                    var name = "Preview" + previewActivity.Key;

                    _templatedActivities.Add(new ActivityMetaData {
                        ActivityName = name,
                        ClassName = previewActivity.Key,
                        NameSpace = "SelvoVel." + previewActivity.Key,
                        SequenceActivityName = name,
                        IsInAlpha = true,
                        IsInBeta = true,
                        IsReleased = false,
                        IsSequenced = false,
                        IsInMenu = false,
                        IsAutomationTest = false,
                        IsAutomationActivity = false,
                        IsTemplatedActivity = true,
                        ActivityJsonFile = string.Empty,
                        DatasetJsonFile = string.Empty,
                    });
                }
            }
        }
}
