/*
 * Reads one dataset from a dynamic JSON source and turns it into an ExcellentEditorData holding
 * one question entry per element of "QuestionInfos". The source is passed in, and the second
 * constructor also loads a JSON string into it. GetDatasetData copies the dataset number and then
 * walks each question's "QuestionItems", routing each item's Text into a field. The field is
 * chosen by QuestionItemType and, for types 1, 4 and 6, by the item's Description string.
 */
using System;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.ExcellentEditor
{
    public class ExcellentEditorDataProvider
    {
        /// <summary>
        /// Shared data source; GetDatasetData reads whatever JSON was last loaded into it, through
        /// either constructor or elsewhere.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public ExcellentEditorDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the first constructor so the field is assigned before LoadJson is called on
        /// it.
        /// </summary>
        public ExcellentEditorDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public ExcellentEditorData GetDatasetData(int dataset)
        {
            var data = _dynamicDataProvider.GetDatasetJson(dataset);
            // Dataset comes from the JSON "Dataset" value via Convert.ToInt32, not from the
            // dataset argument.
            var retVal = new ExcellentEditorData()
            {
                Dataset = Convert.ToInt32(data["Dataset"])
            };

            var questions = _dynamicDataProvider.ToArrayOfDictionaries(data["QuestionInfos"]);
            // When QuestionInfos yields no array, the result carries only Dataset, with
            // QuestionDatas as ExcellentEditorData creates it.
            if (questions == null) return retVal;
            foreach (var question in questions)
            {
                // Fields start null and are filled item by item; when two items share a type and
                // Description, the later one overwrites the earlier.
                var retQuestion = new ExcellentEditorQuestionData();
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                // With no QuestionItems list the question is still added, with every field null.
                if (questionItems != null)
                foreach (var questionItem in questionItems)
                {
                    var type = questionItem["QuestionItemType"];
                    // Type 0 sets FunFact directly; 1, 4 and 6 pick the field by Description; type
                    // 7, any other type and any unmatched Description leave the question
                    // unchanged. Example: type 4 with Description "FunFactImage2" sets
                    // FunFactImage2 to that item's Text.
                    switch(Convert.ToInt32(type))
                    {
                        case 0:
                            // The "as string" cast gives null when Text is not a string, so such a
                            // value sets the field to null instead of throwing.
                            retQuestion.FunFact = questionItem["Text"] as string;
                            break;
                        case 1:
                            switch(questionItem["Description"] as string)
                            {
                                case "Mistake1Fix":
                                    retQuestion.Mistake1Fix = questionItem["Text"] as string;
                                    break;
                                case "Mistake2Fix":
                                    retQuestion.Mistake2Fix = questionItem["Text"] as string;
                                    break;
                            }
                            break;
                        case 4:
                            switch (questionItem["Description"] as string)
                            {
                                case "Mistake1Type":
                                    retQuestion.Mistake1Type = questionItem["Text"] as string;
                                    break;
                                case "Mistake2Type":
                                    retQuestion.Mistake2Type = questionItem["Text"] as string;
                                    break;
                                case "Mistake1AudioFeedback":
                                    retQuestion.Mistake1AudioFeedback = questionItem["Text"] as string;
                                    break;
                                case "Mistake2AudioFeedback":
                                    retQuestion.Mistake2AudioFeedback = questionItem["Text"] as string;
                                    break;
                                case "Mistake1VideoFeedback":
                                    retQuestion.Mistake1VideoFeedback = questionItem["Text"] as string;
                                    break;
                                case "Mistake2VideoFeedback":
                                    retQuestion.Mistake2VideoFeedback = questionItem["Text"] as string;
                                    break;
                                case "FunFactImage1":
                                    retQuestion.FunFactImage1 = questionItem["Text"] as string;
                                    break;
                                case "FunFactImage2":
                                    retQuestion.FunFactImage2 = questionItem["Text"] as string;
                                    break;
                            }
                            break;
                        case 6:
                            switch (questionItem["Description"] as string)
                            {
                                case "Mistake1Skill":
                                    retQuestion.Mistake1Skill = questionItem["Text"] as string;
                                    break;
                                case "Mistake2Skill":
                                    retQuestion.Mistake2Skill = questionItem["Text"] as string;
                                    break;
                            }
                            break;
                        case 7:
                            break;
                    }
                    
                }
                // Each question is appended once, in the order QuestionInfos lists them.
                retVal.QuestionDatas.Add(retQuestion);
            }
            return retVal;
        }
    }
}
