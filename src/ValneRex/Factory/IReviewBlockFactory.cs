/*
 * Builds one review block from general and specific block data, its assessment items, a game
 * object, a media set and two text formattings.
 */
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using System.Collections.Generic;

namespace ValneRex.Factory
{
    public interface IReviewBlockFactory
    {
        /// <summary>
        /// The caller supplies the audio, rectangle, graphic, animation and text factories. Of all
        /// the parameters, only the parent sprite is optional.
        /// </summary>
        IReviewBlock CreateReviewBlock(IReviewBlockData generalData, IReviewBlockData specificData, List<IAssessmentItem> assessmentItems,
            GameObjectBase gameObject, IMediaSet mediaSet,
            IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory,
            ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData, ISprite parent = null);
    }
}
