/*
 * Builds a KeyboardSprite on a background graphic and adds one button per letter A to Z, each
 * labelled with its letter, plus an optional space bar. Buttons and labels come from the button
 * and text factories. The background comes from the graphic factory, made without a parent, with
 * readable passed through.
 */
using QuaviTix;
using Uniject;
using Uniject.ActivityFramework;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Builds on-screen keyboards: a key button with its letter for A to Z, and a space bar when
    /// its graphics are given.
    /// </summary>
    public class KeyboardFactory : SpriteFactoryBase, IKeyboardFactory
    {
        private readonly GraphicFactory _graphicFactory;
        private readonly ButtonFactory _buttonFactory;
        private readonly TextFactory _textFactory;
        private readonly IImageControllerFactory _imageControllerFactory;
        private readonly IKeyboard _keyboard;

        public KeyboardFactory(
            GraphicFactory graphicFactory,
            ButtonFactory buttonFactory,
            TextFactory textFactory,
            IImageControllerFactory imageControllerFactory,
            SpriteDependencies spriteDependencies,
            ILayoutManager layoutManager,
            TweenFactory tweenFactory,
            StateManager stateManager,
            PauseManager pauseManager,
            IKeyboard keyboard) : base(spriteDependencies, layoutManager, tweenFactory, stateManager, pauseManager)
        {
            _graphicFactory = graphicFactory;
            _buttonFactory = buttonFactory;
            _textFactory = textFactory;
            _imageControllerFactory = imageControllerFactory;
            _keyboard = keyboard;
        }

        public IKeyboardSprite Create(IMediaSet mediaset, string background, string keyButtonNormal, string keyButtonHighlight, string keyButtonDepressed, ISprite parent = null, bool readable = false)
        {
            // Passes null space bar graphics, so this keyboard gets letter keys only.
            return Create(mediaset, background, keyButtonNormal, keyButtonHighlight, keyButtonDepressed, null, null, null, parent, readable);
        }

        public IKeyboardSprite Create(IMediaSet mediaset, string background, string keyButtonNormal, string keyButtonHighlight, string keyButtonDepressed,
            string spacebarNormal, string spacebarHighlight, string spacebarDepressed, ISprite parent = null, bool readable = false)
        {
            var keyboard = new KeyboardSprite(_graphicFactory.Create(mediaset, background, null, readable), _imageControllerFactory.Create(), parent, LayoutManager, TweenFactory, StateManager, _keyboard);

            // Steps through every KeyCode value from A to Z, one button per letter.
            for (var key = KeyCode.A; key <= KeyCode.Z; key++)
            {
                // Every letter key uses the same three button graphics for its normal, highlight
                // and depressed states.
                var button = _buttonFactory.Create(mediaset, keyButtonNormal, keyButtonHighlight, keyButtonDepressed);
                // key.ToString() gives the enum name as the label, for example "A", and the label
                // is parented to its button.
                var label = _textFactory.Create(key.ToString(), button);
                // Z-index 2 sorts the label above the button face.
                label.ZIndex = 2;
                keyboard.AddKey(key, button);
            }

            // Only the normal graphic is checked; the highlight and depressed names are passed on
            // as given.
            if (spacebarNormal != null)
            {
                keyboard.AddKey(KeyCode.Space, _buttonFactory.Create(mediaset, spacebarNormal, spacebarHighlight, spacebarDepressed));
            }

            return keyboard;
        }
    }
}
