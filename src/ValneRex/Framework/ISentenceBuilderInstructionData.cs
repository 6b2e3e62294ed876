namespace ValneRex.Framework
{
    /// <summary>
    /// The instructions a sentence builder template gives its component besides the assessment
    /// ones; TargetID names the blank a step acts on.
    /// </summary>
    public interface ISentenceBuilderInstructionData
    {
        public class HighlightOptionInSentence : InstructionAction
        {
        }

        public class ReadSentenceSoFar : InstructionAction
        {
            /// <summary>
            /// Hold the instructions until the sentence has been read.
            /// </summary>
            public bool Wait { get; set; }
        }

        public class UnhighlightOptionInSentence : InstructionAction
        {
        }
    }
}
