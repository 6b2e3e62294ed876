namespace ValneRex.Framework
{
    /// <summary>
    /// Adds the highlight to the review block
    /// </summary>
    public class HighlightReviewBlock : InstructionAction
    {
    }
}
