using Assets.Source.Framework.Components.CommonData;
using Assets.Source.Framework.Components.Implementation.DragAndDropComponent;
using ValneRex.Components.CommonData;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Factory.DragAndDropComponent
{
    /// <summary>
    /// Builds single targets and options. Per-item data is merged over shared default data, and the
    /// item's Download is called before it is handed back.
    /// </summary>
    public class DragAndDropItemFactory : IDragAndDropItemFactory
    {
        private readonly GameObjectBase _gameObject;
        private readonly IMediaSet _mediaSet;
        private readonly IAudioFactory _audioFactory;
        private readonly IRectangleFactory _rectangleFactory;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAnimationFactory _animationFactory;
        private readonly ITextFactory _textFactory;

        /// <summary>
        /// Nothing is checked for null here; the dependencies are stored exactly as given.
        /// </summary>
        public DragAndDropItemFactory(GameObjectBase gameObject, IMediaSet mediaSet, IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory)
        {
            _gameObject = gameObject;
            _mediaSet = mediaSet;
            _audioFactory = audioFactory;
            _rectangleFactory = rectangleFactory;
            _graphicFactory = graphicFactory;
            _animationFactory = animationFactory;
            _textFactory = textFactory;
        }

        /// <summary>
        /// Creates a drag and drop target.
        /// </summary>
        /// <param name="assessmentItemData">This parameter is passed by either the assessment or the default component factory containing data specific to the target.</param>
        /// <param name="optionsData">This parameter is passed by either the assessment or the default component factory containing data specific to the option.</param>
        /// <param name="textFormattingData">The text formatting applied to the target.</param>
        /// <param name="additionalTextFormattingData">The text formatting applied to the additional text of the target. If null, <paramref name="textFormattingData"/> is used for the additional text as well.</param>
        /// <param name="parent">The parent of the object, null by default.</param>
        /// <param name="activityTimerFactory">A factory to create activity timers with.</param>
        /// <returns>The created drag and drop target.</returns>
        public IDragAndDropTarget CreateTarget(IDragAndDropTargetData assessmentItemData, IDragAndDropTargetData optionsData, ITextFormattingData textFormattingData, IActivityTimerFactory activityTimerFactory, ITextFormattingData additionalTextFormattingData = null, ISprite parent = null)
        {
            // Merge rules: ID always comes from the item. Reference fields take the item value
            // when it is non-null, otherwise the default. AudioType, SpriteType, both text
            // formattings, LayoutVertically and StartLocation always come from the defaults.
            // CenterInBackgroundSprite always comes from the item.
            var targetAssessmentItemData = new DragAndDropTargetData
            {
                ID = assessmentItemData.ID,
                AdditionalText = assessmentItemData.AdditionalText ?? optionsData.AdditionalText,
                Text = assessmentItemData.Text ?? optionsData.Text,
                AudioName = assessmentItemData.AudioName ?? optionsData.AudioName,
                AdditionalAudio = assessmentItemData.AdditionalAudio ?? optionsData.AdditionalAudio,
                SpriteName = assessmentItemData.SpriteName ?? optionsData.SpriteName,
                HighlightSpriteName = assessmentItemData.HighlightSpriteName ?? optionsData.HighlightSpriteName,
                SkillName = assessmentItemData.SkillName ?? optionsData.SkillName,
                AudioType = optionsData.AudioType,
                AdditionalTextFormattingData = optionsData.AdditionalTextFormattingData,
                SpriteType = optionsData.SpriteType,
                TextFormattingData = optionsData.TextFormattingData,
                LayoutVertically = optionsData.LayoutVertically,
                BackgroundSpriteName = assessmentItemData.BackgroundSpriteName ?? optionsData.BackgroundSpriteName,
                BackgroundHighlightSpriteName = assessmentItemData.BackgroundHighlightSpriteName ?? optionsData.BackgroundHighlightSpriteName,
                StartLocation = optionsData.StartLocation,
                SpriteSize = assessmentItemData.SpriteSize != QuaviTix.Point.Origin ? assessmentItemData.SpriteSize : optionsData.SpriteSize,
                LayoutBufferSize = assessmentItemData.LayoutBufferSize != 0 ? assessmentItemData.LayoutBufferSize : optionsData.LayoutBufferSize,
                CenterInBackgroundSprite = assessmentItemData.CenterInBackgroundSprite,
                DroppedOptionLocation = assessmentItemData.DroppedOptionLocation != QuaviTix.Point.Origin ? assessmentItemData.DroppedOptionLocation : optionsData.DroppedOptionLocation,
            };

            // The textFormattingData argument is passed separately from the merged
            // TextFormattingData field, so both reach the target.
            var target = new DragAndDropTarget(_gameObject, _mediaSet, _audioFactory, _rectangleFactory, _graphicFactory, _animationFactory, _textFactory, targetAssessmentItemData, textFormattingData, additionalTextFormattingData, activityTimerFactory, parent);
            // Download has already been called on every target this method returns.
            target.Download();

            return target;
        }

        /// <summary>
        /// Creates a drag and drop option.
        /// </summary>
        /// <param name="assessmentItemData">This parameter is passed by either the assessment or the default component factory containing data specific to the option.</param>
        /// <param name="optionsData">This parameter is passed by either the assessment or the default component factory containing data specific to the option.</param>
        /// <param name="textFormattingData">The text formatting applied to the option.</param>
        /// <param name="additionalTextFormattingData">The text formatting applied to the additional text of the option. If null, <paramref name="textFormattingData"/> is used for the additional text as well.</param>
        /// <param name="parent">The parent of the object, null by default.</param>
        /// <param name="activityTimerFactory">A factory to create activity timers with.</param>
        /// <returns>The created drag and drop option.</returns>
        public IDragAndDropOption CreateOption(IDragAndDropOptionData assessmentItemData, IDragAndDropOptionData optionsData, ITextFormattingData textFormattingData, IActivityTimerFactory activityTimerFactory, ITextFormattingData additionalTextFormattingData = null, ISprite parent = null)
        {
            // Same merge as CreateTarget with three differences. LayoutVertically is true if
            // either side sets it. CenterInBackgroundSprite comes from the defaults, not the item.
            // TargetID comes only from the item, so the defaults cannot assign a target.
            var optionAssessmentItemData = new DragAndDropOptionData
            {
                ID = assessmentItemData.ID,
                AdditionalText = assessmentItemData.AdditionalText ?? optionsData.AdditionalText,
                Text = assessmentItemData.Text ?? optionsData.Text,
                AudioName = assessmentItemData.AudioName ?? optionsData.AudioName,
                AdditionalAudio = assessmentItemData.AdditionalAudio ?? optionsData.AdditionalAudio,
                SpriteName = assessmentItemData.SpriteName ?? optionsData.SpriteName,
                HighlightSpriteName = assessmentItemData.HighlightSpriteName ?? optionsData.HighlightSpriteName,
                SkillName = assessmentItemData.SkillName ?? optionsData.SkillName,
                AudioType = optionsData.AudioType,
                AdditionalTextFormattingData = optionsData.AdditionalTextFormattingData,
                SpriteType = optionsData.SpriteType,
                TextFormattingData = optionsData.TextFormattingData,
                LayoutVertically = assessmentItemData.LayoutVertically | optionsData.LayoutVertically,
                BackgroundSpriteName = assessmentItemData.BackgroundSpriteName ?? optionsData.BackgroundSpriteName,
                BackgroundHighlightSpriteName = assessmentItemData.BackgroundHighlightSpriteName ?? optionsData.BackgroundHighlightSpriteName,
                StartLocation = optionsData.StartLocation,
                SpriteSize = assessmentItemData.SpriteSize != QuaviTix.Point.Origin ? assessmentItemData.SpriteSize : optionsData.SpriteSize,
                TargetID = assessmentItemData.TargetID,
                LayoutBufferSize = assessmentItemData.LayoutBufferSize != 0 ? assessmentItemData.LayoutBufferSize : optionsData.LayoutBufferSize,
                CenterInBackgroundSprite = optionsData.CenterInBackgroundSprite
            };

            var option = new DragAndDropOption(_gameObject, _mediaSet, _audioFactory, _rectangleFactory, _graphicFactory, _animationFactory, _textFactory, optionAssessmentItemData, textFormattingData, additionalTextFormattingData, activityTimerFactory, parent);
            // Download has already been called on every option this method returns.
            option.Download();

            return option;
        }
    }
}
