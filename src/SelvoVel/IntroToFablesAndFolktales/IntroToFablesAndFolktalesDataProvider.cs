/*
 * Builds an IntroToFablesAndFolktalesData for one dataset from JSON held by a dynamic data
 * provider. Each entry under "QuestionInfos" is read item by item, with the item's "Description"
 * text choosing the field its "Text" fills. Page fields go onto a fresh page object per entry,
 * while question fields are written onto the single Question of the result. The constructor that
 * takes JSON loads it before any dataset is read.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;


namespace SelvoVel.IntroToFablesAndFolktales
{
    public class IntroToFablesAndFolktalesDataProvider
    {
        #region private

        /// <summary>
        /// Entry number whose page is left out of the page list; its question fields are still
        /// applied.
        /// </summary>
        private const int ActualQuestionNumber = 9;
        private readonly IDynamicDataProvider _dynamicDataProvider;

        #endregion
        #region ctors

        public IntroToFablesAndFolktalesDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor first, so the provider is stored before the JSON is
        /// loaded into it.
        /// </summary>
        public IntroToFablesAndFolktalesDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        #endregion

        public IntroToFablesAndFolktalesData GetDatasetData(int dataset)
        {

            var dataDictionary = _dynamicDataProvider.GetDatasetJson(dataset);

            var chapters = new IntroToFablesAndFolktalesData()
            {
                Dataset = Convert.ToInt32(dataDictionary["Dataset"])
            };

            // When this comes back null, the result carries only its Dataset number and no pages.
            var chapterDictionaries = _dynamicDataProvider.ToArrayOfDictionaries(dataDictionary["QuestionInfos"]);
            if (chapterDictionaries == null)
            {
                return chapters;
            }
            foreach (var chapterDictionary in chapterDictionaries)
            {
                var questionNumber = Convert.ToInt32(chapterDictionary["QuestionNumber"]);
                var questionItems =
                    _dynamicDataProvider.ToArrayOfDictionaries(chapterDictionary["QuestionItems"]);

            
                var introToFablesAndFolktalesPageData = new IntroToFablesAndFolktalesPageData();

                foreach (var questionItem in questionItems)
                {
                    // Items whose description matches no case are ignored, and a repeated
                    // description keeps the last value read.
                    switch (questionItem["Description"] as string)
                    {
                        case "Page Number":
                            introToFablesAndFolktalesPageData.PageNumber =
                                Convert.ToInt32(questionItem["Text"]);
                            break;
                        case "Page Text":
                            introToFablesAndFolktalesPageData.Text = questionItem["Text"] as string;
                            break;
                        case "Should Move On Button Show":
                            var moveOn = questionItem["Text"] as string;
                            // Lowercasing first lets "True" or "TRUE" parse; any text other than
                            // true or false makes bool.Parse throw a FormatException.
                            var visible = bool.Parse(moveOn.ToLower());
                            introToFablesAndFolktalesPageData.ShowMoveOn = visible;
                            break;
                        case "Question Text":
                            // Question fields are shared by all entries, so an entry read later
                            // overwrites what an earlier one set.
                            chapters.Question.Question = questionItem["Text"] as string;
                            break;
                        case "Correct Answer":
                            chapters.Question.CorrectAnswer = questionItem["Text"] as string;
                            break;
                        case "Distractor1":
                            chapters.Question.Distractor1 = questionItem["Text"] as string;
                            break;
                        case "Distractor2":
                            chapters.Question.Distractor2 = questionItem["Text"] as string;
                            break;
                        case "Distractor3":
                            chapters.Question.Distractor3 = questionItem["Text"] as string;
                            break;
                    }


                }
                // For entries numbered 1 through 9, pages 1 through 8 are added and entry 9 adds
                // none.
                if (questionNumber != ActualQuestionNumber)
                {
                    chapters.Pages.Add(introToFablesAndFolktalesPageData);
                }
            }
            
            return chapters;
        }
    }
}
