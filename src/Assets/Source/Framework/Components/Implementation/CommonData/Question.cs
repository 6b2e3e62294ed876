/*
 * Defines Question as an AssessmentItem that also implements IQuestion, adding no members, so all
 * behaviour comes from the base class.
 */
using ValneRex.Components.CommonData;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.CommonData {
    public class Question : AssessmentItem, IQuestion {
        /// <summary>
        /// Passes every argument unchanged to the AssessmentItem constructor; the additional
        /// formatting and parent sprite default to null when omitted.
        /// </summary>
        public Question(GameObjectBase gameObject, IMediaSet mediaSet, IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, IQuestionData data, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData = null, ISprite parent = null) : base(gameObject, mediaSet, audioFactory, rectangleFactory, graphicFactory, animationFactory, textFactory, data, textFormattingData, additionalTextFormattingData, parent) {}
    }
}
