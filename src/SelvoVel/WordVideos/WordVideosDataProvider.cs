/*
 * Supplies per-data-set content and screen layout for a word-video activity. Word entries come
 * from a dynamic data provider, keyed by the data set number written as a string. The provider is
 * either passed in already loaded or loaded from a JSON string by the second constructor. The
 * intro-animation and cue tables are fixed in code and keyed by the same number. Layout depends
 * mainly on the vocabulary type, with one data-set exception for prepositions. The provider's
 * loaded data is the only shared state, so it must hold the JSON before GetWordsForDataSet runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.WordVideos
{
    /// <summary>
    /// Plain holder filled by GetLayoutData. Nothing here ties ClipFrameLocs to NumHotspots, but
    /// each vocab case in GetLayoutData sets both with matching counts (for example, five points
    /// for nouns).
    /// </summary>
    public class WordVideosLayoutData
    {
        public VocabType VocabTypeNum { get; set; }
        public int NumHotspots { get; set; }
        /// <summary>
        /// One top-left position per hotspot frame, in the order the hotspots are numbered by
        /// index.
        /// </summary>
        public List<Point> ClipFrameLocs { get; set; }
        public int ClipSmallWidth { get; set; }
        public int ClipSmallHeight { get; set; }
        public int ClipFrameWidth { get; set; }
        public int ClipFrameHeight { get; set; }
        public int ClipFrameHiWidth { get; set; }
        public int ClipFrameHiHeight { get; set; }
        /// <summary>
        /// Takes fractional values such as 8.2, so positions here are not limited to whole pixels.
        /// </summary>
        public Point ClipFrameHighlightOffset { get; set; }
        public Point ClipOffset { get; set; }
        public Color TextColor { get; set; }
        public Color TextHighlightColor { get; set; }
        /// <summary>
        /// ClipWidth, ClipHeight and ClipLoc, like the text settings below, get the same values for
        /// every vocab type.
        /// </summary>
        public int ClipWidth { get; set; }
        public int ClipHeight { get; set; }
        public Point ClipLoc { get; set; }
        public int WordFontSize { get; set; }
        public int SentenceFontSize { get; set; }
        public int TextMinY { get; set; }
        public int TextMaxY { get; set; }
    }

    public class WordVideosDataProvider
    {
        /// <summary>
        /// Holds the loaded dynamic data. GetWordsForDataSet is the only method that reads it; the
        /// cue, intro and layout methods ignore it.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public WordVideosDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The chained constructor stores the provider first, so LoadJson runs on the assigned
        /// field rather than a null one.
        /// </summary>
        public WordVideosDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Finds the entry for the data set, takes its "Words" value as a list of dictionaries, and
        /// maps each one to a WordVideosData by direct string casts. If the entry has no "Words"
        /// key, the Dictionary indexer throws KeyNotFoundException.
        /// </summary>
        public WordVideosData[] GetWordsForDataSet(int dataSetNum)
        {
            // Invariant culture keeps the key free of locale formatting. Data set 21, for example,
            // always looks up "21".
            var dataLookup = _dynamicDataProvider.Get<Dictionary<string, object>>(dataSetNum.ToString(CultureInfo.InvariantCulture));
            return _dynamicDataProvider.ToArrayOfDictionaries(dataLookup["Words"])
                .Select(x => new WordVideosData
                {
                    Word = (string)x["Word"],
                    WordType = (string)x["WordType"],
                    Sentence = (string)x["Sentence"]
                }).ToArray();
        }

        /// <summary>
        /// Returns true only for the seven numbers listed; 21 gives true and 22 gives false. The
        /// array is rebuilt on every call.
        /// </summary>
        public bool HasIntroAnimation(int dataset)
        {
            var setNumber = dataset;
            var datasets = new[] { 3, 21, 37, 44, 53, 59, 66 };
            return datasets.Contains(setNumber);
        }

        /// <summary>
        /// Returns a fixed flag list per data set, or null for any unlisted number, so callers must
        /// handle null. Sets 2 through 25 get five flags and sets 28 through 56 get three. For
        /// example, 17 gives true, true, true, false, true.
        /// </summary>
        public List<bool> GetCueList(int dataset)
        {
            switch (dataset)
            {
                case 2:
                    return new List<bool> { false, false, true, false, false };
                case 3:
                    return new List<bool> { false, true, false, false, false };
                case 4:
                    return new List<bool> { false, true, true, true, false };
                case 5:
                    return new List<bool> { false, false, false, false, true };
                case 6:
                    return new List<bool> { true, true, false, false, false };
                case 8:
                    return new List<bool> { false, false, true, true, false };
                case 9:
                    return new List<bool> { true, false, true, false, false };
                case 15:
                    return new List<bool> { false, false, false, true, false };
                case 16:
                    return new List<bool> { false, true, false, false, true };
                case 17:
                    return new List<bool> { true, true, true, false, true };
                case 18:
                    return new List<bool> { true, false, false, false, false };
                case 22:
                    return new List<bool> { false, false, true, false, false };
                case 23:
                    return new List<bool> { false, true, false, false, false };
                case 24:
                    return new List<bool> { false, true, false, false, false };
                case 25:
                    return new List<bool> { false, true, false, false, false };
                case 28:
                    return new List<bool> { false, false, true};
                case 31:
                    return new List<bool> { true, false, false};
                case 32:
                    return new List<bool> { true, false, false};
                case 34:
                    return new List<bool> { false, false, true};
                case 35:
                    return new List<bool> { true, false, false};
                case 41:
                    return new List<bool> { false, true, false};
                case 43:
                    return new List<bool> { true, false, false};
                case 45:
                    return new List<bool> { false, false, true};
                case 46:
                    return new List<bool> { false, true, false};
                case 52:
                    return new List<bool> { true, true, true};
                case 53:
                    return new List<bool> { false, true, false};
                case 54:
                    return new List<bool> { false, true, false};
                case 55:
                    return new List<bool> { false, false, false};
                case 56:
                    return new List<bool> { false, true, false};
            }
            // Reached for any number without a case, such as 1, 7 or 57.
            return null;
        }

        /// <summary>
        /// Sets the vocab type, fills in frame geometry for that type, then applies the shared clip
        /// and text settings. A vocab type not handled by the switch leaves NumHotspots at 0 and
        /// ClipFrameLocs null.
        /// </summary>
        public WordVideosLayoutData GetLayoutData(int dataset, VocabType vocabType)
        {
            WordVideosLayoutData layoutData = new WordVideosLayoutData
            {
                VocabTypeNum = vocabType
            };

            switch (vocabType)
            {
                case VocabType.Noun:
         
                    // Two frames on top, one in the middle and two on the bottom. Each frame is 19
                    // wider and 21 taller than its small clip (222 minus 203, 173 minus 152), and
                    // the highlight is 2 smaller than the frame in each direction.
                    layoutData.NumHotspots = 5;
                    layoutData.ClipFrameLocs = new List<Point>()
                    {
                        new Point(55 , 76 ),
                        new Point(533 , 75 ),
                        new Point(294 , 189 ),
                        new Point(55 , 321 ),
                        new Point(533 , 321 )
                    };
                    layoutData.ClipSmallWidth = 203 ;
                    layoutData.ClipSmallHeight = 152 ;
                    layoutData.ClipFrameWidth = 222 ;
                    layoutData.ClipFrameHeight = 173 ;
                    layoutData.ClipFrameHiWidth = 220 ;
                    layoutData.ClipFrameHiHeight = 171 ;
                    layoutData.ClipFrameHighlightOffset = new Point(8.2, 10);
                    // The clip sits 8 pixels in from the frame's corner, roughly centring 203
                    // inside 222.
                    layoutData.ClipOffset = new Point(8 , 8 );
                    break;

                case VocabType.Verb:
                 
                    // One frame on top and two below. The lower frames use x values 108 and 426,
                    // which the data-set-60 layout reuses.
                    layoutData.NumHotspots = 3;
                    layoutData.ClipFrameLocs = new List<Point>()
                    {
                        new Point(268 , 59 ),
                        new Point(108 , 288 ),
                        new Point(426 , 288 )
                    };
                    layoutData.ClipSmallWidth = 252 ;
                    layoutData.ClipSmallHeight = 189 ;
                    layoutData.ClipFrameWidth = 276 ;
                    layoutData.ClipFrameHeight = 215 ;
                    layoutData.ClipFrameHiWidth = 275 ;
                    layoutData.ClipFrameHiHeight = 213 ;
                    layoutData.ClipFrameHighlightOffset = new Point(11.5, 12.5);
                    // The inset grows to 10 because these frames are larger than the noun frames.
                    layoutData.ClipOffset = new Point(10 , 10 );                  
                    break;

                case VocabType.Prep:

                    // Data set 60 alone gets a two-by-two grid. It reuses the verb sizes and
                    // offsets, and its top row moves to y 59.
                    if (dataset == 60)
                    {
                        layoutData.NumHotspots = 4;
                        layoutData.ClipFrameLocs = new List<Point>()
                    {
                        new Point(108 , 59 ),
                        new Point(426 , 59 ),
                        new Point(108 , 288 ),
                        new Point(426 , 288 )
                    };
                        layoutData.ClipSmallWidth = 252;
                        layoutData.ClipSmallHeight = 189;
                        layoutData.ClipFrameWidth = 276;
                        layoutData.ClipFrameHeight = 215;
                        layoutData.ClipFrameHiWidth = 275;
                        layoutData.ClipFrameHiHeight = 213;
                        layoutData.ClipFrameHighlightOffset = new Point(11.5, 12.5);
                        layoutData.ClipOffset = new Point(10, 10);
                    }
                    else
                    {
                        // Every other preposition data set gets two large frames side by side at y
                        // 149. Each is a 346 by 270 frame around a 317 by 237 clip, inset by 12.
                        layoutData.NumHotspots = 2;
                        layoutData.ClipFrameLocs = new List<Point>()
                        {
                            new Point(40, 149),
                            new Point(419, 149)
                        };
                        layoutData.ClipSmallWidth = 317;
                        layoutData.ClipSmallHeight = 237;
                        layoutData.ClipFrameWidth = 346;
                        layoutData.ClipFrameHeight = 270;
                        layoutData.ClipFrameHiWidth = 345;
                        layoutData.ClipFrameHiHeight = 268;
                        layoutData.ClipFrameHighlightOffset = new Point(14.5, 15);
                        layoutData.ClipOffset = new Point(12, 12);
                    }
                    break;
            }

            // Text is white, and the highlight is a dark red.
            layoutData.TextColor = new Color(255 , 255 , 255 );
            layoutData.TextHighlightColor = new Color(183 , 32 , 31 );
            layoutData.ClipWidth = 561 ;
            layoutData.ClipHeight = 374 ;
            layoutData.ClipLoc = new Point(120 , 88 );
            layoutData.WordFontSize = 32 ;
            layoutData.SentenceFontSize = 27 ;
            // The text band runs from y 522 to 600, which is 78 pixels. It lies below the shared
            // clip area, which ends at 88 plus 374, or 462.
            layoutData.TextMinY = 522 ;
            layoutData.TextMaxY = 600 ;
            return layoutData;
        }
    }
}
