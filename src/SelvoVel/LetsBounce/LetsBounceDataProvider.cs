/*
 * Builds a LetsBounceDataCollection from one dataset of the JSON held by an injected dynamic data
 * provider. GetDatasetData reads the dataset's id, then walks every question item of every
 * question info in order. It sends each non-empty trimmed text, by its Description, into the data
 * set name, a new word, a new sound on the latest word, or the skill name of the latest sound.
 * Because sounds and skill names attach to the last entry added, item order in the JSON matters.
 * The result is rejected with an ArgumentException unless it reports itself complete.
 */
using System;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.LetsBounce
{
    /// <summary>
    /// dynamic data provider converts json into LetsBounceContent
    /// </summary>
    public class LetsBounceDataProvider
    {
        #region fields
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ILogger _logger;
        #endregion

        #region constructors
        public LetsBounceDataProvider(IDynamicDataProvider dynamicDataProvider, ILogger logger)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _logger = logger;
        }

        /// <summary>
        /// Loads the json into the provider before any GetDatasetData call, while the other
        /// constructor uses the provider as given.
        /// </summary>
        public LetsBounceDataProvider(string json, IDynamicDataProvider dynamicDataProvider, ILogger logger)
            : this(dynamicDataProvider, logger)
        {
            _dynamicDataProvider.LoadJson(json);
        }
        #endregion

        #region methods
        /// <summary>
        /// The dataset's "Dataset" field, not the dataset argument, becomes the collection's id and
        /// appears in the incompleteness error.
        /// </summary>
        public LetsBounceDataCollection GetDatasetData(int dataset)
        {
            // get dataset
            var jsonDataset = _dynamicDataProvider.GetDatasetJson(dataset);

            // get dataset id
            var datasetId = Convert.ToInt32(jsonDataset["Dataset"]);

            // set up lets bounce content
            var letsBounceContent = new LetsBounceDataCollection(datasetId);


            // convert question infos array
            var jsonDictQuestionInfo = _dynamicDataProvider.ToArrayOfDictionaries(jsonDataset["QuestionInfos"]);

            // iterate question infos
            if (jsonDictQuestionInfo != null)
            {
                foreach (var jsonDictQuestionInfoItem in jsonDictQuestionInfo)
                {
                    // convert question items array
                    var jsonDictQuestionItem = _dynamicDataProvider.ToArrayOfDictionaries(jsonDictQuestionInfoItem["QuestionItems"]);

                    // iterate question items
                    if (jsonDictQuestionItem != null)
                    {
                        foreach (var jsonDictQuestion in jsonDictQuestionItem)
                        {
                            // get text and trim
                            var qiText = jsonDictQuestion["Text"].ToString().Trim();

                            // get the description
                            // ignore empty text; note that we only care about empty text in a somewhat complete question item
                            if (!string.IsNullOrEmpty(qiText))
                            {
                                const string description = "Description";
                                switch (jsonDictQuestion[description].ToString())
                                {
                                    case "Data Set Name":
                                        letsBounceContent.DataSetName = qiText;
                                        break;

                                    case "Word":
                                        // word update
                                        letsBounceContent.Words.Add(new LetsBounceDataCollection.LetsBounceWord(qiText));
                                        break;

                                    // Appends a blank sound to the latest word and then fills in
                                    // its text, so a Word item must come earlier in the order.
                                    case "Sound":
                                        // sound update
                                        letsBounceContent.Words.Last().Sounds.Add(new LetsBounceDataCollection.LetsBounceWord.LetsBounceSound());
                                        letsBounceContent.Words.Last().Sounds.Last().Sound = qiText;
                                        break;

                                    // Sets the skill on the latest sound of the latest word, so a
                                    // Sound must come first; a second Skill Name for the same
                                    // sound overwrites the first.
                                    case "Skill Name":
                                        // skill name update
                                        letsBounceContent.Words.Last().Sounds.Last().SkillName = qiText;
                                        break;

                                    // Any other description, including one differing only in case
                                    // or spacing, aborts the whole dataset, because switch
                                    // matching is exact string equality.
                                    default:
                                        throw new ArgumentException(
                                            string.Format("Unacceptable description found in LetsBounce JSON: [{0}]",
                                                          jsonDictQuestion["Description"]));
                                }
                            }
                        }
                    }
                }
            }

            // check our LetsBounceContent for completeness
            if (!letsBounceContent.IsComplete())
            {
                // Completeness is decided by the collection's own IsComplete check, and the
                // message names the dataset id.
                throw new ArgumentException(string.Format("Unacceptable data set found in LetsBounce JSON (DS {0})", datasetId));

            }
            
            return letsBounceContent;
        }
        #endregion
    }
}
