/*
 * Reads one dataset from a dynamic JSON provider and maps it into a typed dataset of sound-removal
 * questions. GetDatasetData takes the dataset dictionary and converts its "Dataset" value to the
 * dataset number. It then loops over the "QuestionInfos" entries and their nested "QuestionItems",
 * using each item's "Description" label to choose which phoneme, word or distractor field gets the
 * item's "Text". The two-argument constructor loads JSON into the shared provider before any
 * lookup. The one-argument constructor relies on whatever the provider already holds.
 */
namespace SelvoVel.QuitandoSonidosPractica
{
    using System;

    using QuaviTix.DynamicDataPOCOs;
    using ValneRex.Framework;

    /// <summary>
    ///     Parses Json and puts it into POCO objects
    /// </summary>
    public class QuitandoSonidosPracticaDataProvider
    {
        #region Fields

        /// <summary>
        /// The only state the class keeps; it is assigned in the constructor and read by every
        /// lookup.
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
        public QuitandoSonidosPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The this(...) call runs first, so LoadJson is called on the provider that was just
        /// stored.
        /// </summary>
        public QuitandoSonidosPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns a newly built dataset on every call; results are not cached.
        /// </summary>
        public QuitandoSonidosPracticaDatasetData GetDatasetData(int dataset)
        {
            var dictJsonDataset = _dynamicDataProvider.GetDatasetJson(dataset);
            // Convert.ToInt32 turns a value such as "5" or 5 into 5, and a null into 0.
            var datasetNumber = Convert.ToInt32(dictJsonDataset["Dataset"]);
            var datasetData = new QuitandoSonidosPracticaDatasetData { DatasetNum = datasetNumber };

            var dictJsonQuestions = _dynamicDataProvider.ToArrayOfDictionaries(dictJsonDataset["QuestionInfos"]);
            // When the question list does not convert, the loop is skipped and only the dataset
            // number is filled in.
            if (dictJsonQuestions != null)
            {
                foreach (var dictJsonQuestion in dictJsonQuestions)
                {
                    // Created per question, so no field carries over from the previous question;
                    // fields with no matching item stay unset here.
                    var questionData = new QuitandoSonidosPracticaData();
                    var dictJsonQuestionData = _dynamicDataProvider.ToArrayOfDictionaries(dictJsonQuestion["QuestionItems"]);
                    // A question whose items do not convert never reaches the dataset list.
                    if (dictJsonQuestionData != null)
                    {
                        foreach (var dictJsonData in dictJsonQuestionData)
                        {
                            var description = dictJsonData["Description"];
                            // Matching is exact on the label text. Labels with no case here are
                            // ignored, and a label seen twice keeps the later value.
                            switch (description.ToString())
                            {
                                case "Skill Name": 
                                questionData.SkillName = dictJsonData["Text"] as string; 
                                break;

                                case "Target Phoneme":
                                    // "Text" values that are not strings become null through the
                                    // as-cast rather than causing an exception.
                                    questionData.TargetPhoneme = dictJsonData["Text"] as string;
                                    break;

                                case "Phoneme Location":
                                    questionData.PhonemeLocation = dictJsonData["Text"] as string;
                                    break;

                                case "Initial Word":
                                    questionData.InitialWord = dictJsonData["Text"] as string;
                                    break;

                                case "Initial Word Eng":
                                    questionData.InitialWordEng = dictJsonData["Text"] as string;
                                    break;

                                case "First Phoneme":
                                    questionData.FirstPhoneme = dictJsonData["Text"] as string;
                                    break;

                                case "Second Phoneme":
                                    questionData.SecondPhoneme = dictJsonData["Text"] as string;
                                    break;

                                case "Third Phoneme":
                                    questionData.ThirdPhoneme = dictJsonData["Text"] as string;
                                    break;
                            
                                case "Fourth Phoneme":
                                    // A fourth phoneme slot is filled only when the item is
                                    // labelled exactly "Fourth Phoneme"; words with fewer sounds
                                    // simply omit it.
                                    questionData.FourthPhoneme = dictJsonData["Text"] as string;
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

                        // Added once per question, after its items are all read.
                        datasetData.Data.Add(questionData);
                   }
               }
           }
            return datasetData;
        }
        #endregion
    }
}
