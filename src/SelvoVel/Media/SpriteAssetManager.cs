/*
 * A dictionary of sprites that also creates them. Add builds a sprite from a media set and stores
 * it under its key. Unless told not to, it also registers the sprite's download with
 * StateManager.WaitFor. The sprite kind is chosen from T itself, so one class serves every sprite
 * type.
 */
using System;
using System.Collections.Generic;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Media
{
    /// <summary>
    /// Sprites of a media set by key (the media name unless another key is given), made by the
    /// factory of their kind: graphics, animations, buttons or videos. Waiting for the download holds the
    /// activity's next step until the sprite is there.
    /// </summary>
    public class SpriteAssetManager<T> : Dictionary<string, T>, ISpriteAssetManager<T> where T : class, ISprite
    {
        private readonly IMediaSet _mediaSet;
        private readonly IGraphicFactory _graphicFactory;
        private readonly IAnimationFactory _animationFactory;
        private readonly IButtonFactory _buttonFactory;
        private readonly IVideoFactory _videoFactory;
        private readonly IAudioManager _audioManager;
        private readonly StateManager _stateManager;

        public SpriteAssetManager(IMediaSet mediaSet, IGraphicFactory graphicFactory, IAnimationFactory animationFactory, IButtonFactory buttonFactory, IVideoFactory videoFactory, IAudioManager audioManager, StateManager stateManager)
        {
            _mediaSet = mediaSet;
            _graphicFactory = graphicFactory;
            _animationFactory = animationFactory;
            _buttonFactory = buttonFactory;
            _videoFactory = videoFactory;
            _audioManager = audioManager;
            _stateManager = stateManager;
        }

        public void Add(string mediaName, bool waitForDownload = true)
        {
            // The key and the media name are the same, the manager's own media set is used and the
            // sprite has no parent.
            Add(mediaName, mediaName, null, null, waitForDownload);
        }

        public void Add(string key, string mediaName, IMediaSet mediaSet = null, ISprite parent = null, bool waitForDownload = true)
        {
            var sprite = Create(mediaSet ?? _mediaSet, mediaName, parent);
            // An existing entry under the same key is overwritten.
            this[key] = sprite;
            if (waitForDownload)
            {
                _stateManager.WaitFor(sprite.Download());
            }
        }

        private T Create(IMediaSet mediaSet, string mediaName, ISprite parent)
        {
            ISprite sprite;
            // T is compared exactly, not by inheritance. IAnimation, IButtonSprite and IVideo pick
            // their own factories, and every other T, such as IGraphic or ISprite, goes to the
            // graphic factory.
            if (typeof(T) == typeof(IAnimation))
            {
                sprite = _animationFactory.Create(mediaSet, mediaName, parent);
            }
            else if (typeof(T) == typeof(IButtonSprite))
            {
                sprite = _buttonFactory.Create(mediaSet, mediaName, null, null, parent);
            }
            else if (typeof(T) == typeof(IVideo))
            {
                sprite = _videoFactory.Create(_audioManager, mediaSet, mediaName, parent);
            }
            else
            {
                sprite = _graphicFactory.Create(mediaSet, mediaName, parent);
            }

            var typed = sprite as T;
            // Reached when the created sprite is not a T, for example a T that graphic sprites do
            // not implement, and also when a factory returns null.
            if (typed == null)
            {
                throw new InvalidOperationException(string.Format("No sprite factory makes {0}", typeof(T).Name));
            }
            return typed;
        }
    }
}
