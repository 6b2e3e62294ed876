/*
 * Builds rectangle sprites. Each one gets a new controller from the controller factory and shares
 * the one FlashManager and the layout, tween and state services held by the base class. Drawable
 * rectangles get a drawable controller and no flash manager. None of these sprites are registered
 * with the pause manager.
 */
using Uniject.ActivityFramework;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Factory;
using QuaviTix;
using Uniject.Impl;

namespace SelvoVel.Sprites
{
    public class RectangleFactory : SpriteFactoryBase, IRectangleFactory
    {
        private readonly IRectangleControllerFactory _rectangleControllerFactory;
        private readonly FlashManager _flashManager;

        public RectangleFactory(
            IRectangleControllerFactory rectangleControllerFactory,
            SpriteDependencies spriteDependencies,
            ILayoutManager layoutManager,
            FlashManager flashManager,
            TweenFactory tweenFactory, 
            StateManager stateManager,
            PauseManager pauseManager): base(spriteDependencies, layoutManager, tweenFactory, stateManager, pauseManager)
        {
            _rectangleControllerFactory = rectangleControllerFactory;
            _flashManager = flashManager;
        }

        public IRectangleSprite Create(Common.Rect rect, ISprite parent = null)
        {
            // The object initializer runs after construction and sets Width, then Height, then
            // Location through the sprite's property setters.
            return new RectangleSprite(parent, _rectangleControllerFactory.Create(), LayoutManager, _flashManager, TweenFactory, StateManager)
            {
                Width = rect.Width,
                Height = rect.Height,
                Location = new Point(rect.X, rect.Y)
            };
        }

        public IRectangleSprite Create(ISprite parent = null)
        {
            // The sprite is left at its default size and location.
            return new RectangleSprite(parent, _rectangleControllerFactory.Create(), LayoutManager, _flashManager, TweenFactory, StateManager);
        }

        public IDrawableRectangle CreateDrawable(ISprite parent = null)
        {
            return new DrawableRectangle(parent, _rectangleControllerFactory.CreateDrawable(), LayoutManager, TweenFactory, StateManager);
        }
    }
}
