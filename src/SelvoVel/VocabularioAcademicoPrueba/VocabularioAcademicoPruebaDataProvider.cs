/*
 * Turns one dataset's JSON, fetched through an injected dynamic data provider, into a
 * VocabularioAcademicoPruebaDatasetData. GetDatasetData reads the dataset number, then walks each
 * question info's items and maps them by Description onto one data object per question. The
 * two-argument constructor loads JSON into the provider before any lookup; the one-argument
 * constructor loads nothing.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;


namespace SelvoVel.VocabularioAcademicoPrueba
{
    class VocabularioAcademicoPruebaDataProvider
    {        
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public VocabularioAcademicoPruebaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public VocabularioAcademicoPruebaDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public VocabularioAcademicoPruebaDatasetData GetDatasetData(int dataset)
        {
            var datasetData = _dynamicDataProvider.GetDatasetJson(dataset);
            var datasetNumber = Convert.ToInt32(datasetData["Dataset"]);
            var returnValue = new VocabularioAcademicoPruebaDatasetData { DatasetNum = datasetNumber, IsReviewDataset = false };
            
            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["QuestionInfos"]);
            // With no question infos, the result carries only the dataset number and the default
            // non-review flag.
            if (questionInfos == null) return returnValue;
            foreach (var questionInfo in questionInfos)
            {
                var data = new VocabularioAcademicoPruebaData();
                
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                // A question info without items is skipped and adds no entry.
                if (questionItems == null) continue;
                foreach (var questionItem in questionItems)
                {
                    // Unmatched descriptions are ignored, and a repeated description overwrites
                    // the earlier value; "as string" yields null when Text is not a string.
                    switch (questionItem["Description"].ToString())
                    {
                        case "Skill Name":
                            data.SkillName = questionItem["Text"] as string;
                            break;

                        case "Target Word":
                            data.TargetWord = questionItem["Text"] as string;
                            break;

                        case "Translation":
                            data.Translation = questionItem["Text"] as string;
                            break;

                        case "Distractor 1":
                            data.Distractor1 = questionItem["Text"] as string;
                            break;

                        case "Distractor 2":
                            data.Distractor2 = questionItem["Text"] as string;
                            break;

                        case "Dataset Type":
                            // The match ignores case, and one such item in any question marks the
                            // whole dataset as review; nothing resets it.
                            if (questionItem["Text"].ToString().ToLower() == "review") returnValue.IsReviewDataset = true;
                            break;
                    }
                    
                }
                // One entry is added per question with items, even if no field matched.
                returnValue.Data.Add(data);
            }

            return returnValue;
        }
    }
}
