using System;

namespace ValneRex.Attributes
{
    /// <summary>
    /// Parameters to test various conditions in an assessment.
    /// </summary>
    [Serializable]
    public enum TestModes
    {
        /// <summary>
        /// Forces assessment answers for testing; the Seg* members apply the correct or incorrect
        /// outcome to one segment only (full, pre, mid or end).
        /// </summary>
        AllCorrect,
        AllIncorrect,
        Random,
        SpecialCase1,
        SpecialCase2,
        SpecialCase3,
        SpecialCase4,
        SpecialCase5,
        SpecialCase6,
        SpecialCase7,
        SpecialCase8,
        SpecialCase9,
        SpecialCase10,
        SpecialCase11,
        /// <summary>
        /// DataDriven takes outcomes from data instead of a fixed pattern.
        /// </summary>
        DataDriven, 
        /// <summary>
        /// Marks that no test mode is set.
        /// </summary>
        NoModeDefined,
        SegFullAllCorrect,
        SegFullAllIncorrect,
        SegPreAllCorrect,
        SegPreAllIncorrect,
        SegMidAllCorrect,
        SegMidAllIncorrect,
        SegEndAllCorrect,
        SegEndAllIncorrect
    }
}
