/*
 * Turns the loosely typed JSON held by an IDynamicDataProvider into the typed dataset and activity
 * objects used by the screen builder template. GetDatasetData reads the dataset stored under the
 * numeric id given at construction and builds the multiple-choice, drag-and-drop and
 * sentence-builder question lists, handing each nested JSON string to the matching component data
 * factory. GetActivityData reads the activity JSON and builds one InstructionScreen per entry,
 * with optional keys defaulting to null or false. It then adds the common template data from a
 * CommonTemplateActivityDataProvider that shares the same dynamic data provider. Both methods read
 * the provider again on every call and return new objects.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components.CommonData;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Framework;
using ValneRex.Primitives;
using SelvoVel.MovingClickableObjectTemplate;

namespace SelvoVel.ScreenBuilderTemplate
{
    /// <summary>
    /// Provides data for the screen builder template using the IDynamicDataProvider.
    /// </summary>

    public class ScreenDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly CommonTemplateActivityDataProvider _commonTemplateActivityDataProvider;
        private readonly IMultipleChoiceComponentDataFactory _multipleChoiceComponentDataFactory;
        private readonly IDragAndDropComponentDataFactory _dragAndDropComponentDataFactory;
        private readonly ISentenceBuilderComponentDataFactory _sentenceBuilderComponentDataFactory;
        /// <summary>
        /// Numeric dataset id; GetDatasetData looks it up by its decimal string, and
        /// GetActivityData passes it on when resolving instruction sets.
        /// </summary>
        private readonly int _dataset;

        /// <summary>
        /// All four dependencies are required and checked before any field is set, so a null
        /// argument throws ArgumentNullException naming it; the dataset id is not range-checked.
        /// </summary>
        public ScreenDataProvider(IDynamicDataProvider dynamicDataProvider,
            IMultipleChoiceComponentDataFactory multipleChoiceComponentDataFactory,
            IDragAndDropComponentDataFactory dragAndDropComponentDataFactory,
            ISentenceBuilderComponentDataFactory sentenceBuilderComponentDataFactory, int dataset)
        {
            if (dynamicDataProvider == null)
                throw new System.ArgumentNullException("dynamicDataProvider");
            if (multipleChoiceComponentDataFactory == null)
                throw new System.ArgumentNullException("multipleChoiceComponentDataFactory");
            if (dragAndDropComponentDataFactory == null)
                throw new System.ArgumentNullException("dragAndDropComponentDataFactory");
            if (sentenceBuilderComponentDataFactory == null)
                throw new System.ArgumentNullException("sentenceBuilderComponentDataFactory");

            _dataset = dataset;
            _dynamicDataProvider = dynamicDataProvider;
            _multipleChoiceComponentDataFactory = multipleChoiceComponentDataFactory;
            _dragAndDropComponentDataFactory = dragAndDropComponentDataFactory;
            _sentenceBuilderComponentDataFactory = sentenceBuilderComponentDataFactory;
            // Created here from the same dynamic data provider, so the activity's common data and
            // instruction sets come from the same source as the screens.
            _commonTemplateActivityDataProvider = new CommonTemplateActivityDataProvider(_dynamicDataProvider);

        }

        public ScreenDatasetData GetDatasetData()
        {
            // For a dataset id of 7 this fetches the object stored under "7". That object must
            // hold MultipleChoiceData, DragAndDropData and SentenceBuilderData keys, or the
            // dictionary lookups below throw KeyNotFoundException.
            Dictionary<string, object> dataset = _dynamicDataProvider.Get<Dictionary<string, object>>(_dataset.ToString());

            // Each section is stored as nested JSON: the value is turned back into a string with
            // ToString and parsed again into a list of dictionaries, one per question.
            var multipleChoiceDataList = _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(dataset["MultipleChoiceData"].ToString());
            var multipleChoices = new List<MultipleChoiceData>();

            foreach (Dictionary<string, object> multipleChoicedata in multipleChoiceDataList)
            {
                var data = multipleChoicedata;

                // Question and Answers are themselves JSON strings that the multiple-choice
                // factory turns into component data; ScreenId and Skill are copied as text.
                IQuestionData question = _multipleChoiceComponentDataFactory.CreateQuestionData(data["Question"].ToString());
                List<IAnswerData> answers = _multipleChoiceComponentDataFactory.CreateAnswerData(data["Answers"].ToString());

                MultipleChoiceData multipleChoiceData = new MultipleChoiceData()
                {
                    Question = question,
                    Answers = answers,
                    ScreenId = data["ScreenId"].ToString(),
                    Skill = data["Skill"].ToString()
                };

                multipleChoices.Add(multipleChoiceData);
            }

            var dragAndDropDataList = _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(dataset["DragAndDropData"].ToString());
            var dragAndDrops = new List<DragAndDropData>();

            foreach (Dictionary<string, object> dragAndDropData in dragAndDropDataList)
            {
                var data = dragAndDropData;

                // Targets and Options come from separate factory calls on their own JSON strings
                // inside the initializer, so if either call fails this entry is never built and
                // the exception leaves the method.
                DragAndDropData dragAndDrop = new DragAndDropData()
                {
                    Targets = _dragAndDropComponentDataFactory.CreateTargetsData(data["Targets"].ToString()),
                    Options = _dragAndDropComponentDataFactory.CreateOptionsData(data["Options"].ToString()),
                    ScreenId = data["ScreenId"].ToString(),
                    Skill = data["Skill"].ToString()
                };

                dragAndDrops.Add(dragAndDrop);

            }

            var sentenceBuilderDataList = _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(dataset["SentenceBuilderData"].ToString());
            var sentenceBuilders = new List<SentenceBuilderData>();

            foreach (Dictionary<string, object> sentenceBuilderData in sentenceBuilderDataList)
            {
                var data = sentenceBuilderData;

                SentenceBuilderData sentenceBuilder = new SentenceBuilderData()
                {
                    ScreenId = data["ScreenId"].ToString(),
                    Skill = data["Skill"].ToString(),
                    SentenceBuilderSegments = _sentenceBuilderComponentDataFactory.CreateSegmentData(data["SentenceBuilderSegments"].ToString())
                };

                sentenceBuilders.Add(sentenceBuilder);
            }

            // The three lists keep the order of their JSON arrays.
            return new ScreenDatasetData()
            {
                MultipleChoiceData = multipleChoices,
                DragAndDropData = dragAndDrops,
                SentenceBuilderData = sentenceBuilders
            };
        }

        public ScreenActivityData GetActivityData()
        {
            // Unlike GetDatasetData, this reads the activity JSON directly and uses camel-case
            // keys. The keys startScreen and instructionScreens are required, and so are screenId
            // and screenType in each screen.
            Dictionary<string, object> dataset = _dynamicDataProvider.GetActivityDataJson();

            var startScreen = dataset["startScreen"].ToString();

            var instructionScreenDataList = _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(dataset["instructionScreens"].ToString());
            var instructionScreens = new List<ScreenActivityData.InstructionScreen>();
            foreach (Dictionary<string, object> instructionScreenData in instructionScreenDataList)
            {
                var data = instructionScreenData;

                var screenId = data["screenId"].ToString();
                string nextScreen = null;
                // Optional keys are checked with ContainsKey first, so an absent nextScreen or
                // nextOnIncorrect stays null.
                if (data.ContainsKey("nextScreen"))
                {
                    nextScreen = data["nextScreen"].ToString();
                }
                string nextOnIncorrect = null;
                if (data.ContainsKey("nextOnIncorrect"))
                {
                    nextOnIncorrect = data["nextOnIncorrect"].ToString();
                }
                var letsGo = false;
                if (data.ContainsKey("letsGo"))
                {
                    // Unboxing requires the stored value to be a boolean; a string such as "true"
                    // would throw InvalidCastException.
                    letsGo = (bool)data["letsGo"];
                }
                string letsGoAudio = null;
                if (data.ContainsKey("letsGoAudio"))
                {
                    letsGoAudio = data["letsGoAudio"].ToString();
                }
                var screenType = data["screenType"].ToString();
                // The parse ignores case, so "dragAndDrop" and "DRAGANDDROP" both give
                // ScreenType.DragAndDrop; an unknown name throws ArgumentException.
                var screenTypeEnum = (ScreenActivityData.ScreenType)System.Enum.Parse(typeof(ScreenActivityData.ScreenType), screenType, true);

                InstructionSet instructionSet = null;
                if (data.ContainsKey("instructionSet"))
                {
                    var instructionSetData = _dynamicDataProvider.LoadJson<Dictionary<string, object>>(data["instructionSet"].ToString());
                    // The instruction set JSON is parsed to a dictionary and resolved together
                    // with the dataset id by the common provider.
                    instructionSet = _commonTemplateActivityDataProvider.GetInstructionSet(instructionSetData, _dataset);
                }

                string background = null;
                if (data.ContainsKey("background"))
                {
                    background = data["background"].ToString();
                }

                IAssessmentComponentData assessmentComponentData = null;
                // The three component keys are checked in order, and each match overwrites the
                // previous one. If a screen lists several, sentenceBuilderComponentData wins over
                // multipleChoiceComponentData, which wins over dragAndDropComponentData. The
                // result is not checked against screenType.
                if (data.ContainsKey("dragAndDropComponentData"))
                {
                    assessmentComponentData = _dragAndDropComponentDataFactory.Create(data["dragAndDropComponentData"].ToString());
                }

                if (data.ContainsKey("multipleChoiceComponentData"))
                {
                    assessmentComponentData = _multipleChoiceComponentDataFactory.Create(data["multipleChoiceComponentData"].ToString());
                }

                if (data.ContainsKey("sentenceBuilderComponentData"))
                {
                    assessmentComponentData = _sentenceBuilderComponentDataFactory.Create(data["sentenceBuilderComponentData"].ToString());
                }

                instructionScreens.Add
                (
                    new ScreenActivityData.InstructionScreen()
                    {
                        ScreenId = screenId,
                        NextScreen = nextScreen,
                        NextOnIncorrect = nextOnIncorrect,
                        LetsGo = letsGo,
                        LetsGoAudio = letsGoAudio,
                        ScreenType = screenTypeEnum,
                        InstructionSet = instructionSet,
                        Background = background,
                        AssessmentComponentData = assessmentComponentData
                    }
                );
            }

            // Common template data is fetched after all screens are built and replaces the empty
            // instance the constructor creates.
            ScreenActivityData activityData = new ScreenActivityData()
            {
                StartScreen = startScreen,
                InstructionScreens = instructionScreens,
                CommonTemplateActivityData = _commonTemplateActivityDataProvider.GetCommonTemplateActivityData(),
            };

            return activityData;
        }
    }
}
