/*
 * Reads one dataset through IDynamicDataProvider and flattens every QuestionItem of every
 * QuestionInfo into a single ALeerDatasetData, rather than one record per question. Items are
 * dispatched by their Description. TargetWord and Sentence items accumulate into lists in document
 * order; each remaining recognized key fills a single string field, where the last matching item
 * wins.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ALeer
{
    public class ALeerDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public ALeerDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;

        }

        public ALeerDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public ALeerDatasetData GetDatasetData(int dataset)
        {

            var datasetDictionary = _dynamicDataProvider.GetDatasetJson(dataset);
            var dataNum = Convert.ToInt32(datasetDictionary["Dataset"]);   
        
            // Both lists are created up front, so the Add calls below never meet a null list, and
            // a dataset with no items still returns empty lists.
            var activityDataSet = new ALeerDatasetData()
            {
                DatasetNum = dataNum,
                TargetSentence = new List<string>(),
                TargetWords = new List<string>(),
            };

            foreach (var databaseInfo in _dynamicDataProvider.ToArrayOfDictionaries(datasetDictionary["QuestionInfos"]) ?? new Dictionary<string, object>[0])
            {
                // A null QuestionItems collection is treated as empty, so that info simply
                // contributes nothing.
                foreach (var questionItem in _dynamicDataProvider.ToArrayOfDictionaries(databaseInfo["QuestionItems"]) ?? new Dictionary<string, object>[0])
                {
                    // Descriptions not listed are ignored. Matching is exact and case-sensitive,
                    // so "targetword" would not be collected.
                    switch(questionItem["Description"].ToString()){
                           
                        case "TargetWord":
                            activityDataSet.TargetWords.Add(questionItem["Text"] as string);
                            break;
                        case "Sentence":
                            activityDataSet.TargetSentence.Add(questionItem["Text"] as string);
                            break;
                        case "SentenceLength":
                            // SentenceLength, the mouth location coordinates and Pitch are kept as
                            // raw strings; no numeric parsing happens here. A non-string Text
                            // becomes null through the as cast.
                            activityDataSet.SentenceRecordingLength = questionItem["Text"] as string;
                            break;
                        case "BackgroundType":
                             activityDataSet.BackgroundType = questionItem["Text"] as string;
                            break;
                        case "TypeMouthLocationX":
                             activityDataSet.TypeLocationX = questionItem["Text"] as string;
                            break;
                        case "TypeMouthLocationY":
                             activityDataSet.TypeLocationY = questionItem["Text"] as string;
                            break;
                        case "Pitch":
                             activityDataSet.Pitch = questionItem["Text"] as string;
                            break;
                    }
                }
            } 
            return activityDataSet;
        }
    }
}
