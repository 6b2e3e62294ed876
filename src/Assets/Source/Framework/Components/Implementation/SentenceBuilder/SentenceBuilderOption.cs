using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

using Assets.Source.Framework.Components.Implementation.DragAndDropComponent;


namespace Assets.Source.Framework.Components.Implementation.SentenceBuilder
{
    /// <summary>
    /// Drag-and-drop option whose draggability is fixed per instance at construction.
    /// </summary>
    public class SentenceBuilderOption : DragAndDropOption, ISentenceBuilderOption
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SentenceBuilderOption"/> class.
        /// </summary>
        /// <param name="gameObject">The game object.</param>
        /// <param name="audioFactory">The audio factory.</param>
        /// <param name="rectangleFactory">The rectangle factory.</param>
        /// <param name="graphicFactory">The graphic factory.</param>
        /// <param name="animationFactory">The animation factory.</param>
        /// <param name="textFactory">The text factory.</param>
        /// <param name="data">The data.</param>
        /// <param name="mediaSet">The media set.</param>
        public SentenceBuilderOption(GameObjectBase gameObject, IMediaSet mediaSet, IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, ISentenceBuilderOptionData data, bool allowDragAndDrop, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData, IActivityTimerFactory activityTimerFactory, ISprite parent = null)
            : base(gameObject, mediaSet, audioFactory, rectangleFactory, graphicFactory, animationFactory, textFactory, data, textFormattingData, additionalTextFormattingData, activityTimerFactory, parent)
        {
            // This runs after the base constructor has built InputSprite, so it overrides any
            // dragging default set there. Passing false keeps the option from being dragged.
            InputSprite.Dragging.IsEnabled = allowDragAndDrop;
        }

    }
}
