/*
 * Reads word lists and screen layouts for numbered data sets. Word data comes from an injected
 * dynamic data provider, which can be loaded from a JSON string at construction. A data set's
 * number is used as the provider key for its word entries, and taken modulo seven to pick one of
 * seven fixed layouts of named points. Word lookups need the provider to already hold data, either
 * from its own setup or through the JSON constructor.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ShowWhatYouKnow
{
    /// <summary>
    /// Turns data-set numbers into word records and into hard-coded layout tables.
    /// </summary>
    public class ShowWhatYouKnowDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public ShowWhatYouKnowDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor first so that the provider field is assigned before
        /// LoadJson is called on it.
        /// </summary>
        public ShowWhatYouKnowDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Looks up the data set keyed by its number as an invariant-culture string (data set 3 is
        /// read from key "3"), then maps each entry of its "Words" list to a record. Each entry
        /// must carry all four fields, and each value is cast directly to string.
        /// </summary>
        public ShowWhatYouKnowData[] GetWordsForDataSet(int dataSetNum)
        {
            // The invariant culture keeps the key free of culture-specific number formatting.
            var parsed = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));

            // Indexing the parsed dictionary with "Words" throws KeyNotFoundException if the data
            // set has no such entry.
            return _dynamicDataProvider.ToArrayOfDictionaries(parsed["Words"])
                .Select(x => new ShowWhatYouKnowData
                    {
                        TargetWord = (string)x["TargetWord"],
                        Skill = (string)x["Skill"],
                        Distractor1 = (string)x["Distractor1"],
                        Distractor2 = (string)x["Distractor2"]
                    })
                .ToArray();
        }

        /// <summary>
        /// Returns a new dictionary of the same eight named points for each call, with positions
        /// that depend on the layout chosen.
        /// </summary>
        public Dictionary<string, Point> GetLocations(int dataSet)
        {
            // Seven layouts cycle through data-set numbers: 0, 7 and 14 use case 0, and 9 uses
            // case 2. In C# the remainder of a negative number is zero or negative, so -3 gives -3
            // and matches no case.
            var layoutCount = dataSet % 7;
            switch (layoutCount)
            {
                case 0:
                return new Dictionary<string, Point>
                {
                    {"largeframe_hi", new Point(162, 63)},
                    {"smart1", new Point(29, 428)},
                    {"smart2", new Point(295, 429)},
                    {"smart3", new Point(565, 428)},
                    {"smframe1", new Point(13, 409)},
                    {"smframe2", new Point(272, 409)},
                    {"smframe3", new Point(545, 409)},
                    {"videospot", new Point(176, 69)}
                };
                case 1:
                return new Dictionary<string, Point>
                {
                    {"largeframe_hi", new Point(103, 3.5)},
                    {"smart1", new Point(27, 428)},
                    {"smart2", new Point(298, 430)},
                    {"smart3", new Point(562, 426)},
                    {"smframe1", new Point(0, 397)},
                    {"smframe2", new Point(264, 398)},
                    {"smframe3", new Point(529, 398)},
                    {"videospot", new Point(178, 70)}
                };
                case 2:
                return new Dictionary<string, Point>
                {
                    {"largeframe_hi", new Point(163, 61)},
                    {"smart1", new Point(27, 423)},
                    {"smart2", new Point(298, 416)},
                    {"smart3", new Point(558, 420)},
                    {"smframe1", new Point(0, 389)},
                    {"smframe2", new Point(263, 382)},
                    {"smframe3", new Point(533, 389)},
                    {"videospot", new Point(155, 56)}
                };
                case 3:
                return new Dictionary<string, Point>
                {
                    {"largeframe_hi", new Point(165, 63)},
                    {"smart1", new Point(25, 421)},
                    {"smart2", new Point(293, 420)},
                    {"smart3", new Point(559, 420)},
                    {"smframe1", new Point(9, 406)},
                    {"smframe2", new Point(278, 406)},
                    {"smframe3", new Point(546, 406)},
                    {"videospot", new Point(168, 62)}
                };
                case 4:
                return new Dictionary<string, Point>
                {
                    {"largeframe_hi", new Point(167, 64)},
                    {"smart1", new Point(40, 440)},
                    {"smart2", new Point(305, 440)},
                    {"smart3", new Point(575, 440)},
                    {"smframe1", new Point(25, 425)},
                    {"smframe2", new Point(290, 424)},
                    {"smframe3", new Point(561, 424)},
                    {"videospot", new Point(182, 79)}
                };
                case 5:
                return new Dictionary<string, Point>
                {
                    {"largeframe_hi", new Point(159, 58)},
                    {"smart1", new Point(38, 421)},
                    {"smart2", new Point(295, 424)},
                    {"smart3", new Point(558, 425)},
                    {"smframe1", new Point(19, 417)},
                    {"smframe2", new Point(272, 417)},
                    {"smframe3", new Point(545, 417)},
                    {"videospot", new Point(174, 68)}
                };
                case 6:
                return new Dictionary<string, Point>
                {
                    {"largeframe_hi", new Point(163, 63)},
                    {"smart1", new Point(35, 429)},
                    {"smart2", new Point(296, 425)},
                    {"smart3", new Point(564, 423)},
                    {"smframe1", new Point(23, 415)},
                    {"smframe2", new Point(284, 415)},
                    {"smframe3", new Point(550, 415)},
                    {"videospot", new Point(175, 69)}
                };
            }
            // Reached only when the remainder is negative, so a negative data-set number yields
            // null rather than a layout.
            return null;
        }
    }
}
