using System.Collections.Generic;
using QuaviTix;
using ValneRex.Framework;

namespace ValneRex.Static
{
    /// <summary>
    /// Global settings for the current activity, it is a static class and all of the members are static.
    /// </summary>
    public static class Persistent
    {
        public static string ActivityMenuJsonPath = "DynamicData/ActivityMenu.json";
        public static string DynamicDatasetSkillsList = "DynamicDatasetSkillsList";

        /// <summary>
        /// The dataset to open with the next activity.  When Activity 'DataSetName' is not available, the value of 'DataSet' will be used if available.
        /// </summary>
        static int _dataSet;
        public static int DataSet { get { return _dataSet; } set { _dataSet = value; } }

        /// <summary>
        /// The name of the NEXT activity... 
        /// DataSet MUST be set to the proper value before Application.LoadLevel(Persistent.NextActivity);
        /// </summary>
        public  static string NextActivity
        {
            get
            {
                return _nextActivity;
            }
            set
            {
                // Assigning null does not store null. It redirects to the activity menu through
                // LoadMenuNext(""), which also resets DataSet to 0 and the menu JSON path.
                if (value == null)
                    LoadMenuNext("");
                else
                    _nextActivity = value;
            }
        }
        private static string _nextActivity = "Initial";

        /// <summary>
        /// NextActivity is assigned first, so a null name that resets DataSet to 0 is then
        /// overwritten by the dataset passed in.
        /// </summary>
        public static void SetNextActivity(string activityName, int dataset)
        {
            NextActivity = activityName;
            DataSet = dataset;
        }

        /// <summary>
        /// Set up loading data for the activity menu.
        /// </summary>
        /// <param name="prefix">FPath to the activity menu.</param>
        public static void LoadMenuNext(string prefix)
        {
            // With prefix "X" this gives NextActivity "XActivityMenu" and path
            // "DynamicData/XActivityMenu.json". An empty prefix gives the default menu.
            NextActivity = prefix + "ActivityMenu";
            ActivityMenuJsonPath = "DynamicData/" + prefix + "ActivityMenu.json";
            DataSet = 0;
        }

        /// <summary>
        /// Set up loading data for the automation client menu.
        /// </summary>
        public static void LoadAutomationClientMenu()
        {
            NextActivity = "AutomationClientMenu";
            DataSet = 0;
        }

        /// <summary>
        /// If the user clicked on the help button, this will be toggled and no help should be available on that activity.
        /// </summary>
        public static bool ProtectedKeysEnabled
        {
            get { return _protectedKeysEnabled; }
            set { _protectedKeysEnabled = value; }
        }
        private static bool _protectedKeysEnabled;

        /// <summary>
        /// Keeps track of if the debug status window is showing or not.
        /// </summary>
        public static bool DebugStatusWindowShowing
        {
            get { return _debugStatusWindowShowing; }
            set { _debugStatusWindowShowing = value; }
        }
        private static bool _debugStatusWindowShowing;

        /// <summary>
        /// Position of the debug status window.
        /// </summary>
        public static Rect DebugStatusWindowRect
        {
            get { return _debugStatusWindowRect; }
            set { _debugStatusWindowRect = value; }
        }
        private static Rect _debugStatusWindowRect;

        /// <summary>
        /// How many times the current activity has been accessed.
        /// </summary>
        public static int TimesThrough
        {
            get { return _timesThrough; }
            set { _timesThrough = value; }
        }
        private static int _timesThrough;

        /// <summary>
        /// Dictionary to store session data, that will persist until the user exits out of the game.
        /// This dictionary is NOT persistant accross sessions, see PreferenceKeys.cs for a persistant dictionary.
        /// </summary>
        public static Dictionary<string, object> SessionVariables
        {
            get { return _sessionVariables; }
        }

        /// <summary>
        /// Lives only in memory for the process lifetime. Nothing here clears it.
        /// </summary>
        private static readonly Dictionary<string, object> _sessionVariables = new Dictionary<string, object>();

        // Queue to hold activities that need to be played after the current activity.
        public static System.Collections.Generic.Queue<ValneRex.Framework.ActivityInstance> QueuedActivites { get; set; }
        // Holder for activity data that doesn't change across activities, such as collectionname. Used in place of multiple 
        // private const static members for consistency purposes.
        public static Dictionary<string, string> ActivitySpecific { get; set; }
    }
}
