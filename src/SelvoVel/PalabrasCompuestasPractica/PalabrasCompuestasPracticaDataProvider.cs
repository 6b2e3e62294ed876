/*
 * Turns one dataset of dynamic JSON content into a PalabrasCompuestasPracticaDatasetData for the
 * practice activity. The provider is either handed over ready or first loaded from a JSON string.
 * GetDatasetData asks it for the dataset's JSON, reads the dataset number and walks QuestionInfos.
 * For each question it builds one PalabrasCompuestasPracticaData from that question's described
 * items and appends it to the result's Data list.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.PalabrasCompuestasPractica
{
    public class PalabrasCompuestasPracticaDataProvider
    {
        #region Private Class Member Variables
        /// <summary>
        /// Source of the dataset JSON and of the conversions to dictionary arrays that
        /// GetDatasetData relies on.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;
        #endregion

        #region Class and Instance Constructors
        public PalabrasCompuestasPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chaining to the one-argument constructor stores the provider first, so the field is
        /// already set when LoadJson is called on it.
        /// </summary>
        public PalabrasCompuestasPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }
        #endregion

        /// <summary>
        /// DatasetNum comes from the JSON's Dataset value. If QuestionInfos converts to null, the
        /// result is returned with no entries added by this method.
        /// </summary>
        public PalabrasCompuestasPracticaDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var datasetNumber = Convert.ToInt32(datasetJson["Dataset"]);
            var palabrasCompuestasPracticaDatasetData = new PalabrasCompuestasPracticaDatasetData { DatasetNum = datasetNumber };

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            if (questionInfos != null)
            {
                foreach (var questionInfo in questionInfos)
                {
                    // A fresh object per question means no field value carries over from one
                    // question to the next.
                    var palabrasCompuestasWordData = new PalabrasCompuestasPracticaData();
                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    if (questionItems != null)
                    {
                        foreach (var questionItem in questionItems)
                        {
                            var description = questionItem["Description"];
                            // Items are matched by exact Description text. Descriptions not listed
                            // are ignored, and a repeated description overwrites the earlier
                            // value. Each Text is read with as string, so a non-string Text leaves
                            // that field null instead of throwing.
                            switch (description.ToString())
                            {
                                case "Dataset Name": palabrasCompuestasWordData.DatasetName = questionItem["Text"] as string; break;
                                case "Lesson Name": palabrasCompuestasWordData.LessonName = questionItem["Text"] as string; break;
                                case "Word": palabrasCompuestasWordData.Word = questionItem["Text"] as string; break;
                                case "Translation": palabrasCompuestasWordData.Translation = questionItem["Text"] as string; break;
                                case "First Word": palabrasCompuestasWordData.FirstWord = questionItem["Text"] as string; break;
                                case "First Word (English)": palabrasCompuestasWordData.FirstWordEng = questionItem["Text"] as string; break;
                                case "First Word Audio": palabrasCompuestasWordData.FirstWordAudio = questionItem["Text"] as string; break;
                                case "Second Word": palabrasCompuestasWordData.SecondWord = questionItem["Text"] as string; break;
                                case "Second Word (English)": palabrasCompuestasWordData.SecondWordEng = questionItem["Text"] as string; break;
                                case "Second Word Audio": palabrasCompuestasWordData.SecondWordAudio = questionItem["Text"] as string; break;
                                case "Explanation": palabrasCompuestasWordData.Explanation = questionItem["Text"] as string; break;
                                case "First Word Type": palabrasCompuestasWordData.FirstWordType = questionItem["Text"] as string; break;
                                case "Second Word Type": palabrasCompuestasWordData.SecondWordType = questionItem["Text"] as string; break;
                            }
                        }
                        // A question is added only when its QuestionItems convert to a non-null
                        // array, so a question with null items is dropped rather than added empty.
                        palabrasCompuestasPracticaDatasetData.Data.Add(palabrasCompuestasWordData);
                    }
                }
            }
            return palabrasCompuestasPracticaDatasetData;
        }
    }
}
