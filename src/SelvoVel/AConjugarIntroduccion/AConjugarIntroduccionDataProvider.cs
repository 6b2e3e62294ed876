/*
 * Converts one dataset from the dynamic JSON source into an AConjugarIntroduccionDatasetData. The
 * dataset dictionary supplies the number, and each QuestionInfos entry becomes one
 * AConjugarIntroduccionData, filled from its QuestionItems by matching each item's Description
 * text. The JSON-taking constructor chains to the other one and then loads the JSON into the
 * provider, so later lookups read from it.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.AConjugarIntroduccion
{
    public class AConjugarIntroduccionDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public AConjugarIntroduccionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;

        }

        public AConjugarIntroduccionDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public AConjugarIntroduccionDatasetData GetDatasetData(int dataset)
        {

            var datasetDictionary = _dynamicDataProvider.GetDatasetJson(dataset);
            var dataNum = Convert.ToInt32(datasetDictionary["Dataset"]);   
        
            var activityDataSet = new AConjugarIntroduccionDatasetData()
            {
                DatasetNum = dataNum,
              
            };


            // A null QuestionInfos result is replaced by an empty array, so the loop runs zero
            // times and the returned set has no entries.
            foreach (var databaseInfo in _dynamicDataProvider.ToArrayOfDictionaries(datasetDictionary["QuestionInfos"]) ?? new Dictionary<string, object>[0])
            {
                var activityData = new AConjugarIntroduccionData();
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(databaseInfo["QuestionItems"]);
                // An info with no QuestionItems adds no record at all. An info whose items match
                // no known Description still adds a record, with all its fields null.
                if (questionItems == null)
                    continue;
                foreach (var questionItem in questionItems)
                {
                    // Unknown Descriptions are ignored. If two items share a Description, the
                    // later one overwrites the earlier. The as-string cast yields null when Text
                    // is not a string.
                    switch(questionItem["Description"].ToString())
                    {  
                        case "Skill Name":
                            activityData.SkillName = questionItem["Text"] as string;
                            break;
                        case "Target Verb":
                            activityData.TargetVerb = questionItem["Text"] as string;
                            break;
                        case "Pronoun":
                            activityData.Pronoun = questionItem["Text"] as string;
                            break;
                        case "Stem":
                            activityData.Stem = questionItem["Text"] as string;
                            break;
                        case "Ending":
                            activityData.Ending = questionItem["Text"] as string;
                            break;                 
                    }
                }

                activityDataSet.Data.Add(activityData);  
            }

            return activityDataSet;
        }
    }
}
