/*
 * Supplies the per-dataset data for a syllable story activity. It reads dataset entries through an
 * injected dynamic data provider, hands out a fixed sequence of state numbers for each dataset,
 * and maps a dataset number and a pass count to screen positions, font sizes and animation names.
 * The queues in _stateFlow are the only state this class changes: each GetNextState call consumes
 * one value, while every layout lookup is a pure switch. Datasets are numbered 1 to 3, and any
 * pair a lookup does not list falls back to a parameterless Point, 48 or an empty string.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.SyllableStory
{
	public class SyllableStoryDataProvider
	{
        private readonly IDynamicDataProvider _dynamicDataProvider;
        /// <summary>
        /// Holds one queue per dataset, indexed by dataset minus one, with its state numbers in the
        /// order they are handed out. The queues are dequeued and never refilled, so one provider
        /// instance can run each sequence only once. They hold 10, 13 and 23 values, and each ends
        /// with 17.
        /// </summary>
        private readonly List<Queue<int>> _stateFlow = new List<Queue<int>>
		                                                      {
		                                                          new Queue<int>(new[]{2,3,13,7,10,11,13,14,12,17}),
		                                                          new Queue<int>(new[]{2,13,7,10,11,13,14,2,10,11,13,14,17}),
		                                                          new Queue<int>(new[]{13,2,13,7,10,11,13,14,2,7,10,11,14,2,7,10,11,13,14,13,2,13,17,})
		                                                      };

        public SyllableStoryDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Stores the provider through the other constructor first, then loads the json into it so
        /// that later GetDatasetJson calls read this data.
        /// </summary>
        public SyllableStoryDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Builds one SyllableStoryData by reading the dataset object, converting its question
        /// infos and copying four text items from each question into an Entry.
        /// </summary>
        public SyllableStoryData GetDatasetData(int dataset)
        {
            var obj = _dynamicDataProvider.GetDatasetJson(dataset);

            // The Dataset number is taken from the JSON field, not from the dataset argument.
            var datasetNumber = Convert.ToInt32(obj["Dataset"]);
            var data = new SyllableStoryData { Dataset = datasetNumber};
            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(obj["QuestionInfos"]);
            // When the question infos convert to null, the result is returned with its dataset
            // number and no entries.
            if (questionInfos != null)
            {
                foreach(var qInfo in questionInfos)
                {
                    var entry = new SyllableStoryData.Entry();

                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(qInfo["QuestionItems"]);
                    // A question whose items convert to null adds no entry at all, so Entries can
                    // hold fewer items than there are questions.
                    if (questionItems != null)
                    {
                        // Items are read by fixed position 1 through 4, and item 0 is never read
                        // here, so each question needs at least five items. The as-casts give null
                        // for any Text value that is not a string.
                        entry.TargetSentence = questionItems[1]["Text"] as string;
                        entry.TargetWord = questionItems[2]["Text"] as string;
                        entry.FirstSyllable = questionItems[3]["Text"] as string;
                        entry.SecondSyllable = questionItems[4]["Text"] as string;
                        data.Entries.Add(entry);
                    }
                }
            }
            return data;
        }

        public int GetNextState(int dataset)
        {
            // A dataset outside 1 to 3 makes the List indexer throw ArgumentOutOfRangeException.
            // Once a dataset's sequence is used up, Dequeue throws InvalidOperationException. For
            // example, the eleventh call for dataset 1 fails.
            return _stateFlow[dataset - 1].Dequeue();
        }

        /// <summary>
        /// Dataset 1 ignores timesThrough. Datasets 2 and 3 list passes 1–2 and 1–4, and any other
        /// pass returns the parameterless Point.
        /// </summary>
        public Point GetPageTextLocation(int dataset, int timesThrough)
        {
            var point = new Point();
            switch (dataset)
            {
                case 1: point = new Point(67,137);
                    break;
                case 2: switch (timesThrough)
                        {
                            case 1: point = new Point(75,65);
                                break;
                            case 2: point = new Point(75,65);
                                break;
                        }
                    break;
                case 3: switch (timesThrough)
                        {
                            case 1: point = new Point(75,65);
                                break;
                            case 2: point = new Point(75,50);
                                break;
                            case 3: point = new Point(75,50);
                                break;
                            case 4: point = new Point(75,50);
                                break;

                        }
                    break;
            } 
            return point;
        }

         /// <summary>
         /// The int fontSize is widened to double on return. For example, dataset 3 on pass 2 gives
         /// 32, while dataset 2 on pass 3 is not listed and keeps the starting 48.
         /// </summary>
         public double GetPageTextFontSize(int dataset, int timesThrough)
        {
            var fontSize = 48;
            switch (dataset)
            {
                case 1:
                    fontSize = 48;
                    break;
                case 2:
                    switch (timesThrough)
                    {
                        case 1:
                            fontSize = 48;
                            break;
                        case 2:
                            fontSize = 42;
                            break;
                    }
                    break;
                case 3:
                    switch (timesThrough)
                    {
                        case 1:
                            fontSize = 40;
                            break;
                        case 2:
                            fontSize = 32;
                            break;
                        case 3:
                            fontSize = 28;
                            break;
                        case 4:
                            fontSize = 28;
                            break;

                    }
                    break;
            }
            return fontSize;
        }

        /// <summary>
        /// Dataset 2 on pass 2 reuses dataset 1's position (449, 93). Other unlisted pairs return
        /// the parameterless Point.
        /// </summary>
        public Point GetPageGraphicLocation(int dataset, int timesThrough)
        {
            var point = new Point();
            switch (dataset)
            {
                case 1:
                    point = new Point(449, 93);
                    break;
                case 2:
                    switch (timesThrough)
                    {
                        case 1:
                            point = new Point(607, 408);
                            break;
                        case 2:
                            point = new Point(449, 93);
                            break;
                    }
                    break;
                case 3:
                    switch (timesThrough)
                    {
                        case 1:
                            point = new Point(560, 366);
                            break;
                        case 2:
                            point = new Point(447, 63);
                            break;
                        case 3:
                            point = new Point(610, 227);
                            break;
                        case 4:
                            point = new Point(427, 65);
                            break;

                    }
                    break;
            }
            return point;
        }

        /// <summary>
        /// Unlike the text and graphic lookups, dataset 3 lists only passes 1 to 3 here, so pass 4
        /// gets the parameterless Point. Only x varies, and y stays 200 for every listed pair.
        /// </summary>
        public Point GetSplitBoxLocation(int dataset, int timesThrough)
        {
            var point = new Point();
            switch (dataset)
            {
                case 1:
                    point = new Point(375, 200);
                    break;
                case 2:
                    switch (timesThrough)
                    {
                        case 1:
                            point = new Point(375, 200);
                            break;
                        case 2:
                            point = new Point(400, 200);
                            break;
                    }
                    break;
                case 3:
                    switch (timesThrough)
                    {
                        case 1:
                            point = new Point(373, 200);
                            break;
                        case 2:
                            point = new Point(344, 200);
                            break;
                        case 3:
                            point = new Point(451, 200);
                            break;

                    }
                    break;
            }
            return point;
        }

        /// <summary>
        /// Each separator sits at y 228, 28 below the split box's y of 200, and a little to the
        /// left of the box's x. For example, dataset 3 on pass 2 puts the box at x 344 and the
        /// separator at x 327.
        /// </summary>
        public Point GetPostSplitSeparatorLocation(int dataset, int timesThrough)
        {
            var point = new Point();
            switch (dataset)
            {
                case 1:
                    point = new Point(373, 228);
                    break;
                case 2:
                    switch (timesThrough)
                    {
                        case 1:
                            point = new Point(373, 228);
                            break;
                        case 2:
                            point = new Point(394, 228);
                            break;
                    }
                    break;
                case 3:
                    switch (timesThrough)
                    {
                        case 1:
                            point = new Point(362, 228);
                            break;
                        case 2:
                            point = new Point(327, 228);
                            break;
                        case 3:
                            point = new Point(441, 228);
                            break;

                    }
                    break;
            }
            return point;
        }

        /// <summary>
        /// Uses its own counter, animationTimesThrough, which for dataset 3 runs to 6, further than
        /// the layout passes. "Animation2" recurs across all three datasets. Any unlisted pair
        /// returns an empty string.
        /// </summary>
        public string GetAnimationIndex(int dataset, int animationTimesThrough)
        {
            var animationIndex = "";
            switch (dataset)
            {
                case 1:
                    switch (animationTimesThrough)
                    {
                        case 1:
                            animationIndex = "Animation1";
                            break;
                        
                        case 2:
                            animationIndex = "Animation2";
                            break;
                    }
                    break;
                case 2:
                    switch (animationTimesThrough)
                    {
                        case 1:
                            animationIndex = "Animation3";
                            break;

                        case 2:
                            animationIndex = "Animation2";
                            break;

                        case 3:
                            animationIndex = "Animation4";
                            break;
                    }
                    break;
                case 3:
                    switch (animationTimesThrough)
                    {
                        case 1:
                            animationIndex = "Animation5";
                            break;
                        
                        case 2:
                            animationIndex = "Animation6";
                            break;

                        case 3:
                            animationIndex = "Animation2";
                            break;
                            
                        case 4:
                            animationIndex = "Animation2";
                            break;                                

                        case 5:
                            animationIndex = "Animation7";
                            break;                        

                        case 6:
                            animationIndex = "Animation8";
                            break;
                    }
                    break;
            }
            return animationIndex;
        }
    }
}
