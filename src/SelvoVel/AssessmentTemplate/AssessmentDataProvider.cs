/*
 * Turns JSON from the dynamic data provider into assessment models in two independent passes.
 * GetActivityData reads the activity-level JSON and hands each nested section's string form to the
 * matching factory. Instruction sets instead go through a CommonTemplateActivityDataProvider built
 * on the same data provider. GetDatasetData looks up one numbered dataset and converts its
 * multiple-choice, drag-and-drop and sentence-builder entries into lists. Both methods rely on the
 * dataset number fixed at construction.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ActivityTemplates.AssessmentTemplate;
using SelvoVel.MovingClickableObjectTemplate;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components.CommonData;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Framework;

namespace SelvoVel.AssessmentTemplate
{
    public class AssessmentDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly CommonTemplateActivityDataProvider _commonTemplateActivityDataProvider;
        private readonly IReviewComponentDataFactory _reviewComponentDataFactory;
        private readonly IMultipleChoiceComponentDataFactory _multipleChoiceComponentDataFactory;
        private readonly IDragAndDropComponentDataFactory _dragAndDropComponentDataFactory;
        private readonly ISentenceBuilderComponentDataFactory _sentenceBuilderComponentDataFactory;
        /// <summary>
        /// Dataset number, used as the lookup key in GetDatasetData and as the argument to every
        /// GetInstructionSet call.
        /// </summary>
        private readonly int _dataset;

        public AssessmentDataProvider(IDynamicDataProvider dynamicDataProvider, IReviewComponentDataFactory reviewComponentDataFactory
            , IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory
            , IDragAndDropComponentDataFactory dragAndDropComponentDataFactory
            , ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory, int dataset)
        {
            // The five reference dependencies are checked up front, so a missing one fails here
            // and not partway through parsing; dataset is an int and any value is accepted,
            // including zero or negative.
            if (dynamicDataProvider == null)
                throw new ArgumentNullException("dynamicDataProvider");
            if (reviewComponentDataFactory == null)
                throw new ArgumentNullException("reviewComponentDataFactory");
            if (multipleChoiceComponentDataFactory == null) throw new ArgumentNullException("multipleChoiceComponentDataFactory");
            if (dragAndDropComponentDataFactory == null) throw new ArgumentNullException("dragAndDropComponentDataFactory");
            if (sentenceBuilderComponentDataFactory == null) throw new ArgumentNullException("sentenceBuilderComponentDataFactory");
            _dataset = dataset;
            _dynamicDataProvider = dynamicDataProvider;
            _reviewComponentDataFactory = reviewComponentDataFactory;
            _multipleChoiceComponentDataFactory = multipleChoiceComponentDataFactory;
            _dragAndDropComponentDataFactory = dragAndDropComponentDataFactory;
            _sentenceBuilderComponentDataFactory = sentenceBuilderComponentDataFactory;
            // Built from the same provider, so instruction sets and common template data come from
            // the same store as the rest of this class.
            _commonTemplateActivityDataProvider = new CommonTemplateActivityDataProvider(_dynamicDataProvider);
        }

        public AssessmentActivityData GetActivityData()
        {
            var jsonData = _dynamicDataProvider.GetActivityDataJson();
            // The assessmentType key is read without a ContainsKey check, so it is required; the
            // parse ignores case, so the JSON may use any capitalization of a member name.
            var activityData = new AssessmentActivityData
            {
                AssessmentType = (AssessmentType)Enum.Parse(typeof(AssessmentType), jsonData["assessmentType"].ToString(), true)
            };

            // Optional sections below are set only when their key is present; otherwise those
            // properties keep whatever AssessmentActivityData gives them by default.
            if (jsonData.ContainsKey("reviewComponentData"))
            {
                activityData.ReviewComponentData = _reviewComponentDataFactory.Create(jsonData["reviewComponentData"].ToString());
            }

            if (jsonData.ContainsKey("background")) activityData.Background = jsonData["background"].ToString();

               
            if (jsonData.ContainsKey("letsGoAudio")) activityData.LetsGoAudio = jsonData["letsGoAudio"].ToString();

            // Starts as null, which is what AssessmentComponentData receives if none of the three
            // component keys is present.
            var assessmentComponentData = default(IAssessmentComponentData);
            if (jsonData.ContainsKey("multipleChoiceComponentData"))
            {
                assessmentComponentData =
                                _multipleChoiceComponentDataFactory.Create(jsonData["multipleChoiceComponentData"].ToString());
            }

            // These checks are not exclusive: each present key runs its factory and overwrites the
            // earlier result, so sentence builder wins over drag and drop, which wins over
            // multiple choice. For example, JSON with both multipleChoiceComponentData and
            // dragAndDropComponentData calls both factories but keeps only the drag-and-drop data.
            if (jsonData.ContainsKey("dragAndDropComponentData"))
            {
                assessmentComponentData =
                                _dragAndDropComponentDataFactory.Create(jsonData["dragAndDropComponentData"].ToString());
            }

            if (jsonData.ContainsKey("sentenceBuilderComponentData"))
            {
                assessmentComponentData =
                                _sentenceBuilderComponentDataFactory.Create(jsonData["sentenceBuilderComponentData"].ToString());
            }
            activityData.AssessmentComponentData = assessmentComponentData;

            if (jsonData.ContainsKey("introInstructionSet"))
            {
                // The stored value is itself JSON text, so it is loaded into a dictionary before
                // GetInstructionSet resolves it against the current dataset.
                var introInstructionSetJson = _dynamicDataProvider.LoadJson<Dictionary<string, object>>(jsonData["introInstructionSet"].ToString());
                activityData.IntroInstructionSet = _commonTemplateActivityDataProvider.GetInstructionSet(introInstructionSetJson, _dataset);
            }
            if (jsonData.ContainsKey("assessmentInstructionSet"))
            {
                var assessmentInstructionSetJson = _dynamicDataProvider.LoadJson<Dictionary<string, object>>(jsonData["assessmentInstructionSet"].ToString());
                activityData.AssessmentInstructionSet = _commonTemplateActivityDataProvider.GetInstructionSet(assessmentInstructionSetJson, _dataset);
            }
            if (jsonData.ContainsKey("reviewInstructionSet"))
            {
                var reviewInstructionSetJson = _dynamicDataProvider.LoadJson<Dictionary<string, object>>(jsonData["reviewInstructionSet"].ToString());
                activityData.ReviewInstructionSet = _commonTemplateActivityDataProvider.GetInstructionSet(reviewInstructionSetJson, _dataset);
            }

            // Unlike the assessmentType parse, this one has no ignoreCase argument, so the value
            // must match a member name's case exactly; when the key is absent, the enum's zero
            // value is used.
            var displayReviewType = jsonData.ContainsKey("displayReviewType")
                ? (DisplayReviewType)Enum.Parse(typeof(DisplayReviewType), jsonData["displayReviewType"].ToString())
                : default(DisplayReviewType);
            activityData.DisplayReviewType = displayReviewType;

            // Filled last and in every case, from the common provider instead of from jsonData.
            activityData.CommonTemplateActivityData = _commonTemplateActivityDataProvider.GetCommonTemplateActivityData();

            return activityData;
        }

        public AssessmentDatasetData GetDatasetData()
        {
            // Datasets are stored under their number as text, so dataset 3 is fetched with the key
            // "3".
            var currentDataset = _dynamicDataProvider.Get<Dictionary<string, object>>(_dataset.ToString());

            // The three list keys, and every per-entry key read below, are indexed without
            // presence checks, so the dataset must supply each one even when a list is empty.
            var multipleChoiceDatasetList = _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(currentDataset["MultipleChoiceData"].ToString());

            var multipleChoiceDataList = new List<MultipleChoiceData>();
            // Entries are converted one at a time in source order, so the resulting list keeps the
            // order of the dataset JSON.
            foreach (var multipleChoiceData in multipleChoiceDatasetList)
            {
                var multipleChoiceJson = multipleChoiceData;

                // Question and Answers are passed to the factory in string form, and the factory
                // handles their inner structure.
                var question = _multipleChoiceComponentDataFactory.CreateQuestionData(multipleChoiceJson["Question"].ToString());

                var answers = _multipleChoiceComponentDataFactory.CreateAnswerData(multipleChoiceJson["Answers"].ToString());

                var multipleChoice = new MultipleChoiceData()
                {
                    Question = question,
                    Answers = answers,
                    ScreenId = multipleChoiceJson["ScreenId"].ToString(),
                    Skill = multipleChoiceJson["Skill"].ToString(),
                };

                multipleChoiceDataList.Add(multipleChoice);
            }

            var dragAndDropDatasetList = _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(currentDataset["DragAndDropData"].ToString());

            var dragAndDropDataList = new List<DragAndDropData>();
            foreach (var dragAndDrop in dragAndDropDatasetList)
            {
                var dragAndDropJson = dragAndDrop;

                var dragAndDropData = new DragAndDropData
                {
                    Targets = _dragAndDropComponentDataFactory.CreateTargetsData(dragAndDropJson["Targets"].ToString()),
                    Options = _dragAndDropComponentDataFactory.CreateOptionsData(dragAndDropJson["Options"].ToString()),
                    ScreenId = dragAndDropJson["ScreenId"].ToString(),
                    Skill = dragAndDropJson["Skill"].ToString()
                };

                dragAndDropDataList.Add(dragAndDropData);
            }

            var sentenceBuilderDatasetList = _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(currentDataset["SentenceBuilderData"].ToString());

            var sentenceBuilderDataList = new List<SentenceBuilderData>();
            foreach (var sentenceBuilder in sentenceBuilderDatasetList)
            {
                var sentenceBuilderJson = sentenceBuilder;

                // Segment parsing is left to the sentence builder factory; ScreenId and Skill are
                // copied as plain strings.
                var sentenceDataDict = new SentenceBuilderData()
                {
                    ScreenId = sentenceBuilderJson["ScreenId"].ToString(),
                    Skill = sentenceBuilderJson["Skill"].ToString(),
                    SentenceBuilderSegments = _sentenceBuilderComponentDataFactory.CreateSegmentData(sentenceBuilderJson["SentenceBuilderSegments"].ToString())
                };

                sentenceBuilderDataList.Add(sentenceDataDict);
            }

            //prepare the return value
            var returnValue = new AssessmentDatasetData
            {
                MultipleChoiceData = multipleChoiceDataList,
                DragAndDropData = dragAndDropDataList,
                SentenceBuilderData = sentenceBuilderDataList
            };
            // InstructionSetTextValues is not assigned in the initializer above, so the result
            // carries the empty list created by the ScreenDatasetData constructor.
            return returnValue;
        }
    }
}
