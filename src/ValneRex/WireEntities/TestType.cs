namespace ValneRex.WireEntities
{
    /// <summary>
    /// The kind of a test section; the wire carries the member's name.
    /// </summary>
    public enum TestType
    {
        PlacementTest,
        Pretest,
        Placement,
        PPT,
        Mini,
        UnitTest,
        LexileTestSetOne,
        LanguagePlacement,
        ReadingPlacement,
        FPA_OSR_Placement,
        ScienceReadingPlacement,
        PretestPreLesson,
        PretestPreExplore,
        PreTestNew,
        PostUnitTest,
        Blended
    }
}
