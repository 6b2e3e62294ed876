/*
 * Creates text input sprites. Each one gets a new keyboard controller and shares the text and
 * rectangle factories and base-class services.
 */
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;
using Uniject;
using Uniject.Impl;

namespace SelvoVel.Sprites
{
    public class TextInputFactory : SpriteFactoryBase, ITextInputFactory
    {
        protected readonly IKeyboardControllerFactory KeyboardControllerFactory;
        protected readonly TextFactory TextFactory;
        protected readonly RectangleFactory RectangleFactory;

        public TextInputFactory(
            IKeyboardControllerFactory keyboardControllerFactory,
            SpriteDependencies spriteDependencies,
            ILayoutManager layoutManager,
            TweenFactory tweenFactory, 
            StateManager stateManager,
            TextFactory textFactory,
            RectangleFactory rectangleFactory, 
            PauseManager pauseManager): base(spriteDependencies, layoutManager, tweenFactory, stateManager, pauseManager)
        {
            KeyboardControllerFactory = keyboardControllerFactory;
            TextFactory = textFactory;
            RectangleFactory = rectangleFactory;
        }

        public ITextInput Create(ISprite parent = null)
        {
            // The sprite's name is the enum member's name, taken from
            // SpriteType.TextInput.ToString().
            return new TextInput(SpriteType.TextInput.ToString(), parent, KeyboardControllerFactory.Create(), TextFactory, RectangleFactory, LayoutManager, TweenFactory, StateManager);
        }
    }
}
