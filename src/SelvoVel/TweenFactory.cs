/*
 * Builds move, resize and opacity tweens for a sprite controller, all bound to the one
 * PauseManager handed to the factory. Each tween gets the controller, that manager and the update
 * callback through its constructor, and the remaining settings through an object initializer,
 * which runs after the constructor.
 */
using ValneRex.Enum;
using ValneRex.Primitives;
using System;

namespace SelvoVel
{
    public class TweenFactory
    {
        private readonly PauseManager _pauseManager;

        public TweenFactory(PauseManager pauseManager)
        {
            _pauseManager = pauseManager;
        }

        public MoveTween CreateMoveTween(ISpriteController spriteController, Action<object> updateCallback, string name, double startPosition, double endPosition, float time, bool isLocal, bool ignoreZ, EaseType easeType)
        {
            return new MoveTween(spriteController, _pauseManager, updateCallback)
            {
                Name = name,
                StartPosition = startPosition,
                EndPosition = endPosition,
                Time = time,
                IsLocal = isLocal,
                IgnoreZ = ignoreZ,
                EaseType = easeType
            };
        }

        /// <summary>
        /// Unlike the other two, the resize tween is given no Name, and its parameter order puts
        /// time before the sizes.
        /// </summary>
        public ResizeTween CreateResizeTween(ISpriteController spriteController, Action<object> updateCallback, float time, double startSize, double endSize, EaseType easeType, bool ignoreZ)
        {
            return new ResizeTween(spriteController, _pauseManager, updateCallback)
            {
                Time = time,
                StartSize = startSize,
                EndSize = endSize,
                EaseType = easeType,
                IgnoreZ = ignoreZ
            };
        }

        public OpacityTween CreateOpacityTween(ISpriteController spriteController, Action<object> updateCallback, string name, float time, double startOpacity, double endOpacity)
        {
            // The opacity range maps to StartAlphaValue and EndAlphaValue.
            return new OpacityTween(spriteController, _pauseManager, updateCallback)
            {
                Name = name,
                Time = time,
                StartAlphaValue = startOpacity,
                EndAlphaValue = endOpacity
            };
        }
    }
}
