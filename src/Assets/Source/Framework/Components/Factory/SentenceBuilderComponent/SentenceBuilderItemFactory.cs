/*
 * Creates the visual pieces of a sentence builder: options, blanks and the sentence. Each is
 * created with the same set of services captured in the constructor. Every Create method builds
 * the item, calls its Download method, and only then returns it. Callers therefore receive items
 * on which Download has already been called.
 */
using Assets.Source.Framework.Components.CommonData;
using Assets.Source.Framework.Components.Implementation.SentenceBuilder;
using ValneRex.Components.CommonData;
using ValneRex.Factory;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Factory.SentenceBuilderComponent
{
    public class SentenceBuilderItemFactory: ISentenceBuilderItemFactory
    {
        private readonly GameObjectBase _gameObject;
        private readonly IMediaSet _mediaSet;
        private readonly IAudioFactory _audioFactory;
        private readonly IRectangleFactory _rectangleFactory;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAnimationFactory _animationFactory;
        private readonly ITextFactory _textFactory;
        private readonly IActivityTimerFactory _activityTimerFactory;

        public SentenceBuilderItemFactory(GameObjectBase gameObject,IMediaSet mediaSet,IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, ITextFactory textFactory, IActivityTimerFactory activityTimerFactory)
        {
            _gameObject = gameObject;
            _mediaSet = mediaSet;
            _audioFactory = audioFactory;
            _rectangleFactory = rectangleFactory;
            _graphicFactory = graphicFactory;
            _animationFactory = animationFactory;
            _textFactory = textFactory;
            _activityTimerFactory = activityTimerFactory;
        }

        /// <summary>
        /// The caller's two formatting values and drag-and-drop flag go to the option unchanged.
        /// parent defaults to null when not given.
        /// </summary>
        public ISentenceBuilderOption CreateOption(ISentenceBuilderOptionData optionData, bool allowDragAndDrop, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData, ISprite parent = null)
        {
            var option = new SentenceBuilderOption(_gameObject, _mediaSet, _audioFactory, _rectangleFactory, _graphicFactory, _animationFactory, _textFactory, optionData, allowDragAndDrop, textFormattingData, additionalTextFormattingData, _activityTimerFactory, parent);
            // Download is called before the option is returned, so callers do not call it
            // themselves.
            option.Download();
            return option;
        }

        public ISentenceBuilderBlank CreateBlank(ISentenceBuilderBlankData blankData, ISprite parent = null)
        {
            // A blank gets two newly created TextFormattingData instances rather than formatting
            // from the caller. So each blank has its own formatting objects, which no other blank
            // shares.
            var blank = new SentenceBuilderBlank(_gameObject, _mediaSet, _audioFactory, _rectangleFactory, _graphicFactory, _animationFactory, _textFactory, blankData, new TextFormattingData(), new TextFormattingData(), _activityTimerFactory, parent);
            blank.Download();
            return blank;
        }

        public ISentenceBuilderSentence CreateSentence(ISentenceBuilderSentenceData sentenceData, ITextFormattingData textFormattingData, ITextFormattingData additionalTextFormattingData, ISprite parent = null)
        {
            // Unlike options and blanks, the sentence is built without the activity timer factory.
            var sentence = new SentenceBuilderSentence(_gameObject, _mediaSet, _audioFactory, _rectangleFactory, _graphicFactory, _animationFactory, _textFactory, sentenceData, textFormattingData, additionalTextFormattingData, parent);
            sentence.Download();
            return sentence;
        }
    }
}
