/*
 * Supplies per-letter tracing data for a letter practice activity. A dataset is fetched by its
 * 1-based number from the dynamic data provider under the key "Datasets". Fetching it also records
 * that target letter's tracing path and offsets in the dictionaries that the getters read. So
 * GetPracticeLettersForDataset must run before the path and offset lookups, which otherwise return
 * empty lists or default points. Extra cross points come from a table fixed in code per letter and
 * index, not from the data.
 */
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.LetterShapesAndSounds
{
    public class LetterShapesAndSoundsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        /// <summary>
        /// Keyed by the target letter string and filled only by GetPracticeLettersForDataset. It is
        /// protected, so subclasses can read or add entries.
        /// </summary>
        protected readonly Dictionary<string, List<PathInfo>> Paths = new Dictionary<string, List<PathInfo>>();
        /// <summary>
        /// Gets an entry only when the dataset's LetterOffset has a value, so a letter without one
        /// falls back to a default Point in GetLetterOffset.
        /// </summary>
        protected readonly Dictionary<string, Point> LetterOffsets = new Dictionary<string, Point>();
        protected readonly Dictionary<string, Point> SmallLetterOffsets = new Dictionary<string, Point>();

        public LetterShapesAndSoundsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The chained constructor runs first, so _dynamicDataProvider is already set when LoadJson
        /// is called.
        /// </summary>
        public LetterShapesAndSoundsDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public List<PathInfo> GetTracingPathForLetter(string letter)
        {
            List<PathInfo> path;
            // An unknown letter gets a fresh empty list that is not stored. A known letter gets
            // the stored list itself, so a caller's changes show up in later calls.
            return Paths.TryGetValue(letter, out path) ? path : new List<PathInfo>();
        }

        public List<string> GetPracticeLettersForDataset(int dataset)
        {
            var datasets = _dynamicDataProvider.Get<List<LettersShapesAndSoundsDataset>>("Datasets");
            // The dataset number is 1-based: dataset 1 reads element 0. A value of 0, or one past
            // the count, throws from the list indexer.
            var practiceDataset = datasets[dataset - 1];

            var targetLetter = practiceDataset.TargetLetter.ToString();
            var distractor1 = practiceDataset.Distractor1.ToString();
            var distractor2 = practiceDataset.Distractor2.ToString();
            // Dictionary.Add throws if the target letter is already stored. Asking for the same
            // dataset twice, or for two datasets with the same target letter, fails here before
            // the offsets are recorded.
            Paths.Add(targetLetter, practiceDataset.Path);
            if (practiceDataset.LetterOffset.HasValue)
                LetterOffsets.Add(targetLetter, practiceDataset.LetterOffset.Value);
            // Unlike the full-size offset, the small offset is stored for every dataset.
            SmallLetterOffsets.Add(targetLetter, practiceDataset.SmallLetterOffset);

            // The target letter is always first, followed by the two distractors.
            return new List<string>()
            {
                targetLetter,
                distractor1,
                distractor2
            };
        }

        public Point GetLetterOffset(string letter)
        {
            Point point;
            // A missing letter yields a default-constructed Point.
            return LetterOffsets.TryGetValue(letter, out point) ? point : new Point();
        }

        public Point GetSmallLetterOffset(string letter)
        {
            Point point;
            return SmallLetterOffsets.TryGetValue(letter, out point) ? point : new Point();
        }

        /// <summary>
        /// Virtual, so a subclass can replace this table. Matching is case-sensitive: "P" and "p"
        /// have separate entries. For example, ("B", 2) gives the single point (280, 410), while
        /// ("B", 0) matches no inner case and gives none.
        /// </summary>
        public virtual Point[] GetAdditionalCrossPoints(string letter, int index)
        {
            Point[] points = null;
            switch (letter)
            {
                case "P":
                    if (index == 1)
                        points = new[] { new Point(290, 190) };
                    break;
                case "C":
                    if (index == 0)
                        points = new[] { new Point(34, 244) };
                    break;
                case "B":
                    switch (index)
                    {
                        case 1:
                            points = new[] { new Point(290, 190) };
                            break;
                        case 2:
                            points = new[] { new Point(280, 410) };
                            break;
                    }
                    break;
                case "R":
                    if (index == 1)
                        points = new[] { new Point(290, 190) };
                    break;
                case "O":
                    if (index == 0)
                        points = new[] { new Point(445, 207) };
                    break;
                case "Q":
                    if (index == 0)
                        points = new[] { new Point(445, 207) };
                    break;
                case "a":
                    if (index == 0)
                        points = new[] { new Point(90, 220) };
                    break;
                case "d":
                    if (index == 0)
                        points = new[] { new Point(112, 432) };
                    break;
                case "s":
                    if (index == 0)
                        points = new[] { new Point(59, 72), new Point(140, 222) };
                    break;
                case "p":
                    if (index == 1)
                        points = new[] { new Point(121, 221) };
                    break;
                case "b":
                    if (index == 1)
                        points = new[] { new Point(122, 435) };
                    break;
                case "o":
                    if (index == 0)
                        points = new[] { new Point(203, 122) };
                    break;
                case "c":
                    if (index == 0)
                        points = new[] { new Point(95, 220) };
                    break;
                case "e":
                    if (index == 1)
                        points = new[] { new Point(90, 218) };
                    break;
                case "q":
                    switch (index)
                    {
                        case 0:
                            points = new[] { new Point(67, 207) };
                            break;
                        case 1:
                            points = new[] { new Point(250, 435) };
                            break;
                    }
                    break;
            }

            // An unmatched letter or index leaves points null, so callers get an empty array and
            // never null.
            return points ?? new Point[] {};
        }
    }
}
