/*
 * Reads a dataset of dynamic JSON content for the test activity into the introduction activity's
 * data shape, PalabrasCompuestasIntroduccionDatasetData. GetDatasetData fetches the dataset's JSON
 * from the provider and takes its number. It then builds one word entry per question from that
 * question's described items and appends each entry to a fresh WordData list.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System.Collections.Generic;

namespace SelvoVel.PalabrasCompuestasPrueba
{
    public class PalabrasCompuestasPruebaDataProvider
    {
        #region Private Class Member Variables
        private readonly IDynamicDataProvider _dynamicDataProvider;
        #endregion

        #region Class and Instance Constructors
        public PalabrasCompuestasPruebaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Stores the provider through the other constructor first, then loads the JSON into it.
        /// </summary>
        public PalabrasCompuestasPruebaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }
        #endregion
        
        public PalabrasCompuestasIntroduccionDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var datasetNumber = Convert.ToInt32(datasetJson["Dataset"]);
            // WordData is created here, so the result always has a list, which stays empty when
            // QuestionInfos converts to null.
            var palabrasCompuestasIntroduccionDatasetData = new PalabrasCompuestasIntroduccionDatasetData { DatasetNum = datasetNumber, WordData = new List<PalabrasCompuestasIntroduccionWordData>() };

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            if (questionInfos != null)
            {
                foreach (var questionInfo in questionInfos)
                {
                    var palabrasCompuestasIntroduccionWordData = new PalabrasCompuestasIntroduccionWordData();
                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    if (questionItems != null)
                    {
                        foreach (var questionItem in questionItems)
                        {
                            var description = questionItem["Description"].ToString();
                            // Only five descriptions are mapped, each by exact text. Any other
                            // description is skipped, and a repeated one overwrites the earlier
                            // value. A non-string Text becomes null through as string.
                            switch (description)
                            {
                                case "Skill Name 1": palabrasCompuestasIntroduccionWordData.SkillNameParts = questionItem["Text"] as string; break;
                                case "Skill Name 2": palabrasCompuestasIntroduccionWordData.SkillNameMeaning = questionItem["Text"] as string; break;
                                case "Target Word": palabrasCompuestasIntroduccionWordData.TargetWord = questionItem["Text"] as string; break;
							    case "First Word Part": palabrasCompuestasIntroduccionWordData.FirstWordPart = questionItem["Text"] as string; break;
                                case "Second Word Part": palabrasCompuestasIntroduccionWordData.SecondWordPart = questionItem["Text"] as string; break;
                            }
                        }
                        // Questions whose QuestionItems convert to null are left out, so
                        // WordData.Count can be lower than the number of questions. The test
                        // activity uses that count to choose its three- or four-plank layout.
                        palabrasCompuestasIntroduccionDatasetData.WordData.Add(palabrasCompuestasIntroduccionWordData);
                    }
                }
            }
            return palabrasCompuestasIntroduccionDatasetData;
        }
    }
}
