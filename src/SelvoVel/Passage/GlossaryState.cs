namespace SelvoVel.Passage
{
    /// <summary>
    /// The states a readable passage's glossary sends its activity (TimeToRead) to: 8 shows and
    /// reads the pressed word, 12 goes on reading once the glossary closes.
    /// </summary>
    public enum GlossaryState
    {
        GlossaryOn = 8,
        GlossaryOff = 12
    }
}
