/*
 * Turns JSON strings into drag-and-drop component, target and option data through the injected
 * dynamic data provider. Create parses one JSON object into a dictionary, converts each named
 * entry to a typed value, and maps its single target and option entries through the same private
 * POCO-to-data mappers that the list methods use. CreateTargetsData and CreateOptionsData load a
 * JSON array of POCOs and map each element in array order. The mappers copy fields one to one,
 * with no defaults or checks, so any value missing from the JSON stays at whatever the POCO holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Framework.Components.CommonData;
using QuaviTix;
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Framework;

namespace Assets.Source.Framework.Components.Factory.DragAndDropComponent
{
    public class DragAndDropComponentDataFactory : IDragAndDropComponentDataFactory
    {
        /// <summary>
        /// The only state of the factory; it is set once in the constructor and shared read-only by
        /// every method.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public DragAndDropComponentDataFactory(IDynamicDataProvider dynamicDataProvider)
        {
            // Rejecting null here makes a missing provider fail at construction rather than with a
            // NullReferenceException on the first Create call.
            if (dynamicDataProvider == null)
            {
                throw new ArgumentNullException("dynamicDataProvider");
            }

            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Creates a drag and drop component data from a json string. Note that the json must take into account 
        /// that all data has to be string quoted, as this is a dynamic object. You must add quotes around everything.
        /// </summary>
        /// <param name="json">The json to be parsed.</param>
        /// <returns>A drag and drop component data object.</returns>
        public IDragAndDropComponentData Create(string json)
        {
            // The entries below are read with the dictionary indexer, so a missing location,
            // dragAndDropComponentOptionsData, textFormattingData, additionalTextFormattingData,
            // targetOptions or optionOptions key throws KeyNotFoundException; only
            // targetTextFormattingData is optional.
            Dictionary<string, object> jsonObject = _dynamicDataProvider.ToDictionary(json);

            Point location = _dynamicDataProvider.GetFromJson<Point>(jsonObject["location"]);
            var componentOptionsData = _dynamicDataProvider.GetFromJson<DragAndDropComponentOptionsData>(jsonObject["dragAndDropComponentOptionsData"]);
            var textFormattingData = _dynamicDataProvider.GetFromJson<TextFormattingData>(jsonObject["textFormattingData"]);
            var additionalTextFormattingData = _dynamicDataProvider.GetFromJson<TextFormattingData>(jsonObject["additionalTextFormattingData"]);

            // Targets fall back to the main text formatting, so JSON without a
            // targetTextFormattingData key gets targets formatted like the rest of the component;
            // the key overrides this only when present.
            var targetTextFormattingData = textFormattingData;
            if (jsonObject.ContainsKey("targetTextFormattingData"))
            {
                targetTextFormattingData = _dynamicDataProvider.GetFromJson<TextFormattingData>(jsonObject["targetTextFormattingData"]);
            }

            // Unlike the four entries above, targetOptions and optionOptions are turned into
            // strings with ToString before GetFromJson parses them. Each holds one POCO rather
            // than an array, giving the component a single target template and a single option
            // template.
            IDragAndDropTargetData targets = CreateTargetsDataItem(_dynamicDataProvider.GetFromJson<DragAndDropTargetPOCO>(jsonObject["targetOptions"].ToString()));

            IDragAndDropOptionData options = CreateOptionsDataItem(_dynamicDataProvider.GetFromJson<DragAndDropOptionPOCO>(jsonObject["optionOptions"].ToString()));

            return new DragAndDropComponentData()
            {
                TextFormattingData = textFormattingData,
                AdditionalTextFormattingData = additionalTextFormattingData,
                TargetTextFormattingData = targetTextFormattingData,
                ComponentOptionsData = componentOptionsData,
                Location = location,
                TargetOptions = targets,
                OptionOptions = options,
            };
        }

        /// <summary>
        /// Creates a list of drag and drop target data from a json string.
        /// </summary>
        /// <param name="json">The json to be parsed.</param>
        /// <returns>A list of drag and drop target data objects.</returns>
        public List<IDragAndDropTargetData> CreateTargetsData(string json)
        {
            // Elements are appended in the order they appear in the JSON array, so an array of
            // three targets gives a list whose index 0 is the first JSON element; an empty array
            // gives an empty list.
            var targets = new List<IDragAndDropTargetData>();
            List<DragAndDropTargetPOCO> targetsList =
                _dynamicDataProvider.LoadJson<List<DragAndDropTargetPOCO>>(json);

            // A null element in the loaded list reaches CreateTargetsDataItem, which reads its
            // properties and throws a NullReferenceException.
            foreach (DragAndDropTargetPOCO targetPoco in targetsList)
            {
                targets.Add(CreateTargetsDataItem(targetPoco));
            }
            return targets.ToList();
        }

        /// <summary>
        /// Creates a list of drag and drop option data from a json string.
        /// </summary>
        /// <param name="json">The json to be parsed.</param>
        /// <returns>A list of drag and drop option data objects.</returns>
        public List<IDragAndDropOptionData> CreateOptionsData(string json)
        {
            // Works like CreateTargetsData but for options: one data item per array element, in
            // array order.
            var options = new List<IDragAndDropOptionData>();

            List<DragAndDropOptionPOCO> optionsList =
                _dynamicDataProvider.LoadJson<List<DragAndDropOptionPOCO>>(json);

            foreach (DragAndDropOptionPOCO optionPoco in optionsList)
            {
                options.Add(CreateOptionsDataItem(optionPoco));
            }
            return options.ToList();
        }

        /// <summary>
        /// Converts a DragAndDropOptionPOCO to a DragAndDropOptionData.
        /// </summary>
        /// <param name="optionPoco">The POCO to convert.</param>
        /// <returns>The converted data object.</returns>
        private IDragAndDropOptionData CreateOptionsDataItem(DragAndDropOptionPOCO optionPoco)
        {
            // Copies every option field straight across. TargetID is what ties an option to a
            // target by that target's ID; unlike the target mapper, this one has no
            // DroppedOptionLocation to copy.
            return new DragAndDropOptionData
                            {
                                ID = optionPoco.ID,
                                AdditionalText = optionPoco.AdditionalText,
                                AudioName = optionPoco.AudioName,
                                AdditionalAudio = optionPoco.AdditionalAudio,
                                AudioType = optionPoco.AudioType,
                                SkillName = optionPoco.SkillName,
                                SpriteName = optionPoco.SpriteName,
                                HighlightSpriteName = optionPoco.HighlightSpriteName,
                                SpriteType = optionPoco.SpriteType,
                                Text = optionPoco.Text,
                                TextFormattingData = optionPoco.TextFormattingData,
                                AdditionalTextFormattingData = optionPoco.AdditionalTextFormattingData,
                                TargetID = optionPoco.TargetID,
                                StartLocation = optionPoco.StartLocation,
                                LayoutVertically = optionPoco.LayoutVertically,
                                SpriteSize = optionPoco.SpriteSize,
                                BackgroundSpriteName = optionPoco.BackgroundSpriteName,
                                BackgroundHighlightSpriteName =  optionPoco.BackgroundHighlightSpriteName,
                                LayoutBufferSize = optionPoco.LayoutBufferSize,
                                CenterInBackgroundSprite = optionPoco.CenterInBackgroundSprite,
                            };
        }

        /// <summary>
        /// Converts a DragAndDropTargetPOCO to a DragAndDropTargetData.
        /// </summary>
        /// <param name="targetPoco">The POCO to convert.</param>
        /// <returns>The converted data object.</returns>
        private IDragAndDropTargetData CreateTargetsDataItem(DragAndDropTargetPOCO targetPoco)
        {
            // Copies every target field straight across. It carries DroppedOptionLocation, which
            // options lack, and has no TargetID, because a target is identified by its own ID.
            return new DragAndDropTargetData
                            {
                                ID = targetPoco.ID,
                                AdditionalText = targetPoco.AdditionalText,
                                AudioName = targetPoco.AudioName,
                                AdditionalAudio = targetPoco.AdditionalAudio,
                                AudioType = targetPoco.AudioType,
                                SkillName = targetPoco.SkillName,
                                SpriteName = targetPoco.SpriteName,
                                HighlightSpriteName = targetPoco.HighlightSpriteName,
                                SpriteType = targetPoco.SpriteType,
                                Text = targetPoco.Text,
                                TextFormattingData = targetPoco.TextFormattingData,
                                AdditionalTextFormattingData = targetPoco.AdditionalTextFormattingData,
                                LayoutVertically = targetPoco.LayoutVertically,
                                SpriteSize = targetPoco.SpriteSize,
                                BackgroundSpriteName = targetPoco.BackgroundSpriteName,
                                BackgroundHighlightSpriteName = targetPoco.BackgroundHighlightSpriteName,
                                StartLocation = targetPoco.StartLocation,
                                LayoutBufferSize = targetPoco.LayoutBufferSize,
                                CenterInBackgroundSprite = targetPoco.CenterInBackgroundSprite,
                                DroppedOptionLocation = targetPoco.DroppedOptionLocation
                            };
        }
    }
}
