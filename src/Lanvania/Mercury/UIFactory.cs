/*
 * Base class for UI factories. It holds the shared services plus fields for the UI root, panel and
 * camera. Its Create gets the shared ambient, music and UI 2D audio sources and returns no
 * controller, so subclasses override it to build the actual controller.
 */
using System;
using ValneRex.Framework;
using ValneRex.Manager;
using UnityEngine;

namespace Lanvania.Mercury
{
    public abstract class UIFactory : IDisposable, IUIFactory
    {
        protected IAnalytics _analytics;
        protected IAudioSourceFactory _audioSourceFactory;
        protected Interface.Framework.ILogger _logger;
        protected IPauseScreen _pauseScreen;

        protected GameObject _uiRoot;
        protected GameObject _panel;
        protected Camera _camera;

        protected AudioSource _ambientAudioSource;
        protected AudioSource _musicAudioSource;
        protected AudioSource _uiAudioSource;

        protected UIFactory(IAnalytics analytics,
          IAudioSourceFactory audioSourceFactory,
          Interface.Framework.ILogger logger,
          IPauseScreen pauseScreen)
        {
            _analytics = analytics;
            _audioSourceFactory = audioSourceFactory;
            _logger = logger;
            _pauseScreen = pauseScreen;
        }

        #region IUIFactory

        public virtual IUIController Create(ISceneManager sceneManager)
        {
            // The audio factory caches sources by type, so these are the same sources other code
            // receives. The first request for each type creates and registers it.
            _ambientAudioSource = _audioSourceFactory.Get2DAudioSource(AudioSourceType.Ambient);
            _musicAudioSource = _audioSourceFactory.Get2DAudioSource(AudioSourceType.Music);
            _uiAudioSource = _audioSourceFactory.Get2DAudioSource(AudioSourceType.UI);

            return null;
        }

        #endregion

        #region IDisposable

        public virtual void Dispose()
        {
        }

        #endregion
    }
}
