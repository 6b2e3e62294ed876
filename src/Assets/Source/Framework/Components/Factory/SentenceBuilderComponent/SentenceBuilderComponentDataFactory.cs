/*
 * Turns JSON text into the data objects the sentence builder needs. Create reads one component's
 * layout, formatting and options through IDynamicDataProvider. CreateSegmentData loads a list of
 * segment records and converts each one into interface-typed data. It uses the private helpers for
 * blanks, option groups with their options, and branching entries. The helpers only copy fields
 * from the loaded records into new data objects. Each call creates new lists, and no state is kept
 * between calls beyond the provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Framework.Components.CommonData;
using Assets.Source.Framework.Components.Implementation.SentenceBuilderComponent;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Primitives;

namespace Assets.Source.Framework.Components.Factory.SentenceBuilderComponent
{
    public class SentenceBuilderComponentDataFactory : ISentenceBuilderComponentDataFactory
    {
        /// <summary>
        /// This is the only dependency. All parsing and loading in both public methods goes through
        /// it.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SentenceBuilderComponentDataFactory(IDynamicDataProvider dynamicDataProvider)
        {
            // The provider is checked at construction, so later calls can use it without a null
            // check.
            if (dynamicDataProvider == null)
            {
                throw new ArgumentNullException("dynamicDataProvider");
            }

            _dynamicDataProvider = dynamicDataProvider;
        }

        public ISentenceBuilderComponentData Create(string json)
        {
            // The JSON is parsed once into a keyed map. The five reads below each index this map
            // by key, and each value is then converted to a typed object.
            var dynamic = _dynamicDataProvider.ToDictionary(json);

            // Location and size are both read as Point values, from the "location" and "size"
            // keys.
            var point = _dynamicDataProvider.GetFromJson<Point>(dynamic["location"]);
            var size = _dynamicDataProvider.GetFromJson<Point>(dynamic["size"]);

            var textFormattingData = _dynamicDataProvider.GetFromJson<TextFormattingData>(dynamic["textFormattingData"]);
            var additionalTextFormattingData = _dynamicDataProvider.GetFromJson<TextFormattingData>(dynamic["additionalTextFormattingData"]);
            var optionsData = _dynamicDataProvider.GetFromJson<SentenceBuilderComponentOptionsData>(dynamic["sentenceBuilderComponentOptionsData"]);
            // The sentence data is built here instead of being read from JSON. Its Text is fixed
            // to ".", and it reuses the same two formatting values read above.
            var sentenceData = new SentenceBuilderSentenceData {Text = ".", AdditionalTextFormattingData = additionalTextFormattingData, TextFormattingData = textFormattingData};
            
            // All six properties are set from the values read or built above. The options object
            // is stored through the IAssessmentComponentOptionsData-typed property.
            return new SentenceBuilderComponentData {TextFormattingData = textFormattingData, AdditionalTextFormattingData = additionalTextFormattingData, ComponentOptionsData = optionsData, SentenceBuilderSentenceData = sentenceData, Location = point, Size = size};
        }

        public List<ISentenceBuilderSegmentData> CreateSegmentData(string json)
        {
            var sentenceSegments = new List<ISentenceBuilderSegmentData>();

            // The whole JSON text is loaded as a list of segment records. Segment order in the
            // result follows the order of this list.
            var sentenceSegmentsPocos = _dynamicDataProvider.LoadJson<List<SentenceBuilderSegmentPOCO>>(json);

            foreach (var sentenceSegmentPoco in sentenceSegmentsPocos)
            {
                // Blanks and OptionGroups are iterated directly by the helpers, so each record
                // must carry both lists. A missing list makes the foreach throw.
                var blanks = GetBlanks(sentenceSegmentPoco.Blanks);
                var groups = GetOptionGroups(sentenceSegmentPoco.OptionGroups);
                // Unlike blanks and option groups, branching data may be absent. In that case the
                // segment's BranchingData stays null instead of becoming an empty list.
                var branchingData = sentenceSegmentPoco.BranchingData != null ? GetBranchingData(sentenceSegmentPoco.BranchingData) : null;

                sentenceSegments.Add(new SentenceBuilderSegmentData
                {
                    SharedOptions = sentenceSegmentPoco.SharedOptions,
                    Blanks = blanks,
                    OptionGroups = groups,
                    BranchingData = branchingData
                });
            }

            return sentenceSegments;
        }

        /// <summary>
        /// Keeps the input order. The BlankIds list and Location are passed through as they are,
        /// and only the options are converted by GetOptions.
        /// </summary>
        private List<ISentenceBuilderOptionGroupData> GetOptionGroups(List<SentenceBuilderOptionGroupPOCO> optionGroups)
        {
            var groups = new List<ISentenceBuilderOptionGroupData>();

            foreach (var optionGroupData in optionGroups)
            {
                // Each group gets its own new list of option data. An empty Options list yields an
                // empty list, while a null one throws in GetOptions.
                groups.Add(new SentenceBuilderOptionGroupData {Options = GetOptions(optionGroupData.Options), Id = optionGroupData.Id, BlankIds = optionGroupData.BlankIds, Location = optionGroupData.Location});
            }

            return groups;
        }

        /// <summary>
        /// Produces one branching entry per record, in the same order, copying the three ids
        /// unchanged. An empty input gives an empty list.
        /// </summary>
        private List<ISentenceBuilderBranchingData> GetBranchingData(List<SentenceBuilderBranchingPOCO> branchingData)
        {
            var branches = new List<ISentenceBuilderBranchingData>();

            foreach (var branchingPoco in branchingData)
            {
                branches.Add(new SentenceBuilderBranchingData
                {
                    BlankId = branchingPoco.BlankId,
                    NewOptionGroupId = branchingPoco.NewOptionGroupId,
                    SelectedOptionId = branchingPoco.SelectedOptionId
                });

            }

            return branches;
        }

        /// <summary>
        /// The record's Id is copied into the ID property. The text and audio before and after each
        /// blank are copied unchanged.
        /// </summary>
        private List<ISentenceBuilderBlankData> GetBlanks(List<SentenceBuilderBlankPOCO> blanks)
        {
            var blankData = new List<ISentenceBuilderBlankData>();

            foreach (var blank in blanks)
            {
                blankData.Add(new SentenceBuilderBlankData
                {
                    ID = blank.Id,
                    AfterBlank = blank.AfterBlank,
                    BeforeBlank = blank.BeforeBlank,
                    AfterAudio = blank.AfterAudio,
                    BeforeAudio = blank.BeforeAudio
                });
            }

            return blankData;
        }

        /// <summary>
        /// Copies every option field one-to-one from the loaded record, including its formatting
        /// data and layout settings. No defaults are filled in and nothing is validated.
        /// </summary>
        private List<ISentenceBuilderOptionData> GetOptions(List<SentenceBuilderOptionPOCO> optionPocos)
        {
            var optionsData = new List<ISentenceBuilderOptionData>();

            foreach (var optionPoco in optionPocos)
            {
                optionsData.Add(new SentenceBuilderOptionData
                {
                    AdditionalText = optionPoco.AdditionalText,
                    AdditionalTextFormattingData = optionPoco.AdditionalTextFormattingData,
                    AudioName = optionPoco.AudioName,
                    AdditionalAudio = optionPoco.AdditionalAudio,
                    AudioType = optionPoco.AudioType,
                    ID = optionPoco.ID,
                    SkillName = optionPoco.SkillName,
                    SpriteName = optionPoco.SpriteName,
                    HighlightSpriteName = optionPoco.HighlightSpriteName,
                    SpriteType = optionPoco.SpriteType,
                    Text = optionPoco.Text,
                    TextFormattingData  = optionPoco.TextFormattingData,
                    TargetID = optionPoco.TargetID,
                    LayoutVertically = optionPoco.LayoutVertically,
                    SpriteSize = optionPoco.SpriteSize,
                    StartLocation = optionPoco.StartLocation,
                    BackgroundSpriteName = optionPoco.BackgroundSpriteName,
                    BackgroundHighlightSpriteName = optionPoco.BackgroundHighlightSpriteName,
                    LayoutBufferSize = optionPoco.LayoutBufferSize,
                    CenterInBackgroundSprite = optionPoco.CenterInBackgroundSprite
                });
            }

            return optionsData;
        }
    }
}
