/*
 * Builds a ListeningWithAPurposeDataCollection for one dataset from dictionary-shaped JSON held by
 * an IDynamicDataProvider. The constructor that takes JSON loads it into the provider first.
 * GetDatasetData reads the dataset number, walks each QuestionInfos entry and its QuestionItems,
 * and routes each item's trimmed Text by its Description, either to collection-wide names or to
 * one question record. An unknown Description or an incomplete question throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ListeningWithAPurpose
{
    public class ListeningWithAPurposeDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ILogger _logger;
        
        public ListeningWithAPurposeDataProvider(IDynamicDataProvider dynamicDataProvider, ILogger logger)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _logger = logger;
        }

        public ListeningWithAPurposeDataProvider(string json, IDynamicDataProvider dynamicDataProvider,
            ILogger logger) : this(dynamicDataProvider, logger)
        {
            // Runs after the chained constructor has stored the provider, so the loaded content is
            // what later GetDatasetData calls read.
            _dynamicDataProvider.LoadJson(json);
        }

        public ListeningWithAPurposeDataCollection GetDatasetData(int dataset)
        {
            var datasetDictionary = _dynamicDataProvider.GetDatasetJson(dataset);
            // The number stored in the collection and used in error messages comes from the
            // "Dataset" field, not from the dataset argument.
            var datasetNumber = Convert.ToInt32(datasetDictionary["Dataset"]);
            var collection = new ListeningWithAPurposeDataCollection(datasetNumber);

            var questions = _dynamicDataProvider.ToArrayOfDictionaries(datasetDictionary["QuestionInfos"]);
            // A dataset without question info gives an empty collection rather than an error.
            if (questions == null) return collection;

            foreach (Dictionary<string, object> question in questions)
            {
                var questionsFields = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                // A question with no item list is dropped without error and adds nothing to
                // Questions.
                if (questionsFields == null) continue;

                var data = new ListeningWithAPurposeDataCollection.ListeningWithAPurposeData();
                foreach (Dictionary<string, object> fields in questionsFields)
                {
                    string text = fields["Text"].ToString().Trim();
                    // Blank and "N/A" text count as absent, so such items set no field and never
                    // reach the Description check; an unknown Description with blank text does not
                    // throw.
                    if (string.IsNullOrEmpty(text) || text == "N/A") continue;

                    switch (fields["Description"].ToString())
                    {
                        case "Data Set Name":
                            // The first non-empty value across all questions wins: if question 1
                            // says "Set A" and question 2 says "Set B", DataSetName stays "Set A".
                            if (string.IsNullOrEmpty(collection.DataSetName)) collection.DataSetName = text;
                            break;
                        case "Skill Name":
                            if (string.IsNullOrEmpty(collection.SkillName)) collection.SkillName = text;
                            break;
                        case "Grade Level":
                            if (string.IsNullOrEmpty(collection.GradeLevel)) collection.GradeLevel = text;
                            break;
                        case "Question":
                            // Per-question fields are overwritten, so if a Description repeats
                            // within one question the last item's text is kept.
                            data.Question = text;
                            break;
                        case "Question Audio":
                            data.QuestionAudio = text;
                            break;
                        case "Answer":
                            data.Answer = text;
                            break;
                        case "Answer Audio":
                            data.AnswerAudio = text;
                            break;
                        case "Distractor 1":
                            data.Distractor1 = text;
                            break;
                        case "Distractor 1 Audio":
                            data.Distractor1Audio = text;
                            break;
                        case "Distractor 2":
                            data.Distractor2 = text;
                            break;
                        case "Distractor 2 Audio":
                            data.Distractor2Audio = text;
                            break;
                        case "Distractor 3":
                            data.Distractor3 = text;
                            break;
                        case "Distractor 3 Audio":
                            data.Distractor3Audio = text;
                            break;
                        case "Question Word":
                            data.QuestionWord = text;
                            break;
                        case "Important Word":
                            data.ImportantWords = text;
                            break;
                        default:
                            throw new ArgumentException(
                                $"Unacceptable description found in ListeningWithAPurpose JSON: [{fields["Description"]}]");
                    }
                }

                // One incomplete question aborts the whole dataset, so no partial collection is
                // returned.
                if (data.IsComplete())
                {
                    collection.Questions.Add(data);
                }
                else
                {
                    throw new ArgumentException(
                        $"Unacceptable question found in ListeningWithAPurpose JSON (DS {datasetNumber})");
                }
            }
            return collection;
        }
    }
}
