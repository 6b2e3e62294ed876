namespace ValneRex.Framework
{
    /// <summary>
    /// Disables all user input for the app
    /// </summary>
    public class DisableUserInput : InstructionAction
    {
    }
}
