/*
 * Builds a ListenAndFindData object for one dataset out of the dictionaries that the injected
 * dynamic data provider returns from its loaded JSON. Each question block is read in turn, and
 * each of its items is routed by item type. Text values and resource names go into a question
 * record. Coordinates go into a hot spot point, and distractor audio names go into a distractor
 * record. Every question with an item list is added to Answers. Points and distractors are added
 * only when the question had items of that type, so those lists can be shorter than Answers.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Framework;
using QuaviTix.DynamicDataPOCOs;
namespace SelvoVel.ListenAndFind
{
  public partial class ListenAndFindDataProvider
    {
        /// <summary>
        /// Every dataset read goes through this provider. It must already hold JSON when
        /// GetDatasetData runs.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public ListenAndFindDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the JSON into the provider straight after storing it, so GetDatasetData can be
        /// called at once. The other constructor leaves the loading to the caller.
        /// </summary>
        public ListenAndFindDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
          : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public ListenAndFindData GetDatasetData(int dataset)
        {
            // Dictionary indexing here and below throws KeyNotFoundException when a key such as
            // "Dataset" or "QuestionInfos" is absent.
            Dictionary<string, object> datasetData = _dynamicDataProvider.GetDatasetJson(dataset);

            var fillinData = new ListenAndFindData
            {
                Dataset = datasetData["Dataset"] as string
            };
            // Main Questions

            Dictionary<string, object>[] questions = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["QuestionInfos"]);

            // A null question list yields a result with only Dataset set.
            if (questions != null)
                foreach (Dictionary<string, object> questionBlock in questions)
                {
                    var question = new ListenAndFindQuestionData();
                    var distractorHotSpot = new ListenAndFindDistractorData();
                    var hotSpot = new Point();
                    // The question number drives every resource name and the distractor index
                    // below.
                    int questionNumber = Convert.ToInt32(questionBlock["QuestionNumber"]);

                    Dictionary<string, object>[] items = _dynamicDataProvider.ToArrayOfDictionaries(questionBlock["QuestionItems"]);

                    // With no item list, the question is skipped entirely and never reaches
                    // Answers.
                    if (items != null)
                    {
                        // These flags decide whether the point and distractor built for this
                        // question are kept.
                        bool foundHotSpot = false;
                        bool foundDistractor = false;
                        // step through each item of the dictionary 
                        foreach (var item in items)
                        {
                            object uiItemType = item["QuestionItemType"];

                            // Item type codes that match none of the cases are ignored.
                            switch (Convert.ToInt32(uiItemType))
                            {
                                case (int)ListenAndFindDataProvider.MediaItemType.Target:
                                    var targetItem = item;
                                    question.Target = targetItem["Text"] as string;
                                    // Resource names are built from the question number rather
                                    // than read from the data. For question 3 this gives
                                    // "Q3TargetGraphic", "Q3IncorrectTargetAudio" and
                                    // "Q3HotspotLocation".
                                    question.TargetGraphic = "Q" + questionNumber.ToString() + "TargetGraphic";
                                    question.IncorrectItemAudio = "Q" + questionNumber.ToString() + "IncorrectTargetAudio";
                                    question.HilightedHotSpotGraphic = "Q" + questionNumber.ToString() + "HotspotLocation";
                                    // "as string" gives null for a non-string Description, so such
                                    // items match no branch. When several items set the same
                                    // field, the later item wins.
                                    if (targetItem["Description"] as string == "Target Audio")
                                        question.QuestionAudio = "Q" + questionNumber.ToString() + "TargetAudio";
                                    if (targetItem["Description"] as string == "Target Audio2")
                                        question.QuestionAudio2 = "Q" + questionNumber.ToString() + "TargetAudio2";
                                    break;
                                case (int)ListenAndFindDataProvider.MediaItemType.Answer:
                                    var answerItem = item;
                                    if (answerItem["Description"] as string == "CorrectAudio")
                                        question.CorrectAudio = "Q" + questionNumber.ToString() + "CorrectAudio";
                                    break;
                                case (int)ListenAndFindDataProvider.MediaItemType.Distractor:
                                    foundDistractor = true;
                                    var distractorItem = item;
                                    // The distractor stores its zero-based question position, so
                                    // question 3 gives ItemIndex 2. This ties it back to its
                                    // question even though the Distractors list skips questions.
                                    distractorHotSpot.ItemIndex = questionNumber - 1;
                                    if (distractorItem["Description"] as string == "DistractorAudio")
                                        distractorHotSpot.DistractorAudio = "Q" + questionNumber.ToString() + "DistractorAudio";
                                    if (distractorItem["Description"] as string == "DistractorAudio2")
                                        distractorHotSpot.DistractorAudio2 = "Q" + questionNumber.ToString() + "DistractorAudio2";
                                    if (distractorItem["Description"] as string == "Incorrect Hot Spot Audio")
                                        question.IncorrectLocationAudio = "Q" + questionNumber.ToString() + "IncorrectHotSpotAudio";
                                    if (distractorItem["Description"] as string == "Distractor Hilight Audio")
                                        distractorHotSpot.HilightDistractorAudio = "Q" + questionNumber.ToString() + "DistractorHilightAudio";
                                    break;
                                case (int)ListenAndFindDataProvider.MediaItemType.HotSpot:
                                    foundHotSpot = true;
                                    var hotspotItem = item;
                                    // Each hot spot value is parsed from the item's Text field.
                                    // Convert throws FormatException on non-numeric text. A
                                    // coordinate with no matching item keeps whatever value the
                                    // new Point started with.
                                    if (hotspotItem["Description"] as string == "Hot Spot X")
                                        hotSpot.X = Convert.ToInt32(hotspotItem["Text"]);
                                    if (hotspotItem["Description"] as string == "Hot Spot Y")
                                        hotSpot.Y = Convert.ToInt32(hotspotItem["Text"]);
                                    if (hotspotItem["Description"] as string == "Hot Spot R")
                                        question.Radius = Convert.ToInt32(hotspotItem["Text"]);
                                    if (hotspotItem["Description"] as string == "Drop Percentage")
                                        question.DropPercent = Convert.ToDouble(hotspotItem["Text"]);
                                    if (hotspotItem["Description"] as string == "Conversation Count")
                                        question.ConversationCount = Convert.ToInt32(hotspotItem["Text"]);
                                    break;
                            }
                        }
                        // Answers gets one entry per question that has items. HotSpots and
                        // Distractors are appended only when flagged, so their positions need not
                        // match Answers.
                        fillinData.Answers.Add(question);
                        if (foundHotSpot)
                            fillinData.HotSpots.Add(hotSpot);
                        if (foundDistractor)
                            fillinData.Distractors.Add(distractorHotSpot);
                    }
                }
            // The result keeps question order as given in QuestionInfos.
            return fillinData;
        }
    }
}
