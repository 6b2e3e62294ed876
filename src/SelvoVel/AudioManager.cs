/*
 * Drives an activity's sound from a per-frame Update: one sequence at a time on _audioChannel,
 * tracked by _sequence, _sequenceIndex and _current, and any number of effects kept as SfxPlay
 * entries in _sfxPlays. Every Play and PlayInstruction overload funnels into PlaySequence, which
 * interrupts the running sequence, raises the start events and hands off to PlayNext; Update then
 * advances through PlayNext until EndSequence. Effects enter through PlaySfx and
 * StartSfxIfDownloaded and leave through EndSfx, the only place an effect's own channel is
 * disposed. The last instruction is kept separately so the replay methods can play it again in
 * another mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Media;
using SelvoVel.Sprites;
using Uniject;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// Plays audio sequences one audio after another on its audio channel, and sound effects on
    /// channels of their own or on the single sfx channel. A new sequence interrupts the one
    /// playing. Each frame it sees which audios have finished: a finished audio raises its Stopped
    /// and AudioStopped, then the next audio of the sequence starts (raising its Started and
    /// AudioStarted) or the sequence ends, raising AudioSequenceStopped and setting IsFinished.
    /// An audio that has not loaded yet starts once it has.
    /// </summary>
    public class AudioManager : ComponentBase, IAudioManager
    {
        private IMediaSet _mediaSet;
        private readonly IAudioFactory _audioFactory;
        private readonly MediaElementLoaderFactory _mediaElementLoaderFactory;
        private readonly ISoundChannelFactory _soundChannelFactory;
        private readonly IAudioClipFactory _audioClipFactory;
        private readonly ILogger _logger;
        private readonly ISoundChannel _audioChannel;
        private readonly ISoundChannel _singleSfxChannel;
        /// <summary>
        /// Stands for the single sfx channel as a whole: it never plays itself, but raises Started
        /// and Stopped as single-channel effects start and end, so callers of
        /// GetSingleSoundFxChannel can follow that channel.
        /// </summary>
        private readonly Audio _singleSoundFxChannelAudio;
        private readonly List<SfxPlay> _sfxPlays = new List<SfxPlay>();

        private AudioSequence _sequence;
        private AudioSequencePlayingMode _playingMode;
        /// <summary>
        /// Holds -1 before the first audio; PlayNext increments first, so the first audio played is
        /// index 0.
        /// </summary>
        private int _sequenceIndex;
        private Audio _current;
        /// <summary>
        /// False while _current waits for its clip; Update keeps calling StartCurrentIfDownloaded
        /// until it starts.
        /// </summary>
        private bool _currentStarted;
        private bool _sfxPausedWhilePlaying;
        private AudioSequence _lastInstruction;
        /// <summary>
        /// Counts sequences holding an L1Fade audio that ran to their end without interruption;
        /// nothing here resets it.
        /// </summary>
        private int _fadeL1TimesThrough;
        private bool _loopSfxChannel;
        private bool _disposed;

        public event AudioEventHandler AudioStarted;
        public event AudioEventHandler AudioStopped;
        public event AudioSequenceEventHandler AudioSequenceStarted;
        public event AudioSequenceEventHandler AudioSequenceStopped;

        public AudioManager(GameObjectBase gameObject, IMediaSet mediaSet, IAudioFactory audioFactory, MediaElementLoaderFactory mediaElementLoaderFactory,
            ISoundChannelFactory soundChannelFactory, IAudioClipFactory audioClipFactory, ILogger logger) : base(gameObject)
        {
            _mediaSet = mediaSet;
            _audioFactory = audioFactory;
            _mediaElementLoaderFactory = mediaElementLoaderFactory;
            _soundChannelFactory = soundChannelFactory;
            _audioClipFactory = audioClipFactory;
            _logger = logger;

            _audioChannel = soundChannelFactory.Create("AudioManager");
            _singleSfxChannel = soundChannelFactory.Create("SingleSfx");
            _singleSoundFxChannelAudio = (Audio)audioFactory.Create(_singleSfxChannel, "SingleSfx");
            // Starts true because no sequence is playing; PlaySequence clears it and EndSequence
            // sets it again.
            IsFinished = true;
        }

        public bool IsFinished { get; set; }

        /// <summary>
        /// The media set that audio played by name is looked up in: the running activity's, where
        /// its RecordingManager files its recordings.
        /// </summary>
        public IMediaSet MediaSet
        {
            // The set is read only when an audio is created by name, so audio created before a
            // change is not affected by it.
            set { _mediaSet = value; }
        }

        #region Play

        public AudioWaitEvent Play(AudioSequence audioSequence, bool pauseAllSfxWhilePlaying = false)
        {
            return PlaySequence(audioSequence, AudioSequencePlayingMode.Normal, pauseAllSfxWhilePlaying);
        }

        public AudioWaitEvent Play(string audioName, AudioType audioType, bool pauseAllSfxWhilePlaying = false)
        {
            return Play(_audioFactory.Create(_mediaSet, audioName, audioType), pauseAllSfxWhilePlaying);
        }

        public AudioWaitEvent Play(IAudio audio, bool pauseAllSfxWhilePlaying = false)
        {
            return Play(new AudioSequence(audio), pauseAllSfxWhilePlaying);
        }

        /// <summary>
        /// The clip is kept as a recording under the name and played like any audio.
        /// </summary>
        public void Play(string audioName, IAudioClip audioClip)
        {
            // Built directly as an Sfx-typed Audio rather than through _audioFactory, so the name
            // is not looked up in _mediaSet; it still plays as a sequence and interrupts the
            // current one.
            var audioRecord = new AudioRecord(0, audioName, audioName, 0, null);
            Play(new Audio(audioName, AudioType.Sfx, audioRecord, _mediaElementLoaderFactory.CreateRecording(audioRecord, audioClip)));
        }

        /// <summary>
        /// The bytes are a WAV file of 16-bit samples, as recordings are stored.
        /// </summary>
        public AudioWaitEvent PlayBytes(byte[] bytes)
        {
            // Assumes the canonical 44-byte WAV header with no extra chunks: bytes 22-23 hold the
            // channel count, bytes 24-27 the sample rate, and everything after byte 44 is taken as
            // samples, so a 1,044-byte file gives 1,000 sample bytes. Input shorter than the
            // header throws before anything plays.
            const int headerSize = 44;
            var channels = BitConverter.ToInt16(bytes, 22);
            var frequency = BitConverter.ToInt32(bytes, 24);
            var samples = new byte[bytes.Length - headerSize];
            Array.Copy(bytes, headerSize, samples, 0, samples.Length);

            const string name = "PlayBytes";
            var audioRecord = new AudioRecord(0, name, name, bytes.Length, null);
            var clip = _audioClipFactory.Create(samples, channels, frequency);
            return Play(new Audio(name, AudioType.Sfx, audioRecord, _mediaElementLoaderFactory.CreateRecording(audioRecord, clip)));
        }

        public AudioWaitEvent PlayInstruction(string audioName, AudioType audioType, bool pauseAllSfxWhilePlaying = false)
        {
            return PlayInstruction(_audioFactory.Create(_mediaSet, audioName, audioType), pauseAllSfxWhilePlaying);
        }

        public AudioWaitEvent PlayInstruction(IAudio audio, bool pauseAllSfxWhilePlaying = false)
        {
            return PlayInstruction(new AudioSequence(audio), pauseAllSfxWhilePlaying);
        }

        public AudioWaitEvent PlayInstruction(AudioSequence audioSequence, bool pauseAllSfxWhilePlaying = false)
        {
            // Stored before playing, so a replay still works if this sequence is later
            // interrupted.
            SetLastInstruction(audioSequence);
            return Play(audioSequence, pauseAllSfxWhilePlaying);
        }

        public AudioSequence GetLastInstruction()
        {
            return _lastInstruction;
        }

        public void SetLastInstruction(string audioName, AudioType audioType)
        {
            SetLastInstruction(_audioFactory.Create(_mediaSet, audioName, audioType));
        }

        public void SetLastInstruction(AudioSequence audioSequence)
        {
            _lastInstruction = audioSequence;
        }

        public void SetLastInstruction(IAudio audio)
        {
            SetLastInstruction(new AudioSequence(audio));
        }

        /// <summary>
        /// Played as the Listen button plays it.
        /// </summary>
        public AudioWaitEvent ReplayLastInstruction()
        {
            return ReplayLastInstruction(AudioSequencePlayingMode.L1, _lastInstruction);
        }

        /// <summary>
        /// Only the first-language audios of the last instruction, or all of it when it has none.
        /// </summary>
        public AudioWaitEvent ReplayLastInstructionL1()
        {
            if (_lastInstruction == null)
            {
                // With no last instruction, nothing is interrupted or started; the wait is still
                // built on this manager, as in every other case.
                return new AudioWaitEvent(this);
            }

            var l1Audios = _lastInstruction.Audios.Where(a => a.AudioType == AudioType.L1 || a.AudioType == AudioType.L1Fade).ToArray();
            // For example, an instruction of [L1, Sfx, L1Fade] replays as [L1, L1Fade], while one
            // with no L1 or L1Fade audio replays whole; either way it runs in Repeat mode.
            return ReplayLastInstruction(AudioSequencePlayingMode.Repeat, l1Audios.Length > 0 ? new AudioSequence(l1Audios) : _lastInstruction);
        }

        public AudioWaitEvent ReplayLastInstructionTimeOut()
        {
            return ReplayLastInstruction(AudioSequencePlayingMode.TimeOut, _lastInstruction);
        }

        private AudioWaitEvent ReplayLastInstruction(AudioSequencePlayingMode playingMode, AudioSequence audioSequence)
        {
            if (audioSequence == null)
            {
                return new AudioWaitEvent(this);
            }
            return PlaySequence(audioSequence, playingMode, false);
        }

        public int GetFadeL1TimesThrough()
        {
            return _fadeL1TimesThrough;
        }

        private AudioWaitEvent PlaySequence(AudioSequence audioSequence, AudioSequencePlayingMode playingMode, bool pauseAllSfxWhilePlaying)
        {
            // The old sequence ends first, raising its stop events with interrupted set and
            // resuming any effects it had paused, before any field below is overwritten.
            InterruptAudioSequence();

            _sequence = audioSequence;
            _playingMode = playingMode;
            _sequenceIndex = -1;
            _sfxPausedWhilePlaying = pauseAllSfxWhilePlaying;
            IsFinished = false;

            if (pauseAllSfxWhilePlaying)
            {
                PauseAllSfx();
            }

            var e = new AudioSequenceEventArgs(audioSequence, playingMode, false);
            audioSequence.RaiseStartedEvent(this, e);
            if (AudioSequenceStarted != null) AudioSequenceStarted(this, e);

            // An empty sequence ends inside this call, so its stop events fire and IsFinished is
            // true again before the wait is returned.
            PlayNext();
            return new AudioWaitEvent(this);
        }

        private void PlayNext()
        {
            _sequenceIndex++;
            // Cleared before the end check so that EndSequence and Update never treat an audio
            // that has finished as current.
            _current = null;
            _currentStarted = false;

            if (_sequenceIndex >= _sequence.Audios.Count)
            {
                EndSequence(false);
                return;
            }

            _current = (Audio)_sequence.Audios[_sequenceIndex];
            StartCurrentIfDownloaded();
        }

        private void StartCurrentIfDownloaded()
        {
            // A clip still loading leaves _currentStarted false; Update retries every frame, so
            // AudioStarted fires only once the audio actually starts.
            if (!_current.IsDownloaded) return;

            _currentStarted = true;
            _current.Play(_audioChannel);
            if (AudioStarted != null) AudioStarted(this, new AudioEventArgs(_current, _current.AudioRecord));
        }

        private void EndSequence(bool interrupted)
        {
            // The sequence is cleared before events are raised, so a handler that plays new audio
            // finds nothing to interrupt, and nothing later in EndSequence overwrites the state
            // that play sets.
            var audioSequence = _sequence;
            _sequence = null;
            _current = null;

            // Interrupted sequences never count towards GetFadeL1TimesThrough.
            if (!interrupted && audioSequence.Audios.Any(a => a.AudioType == AudioType.L1Fade))
            {
                _fadeL1TimesThrough++;
            }
            if (_sfxPausedWhilePlaying)
            {
                _sfxPausedWhilePlaying = false;
                ResumeAllSfx();
            }

            // Set before the stop events, so a handler sees the manager as finished; a handler
            // that starts another sequence makes it false again.
            IsFinished = true;
            var e = new AudioSequenceEventArgs(audioSequence, _playingMode, interrupted);
            audioSequence.RaiseStoppedEvent(this, e);
            if (AudioSequenceStopped != null) AudioSequenceStopped(this, e);
        }

        protected override void Update()
        {
            if (_current != null)
            {
                if (!_currentStarted)
                {
                    StartCurrentIfDownloaded();
                }
                else
                {
                    var finished = _current;
                    var audioSequence = _sequence;
                    if (finished.Update())
                    {
                        if (AudioStopped != null) AudioStopped(this, new AudioEventArgs(finished, finished.AudioRecord));
                        // A handler may have played or interrupted audio already.
                        if (_sequence == audioSequence && _current == finished)
                        {
                            PlayNext();
                        }
                    }
                }
            }

            // Iterates over a copy because EndSfx removes entries from _sfxPlays during the loop.
            foreach (var sfxPlay in _sfxPlays.ToList())
            {
                if (!sfxPlay.Started)
                {
                    StartSfxIfDownloaded(sfxPlay);
                }
                else if (sfxPlay.Audio.Update())
                {
                    // A looping play, or any single-channel play while SetLoopSfxChannel(true)
                    // holds, restarts on the same channel without going through
                    // StartSfxIfDownloaded, so the channel audio's Started is not raised again.
                    if (sfxPlay.Loop || (sfxPlay.SingleChannel && _loopSfxChannel))
                    {
                        sfxPlay.Audio.Play(sfxPlay.SoundChannel);
                    }
                    else
                    {
                        EndSfx(sfxPlay);
                    }
                }
            }
        }

        #endregion

        #region SFX

        public SfxWaitEvent PlaySfx(string sfx)
        {
            return PlaySfx(_audioFactory.Create(_mediaSet, sfx, AudioType.Sfx));
        }

        /// <summary>
        /// There is no sound output, so the volume is not used.
        /// </summary>
        public SfxWaitEvent PlaySfx(IAudio audio, float volume = 0.5f, bool loop = false, bool singleChannel = false)
        {
            if (singleChannel)
            {
                // At most one effect plays on the single channel; whatever is there is stopped
                // first, raising Stopped on the channel audio.
                InterruptSingleChannelSfx();
            }

            // Every other effect gets a fresh channel named after its audio, owned by this play
            // and disposed when the play ends.
            var sfxPlay = new SfxPlay
            {
                Audio = (Audio)audio,
                Loop = loop,
                SingleChannel = singleChannel,
                SoundChannel = singleChannel ? _singleSfxChannel : _soundChannelFactory.Create("Sfx_" + audio.AudioName)
            };
            _sfxPlays.Add(sfxPlay);
            StartSfxIfDownloaded(sfxPlay);
            return new SfxWaitEvent(sfxPlay.SoundChannel);
        }

        private void StartSfxIfDownloaded(SfxPlay sfxPlay)
        {
            if (!sfxPlay.Audio.IsDownloaded) return;

            sfxPlay.Started = true;
            sfxPlay.Audio.Play(sfxPlay.SoundChannel);
            if (sfxPlay.SingleChannel)
            {
                // Only single-channel starts are reported, through the channel audio returned by
                // GetSingleSoundFxChannel.
                _singleSoundFxChannelAudio.RaiseStarted();
            }
        }

        private void EndSfx(SfxPlay sfxPlay)
        {
            _sfxPlays.Remove(sfxPlay);
            if (sfxPlay.SingleChannel)
            {
                _singleSoundFxChannelAudio.RaiseStopped();
            }
            else
            {
                // The single channel is shared and stays open until Dispose; only per-play
                // channels are disposed here.
                sfxPlay.SoundChannel.Dispose();
            }
        }

        private void StopSfx(SfxPlay sfxPlay)
        {
            sfxPlay.Audio.Stop();
            EndSfx(sfxPlay);
        }

        public IAudio GetSingleSoundFxChannel()
        {
            return _singleSoundFxChannelAudio;
        }

        public void SetLoopSfxChannel(bool loop)
        {
            // The flag is read each time a play finishes, so it also affects single-channel
            // effects that are already playing.
            _loopSfxChannel = loop;
        }

        public void PauseSfx(string sfx, bool singleChannel = false)
        {
            // Matches by name, so every effect of that name on the chosen kind of channel is
            // paused.
            foreach (var sfxPlay in FindSfx(singleChannel).Where(s => s.Audio.AudioName == sfx))
            {
                sfxPlay.Audio.Pause();
            }
        }

        public void PauseSfx(IAudio audio, bool singleChannel = false)
        {
            foreach (var sfxPlay in FindSfx(singleChannel).Where(s => s.Audio == audio))
            {
                sfxPlay.Audio.Pause();
            }
        }

        public void ResumeSfx(string sfx, bool singleChannel = false)
        {
            foreach (var sfxPlay in FindSfx(singleChannel).Where(s => s.Audio.AudioName == sfx))
            {
                sfxPlay.Audio.Resume();
            }
        }

        public void ResumeSfx(IAudio audio, bool singleChannel = false)
        {
            foreach (var sfxPlay in FindSfx(singleChannel).Where(s => s.Audio == audio))
            {
                sfxPlay.Audio.Resume();
            }
        }

        private IEnumerable<SfxPlay> FindSfx(bool singleChannel)
        {
            // Returns a list copy, so callers that stop effects while iterating do not change the
            // sequence they are walking.
            return _sfxPlays.Where(s => s.SingleChannel == singleChannel).ToList();
        }

        public void PauseAllSfx()
        {
            foreach (var sfxPlay in _sfxPlays)
            {
                sfxPlay.Audio.Pause();
            }
        }

        public void ResumeAllSfx()
        {
            foreach (var sfxPlay in _sfxPlays)
            {
                sfxPlay.Audio.Resume();
            }
        }

        public void PopoutMomet()
        {
            // Only effects are paused; a playing sequence carries on.
            PauseAllSfx();
        }

        public void DropMomet()
        {
            ResumeAllSfx();
        }

        #endregion

        #region Interrupt

        /// <summary>
        /// Stops the sequence playing, as an interrupted wait on it asks.
        /// </summary>
        public void InterruptAudio()
        {
            InterruptAudioSequence();
        }

        public void InterruptAudioSequence()
        {
            // With no sequence there is nothing to stop, and no event is raised.
            if (_sequence == null) return;

            var current = _current;
            _current = null;
            // AudioStopped is raised only for an audio that is playing; one still waiting for its
            // clip ends without it.
            if (current != null && current.IsPlaying)
            {
                current.Stop();
                if (AudioStopped != null) AudioStopped(this, new AudioEventArgs(current, current.AudioRecord));
            }
            EndSequence(true);
        }

        /// <summary>
        /// Stops the sound effect added last, outside the single channel.
        /// </summary>
        public void InterruptSfxChannel()
        {
            // New effects are appended to _sfxPlays, so this picks the latest effect outside the
            // single channel, whether started or still loading.
            var sfxPlay = _sfxPlays.LastOrDefault(s => !s.SingleChannel);
            if (sfxPlay != null)
            {
                StopSfx(sfxPlay);
            }
        }

        public void InterruptSingleChannelSfx()
        {
            foreach (var sfxPlay in FindSfx(true))
            {
                StopSfx(sfxPlay);
            }
        }

        public void InterruptNonSingleChannelSfx()
        {
            foreach (var sfxPlay in FindSfx(false))
            {
                StopSfx(sfxPlay);
            }
        }

        public void InterruptAllAudio()
        {
            InterruptAudioSequence();
            InterruptSingleChannelSfx();
            InterruptNonSingleChannelSfx();
        }

        #endregion

        public override void Dispose()
        {
            // A second call does nothing; the first interrupts everything, raising stop events,
            // before the channels are closed.
            if (_disposed) return;
            _disposed = true;

            InterruptAllAudio();
            _audioChannel.Dispose();
            _singleSfxChannel.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// A sound effect playing or waiting for its clip to load.
        /// </summary>
        private class SfxPlay
        {
            public Audio Audio { get; set; }
            public ISoundChannel SoundChannel { get; set; }
            public bool Loop { get; set; }
            public bool SingleChannel { get; set; }
            /// <summary>
            /// False until the clip has loaded and Play has been called; Update retries entries
            /// that have not started every frame.
            /// </summary>
            public bool Started { get; set; }
        }
    }
}
