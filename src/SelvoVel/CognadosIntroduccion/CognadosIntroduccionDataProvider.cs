/*
 * Turns one dataset from JSON, read through an injected dynamic data provider, into a cognate
 * dataset object. The JSON constructor loads the provider first. GetDatasetData then reads the
 * dataset dictionary, walks its question entries, and maps each entry's described items onto one
 * cognate record.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.CognadosIntroduccion
{
    public class CognadosIntroduccionDataProvider
    {
        #region Constructors

        public CognadosIntroduccionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The chained constructor stores the provider first, so LoadJson runs on the stored field.
        /// </summary>
        public CognadosIntroduccionDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        #endregion Constructors

        #region Methods

        public CognadosIntroduccionDatasetData GetDatasetData(int dataset)
        {
            Dictionary<string, object> data = _dynamicDataProvider.GetDatasetJson(dataset);
            // The number comes from the dictionary's own "Dataset" key, not the argument. The
            // indexer throws if that key is missing.
            int ds = System.Convert.ToInt32(data["Dataset"]);
            var datasetData = new CognadosIntroduccionDatasetData {DatasetNum = ds};
            var cognateDataElements = _dynamicDataProvider.ToArrayOfDictionaries(data["QuestionInfos"]);
            // With no question list, an empty Cognates collection is returned.
            if (cognateDataElements != null)
            {
                foreach (var part in cognateDataElements)
                {
                    var cognateData = new CognadosIntroduccionCognateData();
                    var cognateDataProps = _dynamicDataProvider.ToArrayOfDictionaries(part["QuestionItems"]);
                    // An entry without an item list adds no cognate. An empty list still adds a
                    // cognate whose fields are all null.
                    if (cognateDataProps != null)
                    {
                        foreach (var dataItem in cognateDataProps)
                        {
                            var description = dataItem["Description"];
                            // Only exact description text matches, and other descriptions are
                            // ignored. A repeated description overwrites the earlier value, and a
                            // non-string Text becomes null through the as cast.
                            switch (description.ToString())
                            {
                                case "Spanish Cognate":
                                    cognateData.SpanishCognate = dataItem["Text"] as string;
                                    break;
                                case "Spanish Cognate Audio":
                                    cognateData.SpanishCognateAudio = dataItem["Text"] as string;
                                    break;
                                case "English Cognate":
                                    cognateData.EnglishCognate = dataItem["Text"] as string;
                                    break;
                                case "English Cognate Audio":
                                    cognateData.EnglishCognateAudio = dataItem["Text"] as string;
                                    break;
                                case "Icon Filename":
                                    cognateData.CognateIconFilename = dataItem["Text"] as string;
                                    break;
                                case "Skill Name":
                                    cognateData.SkillName = dataItem["Text"] as string;
                                    break;
                            }
                        }
                        datasetData.Cognates.Add(cognateData);
                    }
                }
            }

            return datasetData;
        }
        #endregion Methods

        #region Data

        /// <summary>
        /// All reads in this class go through this provider.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        #endregion Data
    }
}
