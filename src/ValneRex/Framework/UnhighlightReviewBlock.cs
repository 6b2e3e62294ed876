namespace ValneRex.Framework
{
    /// <summary>
    /// Removes the highlight from the review block
    /// </summary>
    public class UnhighlightReviewBlock : InstructionAction
    {
    }
}
