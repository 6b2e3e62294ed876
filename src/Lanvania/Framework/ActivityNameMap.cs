/*
 * Builds activity metadata by reflecting over the concrete Activity subclasses in several
 * assemblies, adds templated activities from the injected mapper, and reduces the result to sets
 * of class-name/sequence-name pairs. Each assembly is reached through one type known to live in
 * it. English and Spanish lists are built separately and joined for the two cached sets.
 * ConvertActivityTypeToMetaData turns ActivityVisibilityAttribute into release and visibility
 * flags, and GetActivityMap filters on those flags. The two sets and the combined detail list are
 * computed on first read and kept for the instance's life, while the other methods reflect again
 * on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelvoVel;
using Lanvania.Services.RequestsAndResponses;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using Lanvania.Framework.ServerCommunication;

namespace Lanvania.Framework
{
    public class ActivityNameMap : IActivityNameMap
    {
        /// <summary>
        /// Null until CompletedSequenceActivities is first read, then reused. Nothing shown resets
        /// it.
        /// </summary>
        private HashSet<ActivityNamePair> _completedSequenceActivities;
        /// <summary>
        /// May be null, in which case GetTemplatedActivities yields an empty list and only
        /// reflected activities appear.
        /// </summary>
        private readonly TemplatedActivitiesMapper _templatedActivityMapper;
        private HashSet<ActivityNamePair> _allActivities;

        /// <summary>
        /// GetActivityTypeFromMetaData searches these in order and the first match wins. The
        /// Spanish list is used for the activities that the Spanish details list.
        /// </summary>
        private string[] DllListEnglish = new string[] {"SelvoVel", "Lanvania.Activities3D", "Lanvania.Automation"};
        /// <summary>
        /// Chosen only when the activity's FullName appears in the Spanish details or Spanish test
        /// details.
        /// </summary>
        private string[] DllListSpanish = new string[] {"SelvoVel", "Lanvania.Espanol", "Lanvania.Espanol3D", "Lanvania.Automation.Espanol"};
        /// <summary>
        /// Cache behind GetBothActivityAndTestActivityDetails. The same list instance is handed to
        /// callers, so a caller that adds to it changes the cache.
        /// </summary>
        private List<ActivityMetaData> _allActivitesDetails;

        public ActivityNameMap(TemplatedActivitiesMapper templatedActivityMapper)
        {
            _templatedActivityMapper = templatedActivityMapper;
        }

        /// <summary>
        /// Gets a set of activity names that are complete in a "sequence mode" ready to be consumed by the server
        /// </summary>
        public ICollection<ActivityNamePair> CompletedSequenceActivities
        {
            get
            {
                if (_completedSequenceActivities == null)
                {
                    // GetActivityDetails returns a fresh list, so appending the Spanish entries
                    // here does not touch any cache.
                    var activities = GetActivityDetails();
                    activities.AddRange(GetSpanishActivityDetails());
                    // Passing false and false keeps only released activities that are sequenced.
                    _completedSequenceActivities = GetActivityMap(false, false, activities);
                }
                return _completedSequenceActivities;
            }
        }

        /// <summary>
        /// Gets all of the activity names
        /// </summary>
        public ICollection<ActivityNamePair> AllActivities
        {
            get
            {
                if (_allActivities == null)
                {
                    var activities = GetActivityDetails();
                    activities.AddRange(GetSpanishActivityDetails());
                    // Alpha also covers beta and released, and menu-only activities are accepted,
                    // so with the same input this set contains every pair of
                    // CompletedSequenceActivities.
                    _allActivities = GetActivityMap(true, true, activities);
                }
                return _allActivities;
            }
        }

        /// <summary>
        /// The first flag chooses the minimum level: IsInAlpha admits alpha, beta and released
        /// activities, while IsReleased admits released ones only. The second flag lets menu-only
        /// activities through. Types without a directly declared ActivityVisibilityAttribute never
        /// get these flags set by ConvertActivityTypeToMetaData.
        /// </summary>
        public HashSet<ActivityNamePair> GetActivityMap(bool includeUnfinishedActivities, bool includeMenuActivities, List<ActivityMetaData> activities)
        {
            HashSet<ActivityNamePair> activityNames = new HashSet<ActivityNamePair>();
            
            if (includeUnfinishedActivities)
            {
                if (includeMenuActivities)
                {
                    activities = activities.Where(a => a.IsInAlpha && (a.IsSequenced || a.IsInMenu)).ToList();
                }
                else
                {
                    activities = activities.Where(a => a.IsInAlpha && a.IsSequenced).ToList();
                }
            }
            else
            {
                if (includeMenuActivities)
                {
                    activities = activities.Where(a => a.IsReleased && (a.IsSequenced || a.IsInMenu)).ToList();
                }
                else
                {
                    activities = activities.Where(a => a.IsReleased && a.IsSequenced).ToList();
                }
            }
            
            foreach (var metaData in activities)
            {
                // Templated entries contribute their ActivityName as the class name. For reflected
                // types ActivityName and ClassName are both the type name, so either choice gives
                // the same value there.
                activityNames.Add(new ActivityNamePair()
                {
                    ClassName = metaData.IsTemplatedActivity ? metaData.ActivityName : metaData.ClassName,
                    SequenceName = metaData.SequenceActivityName
                });
            }
            return activityNames;
        }

        /// <summary>
        /// Only non-abstract types deriving from Activity are kept, so base classes in the assembly
        /// are skipped.
        /// </summary>
        private List<ActivityMetaData> GetAllActivitiesInAssembly(Type typeInTargetAssembly)
        {
            return Assembly.GetAssembly(typeInTargetAssembly).GetTypes()
                .Where(t => t.IsSubclassOf(typeof (Activity)) && !t.IsAbstract)
                .Select(t => ConvertActivityTypeToMetaData(t)).ToList();
        }

        private List<ActivityMetaData> GetTemplatedActivities(Product? productMode = null)
        {
            if (_templatedActivityMapper == null)
            {
                return new List<ActivityMetaData>();
            }
            return _templatedActivityMapper.GetTemplatedActivities(productMode); 
        }


        /// <summary>
        /// Fluency maps to the Spanish details and ignores includeTemplatedActivities, so templated
        /// Spanish activities are always included. Every other product, including the default
        /// Imagination, uses the English details. Both paths keep only released, sequenced
        /// activities.
        /// </summary>
        public ICollection<ActivityNamePair> GetCompletedActivitiesOfProductMode(Product productMode = Product.Imagination, bool includeTemplatedActivities = true)
        {
            switch (productMode)
            {
                case Product.Fluency:
                    return GetActivityMap(false, false, GetSpanishActivityDetails());
                default:
                    return GetActivityMap(false, false, GetActivityDetails(includeTemplatedActivities));
            }
        }

        public List<ActivityMetaData> GetActivityDetails(bool includeTemplatedActivities = true)
        {
            // Covers the assembly that declares Activity, then the one that holds VocabDash.
            List<ActivityMetaData> activities = GetAllActivitiesInAssembly(typeof(Activity));

            activities.AddRange(GetAllActivitiesInAssembly(typeof(Activities.VocabDash.VocabDash)));
            if (includeTemplatedActivities)
            {
                //Get templated activities that are not test
                List<ActivityMetaData> templatedActivities = GetTemplatedActivities(Product.Imagination);
                // Automation-test templates are left out here and are picked up by
                // GetTestActivityDetails instead.
                activities.AddRange(templatedActivities.Where(tempActivity => !tempActivity.IsAutomationTest));
            }
            return activities;
        }

        public List<ActivityMetaData> GetTestActivityDetails()
        {
            // Every concrete activity in the tester's assembly is taken, whether or not it carries
            // a test attribute. Templated activities are requested with no product and filtered to
            // tests only.
            List<ActivityMetaData> activities = GetAllActivitiesInAssembly(typeof(Activities.ActivityFrameworkTester.ActivityFrameworkTester));
            
            //Get Templated tests, but not normal templated activities
            var templatedActivities = GetTemplatedActivities();
            activities.AddRange(templatedActivities.Where(templatedActivity => templatedActivity.IsAutomationTest));
            return activities;
        }

        public List<ActivityMetaData> GetSpanishActivityDetails(bool includeTemplatedActivities = true)
        {
            // Spanish activities come from the assemblies that hold these two types. Templates are
            // requested for the Fluency product.
            List<ActivityMetaData> activities = GetAllActivitiesInAssembly(typeof(Activities.SuperLaboratorioDeLetras.SuperLaboratorioDeLetras));

            activities.AddRange(GetAllActivitiesInAssembly(typeof(Activities.VocabularioDeLecturaPractica.VocabularioDeLecturaPractica)));
                                                                                
            if (includeTemplatedActivities)
            {
                //Get templated activities that are not test
                List <ActivityMetaData> templatedActivities = GetTemplatedActivities(Product.Fluency);
                activities.AddRange(templatedActivities.Where(tempActivity => !tempActivity.IsAutomationTest));
            }
            return activities;
        }

        public List<ActivityMetaData> GetSpanishTestActivityDetails()
        {
            // Spanish test activities include no templated entries.
            return GetAllActivitiesInAssembly(typeof(Activities.Test_LasLetrasYSusSonidos.Test_LasLetrasYSusSonidos));
        }

        public List<ActivityMetaData> GetBothActivityAndTestActivityDetails()
        {
            // Built once, appended in this order: English, English tests, Spanish, Spanish tests.
            if (_allActivitesDetails == null)
            {
                _allActivitesDetails = GetActivityDetails();
                _allActivitesDetails.AddRange(GetTestActivityDetails());

                _allActivitesDetails.AddRange(GetSpanishActivityDetails());
                _allActivitesDetails.AddRange(GetSpanishTestActivityDetails());
            }

            //any english/math and spanish
            return _allActivitesDetails;
        }

        public ActivityMetaData GetActivityDetailsFromName(string activityName)
        {
            // SingleOrDefault returns null when no entry has this name and throws
            // InvalidOperationException when two or more do, for example an English and a Spanish
            // type with the same name.
            return GetBothActivityAndTestActivityDetails().SingleOrDefault(a => a.ActivityName == activityName);
        }

        public string GetSequenceActivityNameFromType(Type activityType)
        {
            // Falls back to the type name when the type itself declares no
            // ActivitySequenceNameAttribute. The attribute is not inherited here.
            var sequenceActivityName = activityType.Name;

            var sequenceActivityNameAttribute = this.GetAttributeForType<ActivitySequenceNameAttribute>(activityType);

            if (sequenceActivityNameAttribute != null)
            {
                sequenceActivityName = sequenceActivityNameAttribute.SequenceActivityName;
            }
            return sequenceActivityName;
        }

        /// <summary>
        /// Loads each candidate assembly by name and looks up the full type name. Throws if no
        /// assembly in the list contains it. An activity is Spanish when the Spanish details (the
        /// Fluency product's) list it, whatever product its own attribute names.
        /// </summary>
        public Type GetActivityTypeFromMetaData(ActivityMetaData activityData)
        {
            // Rebuilds both Spanish lists through reflection on each call and matches on FullName,
            // not on the short name.
            bool isSpanish = GetSpanishActivityDetails().Concat(GetSpanishTestActivityDetails()).Any(a => a.FullName == activityData.FullName);
            string[] assembliesToSearch = isSpanish ? DllListSpanish : DllListEnglish;
            Type t =null;
            foreach (string assemblyName in assembliesToSearch)
            {
                // Assembly.Load takes the simple assembly name. GetType returns null when the type
                // is absent, which moves the search to the next assembly.
                t = System.Reflection.Assembly.Load(assemblyName).GetType(activityData.FullName);
                if (t != null)
                {
                    return t;
                }
            }
            // A missing type is reported as NullReferenceException, so callers that want to handle
            // it must catch that type.
            throw new NullReferenceException("Could not find a type for this activity: " + activityData.FullName);
        }



        public bool TryGetFeatureIdFromType(Type activityType, out Product[] productFeature)
        {
            // Unlike the sequence-name lookup, this searches base classes, so a feature declared
            // on a parent applies to subclasses.
            var productFeatureAttribute = this.GetAttributeForType<ProductFeatureAttribute>(activityType, true);//sometimes mixed mode can be inherited now

            if (productFeatureAttribute != null)
            {
                productFeature = new Product[] {productFeatureAttribute.ProductFeature};
                return true;
            }
            // On failure the array still has one element holding the enum's default value, so
            // indexing it at zero never throws.
            productFeature = new Product[1];
            return false;
        }

        private T GetAttributeForType<T>(Type activityType, bool inherit = false) where T : System.Attribute
        {
            // Returns null when the attribute is absent and throws InvalidOperationException when
            // it is applied more than once.
            return activityType.GetCustomAttributes(typeof (T), inherit).Cast<T>().SingleOrDefault();
        }

        /// <summary>
        /// Converts an activity type to meta data.
        /// </summary>
        /// <param name="activityType">The activity that is being converted</param>
        public ActivityMetaData ConvertActivityTypeToMetaData(Type activityType)
        {
            ActivityMetaData metaData = new ActivityMetaData()
            {
                ActivityName = activityType.Name,
                ClassName = activityType.Name,
                NameSpace = activityType.Namespace,
                SequenceActivityName = GetSequenceActivityNameFromType(activityType),
                
            };

            ActivityVisibilityAttribute visibilityAttribute = null;
            List <AutomationModeAttribute> automationAttributes = null;
            // The check ignores inherited attributes, so visibility is read only when the type
            // declares it directly.
            if (Attribute.IsDefined(activityType, typeof (ActivityVisibilityAttribute), false))
            {
                visibilityAttribute = (ActivityVisibilityAttribute) Attribute.GetCustomAttribute(activityType, typeof(ActivityVisibilityAttribute));
                
            }
            // Only automation modes declared on the type itself are collected. Those on base
            // classes are ignored.
            automationAttributes = activityType.GetCustomAttributes(typeof(AutomationModeAttribute), false).Cast<AutomationModeAttribute>().ToList();

            // This Attribute.IsDefined overload searches ancestors, so test and automation markers
            // are inherited.
            metaData.IsAutomationTest = Attribute.IsDefined(activityType, typeof (AutomationActivityTestAttribute));
            metaData.IsAutomationActivity = Attribute.IsDefined(activityType, typeof(AutomationActivityAttribute));
            metaData.AutomationModeAttributes = automationAttributes;

            if (visibilityAttribute != null)
            {
                // Levels nest: Released implies Beta, and Beta implies Alpha. For example, Beta
                // gives IsReleased false, IsInBeta true and IsInAlpha true. MenuAndSequencer sets
                // both IsSequenced and IsInMenu.
                metaData.IsReleased = visibilityAttribute.ActivityReleaseLevel == ReleaseLevel.Released;
                metaData.IsInBeta = metaData.IsReleased || visibilityAttribute.ActivityReleaseLevel == ReleaseLevel.Beta;
                metaData.IsInAlpha = metaData.IsInBeta || visibilityAttribute.ActivityReleaseLevel == ReleaseLevel.Alpha;
                metaData.IsSequenced = visibilityAttribute.ActivityReleaseVisibility == ReleaseVisibility.MenuAndSequencer ||
                                        visibilityAttribute.ActivityReleaseVisibility == ReleaseVisibility.SequencerOnly;
                metaData.IsInMenu = visibilityAttribute.ActivityReleaseVisibility == ReleaseVisibility.MenuAndSequencer ||
                                    visibilityAttribute.ActivityReleaseVisibility == ReleaseVisibility.MenuOnly;
                
                
            }

            Product[] productFeatures;
            // ProductFeature stays unset when no ProductFeatureAttribute is found.
            if (TryGetFeatureIdFromType(activityType, out productFeatures))
            {
                metaData.ProductFeature = productFeatures[0];
            }
            return metaData;
        }

    }
}
