namespace ValneRex.Enum
{
    /// <summary>
    /// Specifies a <c>F6</c> behavior for an interaction.
    /// </summary>
    public enum SkipType
    {
        /// <summary>
        /// Counting starts at 1, so zero means the interaction was not skipped.
        /// </summary>
        Skipped = 1,
        ShiftSkipped = 2,
        SimulatedSkipped = 3,
        SimulatedShiftSkipped = 4,
        SimulatedNormal = 5,
        CompletedActivity,
        CorrectAnswer,
        ThisActivity
    }
}
