namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A SpellBall or SpellBallShowdown word: the word to spell and the eight letters on the
    /// rack's balls, the word's letters among them ("dad" with "mdakdbte").
    /// </summary>
    public class SpellBallData
    {
        public string Word { get; set; }
        public string Letters { get; set; }
    }
}
