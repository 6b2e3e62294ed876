namespace SelvoVel.CongratulationsScreen
{
    /// <summary>
    /// The states of CongratulationsScreen by the names its test gives them: Initial is the
    /// Certificate state, AudioEnded the Finish state.
    /// </summary>
    public enum CongratulationsScreenState
    {
        Initial = 1,
        AudioEnded = 2
    }
}
