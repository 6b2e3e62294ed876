/*
 * Wraps one engine game object as a sprite controller, and derived classes supply its size. The
 * constructor takes or creates the game object and re-raises the object's move and fade completion
 * events as the controller's own. Name, layer, parent, position and visibility are set straight on
 * the object. Move, fade and resize animations are handed to the tweener with the object as their
 * target. IsInitialized guards several members, so visibility changes, local position changes and
 * tween queries are skipped or answer false once the object is destroyed.
 */
using System;
using QuaviTix.Extensions;
using Uniject.Impl;
using ValneRex.Framework;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// The engine side of a sprite on its own game object: the object's name, place and parent,
    /// and the tweens, which run on the object through the tweener.
    /// </summary>
    public abstract class UnitySpriteController : ISpriteController, IDisposable
    {
        protected readonly ITweener Tween;

        /// <summary>
        /// Asks the factory for a new game object and hands it to the other constructor.
        /// </summary>
        protected UnitySpriteController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger)
            : this(gameObjectFactory.Create(), tween, logger)
        {
        }

        protected UnitySpriteController(GameObjectBase gameObject, ITweener tween, ILogger logger)
        {
            GameObject = gameObject;
            Tween = tween;
            Logger = logger;

            // The controller stays subscribed to the object's events for its whole life; nothing
            // here unsubscribes them.
            GameObject.MoveCompleted += OnMoveCompleted;
            GameObject.FadeCompleted += OnFadeCompleted;
        }

        public event EventHandler MoveCompleted;

        public event EventHandler FadeCompleted;

        private void OnMoveCompleted(object sender, EventArgs e)
        {
            // Re-raises with this controller as sender, so listeners see the controller rather
            // than the raw game object.
            MoveCompleted.RaiseEvent(this, e);
        }

        private void OnFadeCompleted(object sender, EventArgs e)
        {
            FadeCompleted.RaiseEvent(this, e);
        }

        public GameObjectBase GameObject { get; private set; }

        public ILogger Logger { get; private set; }

        public string Name
        {
            get { return GameObject.Name; }
            set { GameObject.Name = value; }
        }

        /// <summary>
        /// True while the game object lives.
        /// </summary>
        public virtual bool IsInitialized
        {
            get { return GameObject != null && !GameObject.Destroyed; }
        }

        public abstract float ActualWidth { get; }

        public abstract float ActualHeight { get; }

        /// <summary>
        /// Middle of the object in world space, half its size from its position.
        /// </summary>
        public virtual Vector3 Center
        {
            get
            {
                Vector3 pos = GameObject.Transform.Position;
                // For example, position (10, 20, 0) with ActualWidth 100 and ActualHeight 40 gives
                // (60, 40, 0); z is kept unchanged.
                return new Vector3(pos.x + ActualWidth / 2, pos.y + ActualHeight / 2, pos.z);
            }
        }

        /// <summary>
        /// Only the drawing is switched, so the object's tweens go on while it is hidden.
        /// </summary>
        public bool Visible
        {
            get { return GameObject.Renderer.Enabled; }
            set
            {
                if (IsInitialized)
                {
                    GameObject.Renderer.Enabled = value;
                }
            }
        }

        public void SetLayer(int layer)
        {
            GameObject.Layer = layer;
        }

        public void SetParent(ISpriteController parent)
        {
            // A parent that isn't a UnitySpriteController, including null, clears the object's
            // parent.
            var unityParent = parent as UnitySpriteController;
            GameObject.Transform.Parent = unityParent != null ? unityParent.GameObject.Transform : null;
        }

        public void SetLocalPosition(Vector3 position)
        {
            if (IsInitialized)
            {
                GameObject.Transform.LocalPosition = position;
            }
        }

        public virtual void FlipHorizontally()
        {
            GameObject.GetUtilities().FlipMeshHorizontally();
        }

        public void MoveTo(object[] args)
        {
            // MoveTo, FadeTo and ResizeTo take the same flat args array, which Tween.Hash turns
            // into the tweener's options.
            Tween.MoveTo(GameObject, Tween.Hash(args));
        }

        public void FadeTo(object[] args)
        {
            Tween.FadeTo(GameObject, Tween.Hash(args));
        }

        public void ResizeTo(object[] args)
        {
            Tween.ResizeTo(GameObject, Tween.Hash(args));
        }

        public void StopTween(string tweenType)
        {
            Tween.Stop(GameObject, tweenType);
        }

        public void StopTweenByName(string name)
        {
            Tween.StopByName(GameObject, name);
        }

        public void PauseTween(string tweenType)
        {
            Tween.Pause(GameObject, tweenType);
        }

        public void ResumeTween(string tweenType)
        {
            Tween.Resume(GameObject, tweenType);
        }

        public bool IsTweening(string tweenType)
        {
            // A destroyed object counts as not tweening, without asking the tweener.
            return IsInitialized && Tween.Count(GameObject, tweenType) > 0;
        }

        /// <summary>
        /// Stops the object's tweens and destroys it.
        /// </summary>
        public virtual void Dispose()
        {
            // A second Dispose does nothing, since the object is already destroyed. Tweens are
            // stopped first so none is left running on the object.
            if (IsInitialized)
            {
                Tween.Stop(GameObject);
                GameObject.Destroy();
            }
        }
    }
}
