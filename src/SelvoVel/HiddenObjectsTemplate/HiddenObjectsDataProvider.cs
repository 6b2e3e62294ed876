/*
 * Builds hidden-objects template models from the dynamic JSON data. GetDatasetData walks a
 * dataset's QuestionInfos rows. It groups consecutive rows with the same QuestionNum into one
 * screen and turns each row's items into one HiddenObjectData plus screen-level fields.
 * GetActivityData reads the hiddenObjectScreen, hintButton and hiddenObjectDetector blocks into a
 * HiddenObjectsActivityData, adds the common template data, and leaves defaults for missing keys.
 * Private helpers parse comma-separated text into points, rectangles and colours, returning
 * default values when parsing throws. Logger must be set before GetDatasetData meets an item with
 * an unrecognised Description.
 */
using System;
using System.Linq;
using SelvoVel.MovingClickableObjectTemplate;
using ValneRex;
using ValneRex.Framework;

namespace SelvoVel.HiddenObjectsTemplate
{
    public class HiddenObjectsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly CommonTemplateActivityDataProvider _commonTemplateActivityDataProvider;

        public ILogger Logger { get; set; }

        public HiddenObjectsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
            // The common-data provider reads from the same dynamic data provider, so both see the
            // same activity JSON.
            _commonTemplateActivityDataProvider = new CommonTemplateActivityDataProvider(_dynamicDataProvider);
        }

        public HiddenObjectDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var datasetData = new HiddenObjectDatasetData { Dataset = dataset };

            var questionInfos =
                _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            // With no QuestionInfos the result has the dataset number and no screens.
            if (questionInfos == null) return datasetData;

            // The first row read always starts a screen that is added to the dataset, so rows
            // before the first QuestionNum still have a screen to write to. Later screens are
            // added when a number change is seen.
            var prevQuestionNum = -1;
            // This placeholder is never filled. The first kept row always replaces it, because the
            // screen list is still empty then.
            var screenData = new HiddenObjectScreenData();
            foreach (var questionInfo in questionInfos)
            {
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                // Rows without items are skipped entirely and do not affect the grouping of later
                // rows.
                if (questionItems == null) continue;
                var questionItemQuestionNum =
                    questionItems.FirstOrDefault(d => d.ContainsKey("Description") && d["Description"].ToString() == "QuestionNum");
                // A row without a QuestionNum item joins the current screen. Grouping compares
                // only with the previous row. For numbers 1, 1, 2, none, 1 this yields three
                // screens: [1,1], [2,none] and [1]. A non-numeric QuestionNum text makes int.Parse
                // throw.
                var questionNum = questionItemQuestionNum == null
                    ? prevQuestionNum
                    : int.Parse(questionItemQuestionNum["Text"].ToString());
                if (questionNum != prevQuestionNum || datasetData.HiddenObjectScreenData.Count == 0)
                {
                    screenData = new HiddenObjectScreenData();
                    datasetData.HiddenObjectScreenData.Add(screenData);
                    prevQuestionNum = questionNum;
                }

                var objectData = new HiddenObjectData();
                foreach (var questionItemsDictionary in questionItems)
                {
                    // Every item must carry a Description here, unlike in the QuestionNum lookup,
                    // which checks for the key first.
                    var description = questionItemsDictionary["Description"].ToString();
                    switch (description)
                    {
                        case "Skill":
                            // Screen-level fields are overwritten by each row of the same screen,
                            // so the last row that sets one wins.
                            screenData.SkillName = questionItemsDictionary["Text"].ToString();
                            break;
                        case "QuestionText":
                            screenData.QuestionText = questionItemsDictionary["Text"].ToString();
                            break;
                        case "AnswerText":
                            screenData.AnswerText = questionItemsDictionary["Text"].ToString();
                            break;
                        case "OptionType":
                            // Matched without regard to case. Any value other than target or
                            // distractor leaves the correctness unknown (null).
                            switch (questionItemsDictionary["Text"].ToString().ToLower())
                            {
                                case "target":
                                    objectData.IsCorrect = true;
                                    break;
                                case "distractor":
                                    objectData.IsCorrect = false;
                                    break;
                                default:
                                    objectData.IsCorrect = null;
                                    break;
                            }
                            break;
                        case "QuestionAudio":
                            screenData.TargetAudio = questionItemsDictionary["Text"].ToString();
                            break;
                        case "OptionText":
                            objectData.Text = questionItemsDictionary["Text"].ToString();
                            break;
                        case "OptionGraphic":
                            objectData.MediaName = questionItemsDictionary["Text"].ToString();
                            objectData.IsAnimated = false;
                            break;
                        case "OptionAnimation":
                            // OptionGraphic and OptionAnimation share MediaName, so whichever
                            // comes later in the row decides both the media and the animated flag.
                            objectData.MediaName = questionItemsDictionary["Text"].ToString();
                            objectData.IsAnimated = true;
                            break;
                        case "OptionAudio":
                            objectData.AudioName = questionItemsDictionary["Text"].ToString();
                            break;
                        // Already consumed by the grouping step. It is listed so that it does not
                        // trigger the unknown-type warning.
                        case "QuestionNum":
                            break;
                        default:
                            Logger.WarnFormat("Unknown question type in data provider: {0}", description);
                            break;
                    }
                }
                // The type is decided only after all items are read, because it depends on both
                // the animated flag and the text.
                objectData.Type = GetHiddenObjectType(objectData);
                screenData.HiddenObjectData.Add(objectData);
            }
            return datasetData;
        }

        /// <summary>
        /// Reads the activity settings. Each key is applied only if present, so absent keys keep
        /// the HiddenObjectsActivityData constructor defaults.
        /// </summary>
        public HiddenObjectsActivityData GetActivityData()
        {
            var data = new HiddenObjectsActivityData();

            var dynamicExperienceData = _dynamicDataProvider.GetActivityDataJson();

            var movingClickableObjectsComponent = dynamicExperienceData["hiddenObjectsComponent"];

            // From here dynamicExperienceData refers to the inner hiddenObjectsComponent section,
            // not the whole activity JSON.
            dynamicExperienceData = _dynamicDataProvider.ToDictionary(movingClickableObjectsComponent);

            var hiddenObjectsScreenDictionary = _dynamicDataProvider.ToDictionary(dynamicExperienceData["hiddenObjectScreen"]);
            if (hiddenObjectsScreenDictionary.ContainsKey("topScreen")) data.TopScreenMediaName = hiddenObjectsScreenDictionary["topScreen"].ToString();
            if (hiddenObjectsScreenDictionary.ContainsKey("btmScreen")) data.BtmScreenMediaName = hiddenObjectsScreenDictionary["btmScreen"].ToString();
            if (hiddenObjectsScreenDictionary.ContainsKey("hiddenObjectLocations")) data.HiddenObjectLocations = StringToPointArray(hiddenObjectsScreenDictionary["hiddenObjectLocations"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("foundObjectLocations")) data.FoundObjectLocations = StringToPointArray(hiddenObjectsScreenDictionary["foundObjectLocations"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("reviewObjectLocations")) data.ReviewObjectLocations = StringToPointArray(hiddenObjectsScreenDictionary["reviewObjectLocations"].ToString());
            // Boolean settings are true only for the text "true" in any case; any other text gives
            // false.
            if (hiddenObjectsScreenDictionary.ContainsKey("randomizeLocations")) data.RandomizeLocations = hiddenObjectsScreenDictionary["randomizeLocations"].ToString().ToLower() == "true";
            if (hiddenObjectsScreenDictionary.ContainsKey("questionLocation")) data.QuestionLocation = StringToPoint(hiddenObjectsScreenDictionary["questionLocation"].ToString());
            // Integer settings use int.Parse without a guard, so malformed text throws. Point,
            // rectangle and colour text falls back to defaults instead.
            if (hiddenObjectsScreenDictionary.ContainsKey("questionFontSize")) data.QuestionFontSize = int.Parse(hiddenObjectsScreenDictionary["questionFontSize"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("questionColor")) data.QuestionColor = StringToColor(hiddenObjectsScreenDictionary["questionColor"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("objectFontSize")) data.ObjectFontSize = int.Parse(hiddenObjectsScreenDictionary["objectFontSize"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("objectTextColor")) data.ObjectTextColor = StringToColor(hiddenObjectsScreenDictionary["objectTextColor"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("oneDotPerScreen")) data.OneDotPerScreen = hiddenObjectsScreenDictionary["oneDotPerScreen"].ToString().ToLower() == "true";

            // The same variable is reused for the hintButton block; nothing from the screen block
            // is read after this point.
            hiddenObjectsScreenDictionary = _dynamicDataProvider.ToDictionary(dynamicExperienceData["hintButton"]);
            if (hiddenObjectsScreenDictionary.ContainsKey("mediaName")) data.HintBtnMediaName = hiddenObjectsScreenDictionary["mediaName"].ToString();
            if (hiddenObjectsScreenDictionary.ContainsKey("location")) data.HintBtnLocation = StringToPoint(hiddenObjectsScreenDictionary["location"].ToString());
            // The hint button's timeLimit key feeds QuestionTimeLimit.
            if (hiddenObjectsScreenDictionary.ContainsKey("timeLimit")) data.QuestionTimeLimit = int.Parse(hiddenObjectsScreenDictionary["timeLimit"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("hintInterval")) data.HintInterval = int.Parse(hiddenObjectsScreenDictionary["hintInterval"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("forceCorrectTime")) data.ForceCorrectTime = int.Parse(hiddenObjectsScreenDictionary["forceCorrectTime"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("hintSprite")) data.HintSpriteMediaName = hiddenObjectsScreenDictionary["hintSprite"].ToString();
            // The string form of Enum.IsDefined matches member names exactly, so a numeric string
            // or a misspelt name gives value 0 instead of throwing.
            if (hiddenObjectsScreenDictionary.ContainsKey("hintType")) data.HintType = (HintType)(Enum.IsDefined(typeof(HintType), hiddenObjectsScreenDictionary["hintType"].ToString())
                    ? (int)Enum.Parse(typeof(HintType), hiddenObjectsScreenDictionary["hintType"].ToString())
                    : 0);
            // float.Parse uses the current culture, so the expected decimal separator depends on
            // the running system.
            if (hiddenObjectsScreenDictionary.ContainsKey("hintOpacity")) data.HintOpacity = float.Parse(hiddenObjectsScreenDictionary["hintOpacity"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("fadeTime")) data.FadeTime = int.Parse(hiddenObjectsScreenDictionary["fadeTime"].ToString());
            if (hiddenObjectsScreenDictionary.ContainsKey("hintTime")) data.HintTime = int.Parse(hiddenObjectsScreenDictionary["hintTime"].ToString());

            var detectorData = new HiddenObjectDetectorData();
            var dictionary = _dynamicDataProvider.ToDictionary(dynamicExperienceData["hiddenObjectDetector"]);
            // Without a detector block the activity still gets detector data: null names, default
            // rectangles and a fresh offset point.
            if (dictionary != null)
            {
                if (dictionary.ContainsKey("mediaName")) detectorData.MediaName = dictionary["mediaName"].ToString();
                if (dictionary.ContainsKey("detectorArea")) detectorData.DetectorArea = StringToRect(dictionary["detectorArea"].ToString());
                if (dictionary.ContainsKey("maskArea")) detectorData.MaskArea = StringToRect(dictionary["maskArea"].ToString());
                if (dictionary.ContainsKey("locationOffset")) detectorData.LocationOffset = StringToPoint(dictionary["locationOffset"].ToString());
                if (dictionary.ContainsKey("showDebugRect")) detectorData.ShowDebugRect = dictionary["showDebugRect"].ToString().ToLower() == "true";
            }
            data.HiddenObjectDetectorData = detectorData;

            data.CommonTemplateActivityData = _commonTemplateActivityDataProvider.GetCommonTemplateActivityData();

            return data;
        }

        /// <summary>
        /// Animation takes precedence over text. An animated object that also has text is Animated,
        /// and only objects that are neither animated nor texted are Normal.
        /// </summary>
        private static HiddenObjectType GetHiddenObjectType(HiddenObjectData data)
        {
            if (data.IsAnimated)
                return HiddenObjectType.Animated;
            if (!string.IsNullOrEmpty(data.Text))
                return HiddenObjectType.Text;
            return HiddenObjectType.Normal;
        }

        /// <summary>
        /// Uses the first two comma-separated parts and ignores any extras: "10,20,5" gives (10,
        /// 20). A single part, null or non-numeric text is caught and gives a default Point.
        /// </summary>
        private static Common.Point StringToPoint(string s)
        {
            try
            {
                var ss = s.Split(',');
                return new Common.Point(double.Parse(ss[0]), double.Parse(ss[1]));
            }
            catch
            {
                return new Common.Point();
            }
        }

        /// <summary>
        /// A bad element becomes a default point instead of failing the whole array. An empty array
        /// comes back only when ToStringArray itself throws.
        /// </summary>
        private Common.Point[] StringToPointArray(string s)
        {
            try
            {
                var strings = _dynamicDataProvider.ToStringArray(s);
                var pointArray = new Common.Point[strings.Length];
                for (int i = 0; i < strings.Length; i++)
                {
                    pointArray[i] = StringToPoint(strings[i]);
                }
                return pointArray;
            }
            catch
            {
                return new Common.Point[0];
            }
        }

        /// <summary>
        /// Needs at least four numeric parts, passed in order to the Rect constructor; fewer parts
        /// or bad numbers give a default Rect.
        /// </summary>
        private static Common.Rect StringToRect(string s)
        {
            try
            {
                var ss = s.Split(',');
                return new Common.Rect(double.Parse(ss[0]), double.Parse(ss[1]), double.Parse(ss[2]), double.Parse(ss[3]));
            }
            catch
            {
                return new Common.Rect();
            }
        }

        /// <summary>
        /// Three parts use the three-value constructor. Four or more use the four-value one and
        /// ignore the rest. "1,2" fails on the missing third part and gives a default Color.
        /// </summary>
        private static Common.Color StringToColor(string s)
        {
            try
            {
                var ss = s.Split(',');
                return ss.Length < 4
                    ? new Common.Color(int.Parse(ss[0]), int.Parse(ss[1]), int.Parse(ss[2]))
                    : new Common.Color(int.Parse(ss[0]), int.Parse(ss[1]), int.Parse(ss[2]), int.Parse(ss[3]));
            }
            catch
            {
                return new Common.Color();
            }
        }
    }    
}
