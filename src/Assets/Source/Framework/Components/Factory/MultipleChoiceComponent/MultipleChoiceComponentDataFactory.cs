/*
 * Turns JSON text into the data objects a multiple-choice component is built from, using the
 * injected IDynamicDataProvider for all parsing. Create walks a nested layout of dictionaries: the
 * component object, then its "textFormatting" section, then "question" and "answer", each holding
 * "text" and "additionalText". It yields one MultipleChoiceComponentData. CreateQuestionData and
 * CreateAnswerData each deserialize to intermediate POCO types and copy them field by field into
 * the item data types the component consumes. The class keeps no state besides the provider, so
 * calls can come in any order.
 */
using System;
using System.Collections.Generic;
using Assets.Source.Framework.Components.CommonData;
using QuaviTix;
using ValneRex.Components.CommonData;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Components.MultipleChoiceComponent;
using ValneRex.Framework;

namespace Assets.Source.Framework.Components.Factory.MultipleChoiceComponent
{
    public class MultipleChoiceComponentDataFactory : IMultipleChoiceComponentDataFactory
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        /// <summary>
        /// The provider is checked once here, so the methods below can use it without checking.
        /// </summary>
        public MultipleChoiceComponentDataFactory(IDynamicDataProvider dynamicDataProvider)
        {
            if (dynamicDataProvider == null)
                throw new ArgumentNullException("dynamicDataProvider");

            _dynamicDataProvider = dynamicDataProvider;
        }

        public IMultipleChoiceComponentData Create(string json)
        {
            // Only "size" is tested with ContainsKey further down. "textFormatting", "location"
            // and "multipleChoiceComponentOptionsData" are read by indexer, so the JSON must
            // always contain them.
            var assessmentComponentData = _dynamicDataProvider.ToDictionary(json);
            // Each level is turned into a dictionary again from the value taken from its parent,
            // so the nested text formatting is reached as component → textFormatting →
            // question/answer → text/additionalText.
            var textFormattingData = _dynamicDataProvider.ToDictionary(assessmentComponentData["textFormatting"]);
            var questionData = _dynamicDataProvider.ToDictionary(textFormattingData["question"]);
            var answerData = _dynamicDataProvider.ToDictionary(textFormattingData["answer"]);

            // Four TextFormattingData values are built: question text, question additional text,
            // answer text and answer additional text. Location and the options object are
            // deserialized into concrete types.
            var multipleChoiceComponentData = new MultipleChoiceComponentData
            {
                QuestionTextFormatting = _dynamicDataProvider.GetFromJson<TextFormattingData>(questionData["text"]),
                QuestionAdditionalTextFormatting = _dynamicDataProvider.GetFromJson<TextFormattingData>(questionData["additionalText"]),
                AnswerTextFormatting = _dynamicDataProvider.GetFromJson<TextFormattingData>(answerData["text"]),
                AnswerAdditionalTextFormatting = _dynamicDataProvider.GetFromJson<TextFormattingData>(answerData["additionalText"]),
                Location = _dynamicDataProvider.GetFromJson<Point>(assessmentComponentData["location"]),
                ComponentOptionsData = _dynamicDataProvider.GetFromJson<MultipleChoiceComponentComponentOptionsData>(assessmentComponentData["multipleChoiceComponentOptionsData"])
            };

            // Size is optional. When the key is missing the property is never assigned, so it
            // keeps whatever default MultipleChoiceComponentData gives it.
            if (assessmentComponentData.ContainsKey("size"))
            {
                multipleChoiceComponentData.Size = _dynamicDataProvider.GetFromJson<Point>(assessmentComponentData["size"]);
            }

            return multipleChoiceComponentData;
        }

        /// <summary>
        /// The POCO is copied member by member into QuestionItemData. A field added to
        /// AssessmentItemQuestionPOCO is dropped unless a matching line is added to this
        /// initializer.
        /// </summary>
        public IQuestionData CreateQuestionData(string json)
        {
            AssessmentItemQuestionPOCO assessmentItemQuestionPoco = _dynamicDataProvider.GetFromJson<AssessmentItemQuestionPOCO>(json);

            return new QuestionItemData
            {
                ID = assessmentItemQuestionPoco.ID,
                AdditionalText = assessmentItemQuestionPoco.AdditionalText,
                AudioName = assessmentItemQuestionPoco.AudioName,
                AdditionalAudio = assessmentItemQuestionPoco.AdditionalAudio,
                AudioType = assessmentItemQuestionPoco.AudioType,
                SkillName = assessmentItemQuestionPoco.SkillName,
                SpriteName = assessmentItemQuestionPoco.SpriteName,
                HighlightSpriteName = assessmentItemQuestionPoco.HighlightSpriteName,
                SpriteType = assessmentItemQuestionPoco.SpriteType,
                Text = assessmentItemQuestionPoco.Text,
                TextFormattingData = assessmentItemQuestionPoco.TextFormattingData,
                AdditionalTextFormattingData = assessmentItemQuestionPoco.AdditionalTextFormattingData,
                LayoutVertically = assessmentItemQuestionPoco.LayoutVertically,
                SpriteSize = assessmentItemQuestionPoco.SpriteSize,
                BackgroundSpriteName = assessmentItemQuestionPoco.BackgroundSpriteName,
                BackgroundHighlightSpriteName = assessmentItemQuestionPoco.BackgroundHighlightSpriteName,
                CenterInBackgroundSprite = assessmentItemQuestionPoco.CenterInBackgroundSprite,
                LayoutBufferSize = assessmentItemQuestionPoco.LayoutBufferSize
            };
        }

        /// <summary>
        /// Expects a JSON array. Each element becomes one AnswerItemData in the same order, so an
        /// empty array gives an empty list.
        /// </summary>
        public List<IAnswerData> CreateAnswerData(string json)
        {
            List<AssessmentItemAnswerPOCO> assessmentItemAnswerPocos =
                _dynamicDataProvider.GetFromJson<List<AssessmentItemAnswerPOCO>>(json);

            List<IAnswerData> answerDatas = new List<IAnswerData>();

            foreach (AssessmentItemAnswerPOCO answerPoco in assessmentItemAnswerPocos)
            {
                // Matches the question mapping plus IsCorrect, which only answers carry. The same
                // rule applies: new POCO fields need a line here.
                IAnswerData answerData = new AnswerItemData()
                {
                    ID = answerPoco.ID,
                    AdditionalText = answerPoco.AdditionalText,
                    AudioName = answerPoco.AudioName,
                    AdditionalAudio = answerPoco.AdditionalAudio,
                    AudioType = answerPoco.AudioType,
                    SkillName = answerPoco.SkillName,
                    SpriteName = answerPoco.SpriteName,
                    HighlightSpriteName = answerPoco.HighlightSpriteName,
                    SpriteType = answerPoco.SpriteType,
                    Text = answerPoco.Text,
                    TextFormattingData = answerPoco.TextFormattingData,
                    AdditionalTextFormattingData = answerPoco.AdditionalTextFormattingData,
                    IsCorrect = answerPoco.IsCorrect,
                    LayoutVertically = answerPoco.LayoutVertically,
                    SpriteSize = answerPoco.SpriteSize,
                    BackgroundSpriteName = answerPoco.BackgroundSpriteName,
                    BackgroundHighlightSpriteName = answerPoco.BackgroundHighlightSpriteName,
                    CenterInBackgroundSprite = answerPoco.CenterInBackgroundSprite,
                    LayoutBufferSize = answerPoco.LayoutBufferSize
                };

                answerDatas.Add(answerData);    
            }
            
            return answerDatas;
        }
    }
}
