/*
 * Reads one dataset from a dynamic JSON provider and turns it into a typed dataset object with one
 * record per question. GetDatasetData fetches the dataset dictionary and reads its number. It then
 * walks each entry of "QuestionInfos" and, inside each, every entry of "QuestionItems", where the
 * "Description" label picks which syllable field receives that item's "Text". The provider is the
 * only shared state: the two-argument constructor loads JSON into it first, while the one-argument
 * constructor uses it as it stands.
 */
namespace SelvoVel.QuitandoSilabasPractica
{
    using System;

    using QuaviTix.DynamicDataPOCOs;
    using ValneRex.Framework;

    /// <summary>
    ///     Parses Json and puts it into POCO objects
    /// </summary>
    public class QuitandoSilabasPracticaDataProvider
    {
        #region Fields

        /// <summary>
        /// Supplies dataset lookup and array conversion; it is set once in a constructor and never
        /// replaced.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     C'tor.
        /// </summary>
        /// <param name="dynamicDataProvider">
        ///     the dynamic data provider
        /// </param>
        public QuitandoSilabasPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the one-argument constructor first, so the field is assigned before LoadJson
        /// is called on it.
        /// </summary>
        public QuitandoSilabasPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Each call builds a new result object; nothing is kept between calls.
        /// </summary>
        public QuitandoSilabasPracticaDatasetData GetDatasetData(int dataset)
        {
            var dictJsonDataset = _dynamicDataProvider.GetDatasetJson(dataset);
            // Convert.ToInt32 accepts a number or a numeric string, so "3" and 3 both give 3,
            // while null gives 0.
            var datasetNumber = Convert.ToInt32(dictJsonDataset["Dataset"]);
            var datasetData = new QuitandoSilabasPracticaDatasetData { DatasetNum = datasetNumber };

            var dictJsonQuestions = _dynamicDataProvider.ToArrayOfDictionaries(dictJsonDataset["QuestionInfos"]);
            // A null conversion adds no questions, and the dataset comes back with only its number
            // set.
            if (dictJsonQuestions != null)
            {
                foreach (var dictJsonQuestion in dictJsonQuestions)
                {
                    // A fresh object per question keeps values from one question out of the next;
                    // items absent from the JSON leave their field unset.
                    var questionData = new QuitandoSilabasPracticaData();
                    var dictJsonQuestionData = _dynamicDataProvider.ToArrayOfDictionaries(dictJsonQuestion["QuestionItems"]);
                    // A question whose item list does not convert is skipped entirely rather than
                    // added as an empty record.
                    if (dictJsonQuestionData != null)
                    {
                        foreach (var dictJsonData in dictJsonQuestionData)
                        {
                            var description = dictJsonData["Description"];
                            // Labels must match exactly, including case and spaces. An unknown
                            // label matches no case and is ignored, and a repeated label
                            // overwrites the earlier value.
                            switch (description.ToString())
                            {
                                case "Skill Name": 
                                // The as-cast gives null instead of throwing when "Text" is not a
                                // string, such as a number.
                                questionData.SkillName = dictJsonData["Text"] as string; 
                                break;

                                case "Target Syllable":
                                    questionData.TargetSyllable = dictJsonData["Text"] as string;
                                    break;

                                case "Syllable Location":
                                    questionData.SyllableLocation = dictJsonData["Text"] as string;
                                    break;

                                case "Initial Word":
                                    questionData.InitialWord = dictJsonData["Text"] as string;
                                    break;

                                case "Initial Word Eng":
                                    questionData.InitialWordEng = dictJsonData["Text"] as string;
                                    break;

                                case "First Syllable":
                                    questionData.FirstSyllable = dictJsonData["Text"] as string;
                                    break;

                                case "Second Syllable":
                                    questionData.SecondSyllable = dictJsonData["Text"] as string;
                                    break;

                                case "Third Syllable":
                                    questionData.ThirdSyllable = dictJsonData["Text"] as string;
                                    break;

                                case "Shortened Word":
                                    questionData.ShortenedWord = dictJsonData["Text"] as string;
                                    break;

                                case "Shortened Word Eng":
                                    questionData.ShortenedWordEng = dictJsonData["Text"] as string;
                                    break;
                                
                                case "First Distractor":
                                    questionData.FirstDistractor = dictJsonData["Text"] as string;
                                    break;
                                
                                case "Second Distractor":
                                    questionData.SecondDistractor = dictJsonData["Text"] as string;
                                    break;
                           }
                       }

                        // Added only after all its items are read, so each question enters the
                        // list once and complete.
                        datasetData.Data.Add(questionData);
                   }
               }
           }
            return datasetData;
        }
        #endregion
    }
}
