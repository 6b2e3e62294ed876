namespace ValneRex.Framework
{
    /// <summary>
    /// Makes the audio bundle TargetID the prompt played when the student times out
    /// </summary>
    public class SetTimeOutAudio : InstructionAction
    {
    }
}
