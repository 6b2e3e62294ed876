using System;
using SelvoVel.Media;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// An audio of a media set, or the sound of one channel. The audio manager plays it on a
    /// channel; it plays until the channel's source stops, which Update reports, and raises
    /// Started and Stopped as it begins and ends.
    /// </summary>
    public class Audio : IAudio
    {
        private readonly IMediaElementLoader _mediaElementLoader;
        private ISoundChannel _soundChannel;
        private bool _paused;
        private bool _disposed;

        public event AudioEventHandler Started;
        public event AudioEventHandler Stopped;
        /// <summary>
        /// No media in use carries cue points, so this is never raised.
        /// </summary>
        public event CuePointReachedEventHandler CuePointReached;
        /// <summary>
        /// There is no sound output to sample, so this is never raised.
        /// </summary>
        public event EventHandler<AudioSampledEventArgs> VolumeLevelUpdated;

        /// <summary>
        /// An audio of a media set; the loader brings its clip.
        /// </summary>
        public Audio(string audioName, AudioType audioType, AudioRecord audioRecord, IMediaElementLoader mediaElementLoader)
        {
            AudioName = audioName;
            AudioType = audioType;
            AudioRecord = audioRecord;
            _mediaElementLoader = mediaElementLoader;
        }

        /// <summary>
        /// The sound of a channel, whatever is played on it.
        /// </summary>
        public Audio(ISoundChannel soundChannel, string audioName)
        {
            AudioName = audioName;
            AudioType = AudioType.Sfx;
            _soundChannel = soundChannel;
        }

        public string AudioName { get; private set; }

        public AudioType AudioType { get; private set; }

        /// <summary>
        /// Null for a channel's sound.
        /// </summary>
        public AudioRecord AudioRecord { get; private set; }

        public bool IsPlaying { get; private set; }

        /// <summary>
        /// The loaded clip, or the clip on the channel for a channel's sound.
        /// </summary>
        public IAudioClip Clip
        {
            get
            {
                if (_mediaElementLoader == null)
                {
                    return _soundChannel.AudioSource.Clip;
                }
                var element = _mediaElementLoader.MediaElement as AudioElement;
                return element == null ? null : element.AudioClip;
            }
        }

        public bool IsPaused
        {
            get { return _paused; }
        }

        /// <summary>
        /// Seconds; 0 until the clip has loaded.
        /// </summary>
        public float TotalTime
        {
            get
            {
                var clip = Clip;
                return clip == null || clip.Frequency == 0 ? 0 : (float)clip.Samples / clip.Frequency;
            }
        }

        public bool IsDownloaded
        {
            get { return _mediaElementLoader == null || _mediaElementLoader.CheckDownloadStatus(); }
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        /// <summary>
        /// Starts the clip on the channel, which from then on is this audio's.
        /// </summary>
        public void Play(ISoundChannel soundChannel)
        {
            _soundChannel = soundChannel;
            if (_mediaElementLoader != null)
            {
                _soundChannel.AudioSource.Clip = Clip;
            }
            _soundChannel.AudioSource.Play();
            _paused = false;
            RaiseStarted();
        }

        /// <summary>
        /// Called each frame while the audio plays; true once the channel has finished the clip,
        /// after Stopped has been raised.
        /// </summary>
        public bool Update()
        {
            if (!IsPlaying || _paused || _soundChannel.AudioSource.IsPlaying)
            {
                return false;
            }
            RaiseStopped();
            return true;
        }

        public void RaiseStarted()
        {
            IsPlaying = true;
            if (Started != null) Started(this, new AudioEventArgs(this, AudioRecord));
        }

        public void RaiseStopped()
        {
            IsPlaying = false;
            if (Stopped != null) Stopped(this, new AudioEventArgs(this, AudioRecord));
        }

        public void Stop()
        {
            if (!IsPlaying) return;
            _soundChannel.AudioSource.Stop();
            _paused = false;
            RaiseStopped();
        }

        /// <summary>
        /// The source cannot hold its place, so Resume plays the clip from its start.
        /// </summary>
        public void Pause()
        {
            if (!IsPlaying || _paused) return;
            _paused = true;
            _soundChannel.AudioSource.Stop();
        }

        public void Resume()
        {
            if (!_paused) return;
            _paused = false;
            _soundChannel.AudioSource.Play();
        }

        /// <summary>
        /// There is no sound output, so the pitch changes nothing.
        /// </summary>
        public void SetPitch(double pitch)
        {
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Stop();
            if (_mediaElementLoader != null)
            {
                _mediaElementLoader.Dispose();
            }
            Started = null;
            Stopped = null;
            CuePointReached = null;
            VolumeLevelUpdated = null;
        }
    }
}
