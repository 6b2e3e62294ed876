/*
 * Presents a sentence as an assessment item whose text is pinned to the item's local origin, and
 * exposes an input sprite that callers may attach.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

using Assets.Source.Framework.Components.Implementation.DragAndDropComponent;

using Assets.Source.Framework.Components.Implementation.CommonData;

namespace Assets.Source.Framework.Components.Implementation.SentenceBuilder
{
    public class SentenceBuilderSentence : AssessmentItem, ISentenceBuilderSentence
    {

        /// <summary>
        /// Nothing in this class assigns it, so it stays null until a caller sets it.
        /// </summary>
        public ISprite InputSprite { get; set; }


        public SentenceBuilderSentence(GameObjectBase gameObject, IMediaSet mediaSet, IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, ISentenceBuilderSentenceData data, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData, ISprite parent = null)
            : base(gameObject, mediaSet, audioFactory, rectangleFactory, graphicFactory, animationFactory, textFactory, data, textFormattingData, additionalTextFormattingData, parent)
        {
            // This runs after the base constructor has built Text, so it overrides any location
            // the base gave it.
            Text.Location = Point.Origin;
        }

    }
}
