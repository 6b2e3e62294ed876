namespace ValneRex.Framework
{
    /// <summary>
    /// Each value except None is its own bit, so values can be combined, e.g. InstructionStart |
    /// InstructionEnd = 0x06.
    /// </summary>
    public enum InstructionSetSegment
    {
        /// <summary>
        /// None is 0, so it adds no bit when combined.
        /// </summary>
        None,
        Full = 0x01,
        InstructionStart = 0x02,
        InstructionEnd = 0x04,
        AnswerSelected = 0x08,
        FirstIncorrectAnswer = 0x10,
        SecondIncorrectAnswer = 0x20,
        CorrectAnswer = 0x40,
        SentenceSegmentStarted = 0x80,
        CompleteAnswerSelected = 0x100,
        ForceCorrect = 0x200,
        EndForceCorrect = 0x400,
        TimeOut = 0x800
    }
}
