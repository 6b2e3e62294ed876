/*
 * Records microphone audio under prefixed names and registers each finished take in the shared
 * media set for playback or byte export. Start prepares the microphone and begins the pausable
 * lifecycle, whose OnStart starts capture. A timer enforces a minimum delay before OnStop actually
 * stops the microphone. When the microphone reports the recording ready, the handler creates an
 * AudioRecord, passes a Unity clip to the loader factory and adds the entry to the media set,
 * which the playback wait event polls. Microphones without file system access have their clips
 * kept in memory.
 */
using System;
using ValneRex.Primitives;
using System.Collections.Generic;
using System.Linq;
using Lanvania.Framework.Recording;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using Uniject;
using Uniject.Impl;

namespace SelvoVel
{
    public class RecordingManager : IDisposable, IPausable, IRecordingManager
    {
        /// <summary>
        /// Prepended to every caller-supplied name, so "intro" is stored and looked up as
        /// "Recording_intro".
        /// </summary>
        public const string RecordingPrefix = "Recording_";
        /// <summary>
        /// Minimum delay, in the activity timer's units, between Start and the microphone stopping.
        /// </summary>
        public const int StopDelay = 1000;

        private readonly IAudioManager _audioManager;
		private readonly IPauseManager _pauseManager;
        private readonly IMediaSet _mediaSet;
        private readonly IMediaElementLoaderFactory _mediaElementLoaderFactory;
        private readonly IActivityTimerFactory _activityTimerFactory;
        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Prefixed name of the latest recording, set by InitializeMic and read by OnStart and the
        /// ready handler.
        /// </summary>
        private string _currentRecordingName;
        /// <summary>
        /// Set by Start's timer once the minimum delay has passed; RecordingStop clears it.
        /// </summary>
        private bool _canStop;
        private IActivityTimer _stopTimer;
        /// <summary>
        /// Created only for microphones without file system access; it then holds each clip for
        /// GetRawAudioData, and other code null-checks it.
        /// </summary>
        private readonly Dictionary<string, IAudioClip> _recordingAudioClips;

        public RecordingManager(IAudioManager audioManager,
                                IPauseManager pauseManager,
                                IMediaSet mediaSet,
                                IMicrophone microphone,
                                IMediaElementLoaderFactory mediaElementLoaderFactory,
                                IActivityTimerFactory activityTimerFactory,
                                ILogger logger,
                                IDateTime dateTime)
        {
            _audioManager = audioManager;
            _pauseManager = pauseManager;
            // Registration is undone in Dispose on both the explicit and the finalizer paths.
            _pauseManager.Add(this);
            _mediaSet = mediaSet;
            _mediaElementLoaderFactory = mediaElementLoaderFactory;
            _activityTimerFactory = activityTimerFactory;
            _logger = logger;
            _dateTime = dateTime;
            _microphone = microphone;

            if (!(_microphone is IMicWithFileSystemAccess)) _recordingAudioClips = new Dictionary<string, IAudioClip>();
        }

        bool IPausable.HasStartBeenCalled { get; set; }
        bool IPausable.HasOnStartedBeenCalled { get; set; }
        int IPausable.PauseCount { get; set; }
        /// <summary>
        /// Any pause count above zero counts as paused.
        /// </summary>
        bool IPausable.IsPaused => ((IPausable) this).PauseCount > 0;

        /// <summary>
        /// Start uses this to refuse overlapping recordings; it is false before the lifecycle
        /// starts and while paused.
        /// </summary>
        bool IPausable.IsPlaying => ((IPausable) this).HasStartBeenCalled && !((IPausable) this).IsPaused;

        private readonly IMicrophone _microphone;

        void IPausable.OnStart()
        {
            _microphone.Start(_currentRecordingName);
        }

        void IPausable.OnStop()
        {
            // ReSharper disable once ExceptionNotDocumented
            if (_canStop)
            {
                RecordingStop();
            }
            else if (_stopTimer != null)
            {
                // Start's timer is still pending, so the stop is chained onto it. A stop requested
                // right after Start takes effect only when that timer fires.
                _stopTimer.ActivityTimerEventHandler += delegate { RecordingStop(); };
            }
            else
            {
                // No pending timer: wait a full StopDelay before stopping.
                _stopTimer = _activityTimerFactory.Create(StopDelay, delegate { RecordingStop(); });

                _stopTimer.Start();
            }
        }

        void IPausable.OnPause()
        {
            // Pausing stops the microphone at once, without the minimum delay that OnStop applies.
            RecordingStop();
        }

        void IPausable.OnResume() { }

        public void Start(string recordingName)
        {
            if (((IPausable) this).IsPlaying)
            {
                _logger.Error("Trying to start a recording while already recording.");
                return;
            }

            // ReSharper disable once ExceptionNotDocumented
            InitializeMic(recordingName);

            // Starts the minimum-length countdown that OnStop consults.
            _stopTimer = _activityTimerFactory.Create(StopDelay, delegate { _canStop = true; });
            _stopTimer.Start();
        }

        void InitializeMic(string recordingName) 
        {
            _microphone.Initialize();
            // Subscribed on every Start; the handler unsubscribes after its first notification.
            _microphone.RecordingReadyToPlay += MicrophoneOnRecordingReadyToPlay;
            _currentRecordingName = RecordingPrefix + recordingName;
            ((IPausable) this)._internal_Start();
        }

