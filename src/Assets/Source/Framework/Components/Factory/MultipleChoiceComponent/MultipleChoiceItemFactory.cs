/*
 * Holds one set of shared services and hands them to every Answer or Question it constructs, so
 * all items built by one factory share the same game object, media set and sub-factories. Each
 * Create overload builds an item from its data and formatting, starts its download, and returns it
 * through its interface. Because the fields are protected and both overloads are virtual, a
 * subclass can change how items are built while reusing the stored services.
 */
using System;
using Assets.Source.Framework.Components.Implementation.CommonData;
using ValneRex.Components.CommonData;
using ValneRex.Media;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Answer = Assets.Source.Framework.Components.Implementation.CommonData.Answer;
using Question = Assets.Source.Framework.Components.Implementation.CommonData.Question;

namespace Assets.Source.Framework.Components.Factory.MultipleChoiceComponent
{
    /// <summary>
    /// Builds the single question and answer items that a component lays out. Every dependency is
    /// required and is checked in the constructor.
    /// </summary>
    public class MultipleChoiceItemFactory : IMultipleChoiceItemFactory
    {
        /// <summary>
        /// Protected so that a subclass overriding Create can pass the same instances on to the
        /// items it builds.
        /// </summary>
        protected readonly GameObjectBase _gameObject;
        private readonly ILogger _logger;
        protected readonly IMediaSet _mediaSet;
        private readonly IResizableBoxFactory _resizableBoxFactory;
        protected readonly IAudioFactory _audioFactory;
        protected readonly IRectangleFactory _rectangleFactory;
        protected readonly IGraphicFactory _graphicFactory;
        protected readonly IAnimationFactory _animationFactory;
        protected readonly ITextFactory _textFactory;
        protected readonly IButtonFactory _buttonFactory;

        public MultipleChoiceItemFactory(
            GameObjectBase gameObject,
            ILogger logger,
            IMediaSet mediaSet,
            IResizableBoxFactory resizableBoxFactory,
            IAudioFactory audioFactory,
            IRectangleFactory rectangleFactory,
            IGraphicFactory graphicFactory,
            IAnimationFactory animationFactory,
            ITextFactory textFactory,
            IButtonFactory buttonFactory)
        {
            // The checks run in parameter order, so when several arguments are null the exception
            // names only the first of them, here gameObject before logger.
            if (gameObject == null)
                throw new ArgumentNullException("gameObject");

            if (logger == null)
                throw new ArgumentNullException("logger");

            if (mediaSet == null)
                throw new ArgumentNullException("mediaSet");

            if (resizableBoxFactory == null)
                throw new ArgumentNullException("resizableBoxFactory");

            if (audioFactory == null)
                throw new ArgumentNullException("audioFactory");

            if (rectangleFactory == null)
                throw new ArgumentNullException("rectangleFactory");

            if (graphicFactory == null)
                throw new ArgumentNullException("graphicFactory");

            if (animationFactory == null)
                throw new ArgumentNullException("animationFactory");

            if (textFactory == null)
                throw new ArgumentNullException("textFactory");

            if (buttonFactory == null)
                throw new ArgumentNullException("buttonFactory");

            // Nothing is assigned until every check has passed.
            _gameObject = gameObject;
            _logger = logger;
            _mediaSet = mediaSet;
            _resizableBoxFactory = resizableBoxFactory;
            _audioFactory = audioFactory;
            _rectangleFactory = rectangleFactory;
            _graphicFactory = graphicFactory;
            _animationFactory = animationFactory;
            _textFactory = textFactory;
            _buttonFactory = buttonFactory;
        }

        /// <summary>
        /// Answer overload. Unlike questions, answers also receive the button factory and a
        /// selector button type, which defaults to None.
        /// </summary>
        public virtual IAnswer Create(
            IAnswerData answerData,
            ITextFormattingData textFormattingData,
            ITextFormattingData additionalTextFormattingData = null,
            ISprite parent = null,
            SelectorButtonType selectorButtonType = SelectorButtonType.None)
        {
            // Answer resolves through the using alias to the Implementation.CommonData type. The
            // arguments are positional, so a change to that constructor's parameter order must be
            // matched here. The additional formatting and the parent are passed on unchanged, even
            // when they keep their null defaults.
            var item = new Answer(
                _gameObject,
                _mediaSet,
                _audioFactory,
                _rectangleFactory,
                _graphicFactory,
                _animationFactory,
                _textFactory,
                _buttonFactory,
                answerData,
                textFormattingData,
                additionalTextFormattingData,
                parent,
                selectorButtonType);

            // Called before the item is returned, so callers never have to start loading an item's
            // media themselves. The factory does not check the result of the call.
            item.Download();

            // The concrete Answer goes back to the caller typed as IAnswer.
            return item;
        }

        /// <summary>
        /// Question overload. It takes no button factory or selector type, and it otherwise mirrors
        /// the answer overload, including the Download call.
        /// </summary>
        public virtual IQuestion Create(
            IQuestionData questionData, 
            ITextFormattingData textFormattingData,
            ITextFormattingData additionalTextFormattingData = null, 
            ISprite parent = null)
        {
            // Question also resolves through its alias. It gets the same services as Answer except
            // the button factory, and no selector type is passed.
            var item = new Question(_gameObject,
                        _mediaSet,
                        _audioFactory,
                        _rectangleFactory,
                        _graphicFactory,
                        _animationFactory,
                        _textFactory,
                        questionData,
                        textFormattingData,
                        additionalTextFormattingData,
                        parent);

            item.Download();

            // The returned item has already had Download called on it, the same as in the answer
            // overload.
            return item;
        }
    }
}
