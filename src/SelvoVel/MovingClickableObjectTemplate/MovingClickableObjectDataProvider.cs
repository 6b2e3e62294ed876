/*
 * Turns the JSON exposed by an IDynamicDataProvider into typed data for a moving-clickable-object
 * activity. GetDatasetData walks a dataset's question infos and sorts each question item by its
 * numeric type into targets, distractors, target audio names and a skill name. GetActivityData
 * builds the component data through the injected factory. It also adds optional launch pads and
 * the common template data from a CommonTemplateActivityDataProvider that reads from the same
 * dynamic-data provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.MovingClickableObjectTemplate
{
    public class MovingClickableObjectDataProvider
    {
        readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly IMovingClickableObjectsComponentDataFactory _movingClickableObjectsComponentDataFactory;
        private readonly CommonTemplateActivityDataProvider _commonTemplateActivityDataProvider;

        public MovingClickableObjectDataProvider(IDynamicDataProvider dynamicDataProvider,
            IMovingClickableObjectsComponentDataFactory movingClickableObjectsComponentDataFactory)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _movingClickableObjectsComponentDataFactory = movingClickableObjectsComponentDataFactory;
            // The common provider is created here rather than injected, and wraps the same
            // dynamic-data provider, so both read from one source.
            _commonTemplateActivityDataProvider = new CommonTemplateActivityDataProvider(_dynamicDataProvider);
        }

        /// <summary>
        /// Returns a dataset with no questions when QuestionInfos converts to null. A question
        /// whose QuestionItems converts to null is skipped entirely rather than added empty.
        /// </summary>
        public MovingClickableObjectDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var datasetData = new MovingClickableObjectDatasetData { DatasetNum = dataset };
            var questions = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            if (questions != null)
                foreach (var question in questions)
                {
                    var templateQuestion = new TemplateQuestion();
                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                    if (questionItems != null)
                    {
                        foreach (var questionItem in questionItems)
                        {
                            var questionItemType = questionItem["QuestionItemType"];
                            // Convert.ToInt32 maps a null type to 0, which matches no case. Such
                            // items are ignored, as are any types not listed here.
                            switch (Convert.ToInt32(questionItemType))
                            {
                                case 2:
                                    templateQuestion.Targets.Add(new Target { Name = questionItem["Text"] as string });
                                    break;
                                case 3:
                                    string text = questionItem["Text"] as string;
                                    // Items whose text is exactly "n/a" are skipped, so they never
                                    // become distractors.
                                    if (text != "n/a")
                                        templateQuestion.Distractors.Add(new Distractor { Name = text });
                                    break;
                                case 4:
                                    if (questionItem["Description"] as string == "TargetAudio")
                                    {
                                        // Audio pairs with targets by order: each TargetAudio item
                                        // goes to the first target still lacking audio. For
                                        // example, items target A, target B, audio x, audio y give
                                        // A=x and B=y. An audio item that comes before any free
                                        // target is dropped.
                                        var target = templateQuestion.Targets.FirstOrDefault(t => string.IsNullOrEmpty(t.AudioName));
                                        if (target != null)
                                        {
                                            target.AudioName = questionItem["Text"] as string;
                                        }
                                    }
                                    break;
                                case 6:
                                    templateQuestion.Skill.SkillName = questionItem["Text"] as string;
                                    break;
                            }
                        }
                        datasetData.Questions.Add(templateQuestion);
                    }
                }
            return datasetData;
        }

        public MovingClickableObjectActivityData GetActivityData()
        {
            var activityDataJson = _dynamicDataProvider.GetActivityDataJson();
            var returnValue = new MovingClickableObjectActivityData
                                  {
                                      ComponentData = _movingClickableObjectsComponentDataFactory.Create(activityDataJson["movingClickableObjectsComponent"].ToString())
                                  };
            // launchPads is optional. When it is absent, LaunchPadDatas keeps the default of the
            // activity data type.
            if (activityDataJson.ContainsKey("launchPads"))
            {
                returnValue.LaunchPadDatas = _dynamicDataProvider.LoadJson<List<LaunchPadData>>(activityDataJson["launchPads"].ToString());
            }
            returnValue.CommonData = _commonTemplateActivityDataProvider.GetCommonTemplateActivityData();
            return returnValue;
        }
    }

}
