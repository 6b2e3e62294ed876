/*
 * Holds the services shared by the sprite factories and handles pause registration. A pausable
 * sprite is added to the PauseManager, then removed again when it raises Disposed, and the handler
 * unsubscribes itself at that point.
 */
using ValneRex.Framework;
using ValneRex.Manager;
using System;
using Uniject.Impl;

namespace SelvoVel.Sprites
{
    public abstract class SpriteFactoryBase
    {
        protected PauseManager PauseManager;

        protected SpriteFactoryBase(SpriteDependencies spriteDependencies, ILayoutManager layoutManager, TweenFactory tweenFactory, StateManager stateManager, PauseManager pauseManager)
        {
            SpriteDependencies = spriteDependencies;
            LayoutManager = layoutManager;
            TweenFactory = tweenFactory;
            StateManager = stateManager;
            PauseManager = pauseManager;
        }

        public SpriteDependencies SpriteDependencies { get; set; }
        public ILayoutManager LayoutManager { get; set; }
        protected TweenFactory TweenFactory { get; set; }
        protected StateManager StateManager { get; set; }

        protected void AddToPauseManagerAndSetUpRemoval(Sprite sprite)
        {
            // Sprites that are not IPausable are ignored, and no Disposed handler is attached to
            // them.
            var pausable = sprite as IPausable;

            if (pausable != null)
            {
                PauseManager.Add(pausable);
                sprite.Disposed += OnDisposed;
            }
        }

        private void OnDisposed(object sender, EventArgs eventArgs)
        {
            var pausable = sender as IPausable;

            if (pausable != null)
            {
                // The handler is detached after removal so the sprite's event no longer refers to
                // this factory.
                PauseManager.Remove(pausable);
                ((Sprite)sender).Disposed -= OnDisposed;
            }
        }
    }
}
