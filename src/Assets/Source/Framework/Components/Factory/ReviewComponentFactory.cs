/*
 * Builds review components by pairing per-call review data with a fixed set of media, audio,
 * drawing, text and review-block services. The services are captured once in the constructor and
 * shared by every component this instance creates. Each call to Create supplies only the component
 * data and the two review dictionaries.
 */
using System.Collections.Generic;
using Lanvania.Framework.Components.Implementation;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;

namespace Assets.Source.Framework.Components.Factory
{
    public class ReviewComponentFactory : IReviewComponentFactory
    {
        private readonly GameObjectBase _gameObject;
        private readonly IMediaSet _mediaSet;
        private readonly IAudioFactory _audioFactory;
        private readonly IRectangleFactory _rectangleFactory;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAnimationFactory _animationFactory;
        private readonly ITextFactory _textFactory;
        private readonly IReviewBlockFactory _reviewBlockFactory;

        /// <summary>
        /// None of the arguments are checked for null here. Each one is stored as it is and handed
        /// to every ReviewComponent built later.
        /// </summary>
        public ReviewComponentFactory(GameObjectBase gameObject, IMediaSet mediaSet,  IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, IReviewBlockFactory reviewBlockFactory)
        {
            _gameObject = gameObject;
            _mediaSet = mediaSet;
            _audioFactory = audioFactory;
            _rectangleFactory = rectangleFactory;
            _graphicFactory = graphicFactory;
            _animationFactory = animationFactory;
            _textFactory = textFactory;
            _reviewBlockFactory = reviewBlockFactory;
        }

        public IReviewComponent Create(IReviewComponentData reviewComponentData, Dictionary<string, List<IAssessmentItem>> reviewDictionary, Dictionary<string, string> reviewTextDictionary)
        {
            // The caller's two dictionaries are passed on as the same instances, with no copy made
            // in this factory. Every component built here receives the same service objects
            // captured at construction.
            return new ReviewComponent(reviewComponentData, reviewDictionary, reviewTextDictionary, _gameObject, _mediaSet, _audioFactory, _rectangleFactory, _graphicFactory, _animationFactory, _textFactory, _reviewBlockFactory);
        }
    }
}
