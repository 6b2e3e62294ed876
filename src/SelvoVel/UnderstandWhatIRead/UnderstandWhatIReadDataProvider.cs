/*
 * Reads one dataset from an IDynamicDataProvider and turns it into a UWIRDatasetData whose four
 * question lists hold UWIRQuestionData objects. GetDatasetData looks up the dataset by its number
 * as a string key and reads the book fields. It then sends each of the Questions, PreQuestions,
 * MidQuestions and EndQuestions arrays through GetQuestionsFromData. Every value is read by a
 * fixed key and converted with Convert. A missing key throws KeyNotFoundException, and a value in
 * the wrong form throws during conversion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.UnderstandWhatIRead
{
    /// <summary>
    /// Class that extracts data for the UnderstandWhatIRead class
    /// ReSharper disable once InconsistentNaming
    /// </summary>
    public class UnderstandWhatIReadDataProvider
    {
        /// <summary>
        /// The only data source: both constructors store it, and the JSON constructor loads its
        /// text into it.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        /// <summary>
        /// Stores the provider without loading anything, so the data must already be in it before
        /// GetDatasetData runs.
        /// </summary>
        public UnderstandWhatIReadDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Only used with some exceptions (unit tests) because always using the IDynamicDataProvider pattern
        /// is preferred because activities are dynamically loading/unloading and at that point we won't
        /// know which data provider to use.
        /// </summary>
        /// <param name="json"></param>
        /// <param name="dynamicDataProvider"></param>
        public UnderstandWhatIReadDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            //setting the json into the data provider to leverage the type checking and casting
            _dynamicDataProvider.LoadJson(json);
        }
        

        /// <summary>
        /// The dataset number becomes the lookup key in the invariant culture, e.g. 12 gives "12",
        /// so culture settings cannot change the key's digits.
        /// </summary>
        public UWIRDatasetData GetDatasetData(int dataset)
        {
            var data = _dynamicDataProvider.Get<Dictionary<string, object>>(dataset.ToString(CultureInfo.InvariantCulture));

            // Book fields are converted one by one; UseGlossary goes through Convert.ToBoolean,
            // which accepts a boolean or a string such as "true".
            var result = new UWIRDatasetData()
                       {
                           BookCategory = Convert.ToString(data["BookCategory"]),
                           BookNum = Convert.ToInt32(data["BookNum"]),
                           StoryType = Convert.ToString(data["StoryType"]),
                           UseGlossary = Convert.ToBoolean(data["UseGlossary"]),
                       };


            // All four question arrays are required keys, and each goes through the same helper,
            // so they share one format.
            var questions = _dynamicDataProvider.ToArrayOfDictionaries(data["Questions"]);
            result.Questions = GetQuestionsFromData(questions);

            var preQuestions = _dynamicDataProvider.ToArrayOfDictionaries(data["PreQuestions"]);
            result.PreQuestions = GetQuestionsFromData(preQuestions);

            var midQuestions = _dynamicDataProvider.ToArrayOfDictionaries(data["MidQuestions"]);
            result.MidQuestions = GetQuestionsFromData(midQuestions);

            var endQuestions = _dynamicDataProvider.ToArrayOfDictionaries(data["EndQuestions"]);
            result.EndQuestions = GetQuestionsFromData(endQuestions);

            return result;
        }

        /// <summary>
        /// Builds one UWIRQuestionData per input dictionary, keeping input order; every listed key
        /// must be present.
        /// </summary>
        private List<UWIRQuestionData> GetQuestionsFromData(IEnumerable<Dictionary<string, object>> questionData)
        {
            var questions = new List<UWIRQuestionData>();
            foreach (var item in questionData)
            {
                // The Summary and Fb fields are stored as integers and cast to FeedbackType; a C#
                // enum cast does not check that the number is a defined member.
                var data = new UWIRQuestionData()
                          {
                               Question = Convert.ToString(item["Question"]),
                               StubQuestion = Convert.ToString(item["StubQuestion"]),
                               Type = Convert.ToString(item["Type"]),

                               Skill = Convert.ToString(item["Skill"]),

                               Summary = (FeedbackType)Convert.ToInt32(item["Summary"]),
                               Fb1 = (FeedbackType)Convert.ToInt32(item["Fb1"]),
                               Fb2 = (FeedbackType)Convert.ToInt32(item["Fb2"]),
                               Fb3 = (FeedbackType)Convert.ToInt32(item["Fb3"]),

                               GlossaryWord = Convert.ToString(item["GlossaryWord"]),
                               GlossaryWordBox = Convert.ToInt32(item["GlossaryWordBox"]),

                               HasGraphicOrganizer = Convert.ToBoolean(item["HasGraphicOrganizer"]),
                               ShuffleAnswers = Convert.ToBoolean(item["ShuffleAnswers"]),
                               PlaysQaAudio = Convert.ToBoolean(item["PlaysQaAudio"]),

                               PageLimit = Convert.ToInt32(item["PageLimit"])
                          };

                // HighlightOnFb and Answers are string lists; Answers keeps the order given in the
                // data.
                var highlights = _dynamicDataProvider.ToStringList(item["HighlightOnFb"]);
                var answers = _dynamicDataProvider.ToStringList(item["Answers"]);

                var pages = _dynamicDataProvider.ToArrayOfDictionaries(item["IncorrectPages"]);
                // A question whose IncorrectPages converts to null is skipped entirely, so the
                // returned list can be shorter than the input.
                if (pages == null)
                {
                    continue;
                }
                // Each incorrect page gives a page number, a feedback-graphic flag, a Box and a
                // Line, all converted from the page dictionary.
                var incorrectPages = pages.Select(pageItem => new UWIRFeedbackPage()
                                                             {
                                                                 PageNumber = Convert.ToInt32(pageItem["PageNumber"]),
                                                                 HasFeedbackGraphic = Convert.ToBoolean(pageItem["HasFeedbackGraphic"]),
                                                                 Box = Convert.ToInt32(pageItem["Box"]),
                                                                 Line = Convert.ToInt32(pageItem["Line"]),
                                                             }).ToList();

                // The lists are attached only after the pages are read, and the question is added
                // last, so a skipped question never reaches the list.
                data.HighlightOnFb = highlights;
                data.Answers = answers;
                data.IncorrectPages = incorrectPages;

                questions.Add(data);
            }

            return questions;
        }
    }

}
