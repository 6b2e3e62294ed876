/*
 * Reads one dataset from a dynamic data provider, keyed by the dataset number as invariant-culture
 * text, and maps it into NewsbreakComprehensionPOCOs. It fills in the article fields, the main
 * idea and a list of question data. For each question, empty answer strings are dropped. Correct
 * answers are then picked by position: the first answer for single-answer types, and the first two
 * for multiple types. The JSON constructor loads the data into the provider, which must happen
 * before GetDatasetData reads from it.
 */
using System;
using System.Collections.Generic;

using System.Globalization;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;

using ValneRex.Framework;

namespace SelvoVel.NewsbreakComprehension
{
    public class NewsbreakComprehensionDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public NewsbreakComprehensionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public NewsbreakComprehensionDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public NewsbreakComprehensionPOCOs GetDatasetData(int dataset)
        {
            // Dataset 3 is looked up under the key "3" whatever the current culture is.
            var allQuestionData = _dynamicDataProvider.Get<Dictionary<string, object>>(dataset.ToString(CultureInfo.InvariantCulture));

            var pocos = new NewsbreakComprehensionPOCOs
            {
                Dataset = dataset,
                ArticleTitle = Convert.ToString(allQuestionData["ArticleTitle"]),
                ArticleText = Convert.ToString(allQuestionData["ArticleText"]),
                ArticleByline = Convert.ToString(allQuestionData["ArticleByline"]),
                ArticlePublicationDate = Convert.ToString(allQuestionData["ArticlePublicationDate"]),
                MainIdea = Convert.ToString(allQuestionData["MainIdea"])
            };

            var questionDatas = _dynamicDataProvider.ToArrayOfDictionaries(allQuestionData["Questions"]);

            var nbComprehensionQuestionDatas = new List<NbComprehensionQuestionData>();
            foreach (var questionData in questionDatas)
            {
                var data = new NbComprehensionQuestionData
                {
                    Skill = (string)questionData["Skill"],
                    SupportedSkill = (string)questionData["SupportedSkill"],
                    QuestionText = (string)questionData["QuestionText"],
                    QuestionType = (string)questionData["QuestionType"]
                };
                // Two separate lists are built so that removing from answers doesn't change the
                // list being enumerated. Each Remove drops one "" entry, so every empty entry
                // goes. Example: ["a","","b",""] becomes ["a","b"].
                var answers = _dynamicDataProvider.ToStringList(questionData["Answers"]);
                var allAnswers =_dynamicDataProvider.ToStringList(questionData["Answers"]);

                foreach (var answer in allAnswers.Where(answer => answer.Equals("")))
                {
                    answers.Remove(answer);
                }

                var correctAnswers = new List<string>();

                // Correctness depends on order, so the source must list the correct answers first.
                // An unrecognized type leaves correctAnswers empty. Too few non-empty answers
                // makes the indexer throw ArgumentOutOfRangeException.
                switch (data.QuestionType)
                {
                    case "multiple choice":
                    case "supporting detail":
                        correctAnswers.Add(answers[0]);
                        break;
                    case "multiple correct": //falls through
                    case "multiple supporting details":
                        correctAnswers.Add(answers[0]);
                        correctAnswers.Add(answers[1]);
                        break;
                }

                data.Answers = answers;
                data.CorrectAnswers = correctAnswers;
                nbComprehensionQuestionDatas.Add(data);
            }

            pocos.Questions = nbComprehensionQuestionDatas;
            return pocos;
        }
    }
}
