/*
 * Builds the slingshot template's data objects from JSON supplied by an injected dynamic data
 * provider. GetDatasetData walks a dataset's QuestionInfos, groups consecutive infos into
 * questions by their QuestionNum and turns each Target or Distractor info into a numbered target.
 * GetActivityData reads generic settings from the top level of the activity JSON, then points its
 * shared deserializer at the nested slingshotComponent dictionary for the slingshot settings, and
 * finally attaches the common template data. The three data classes at the end are the output of
 * the dataset path, and each creates its list in its constructor so callers can add to it straight
 * away.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoVel.MovingClickableObjectTemplate;
using ValneRex.Framework;
using QuaviTix;

namespace SelvoVel.SlingshotTemplate
{
    public class SlingshotDataProvider
    {
        /// <summary>
        /// Source of both the dataset JSON and the activity JSON, and also handed to the common
        /// data provider and the deserializer built in the constructor.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly CommonTemplateActivityDataProvider _commonTemplateActivityDataProvider;
        /// <summary>
        /// Reads keys from whatever dictionary was last assigned to its JsonDictionary, so each
        /// read in GetActivityData depends on the assignment that comes before it.
        /// </summary>
        private readonly DataDeserializer _parse;
        /// <summary>
        /// Optional; when it is null, warnings about unknown item ids and descriptions are dropped.
        /// </summary>
        public ILogger Logger { get; set; }

        public SlingshotDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _commonTemplateActivityDataProvider = new CommonTemplateActivityDataProvider(_dynamicDataProvider);
            _parse = new DataDeserializer(dynamicDataProvider);
        }

        /// <summary>
        /// Returns an empty question list when the dataset has no QuestionInfos. Infos without
        /// QuestionItems are skipped without starting or ending a question.
        /// </summary>
        public SlingshotDatasetData GetDatasetData(int dataset)
        {
            var json = _dynamicDataProvider.GetDatasetJson(dataset);
            var datasetData = new SlingshotDatasetData { Dataset = dataset };

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(json["QuestionInfos"]);
            if (questionInfos == null) return datasetData;

            // Starting at -1 means the first info without a "QuestionNum" entry opens the first
            // question, which is created and added to the list when that info is read.
            var itemId = -1;
            // Kept across infos, so an info with no ItemID entry has its text, audio and graphic
            // handled as the kind of an earlier info.
            var itemKind = "";
            SlingshotQuestionData question = null;

            foreach (var questionInfo in questionInfos)
            {
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                if (questionItems == null)
                    continue;

                // A QuestionNum text that is not an integer makes int.Parse throw, and the whole
                // call fails.
                var questionIdEntry = questionItems.FirstOrDefault(d => d.ContainsKey("Description") && d["Description"].ToString() == "QuestionNum");
                var questionId = questionIdEntry != null
                    ? int.Parse(questionIdEntry["Text"].ToString())
                    : itemId;
                // Only a change of number starts a new question, so infos numbered 1, 1, 2, 1 give
                // three questions, with the last 1 kept apart from the first.
                if (question == null || questionId != itemId)
                {
                    question = new SlingshotQuestionData();
                    datasetData.QuestionData.Add(question);
                    itemId = questionId;
                }

                // A fresh target is made for each info, but it joins the question only when this
                // info's ItemID is Target or Distractor.
                var target = new SlingshotTargetData();
                foreach (var item in questionItems)
                {
                    var description = item["Description"].ToString();
                    var text = item["Text"].ToString();

                    switch (description)
                    {
                        case "Skill":
                            // When several infos of one question carry a Skill entry, the last one
                            // read wins.
                            question.SkillName = text;
                            break;
                        // Within an info, ItemID has to come before ItemText, AudioName and
                        // GraphicName, since those are routed by the kind last seen.
                        case "ItemID":
                            itemKind = text;
                            switch (itemKind)
                            {
                                case "Target":
                                    target.IsCorrect = true;
                                    // Responses are 1-based positions in the question's list: a
                                    // Target read first gets 1 and a Distractor after it gets 2,
                                    // whichever one is correct.
                                    target.Response = (short)(question.TargetData.Count + 1);
                                    // The target is added by reference, so text, audio and graphic
                                    // set by later items of this info still reach the listed
                                    // object.
                                    question.TargetData.Add(target);
                                    break;
                                case "Distractor":
                                    target.IsCorrect = false;
                                    target.Response = (short)(question.TargetData.Count + 1);
                                    question.TargetData.Add(target);
                                    break;
                                case "Question":
                                    break;
                                // An unknown kind leaves the target unadded, and later text, audio
                                // and graphic items of this info match no case and are ignored.
                                default:
                                    if (Logger != null)
                                        Logger.WarnFormat("Unknown item id type in data provider: {0}", itemKind);
                                    break;
                            }
                            break;
                        case "ItemText":
                            switch (itemKind)
                            {
                                case "Question":
                                    question.QuestionText = text;
                                    break;
                                case "Target":
                                case "Distractor":
                                    target.Text = text;
                                    break;
                            }
                            break;
                        case "AudioName":
                            switch (itemKind)
                            {
                                case "Question":
                                    question.QuestionAudioName = text;
                                    break;
                                case "Target":
                                case "Distractor":
                                    target.AudioName = text;
                                    break;
                            }
                            break;
                        case "GraphicName":
                            switch (itemKind)
                            {
                                case "Question":
                                    question.QuestionGraphicName = text;
                                    break;
                                case "Target":
                                case "Distractor":
                                    target.GraphicName = text;
                                    break;
                            }
                            break;
                        // This entry was already used above to pick the question, so nothing more
                        // is read from it here.
                        case "QuestionNum":
                            // already found
                            break;
                        default:
                            if (Logger != null)
                                Logger.WarnFormat("Unknown question type in data provider: {0}", description);
                            break;
                    }
                }
            }

            return datasetData;
        }

        /// <summary>
        /// Throws before reading any setting if the component is missing. Otherwise the second
        /// argument of each GetValueOrDefault is the default passed for that key.
        /// </summary>
        public SlingshotActivityData GetActivityData()
        {
            var activityData = new SlingshotActivityData();

            var json = _dynamicDataProvider.GetActivityDataJson();

            // Slingshot Component specific
            if (!json.ContainsKey("slingshotComponent"))
            {
                throw new KeyNotFoundException("Supplied JSON does not contain the required component: slingshotComponent");
            }

            // Slingshot Component Generics
            _parse.JsonDictionary = json;
            activityData.SkinNames = _parse.GetValueOrDefault("skinNames", default(string[]));
            activityData.DecorationGraphicData = _parse.GetValueOrDefault("decorationGraphics", default(GraphicData[]));
            activityData.MaxIncorrects = _parse.GetValueOrDefault("maxIncorrects", default(int));
            activityData.RandomizeTargets = _parse.GetValueOrDefault("randomizeTargets", default(bool));
            activityData.BackgroundName = _parse.GetValueOrDefault("backgroundName", "background");
            activityData.HighlightSuffix = _parse.GetValueOrDefault("highlightSuffix", default(string));


            // Slingshot Component Specifics

            
            var slingshotJson = json["slingshotComponent"];

            // From here on the deserializer reads only the component dictionary, so a generic key
            // placed only inside the component, or a slingshot key placed only at the top level,
            // is not found by these reads.
            json = _dynamicDataProvider.ToDictionary(slingshotJson);
            _parse.JsonDictionary = json;

            // Background/Release
            activityData.SlingshotBackName = _parse.GetValueOrDefault("slingshotBackName", default(string));
            activityData.SlingshotReleaseName = _parse.GetValueOrDefault("slingshotReleaseName", default(string));
            activityData.SlingshotLocation = _parse.GetValueOrDefault("slingshotLocation", default(Point));

            // Projectile
            activityData.ProjectileStartLoc = _parse.GetValueOrDefault("projectileStartLoc", default(Point));
            activityData.ProjectileShrink = _parse.GetValueOrDefault("projectileShrink", default(double));
            activityData.ProjectileGrow = _parse.GetValueOrDefault("projectileGrow", default(double));
            activityData.PullDistance = _parse.GetValueOrDefault("pullDistance", default(int));
            activityData.PullTime = _parse.GetValueOrDefault("pullTime", default(int));
            activityData.ReleaseDelayTime = _parse.GetValueOrDefault("releaseDelayTime", default(int));
            activityData.AirTime = _parse.GetValueOrDefault("airTime", default(int));
            activityData.ProjectileFalls = _parse.GetValueOrDefault("projectileFalls", default(bool));
            activityData.ProjectileDisappears = _parse.GetValueOrDefault("projectileDisappears", default(bool));
            activityData.FallTime = _parse.GetValueOrDefault("fallTime", default(int));


            // Target(s)
            activityData.TracerShrink = _parse.GetValueOrDefault("tracerShrink", default(double));
            activityData.AimArea = _parse.GetValueOrDefault("aimArea", default(Rect));
            activityData.TracerNum = _parse.GetValueOrDefault("tracerNum", default(int));
            activityData.TracerStartOffset = _parse.GetValueOrDefault("tracerStartOffset", default(Point));

            // WordBoxes
            activityData.TargetLocs = _parse.GetValueOrDefault("targetLocs", default(Point[]));
            activityData.BeforeHitSprites = _parse.GetValueOrDefault("beforeHitSprites", default(string[]));
            activityData.AfterHitSprites = _parse.GetValueOrDefault("afterHitSprites", default(string[]));
            activityData.AnimatedHit = _parse.GetValueOrDefault("animatedHit", default(bool));
            activityData.WordBoxSprites = _parse.GetValueOrDefault("wordBoxSprites", default(string[]));
            activityData.ProjectileSprite = _parse.GetValueOrDefault("projectileSprite", default(string));
            activityData.TracerSprite = _parse.GetValueOrDefault("tracerSprite", default(string));
            activityData.IconOffset = _parse.GetValueOrDefault("iconOffset", default(Point));
            activityData.WordBoxOffset = _parse.GetValueOrDefault("wordBoxOffset", default(Point));
            activityData.TextOffset = _parse.GetValueOrDefault("textOffset", default(Point));
            // A value of -1 marks an absent textWidth, kept apart from an explicit 0.
            activityData.TextWidth = _parse.GetValueOrDefault("textWidth", -1d);


            // Hit / Miss
            activityData.HitPoint = _parse.GetValueOrDefault("hitPoint", default(Point));
            activityData.MissPoints = _parse.GetValueOrDefault("missPoints", default(Point[]));

            // Question
            activityData.QuestionFontSize = _parse.GetValueOrDefault("questionFontSize", 24);
            activityData.QuestionColor = _parse.GetValueOrDefault("questionColor", default(Color));
            activityData.QuestionLocation = _parse.GetValueOrDefault("questionLocation", default(Point));
            activityData.QuestionWidth = _parse.GetValueOrDefault("questionWidth", default(double));
            activityData.QuestionGraphicLocation = _parse.GetValueOrDefault("questionGraphicLocation", default(Point));

            // Replaces the empty object created by the SlingshotActivityData constructor.
            activityData.CommonTemplateActivityData = _commonTemplateActivityDataProvider.GetCommonTemplateActivityData();

            return activityData;
        }
    }

    /// <summary>
    /// One dataset's questions, in the order GetDatasetData met their QuestionInfos.
    /// </summary>
    public class SlingshotDatasetData
    {
        /// <summary>
        /// The dataset number that was passed to GetDatasetData.
        /// </summary>
        public int Dataset;

        public List<SlingshotQuestionData> QuestionData;

        public SlingshotDatasetData()
        {
            QuestionData = new List<SlingshotQuestionData>();
        }
    }

    /// <summary>
    /// Each question field stays null when its item is absent from the data.
    /// </summary>
    public class SlingshotQuestionData
    {
        public string QuestionText;
        public string QuestionAudioName;
        public string QuestionGraphicName;
        public string SkillName;

        public List<SlingshotTargetData> TargetData;

        public SlingshotQuestionData()
        {
            TargetData = new List<SlingshotTargetData>();
        }
    }

    public class SlingshotTargetData
    {
        public string AudioName;
        public string Text;
        public string GraphicName;
        public bool IsCorrect;
        /// <summary>
        /// The 1-based position of this target in its question's TargetData, set at the moment it
        /// is added.
        /// </summary>
        public short Response;

    }
}
