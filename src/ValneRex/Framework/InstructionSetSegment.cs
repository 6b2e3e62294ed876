/*
 * Names the segments of an instruction set, with a distinct bit for each.
 */
namespace ValneRex.Framework
{
    /// <summary>
    /// None is 0, and every other member is its own power of two from 0x01 to 0x10000000, so
    /// members can be OR-ed together without overlap. 0x1000 is not assigned. All (0x4000) is a
    /// single bit, not the union of the others. Timeout equals TimeOut. There is no Flags
    /// attribute, so a combination such as InstructionStart | InstructionEnd (0x06) formats as 6.
    /// </summary>
    public enum InstructionSetSegment
    {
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
        TimeOut = 0x800,
        Controller = 0x2000,
        All = 0x4000,
        ForceCorrectDemo = 0x8000,
        Intro = 0x10000,
        AnswerClicked = 0x20000,
        CompleteAnswer = 0x40000,
        Congratulate = 0x80000,
        CorrectFeedback = 0x100000,
        CorrectSubmit = 0x200000,
        Done = 0x400000,
        Feedback = 0x800000,
        IncorrectSubmit = 0x1000000,
        IncorrectSubmitFinal = 0x2000000,
        OptionSelected = 0x4000000,
        Outro = 0x8000000,
        Try = 0x10000000,
        Timeout = TimeOut
    }
}
