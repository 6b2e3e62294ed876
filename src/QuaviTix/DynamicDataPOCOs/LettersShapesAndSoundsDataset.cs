using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// A LetterShapesAndSounds practice dataset: the target letter with its tracing path and
    /// offsets, and two distractor letters.
    /// </summary>
    public class LettersShapesAndSoundsDataset
    {
        public string TargetLetter { get; set; }
        public string Distractor1 { get; set; }
        public string Distractor2 { get; set; }
        public List<PathInfo> Path { get; set; }
        public Point? LetterOffset { get; set; }
        public Point SmallLetterOffset { get; set; }
    }
}
