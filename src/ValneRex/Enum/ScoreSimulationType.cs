namespace ValneRex.Enum
{
    /// <summary>
    /// Specifies an <c>F6</c> behavior.  Lesson evaluation alone is not
    /// sufficient, since evaluations can be performed without simulation.
    /// </summary>
    public enum ScoreSimulationType
    {
        /// <summary>
        /// The members after None continue from 1.
        /// </summary>
        None = 0,
        F6,
        ShiftF6,
        SimClientF6,
        SimClientShiftF6,
        SimClientNormal
    }
}
