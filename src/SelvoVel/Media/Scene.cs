/*
 * Base class for a Unity scene that is loaded additively by name, with readiness found by polling.
 * Load starts the asynchronous level load. Each read of IsDownloaded checks that load, raises
 * Loaded the first time it is done, and runs one-time checks on every camera and button then
 * loaded. Download returns a DownloadWaitEvent built around this scene. Dispose releases the media
 * element loader unless UnloadBundle has already unloaded an asset bundle.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using UI = UnityEngine.UI;
using UnityEngine;

namespace SelvoVel.Media
{
    public abstract class Scene : IDisposable, IDownloadable, IScene
    {
        protected string _mediaName;
        protected IStateManager _stateManager;
        protected ILogger _logger;
        private AsyncOperation _loaded;
        private bool _disposed;
        private bool _sceneSafeChecks;
        private event Action _loadedAction;
        private bool _loadedActionFired;

        protected Scene(string mediaName, IStateManager stateManager, ILogger logger)
        {
            _mediaName = mediaName;
            _stateManager = stateManager;
            _logger = logger;
        }

        /// <summary>
        /// A handler added after Loaded has fired is invoked at once and is also subscribed.
        /// Because the event is raised only once, a late subscriber is not called twice.
        /// </summary>
        public event Action Loaded
        {
            add
            {
                if (_loadedActionFired)
                    value();
                _loadedAction += value;
            }
            remove { _loadedAction -= value; }
        }

        public IMediaElementLoader MediaElementLoader { get; protected set; }

        /// <summary>
        /// Only starts the load; completion is detected later through IsDownloaded.
        /// </summary>
        public void Load(bool waitForLoad = true)
        {
            _loaded = Application.LoadLevelAdditiveAsync(_mediaName);
        }

        public void UnloadBundle()
        {
            IMediaElementLoader tempMediaElementLoader = null;
            try
            {
                // Only an AssetBundleDownloader can unload its bundle. For any other loader the
                // cast throws, and the method returns without changing state.
                tempMediaElementLoader = (AssetBundleDownloader)MediaElementLoader;
            }
            catch (InvalidCastException)
            {
                return;
            }

            var bundle = (AssetBundleElement)tempMediaElementLoader.MediaElement;
            if (bundle != null)
            {
                bundle.UnloadBundle();
            }
            else
            {
                return;
            }

            // Marking the scene disposed stops Dispose from disposing the loader after the bundle
            // was unloaded here.
            _disposed = true;
            _logger.Debug("Early disposal of asset bundle succesful.");
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                MediaElementLoader.Dispose();
            }
        }

        public bool IsDownloaded
        {
            get
            {
                //
                // Check whether the scene loaded
                //
                var isDownloaded = _loaded != null && _loaded.isDone;
                // Loaded is raised from inside this getter, so it fires only when something reads
                // IsDownloaded after the load has finished.
                if (isDownloaded && !_loadedActionFired)
                {
                    _loadedActionFired = true;
                    _loadedAction.RaiseAction();
                }

                //
                // Give snarky warnings for missing AspectUtility or messed-up Navigation properties
                //
                if (isDownloaded && !_sceneSafeChecks)
                {
                    // The flag makes these checks run once per scene. A camera without
                    // AspectUtility gets one added unless it carries AspectUtilityNotNeededFlag.
                    // Buttons whose navigation mode is not None are only logged, not changed. The
                    // searches cover every object currently loaded, not just this scene's.
                    _sceneSafeChecks = true;
                    var cameras = GameObject.FindObjectsOfType<Camera>();
                    foreach (var camera in cameras)
                    {
                        var aspectUtility = camera.GetComponent<AspectUtility>();
                        var notNeededFlag = camera.GetComponent<AspectUtilityNotNeededFlag>();
                        if (aspectUtility == null && notNeededFlag == null)
                        {
                            camera.gameObject.AddComponent<AspectUtility>();
                            _logger.Warning(camera.gameObject.name + " in " + _mediaName +
                                            " did not have an AspectUtility attached.");
                        }
                    }

                    var buttons = GameObject.FindObjectsOfType<UI.Button>();
                    foreach (var button in buttons)
                    {
                        if (button.navigation.mode != UI.Navigation.Mode.None)
                        {
                            _logger.Warning(button.gameObject.name + " in " + _mediaName +
                                            " had a navigation mode set that was not None.");
                        }
                    }
                }
                //
                // End snarky warnings
                
                return isDownloaded;
            }
        }

		public DownloadWaitEvent Download()
		{
			return new DownloadWaitEvent(this);
		}
    }
}
