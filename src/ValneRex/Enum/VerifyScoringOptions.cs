using System;

namespace ValneRex.Enum
{
    /// <summary>
    /// Specifies the type of verification that should occur during scorekeeping.
    /// </summary>
    public enum VerifyScoringOptions
    {
        /// <summary>
        /// Verify that the interactions are being advanced by the sequence file (merely checks
        /// a number sequence is consistent during run and that Lanvania.Engine.ScoreKeeping.Scoring.AskForScore is called <i>relatively</i>
        /// the same number of times for a particular activity.
        /// 
        /// If this is violated, likely means that a recomputation of activity totals needs to be done.
        /// </summary>
        Sequence,

        /// <summary>
        /// Same as <see cref="Sequence"/>, but also checks that no level transition occurs until the student session is shutdown
        /// (does not occur during: a sequencing, return to main menu (unless they close client during time of level determination)
        /// </summary>
        SequenceAndMenuMode,

        /// <summary>
        /// Same as <see cref="SequenceAndMenuMode"/>, but logs out each step almost regardless of the other settings found in
        /// the verification options mask.
        /// </summary>
        /// <remarks>
        /// Note, this option is extremely verbose, only use if you are confident in your setting up, your writing location for the logs, and
        /// you have an plan for production database.
        /// </remarks>
        SequenceAndMenuModeVerbose
    };
}
