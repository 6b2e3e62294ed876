using System;
using ValneRex.Enum;

namespace ValneRex.Attributes
{
    /// <summary>
    /// The release level of an activity and where it is visible (menu, sequence or both).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ActivityVisibilityAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute; the visibility defaults to <see cref="ReleaseVisibility.Both"/>.
        /// </summary>
        public ActivityVisibilityAttribute(ReleaseLevel releaseLevel, ReleaseVisibility releaseVisibility = ReleaseVisibility.Both)
        {
            ActivityReleaseLevel = releaseLevel;
            ActivityReleaseVisibility = releaseVisibility;
        }

        /// <summary>
        /// The release level of the activity.
        /// </summary>
        public ReleaseLevel ActivityReleaseLevel { get; private set; }

        /// <summary>
        /// Where the activity is visible.
        /// </summary>
        public ReleaseVisibility ActivityReleaseVisibility { get; private set; }

        /// <summary>
        /// The same value as <see cref="ActivityReleaseVisibility"/>, settable as a named argument.
        /// </summary>
        public ReleaseVisibility Visibility
        {
            get { return ActivityReleaseVisibility; }
            set { ActivityReleaseVisibility = value; }
        }
    }
}
