/*
 * Works out which media set names a product needs, so that caching and integrity checks know what
 * to fetch. Each lookup starts from the shared list of global sets and adds the class names that
 * the activity name map returns for English or Spanish activity details. A hash set drops any
 * duplicates. GetMediaSets does this for the product feature currently reported by the injected
 * product feature info, while GetSpanishAndEnglishMediaSets merges the results for both products.
 */
using System.Collections.Generic;
using System.Linq;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;
using ValneRex.Framework;

namespace SelvoVel
{
    /// <summary>
    /// Resolves media sets for use by the cachedFilesList reader 
    /// that initially populates caching and the integrity check
    /// </summary>
    public class CacheListProvider : ICacheListProvider
    {
        /// <summary>
        /// A list of media sets that are common and are always included,
        /// regardless of the product feature being resolved
        /// </summary>
        public static readonly List<string> GlobalAndNonMenuMediaSets = new List<string>
                                                                        {
                                                                            "MediaSetBooster", "ActivityMenu",
                                                                            "MediaSetGlobal", "SpanishActivityMenu",
                                                                            "RewardScreen",
                                                                            "Books_Global", "Books_FindAWord",
                                                                            "Books_FrontPage",
                                                                            "Books_Glossary", "Books_ListenToAStory",
                                                                            "Books_PassageAudio",
                                                                            "Books_ReadOnYourOwn", "Books_Record",
                                                                            "PreAndPlacementTest",
                                                                            "HowToReadAStory", "CongratulationsScreen",
                                                                            "MonitorYourProgress",
                                                                            "SetTheStageScenes", "EndOfProduct",
                                                                            "UnityReviewMenu",
                                                                            "ClozePassage", "AvatarCustomization",
                                                                            "JungleHabitat",
                                                                            "MazelCoaster", "MazelCannon",
                                                                            "SpanishUnityReviewMenu",
                                                                            "DiscoverSimilarSounds", "MeetNewSounds",
                                                                            "Component_DragToOrder",
                                                                            "Component_MultipleChoice",
                                                                            "Component_ProgressTimer",
                                                                            "Component_ResizableBox",
                                                                            "Component_SelectableTable",
                                                                            "Component_SpanishRewardScreen"
                                                                        };

        /// <summary>
        /// This is read on each call, so a change to the product feature is picked up by the next
        /// GetMediaSets call without rebuilding the provider.
        /// </summary>
        readonly IProductFeatureInfo _productFeatureInfo;
        private readonly IActivityNameMap _activityNameMap;

        public CacheListProvider(IProductFeatureInfo productFeatureInfo, IActivityNameMap activityNameMap)
        {
            _productFeatureInfo = productFeatureInfo;
            _activityNameMap = activityNameMap;
        }

        /// <summary>
        /// Returns list of media sets for application, initial cache download, or integrity check based on current value
        /// of ProductFeature in IProductFeatureInfo
        /// </summary>
        /// <returns>IList of string of mediaset (ex: "MediaSetV", "MediaSetW"</returns>
        public IList<string> GetMediaSets()
        {
            // ProductFeature is passed straight through as a Product, and any value other than
            // English is resolved with the Spanish activity details.
            return GetMediaSetByProductFeature(_productFeatureInfo.ProductFeature);
        }

        public IList<string> GetSpanishAndEnglishMediaSets()
        {
            // A single set collects both products' names, so the global sets and any activity
            // shared by the two products appear only once in the result.
            HashSet<string> mediaSets = new HashSet<string>();
            AddMediaForProduct(Product.English, mediaSets);
            AddMediaForProduct(Product.Spanish, mediaSets);

            // The order of the returned list follows HashSet enumeration and is not guaranteed to
            // match any source order.
            return mediaSets.ToList<string>();
        }


        private void AddMediaForProduct(Product product, HashSet<string> mediaSets)
        {
            // Each call builds a fresh list that includes the global sets, so adding them again to
            // the shared set has no effect, because duplicates are ignored.
            List<string> activityList = GetMediaSetByProductFeature(product);
            foreach (var activity in activityList)
            {
                mediaSets.Add(activity);
            }
        }

        private List<string> GetMediaSetByProductFeature(Product product)
        {
            // Seeding from the static list guarantees that every global and non-menu set is
            // present, whatever the activity map returns.
            HashSet<string> classNames = new HashSet<string>(GlobalAndNonMenuMediaSets);

            // Only the ClassName of each mapped activity is kept. English uses GetActivityDetails
            // and every other product uses GetSpanishActivityDetails, each called with true before
            // its result is passed to GetActivityMap.
            List<string> orderedClassNames = product == Product.English
                ? _activityNameMap.GetActivityMap(false, true, _activityNameMap.GetActivityDetails(true)).Select(x => x.ClassName).ToList()
                : _activityNameMap.GetActivityMap(false, true, _activityNameMap.GetSpanishActivityDetails(true)).Select(x => x.ClassName).ToList();

            // Class names already in the global list, or repeated in the map, are dropped by the
            // set.
            foreach (string className in orderedClassNames)
            {
                classNames.Add(className);
            }

            // Converting from the set discards the activity map's order despite the variable name,
            // so callers should not rely on the order of this list.
            return classNames.ToList();
        }
    }
}
