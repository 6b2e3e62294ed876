namespace ValneRex.Framework
{
    /// <summary>
    /// Shows a given graphic
    /// </summary>
    public class ShowGraphic : InstructionAction
    {
    }
}
