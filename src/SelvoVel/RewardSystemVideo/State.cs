namespace SelvoVel.RewardSystemVideo
{
    /// <summary>
    /// RewardSystemVideo's states, in the order it runs them; the state manager starts at 1.
    /// </summary>
    public enum State
    {
        WaitForMediaSet = 1,
        PlayVideo
    }
}
