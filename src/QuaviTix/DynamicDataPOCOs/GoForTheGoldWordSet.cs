namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One GoForTheGold question: the target word T and the distractors D1 and D2.
    /// </summary>
    public class GoForTheGoldWordSet
    {
        public GoForTheGoldWordSet(string t, string d1, string d2)
        {
            T = t;
            D1 = d1;
            D2 = d2;
        }

        public string T { get; private set; }
        public string D1 { get; private set; }
        public string D2 { get; private set; }
    }
}