        public bool Contains(string recordingName)
        {
            // A recording counts only once the ready handler has added it to the media set.
            return _mediaSet.Audios.Any(k => k.Key.Name == (RecordingPrefix + recordingName));
        }

        public void Remove(string recordingName)
        {
            var record = _mediaSet.Audios.FirstOrDefault(a => a.Key.Name == (RecordingPrefix + recordingName));

            // KeyValuePair is a struct, so a missing name yields the default pair, which this test
            // detects.
            if (!record.Equals(default(KeyValuePair<AudioLookup, AudioRecord>)))
            {
                _mediaElementLoaderFactory.Remove(record.Value);
                _mediaSet.Audios.Remove(record.Key);
                
                _recordingAudioClips?.Remove(record.Key.Name);
            }
        }

        public AudioWaitEvent PlayRecording(string recordingName)
        {
            return _audioManager.Play(RecordingPrefix + recordingName, AudioType.Recording);
        }

        public byte[] GetRawAudioData(string recordingName)
        {
            var fixedRecordingName = RecordingPrefix + recordingName;
            if (_mediaSet.Audios.Any(k => k.Key.Name == fixedRecordingName))
            {
                try
                {
                    var micWithFileSystemAccess = _microphone as IMicWithFileSystemAccess;
                    // File-backed microphones read bytes by name; otherwise the stored clip is
                    // encoded as WAV, and a missing dictionary entry throws KeyNotFoundException.
                    return micWithFileSystemAccess != null ? micWithFileSystemAccess.GetRawBytes(fixedRecordingName) : _recordingAudioClips[fixedRecordingName].GetWavBytes();
                }
                catch (KeyNotFoundException)
                {
                    _logger.Error("Can't find audio clip for recording: " + fixedRecordingName);
                    return new byte[0];
                }
            }

            // Unknown names give a warning and an empty array, not an exception.
            _logger.Warning($"Requested raw data for a non-existent recording \"{recordingName}\"");
            return new byte[0];
        }

        public MicrophoneAuthorizationWaitEvent RequestPermission()
        {
            // Authorization is requested only when missing; the wait event is returned either way.
            if (!_microphone.IsAuthorized)
            {
                _microphone.AuthorizeMicrophone();
            }
            return new MicrophoneAuthorizationWaitEvent(_microphone, _dateTime);
        }

        public bool HasPermission()
        {
            return _microphone.IsAuthorized;
        }

        private void MicrophoneOnRecordingReadyToPlay(object sender, EventArgs eventArgs)
        {
            var samples = 0;

            if (_microphone != null && _microphone.Recording != null)
            {
                // For example, 2 channels of 44100 samples give 88200; without a recording the
                // count stays 0.
                samples = _microphone.Recording.Channels * _microphone.Recording.Samples;
            }

            var audioRecord = new AudioRecord(0, _currentRecordingName, _currentRecordingName, samples);

            if (_recordingAudioClips != null)
            {
                // Re-recording under the same name disposes the previous clip before replacing it.
                if (_recordingAudioClips.ContainsKey(_currentRecordingName))
                {
                    _recordingAudioClips[_currentRecordingName].Dispose();
                    _recordingAudioClips[_currentRecordingName] = null;
                }
                _recordingAudioClips[_currentRecordingName] = _microphone.Recording;
            }

            // With no recording, null is passed instead of a converted clip.
            _mediaElementLoaderFactory.CreateRecording(audioRecord, _microphone.Recording?.ConvertToAUnityAudioClip());

            // An existing entry is kept, so re-recording adds no duplicate key.
            if (_mediaSet.Audios.All(k => k.Key.Name != _currentRecordingName))
            {
                var key = new AudioLookup(_currentRecordingName);
                // ReSharper disable once ExceptionNotDocumented
                _mediaSet.Audios.Add(key, audioRecord);
            }

            _microphone.RecordingReadyToPlay -= MicrophoneOnRecordingReadyToPlay;
        }

        public WaitEvent GetRecordingPlaybackWaitEvent(string recordingName)
        {
            // Finishes once the ready handler has added the prefixed name to the media set.
            return new RecordingReadyForPlaybackWaitEvent(_mediaSet, RecordingPrefix + recordingName);
        }

        private void RecordingStop()
        {
            _microphone.Stop();
            // Clearing both fields lets the next Start and OnStop begin from a fresh state.
            _canStop = false;
            _stopTimer = null;
        }

        #region Dispose

        private bool _disposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
				_pauseManager.Remove(this);

                // Managed members are released only on explicit Dispose, not from the finalizer.
                if (disposing)
                {
                    if (_stopTimer != null)
                    {
                        _stopTimer.Dispose();
                        _stopTimer = null;
                    }
                    
                    _microphone.Dispose();

                    if (_recordingAudioClips != null)
                    {
                        foreach (var keyValuePair in _recordingAudioClips)
                        {
                            keyValuePair.Value.Dispose();
                        }

                        _recordingAudioClips.Clear();
                    }
                }
                
                // Later calls do nothing once this is set.
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); 
        }

        ~RecordingManager()
        {
            Dispose(false);
        }

        #endregion
    }
}
