using System;
using UnityEngine;
using ValneRex.Framework;

namespace ValneRex.Primitives
{
    /// <summary>
    /// The engine side of a sprite: its game object's name, size and tweens.
    /// </summary>
    public interface ISpriteController : IDisposable
    {
        /// <summary>
        /// Name of the sprite's game object.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Whether the engine object has been set up.
        /// </summary>
        bool IsInitialized { get; }

        float ActualWidth { get; }

        float ActualHeight { get; }

        /// <summary>
        /// The logger of the sprite and its controller.
        /// </summary>
        ILogger Logger { get; }

        /// <summary>
        /// Whether the game object is drawn.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// The layer the game object is drawn on (which camera shows it).
        /// </summary>
        void SetLayer(int layer);

        /// <summary>
        /// Puts the game object under the parent's (null: at the scene root).
        /// </summary>
        void SetParent(ISpriteController parent);

        /// <summary>
        /// Position relative to the parent, in engine space.
        /// </summary>
        void SetLocalPosition(Vector3 position);

        void FlipHorizontally();

        /// <summary>
        /// Raised when a move tween named "movey" finishes.
        /// </summary>
        event EventHandler MoveCompleted;

        /// <summary>
        /// Raised when a fade tween finishes.
        /// </summary>
        event EventHandler FadeCompleted;

        /// <summary>
        /// Starts a move tween with the given parameters.
        /// </summary>
        void MoveTo(object[] args);

        /// <summary>
        /// Starts a fade tween with the given parameters.
        /// </summary>
        void FadeTo(object[] args);

        /// <summary>
        /// Starts a resize tween with the given parameters.
        /// </summary>
        void ResizeTo(object[] args);

        void StopTween(string tweenType);

        /// <summary>
        /// Stops the tweens of that name alone (StopTween stops every tween of the type).
        /// </summary>
        void StopTweenByName(string name);

        void PauseTween(string tweenType);

        void ResumeTween(string tweenType);

        bool IsTweening(string tweenType);
    }
}
