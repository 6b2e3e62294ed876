using System;
using QuaviTix;

namespace ValneRex.Attributes
{
    /// <summary>
    /// One test mode an automated test runs in, optionally for given datasets and a language. A
    /// test class carries one attribute per mode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class AutomationModeAttribute : Attribute
    {
        /// <summary>
        /// Creates an attribute whose values are all given as named properties.
        /// </summary>
        public AutomationModeAttribute()
        {
        }

        /// <summary>
        /// Creates the attribute for a test mode; the flags may be given by name.
        /// </summary>
        public AutomationModeAttribute(TestModes mode, bool isStupidMode = false, bool allowed = false,
            bool runAutomation = false, bool isDefault = false, bool fullyImplemented = false)
        {
            TestMode = mode;
            IsStupidMode = isStupidMode;
            Allowed = allowed;
            RunAutomation = runAutomation;
            IsDefault = isDefault;
            FullyImplemented = fullyImplemented;
        }

        /// <summary>
        /// Creates the attribute for a test mode in a language.
        /// </summary>
        public AutomationModeAttribute(TestModes mode, Language lang, bool isStupidMode = false)
            : this(mode, isStupidMode)
        {
            Language = lang;
        }

        /// <summary>
        /// Creates the attribute for a test mode on one dataset.
        /// </summary>
        public AutomationModeAttribute(TestModes mode, int dataset, bool isStupidMode = false, bool fullyImplemented = false)
            : this(mode, new[] { dataset }, isStupidMode)
        {
            FullyImplemented = fullyImplemented;
        }

        /// <summary>
        /// Creates the attribute for a test mode on one dataset in a language.
        /// </summary>
        public AutomationModeAttribute(TestModes mode, int dataset, Language lang, bool isStupidMode = false)
            : this(mode, new[] { dataset }, lang, isStupidMode)
        {
        }

        /// <summary>
        /// Creates the attribute for a test mode on several datasets.
        /// </summary>
        public AutomationModeAttribute(TestModes mode, int[] datasets, bool isStupidMode = false)
            : this(mode, isStupidMode)
        {
            Datasets = datasets;
        }

        /// <summary>
        /// Creates the attribute for a test mode on several datasets in a language.
        /// </summary>
        public AutomationModeAttribute(TestModes mode, int[] datasets, Language lang, bool isStupidMode = false)
            : this(mode, datasets, isStupidMode)
        {
            Language = lang;
        }

        /// <summary>
        /// The test mode.
        /// </summary>
        public TestModes TestMode { get; set; }

        /// <summary>
        /// The language the test runs in.
        /// </summary>
        public Language Language { get; set; }

        /// <summary>
        /// The datasets the mode runs on; null when none are named.
        /// </summary>
        public int[] Datasets { get; set; }

        /// <summary>
        /// The flag given after the mode, dataset and language.
        /// </summary>
        public bool IsStupidMode { get; set; }

        /// <summary>
        /// Given by name as allowed.
        /// </summary>
        public bool Allowed { get; set; }

        /// <summary>
        /// Given by name as runAutomation.
        /// </summary>
        public bool RunAutomation { get; set; }

        /// <summary>
        /// Given by name as isDefault.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Given by name as fullyImplemented.
        /// </summary>
        public bool FullyImplemented { get; set; }

        /// <summary>
        /// The condition flag, set as a named property.
        /// </summary>
        public bool WhenCondition { get; set; }

        /// <summary>
        /// How many times the mode runs, set as a named property.
        /// </summary>
        public int NumberOfRuns { get; set; }
    }
}
