namespace ValneRex.Framework
{
    /// <summary>
    /// Hides the graphic from the screen
    /// </summary>
    public class HideGraphic : InstructionAction
    {
    }
}
