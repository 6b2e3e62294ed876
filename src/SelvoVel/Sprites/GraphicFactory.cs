/*
 * Creates the graphic-based sprites, each with a new image controller from the image controller
 * factory. Each sprite also gets the layout manager, tween factory, state manager and sprite
 * dependencies held by the base factory. Plain graphics go through CreateGraphic, while drawable
 * graphics, pointers and pages get their own kinds of controller. Counters and clocks receive this
 * factory so they can build their digit graphics themselves. Only pointers are passed to
 * AddToPauseManagerAndSetUpRemoval.
 */
using QuaviTix;
using Uniject.ActivityFramework;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Builds graphics and the sprites made of graphics. Each sprite gets its own image
    /// controller; pointers are registered with the pause manager.
    /// </summary>
    public class GraphicFactory : SpriteFactoryBase, IGraphicFactory
    {
        private readonly IImageControllerFactory _imageControllerFactory;
        private readonly IResourceLoader _resourceLoader;

        public GraphicFactory(
            IImageControllerFactory imageControllerFactory,
            IResourceLoader resourceLoader,
            SpriteDependencies spriteDependencies,
            ILayoutManager layoutManager,
            TweenFactory tweenFactory,
            StateManager stateManager,
            PauseManager pauseManager) : base(spriteDependencies, layoutManager, tweenFactory, stateManager, pauseManager)
        {
            _imageControllerFactory = imageControllerFactory;
            _resourceLoader = resourceLoader;
        }

        /// <summary>
        /// Readable graphics take presses on their opaque pixels only; visible false makes the
        /// graphic hidden from the start.
        /// </summary>
        public IGraphic Create(IMediaSet mediaSet, string mediaName, ISprite parent = null, bool readable = false, bool visible = true)
        {
            // A fresh image controller is made on every call, so no two graphics share one.
            var graphic = CreateGraphic(mediaSet, mediaName, _imageControllerFactory.Create(), readable, parent);
            if (!visible)
            {
                // Visible is only written when it is false, so the graphic's own default is left
                // alone otherwise.
                graphic.Visible = false;
            }
            return graphic;
        }

        /// <summary>
        /// The image comes from the resource path at once; a path with no image falls back to the
        /// media set.
        /// </summary>
        public IGraphic Create(IMediaSet mediaSet, string mediaName, string resourcePath, ISprite parent = null)
        {
            var imageController = _imageControllerFactory.Create();
            var texture = _resourceLoader.LoadTexture2D(resourcePath);
            // When no texture is loaded, the controller is passed on without a bitmap.
            if (texture != null)
            {
                imageController.InitializeBitmap(texture, false);
            }
            return CreateGraphic(mediaSet, mediaName, imageController, false, parent);
        }

        public IDrawableGraphic CreateDrawable(IMediaSet mediaSet, string mediaName, bool invert, Point drawOffset, ISprite parent = null)
        {
            return new DrawableGraphic(mediaSet, mediaName, _imageControllerFactory.CreateDrawable(), invert, drawOffset, parent, LayoutManager,
                SpriteDependencies.BlinkManager, SpriteDependencies.FlashManager, SpriteDependencies.MediaElementLoaderFactory, TweenFactory, StateManager);
        }

        public IPointer CreatePointer(IMediaSet mediaSet, string mediaName, ISprite parent = null)
        {
            var pointer = new Pointer(mediaSet, mediaName, _imageControllerFactory.CreatePointer(), parent, LayoutManager,
                SpriteDependencies.BlinkManager, SpriteDependencies.FlashManager, SpriteDependencies.MediaElementLoaderFactory, TweenFactory, StateManager);
            // Pointers alone among the sprites built here are handed to the pause manager set-up
            // of the base factory.
            AddToPauseManagerAndSetUpRemoval(pointer);
            return pointer;
        }

        public IPageSprite CreatePage(IMediaSet mediaSet, string mediaName, ISprite parent = null)
        {
            return new PageSprite(mediaSet, mediaName, _imageControllerFactory.CreatePage(), parent, LayoutManager,
                SpriteDependencies.BlinkManager, SpriteDependencies.FlashManager, SpriteDependencies.MediaElementLoaderFactory, TweenFactory, StateManager);
        }

        /// <summary>
        /// The digits are the graphics named mediaName plus the digit ("score_0" ... "score_9").
        /// </summary>
        public IGraphicalCounter CreateGraphicalCounter(IMediaSet mediaSet, string mediaName, Point startLocation, int number = 0, int digitOffset = 16,
            int minimumNumberOfDigits = 0, bool visibility = true, bool waitForDownload = true)
        {
            // The object initializer runs after the constructor, so setting Number here already
            // builds the digit graphics through this factory, with the counter already placed at
            // Location.
            var counter = new GraphicalCounter(this, mediaSet, mediaName, _imageControllerFactory.Create(), digitOffset, minimumNumberOfDigits, SpriteDependencies.FlashManager, LayoutManager, TweenFactory, StateManager)
            {
                Location = startLocation,
                Number = number,
                Visible = visibility
            };

            if (waitForDownload)
            {
                // The state manager is made to wait for the digit downloads. The clock passes
                // false here for the counters it builds inside its own constructor.
                StateManager.WaitFor(counter.Download());
            }
            return counter;
        }

        public IGraphicalClock CreateGraphicalClock(IMediaSet mediaSet, bool countUp = true, bool showHours = false, int zIndex = 5)
        {
            var clock = new GraphicalClock(this, mediaSet, _imageControllerFactory.Create(), countUp, showHours, SpriteDependencies.FlashManager, LayoutManager, TweenFactory, StateManager);
            // Set after construction because the constructor takes no z-index; the default
            // argument is 5.
            clock.ZIndex = zIndex;
            return clock;
        }

        private IGraphic CreateGraphic(IMediaSet mediaSet, string mediaName, IImageController imageController, bool readable, ISprite parent)
        {
            // Shared by both Create overloads; graphics made from a resource path always pass
            // readable as false.
            return new Graphic(mediaSet, mediaName, imageController, readable, parent, LayoutManager,
                SpriteDependencies.BlinkManager, SpriteDependencies.FlashManager, SpriteDependencies.MediaElementLoaderFactory, TweenFactory, StateManager);
        }
    }
}
