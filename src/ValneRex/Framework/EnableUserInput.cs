namespace ValneRex.Framework
{
    /// <summary>
    /// Enables all user input for the app
    /// </summary>
    public class EnableUserInput : InstructionAction
    {
    }
}
