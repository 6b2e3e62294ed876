namespace SelvoVel.VocabDrop
{
    /// <summary>
    /// The steps of a VocabDrop state, by StateManager.Interaction: the state starts, waits for
    /// its input or media, advances, and then repeats or moves on.
    /// </summary>
    public enum Interaction
    {
        Start,
        Input,
        Advance,
        Repeat
    }
}
