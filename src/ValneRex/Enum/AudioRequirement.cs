using System;

namespace ValneRex.Enum
{
    /// <summary>
    /// The media required for this audio sequence.
    /// </summary>
    public enum AudioRequirement
    {
        /// <summary>
        /// Dependent on the current language for the child.
        /// </summary>
        Required,
        /// <summary>
        /// Play whatever is available.
        /// </summary>
        Optional,
        /// <summary>
        /// Play L1 if available, otherwise play L2.
        /// </summary>
        AB,
        Mandatory,
        Automatic,
        Recommended,
        ReadWrite,
        None,
        RequiredForActivity,
        NotRequiredPreloadable,
        OneMustExist,
        NotRequired,
        AudioRequired,
        Demand,
        Lesson,
        Skippable,
        Low,
        Yes,
        Primary,
        Replayable,
        Negotiable,
        AnyLanguage,
        Additional,
        LogicalRequired,
        NonGerman,
        Necessary,
        Disabled,
        NonBlocking,
        OnlyOneMandatory,
        Prerequisite,
        RequiredSequence,
        Sequential,
        All,
        Essential,
        Good,
        OnDemand,
        Select,
        REQUIRED = Required,
        OPTIONAL = Optional
    }
}
