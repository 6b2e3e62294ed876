namespace SelvoVel.IntroToMainIdea
{
    /// <summary>
    /// The interactions of states 502 to 504, by number: IntN is interaction N.
    /// </summary>
    public enum IMIQ_Interactions
    {
        Int0 = 0,
        Int1 = 1,
        Int2 = 2,
        Int3 = 3,
        Int4 = 4,
        Int5 = 5,
        Int6 = 6,
        Int7 = 7
    }
}
