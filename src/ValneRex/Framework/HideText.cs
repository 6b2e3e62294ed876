namespace ValneRex.Framework
{
    /// <summary>
    /// Hides the text from the screen
    /// </summary>
    public class HideText : InstructionAction
    {
    }
}
