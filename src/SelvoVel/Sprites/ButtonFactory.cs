/*
 * Turns media names into button sprites. The normal graphic is created first and handed to a new
 * ButtonSprite with its own image controller; any highlight or pressed graphics are then created
 * as children of that button. Create reads every graphic from the media set, while CreateLocal
 * also passes a resource path for each graphic and offers no highlight graphic.
 */
using Uniject.ActivityFramework;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Builds buttons from their graphics, from the media set or from resource paths.
    /// </summary>
    public class ButtonFactory : SpriteFactoryBase, IButtonFactory
    {
        private readonly GraphicFactory _graphicFactory;
        private readonly IImageControllerFactory _imageControllerFactory;

        public ButtonFactory(
            GraphicFactory graphicFactory,
            IImageControllerFactory imageControllerFactory,
            SpriteDependencies spriteDependencies,
            ILayoutManager layoutManager,
            TweenFactory tweenFactory,
            StateManager stateManager,
            PauseManager pauseManager) : base(spriteDependencies, layoutManager, tweenFactory, stateManager, pauseManager)
        {
            _graphicFactory = graphicFactory;
            _imageControllerFactory = imageControllerFactory;
        }

        public IButtonSprite Create(IMediaSet mediaSet, string mediaNameNormal, string mediaNameHighlight = null, string mediaNameDepressed = null, ISprite parent = null)
        {
            // The normal graphic is created without a parent, and the ButtonSprite constructor
            // reparents it. State graphics get the button as parent here, so their setters skip
            // reparenting and only position them.
            var button = CreateButton(_graphicFactory.Create(mediaSet, mediaNameNormal), parent);
            if (mediaNameHighlight != null)
            {
                button.ButtonHighlight = _graphicFactory.Create(mediaSet, mediaNameHighlight, button);
            }
            if (mediaNameDepressed != null)
            {
                button.ButtonDepressed = _graphicFactory.Create(mediaSet, mediaNameDepressed, button);
            }
            return button;
        }

        public IButtonSprite CreateLocal(IMediaSet mediaSet, string mediaNameNormal, string normalResourcePath, string mediaNameDepressed = null, string depressedResourcePath = null, ISprite parent = null)
        {
            var button = CreateButton(_graphicFactory.Create(mediaSet, mediaNameNormal, normalResourcePath), parent);
            if (mediaNameDepressed != null)
            {
                button.ButtonDepressed = _graphicFactory.Create(mediaSet, mediaNameDepressed, depressedResourcePath, button);
            }
            return button;
        }

        private ButtonSprite CreateButton(IGraphic buttonNormal, ISprite parent)
        {
            // Each button gets a fresh image controller, which the ButtonSprite constructor leaves
            // empty.
            return new ButtonSprite(buttonNormal, _imageControllerFactory.Create(), parent, SpriteDependencies.FlashManager, LayoutManager, TweenFactory, StateManager);
        }
    }
}
