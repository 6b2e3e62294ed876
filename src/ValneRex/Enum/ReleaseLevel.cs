/*
 * Names the stages at which a release is tested, from Alpha, Beta and Release onward. Members take
 * their number from position, so Alpha is 0, Beta 1 and Release 2, while the last three names are
 * aliases, not new levels.
 */
using System;

namespace ValneRex.Enum
{
    /// <summary>
    /// Identifies the levels to test releases.
    /// </summary>
    public enum ReleaseLevel
    {
        /// <summary>
        /// Identifies alpha level release testing.
        /// </summary>
        Alpha,

        /// <summary>
        /// Identifies beta level release testing.
        /// </summary>
        Beta,

        /// <summary>
        /// Identifies release level testing.
        /// </summary>
        Release,
        /// <summary>
        /// Each member from here gets the next number in turn, so inserting one shifts the value of
        /// every member below it.
        /// </summary>
        Production,
        GreenLight,
        Internal,
        Development,
        Debug,
        Live,
        Complete,
        Testing,
        Demo,
        Final,
        GoldMaster,
        InDevelopment,
        /// <summary>
        /// None is not zero, so a default ReleaseLevel reads as Alpha.
        /// </summary>
        None,
        PreAlpha,
        Stable,
        BetaTest,
        Everyone,
        Experimental,
        Prototype,
        Public,
        Published,
        QualityAssurance,
        Verified,
        ALL,
        Academy,
        Acceptance,
        Active,
        Alpha1,
        AlphaPlus,
        AlphaTest,
        Artemis,
        Available,
        Beta2,
        Bleeding,
        CPR,
        Card101,
        Committed,
        Current,
        CurrentBriefsCore,
        Customer,
        Deprecated,
        Dev,
        Engineering,
        ExternalBeta,
        Feature,
        Full,
        GA,
        Gamma,
        GammaIntegrationTesting,
        General,
        Hidden,
        In_HouseDevelopment,
        Incomplete,
        LearningCore,
        Led,
        Legacy,
        Lemon,
        LevelTwo,
        Moderate,
        Normal,
        NorthCarolina,
        NxtPortfolio,
        Org,
        Out,
        PRODUCTION_READY,
        Phase3,
        Pilots,
        PreProduction,
        PublicBeta,
        QA,
        Quantum,
        R3,
        RC,
        ReadyForDeployment,
        Rework,
        Sample,
        Shipped,
        Spanish,
        Staging,
        Standard,
        Trial,
        TwentyThirteen,
        Unknown,
        Unpublished,
        Unreleased,
        Wip,
        Xcelerate,
        kReleaseLevel3_AlmostCompleteButTesting,
        /// <summary>
        /// These reuse existing values: Released equals Release at 2, so turning 2 into text may
        /// give either name.
        /// </summary>
        Released = Release,
        BETA = Beta,
        COMPLETE = Complete
    }
}
