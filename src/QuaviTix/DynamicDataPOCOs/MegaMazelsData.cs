namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One word of Mega Mazels (and of the activities built on it): the word, its syllables
    /// joined by hyphens ("ten-go"), its distractor words and the number of the commercial video
    /// shown before it, if any.
    /// </summary>
    public class MegaMazelsData
    {
        public string TargetWord { get; set; }

        public string Syllables { get; set; }

        public string Distractor1 { get; set; }

        public string Distractor2 { get; set; }

        public string Distractor3 { get; set; }

        public int? Commercial { get; set; }
    }
}
