/*
 * Sets up the jungle habitat scene and starts it once every component it waits on reports ready.
 * The constructor registers a download wait event with the state manager and hooks the lets-go
 * button to tear-down. Initialize creates the UI, audio sources, camera, lighting and monkeys,
 * adds the items manager, monkey factory and batching helper to the wait list, and starts loading
 * items. The IsDownloaded getter checks the wait list and, the first time all of them are ready,
 * starts the UI and music.
 */
using Zenject;
using System;
using ValneRex.Manager;
using System.Collections.Generic;
using SelvoVel;
using UnityEngine;
using ValneRex.Media;
using ValneRex.Event;
using ValneRex.Sprites;

namespace Lanvania.Mercury.JungleHabitat
{
    public class SceneManager : IDisposable, IDownloadable, IInitializable, ISceneManager
    {
        private IUIFactory _uiFactory;
        private IUIController _uiController;
        private IAssetLoader _assetLoader;
        private IPauseableManager _pauseableManager;
        private IAudioSourceFactory _audioSourceFactory;
        private IAudioSourceManager _audioSourceManager;
        private ILetsGoButton _letsGoButton;
        private List<IDisposable> _disposables;
        private IMonkeyFactory _monkeyFactory;
        private IPlaceableItemsManager _placeableItemsManager;
        private ICameraFactory _cameraFactory;
        private ILightingFactory _lightingFactory;
        private IStudentData _studentData;
        private BatchingBuddy _batchingBuddy;

        /// <summary>
        /// Makes sure StartScene runs only once, even though IsDownloaded may be read many times.
        /// </summary>
        private bool _sceneStarted;

        public IMediaElementLoader MediaElementLoader { get; private set; }

        private List<IReady> _waitingFor = new List<IReady>();

        public SceneManager(
            IUIFactory uiFactory, 
            IAssetLoader assetLoader, 
            IPauseableManager pauseableManager, 
            IAudioSourceFactory audioSourceFactory, 
            IAudioSourceManager audioSourceManager,
            ILetsGoButton letsGoButton,
            IStateManager stateManager,
            BatchingBuddy batchingBuddy,
            IMonkeyFactory monkeyFactory,
            IPlaceableItemsManager placeableItemsManager,
            ICameraFactory cameraFactory,
            ILightingFactory lightingFactory,
            IStudentData studentData)
        {
            _uiFactory = uiFactory;
            _assetLoader = assetLoader;
            _pauseableManager = pauseableManager;
            _audioSourceFactory = audioSourceFactory;
            _audioSourceManager = audioSourceManager;
            _letsGoButton = letsGoButton;
            _batchingBuddy = batchingBuddy;
            _monkeyFactory = monkeyFactory;
            _placeableItemsManager = placeableItemsManager;
            _cameraFactory = cameraFactory;
            _lightingFactory = lightingFactory;
            _studentData = studentData;

            // The DownloadWaitEvent wraps this scene manager, so the state manager's wait depends
            // on IsDownloaded.
            stateManager.WaitFor(Download());

            _disposables = new List<IDisposable>();

            // On lets-go, TearDown disposes the objects this scene created.
            _letsGoButton.OnLetsGo += TearDown;
        }

        public void Dispose()
        {
            
        }

        public void Initialize()
        {
            // Always start the scene unPaused, this should NOT be needed but to make sure
            // some other code doesn't leave the game in a paused state.
            UnPause();
            
            // StartScene later calls Start on this controller, so it must exist before all waited
            // items are ready.
            _uiController = _uiFactory.Create(this);

            _audioSourceFactory.Get2DAudioSource(AudioSourceType.Music);
            _audioSourceFactory.Get2DAudioSource(AudioSourceType.Ambient);

            _studentData.ArrivedAtRewards();
            
            // The waits are added before the items manager starts loading, so a quick load cannot
            // be missed by the readiness check.
            WaitFor(_placeableItemsManager);
            WaitFor(_monkeyFactory);
            WaitFor(_batchingBuddy);

            _placeableItemsManager.Initialize();
            _disposables.Add(_monkeyFactory.Create());
            _cameraFactory.Create();
            _lightingFactory.Create();
            
            var frameRate = new GameObject("FrameRate");
            frameRate.AddComponent<FrameRateDisplay>();
        }

        public void Pause()
        {
            _pauseableManager.Pause();
        }

        public void UnPause()
        {
            _pauseableManager.Unpause();
        }

        /// <summary>
        /// Disposes what Initialize added to _disposables (the monkey factory's result) and then
        /// the asset loader.
        /// </summary>
        private void TearDown()
        {
            foreach(IDisposable disposable in _disposables)
            {
                disposable.Dispose();
            }

            _assetLoader.Dispose();
        }

        protected void WaitFor(IReady item)
        {
            _waitingFor.Add(item);
        }

        /// <summary>
        /// Reading this property has a side effect: the first time every waited item is ready, it
        /// starts the scene.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                bool isDownloaded = true;
                foreach(IReady ready in _waitingFor)
                {
                    if (!ready.IsReady)
                    {
                        isDownloaded = false;
                    }
                }

                if(isDownloaded && !_sceneStarted)
                {
                    _sceneStarted = true;
                    StartScene();
                }

                return isDownloaded;
            }
        }
        
        /// <summary>
        /// Starts the UI and then plays the music and ambient clips that the asset loader holds.
        /// </summary>
        protected void StartScene()
        {
            _uiController.Start();
            _audioSourceManager.MusicStart(_assetLoader.MusicAudioClip);
            _audioSourceManager.AmbientStart(_assetLoader.AmbientAudioClip);
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }
    }
}
