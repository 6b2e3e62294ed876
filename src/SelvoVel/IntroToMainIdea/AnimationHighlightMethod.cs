namespace SelvoVel.IntroToMainIdea
{
    /// <summary>
    /// How a question's key words are highlighted as the narration names them (states 12 to 14).
    /// The member is passed as HighlightText's occurrence, so its number is the occurrence it
    /// highlights: the first, as the same step of the other data sets' states passes 1.
    /// </summary>
    public enum AnimationHighlightMethod
    {
        BounceAndGrow = 1
    }
}
