/*
 * Creates launch pads, giving each one the game object and animation factory held here together
 * with the caller's media set, velocity, pad data and optional current object.
 */
using System;
using Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Factory;
using ValneRex.Factory.MovingClickableObjectsComponent;
using ValneRex.Primitives;
using ValneRex.Framework;

namespace Assets.Source.Framework.Components.Factory.MovingClickableObjectsComponent
{
    public class LaunchPadFactory : ILaunchPadFactory
    {
        private readonly GameObjectBase _gameObjectBase;
        private readonly IAnimationFactory _animationFactory;

        public LaunchPadFactory(
            GameObjectBase gameObjectBase,
            IAnimationFactory animationFactory
            )
        {
            // Both dependencies must be non-null; either one missing throws ArgumentNullException
            // at construction, so every launch pad built here receives both.
            if (gameObjectBase == null)
                throw new ArgumentNullException("gameObjectBase");

            if (animationFactory == null)
                throw new ArgumentNullException("animationFactory");

            _gameObjectBase = gameObjectBase;
            _animationFactory = animationFactory;
        }

        /// <summary>
        /// currentObject defaults to null and is passed to the launch pad as given.
        /// </summary>
        public ILaunchPad Create(ValneRex.Media.IMediaSet mediaSet, float velocity, LaunchPadData launchPadData, IMovingClickableObject currentObject = null)
        {
            return new LaunchPad(
                _gameObjectBase,
                _animationFactory,
                mediaSet,
                velocity,
                launchPadData,
                currentObject);
        }
    }
}
