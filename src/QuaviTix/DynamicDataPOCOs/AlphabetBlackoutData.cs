using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// One dataset of the blackout game: a colour pattern and, for each target letter, the letters
    /// shown alongside it.
    /// </summary>
    public class AlphabetBlackoutData
    {
        public int Dataset { get; set; }

        public int ColorPattern { get; set; }

        public Dictionary<string, List<string>> TargetAndDistractors { get; set; }
    }
}
