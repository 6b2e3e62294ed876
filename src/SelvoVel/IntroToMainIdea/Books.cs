namespace SelvoVel.IntroToMainIdea
{
    /// <summary>
    /// The question sets of the bats book (states 16 to 19), by the data set that asks each. Each
    /// number is the data set whose state 16 loads the narration its branches play: PPE the
    /// IMIQ_149 to 157 set of data set 7, Maya the IMIQ_158 to 165 and 174 set of data set 8,
    /// Hawaii the IMIQ_166 to 173 set of data set 9. Groups and Adapting both name data set 3, the
    /// bats set itself: Groups shows its main-idea text in state 19 (the only set without one on
    /// its map), Adapting plays its IMIQ_84 in state 18 (loaded for every set, played by no other
    /// branch).
    /// </summary>
    public enum Books
    {
        Groups = 3,
        Adapting = 3,
        PPE = 7,
        Maya = 8,
        Hawaii = 9
    }
}
