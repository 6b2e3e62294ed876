/*
 * Creates text sprites. Each one gets a new text controller, and they share the blink manager,
 * flash manager, rectangle factory and base-class tween and state services. A null string is
 * logged as a warning and replaced with an empty one, so Text never receives null. Separable text
 * is built around this factory itself.
 */
using QuaviTix;
using Uniject;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using Uniject.Impl;

namespace SelvoVel.Sprites
{
    public class TextFactory : SpriteFactoryBase, ITextFactory
    {
        protected readonly ITextControllerFactory _textControllerFactory;
        /// <summary>
        /// Holds the same layout manager that the base class stores in LayoutManager.
        /// </summary>
        protected readonly ILayoutManager _layoutManager;
        protected readonly BlinkManager _blinkManager;
        protected readonly FlashManager _flashManager;
        protected readonly ILogger _loggingManager;
        protected readonly RectangleFactory _rectangleFactory;

        public TextFactory(
            ITextControllerFactory textControllerFactory,
            SpriteDependencies spriteDependencies,
            ILayoutManager layoutManager,
            BlinkManager blinkManager,
            FlashManager flashManager,
            RectangleFactory rectangleFactory,
            TweenFactory tweenFactory,
            StateManager stateManager,
            PauseManager pauseManager,
            ILogger loggingManager) : base(spriteDependencies, layoutManager, tweenFactory, stateManager, pauseManager)
        {
            _textControllerFactory = textControllerFactory;
            _layoutManager = layoutManager;
            _blinkManager = blinkManager;
            _flashManager = flashManager;
            _loggingManager = loggingManager;
            _rectangleFactory = rectangleFactory;
        }

        public IText Create(ISprite parentSprite)
        {
            // Delegates to the main overload with empty text.
            return Create(string.Empty, parentSprite);
        }

        public IText Create(string text = "", ISprite parentSprite = null)
        {
            if (text == null)
            {
                // The null is not rejected; it is logged and then replaced with an empty string.
                _loggingManager.Warning("Attempted to create Text object with null string. Using empty string instead.");
                text = string.Empty;
            }

            return new Text(text, parentSprite, _textControllerFactory.Create(), _layoutManager, _blinkManager, _flashManager, _rectangleFactory, TweenFactory, StateManager);
        }

        public ISeparableText CreateSeparableText(string text, int fontSize)
        {
            // Passes this factory, together with the text and font size, to the separable text.
            return new SeparableText(this, text, fontSize);
        }
    }
}
