using System;
using ValneRex.Media;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// Plays instructions, sequences and sound effects; instruction plays also record the "last
    /// instruction" that Replay calls repeat.
    /// </summary>
    public interface IAudioManager : IDisposable
    {
        /// <summary>
        /// Used to play generic audio sequence that doesn't belong to any specific gameobject
        /// </summary>
        void Play(string audioName, IAudioClip audioClip);
        /// <summary>
        /// Settable, so callers can override the completion state that the manager reports.
        /// </summary>
        bool IsFinished { get; set; }

        void InterruptAudio();

        /// <summary>
        /// Number of times the first-language fade has run, used for ReplayLastInstructionL1
        /// decisions.
        /// </summary>
        int GetFadeL1TimesThrough();

        #region The new Play methods

        /// <summary>
        /// Call this mathod when you want to play a random audio of the audioSequence.
        /// </summary>
        AudioWaitEvent Play(AudioSequence audioSequence, bool pauseAllSfxWhilePlaying = false);

        /// <summary>
        /// pauseAllSfxWhilePlaying pauses sound effects for the length of this play; they are
        /// resumed when it ends.
        /// </summary>
        AudioWaitEvent Play(string audioName, AudioType audioType, bool pauseAllSfxWhilePlaying = false);
        AudioWaitEvent Play(IAudio audio, bool pauseAllSfxWhilePlaying = false);

        /// <summary>
        /// Like Play, but also records this audio as the last instruction.
        /// </summary>
        AudioWaitEvent PlayInstruction(string audioName, AudioType audioType, bool pauseAllSfxWhilePlaying = false);
        AudioWaitEvent PlayInstruction(IAudio audio, bool pauseAllSfxWhilePlaying = false);
        /// <summary>
        /// Call this mathod when you want to play a random audio of the audioSequence and it becomes the last
        /// instruction so it's possible to re-play it later by calling ReplayLastInstruction().
        /// </summary>
        AudioWaitEvent PlayInstruction(AudioSequence audioSequence, bool pauseAllSfxWhilePlaying = false);

        /// <summary>
        /// Plays raw audio bytes, such as a recording, without a named asset.
        /// </summary>
        AudioWaitEvent PlayBytes(byte[] bytes);

        /// <summary>
        /// Gets the last instruction set by SetLastInstruction() or played by PlayInstruction()
        /// </summary>
        AudioSequence GetLastInstruction();


        /// <summary>
        /// The single sfx channel; sounds played with singleChannel true share it, so a new one
        /// replaces the current.
        /// </summary>
        IAudio GetSingleSoundFxChannel();

        /// <summary>
        /// Call this method if you want to set your last instruction without playing it.
        /// </summary>
        void SetLastInstruction(string audioName, AudioType audioType);
        /// <summary>
        /// Call this method if you want to set your last instruction without playing it.
        /// </summary>
        void SetLastInstruction(AudioSequence audioSequence);
        /// <summary>
        /// Records the last instruction without playing it.
        /// </summary>
        void SetLastInstruction(IAudio audio);

        /// <summary>
        /// Plays the last instruction set by SetLastInstruction() or played by PlayInstruction().
        /// </summary>
        AudioWaitEvent ReplayLastInstruction();

        /// <summary>
        /// Replays the last instruction in the first-language (L1) form.
        /// </summary>
        AudioWaitEvent ReplayLastInstructionL1();

        /// <summary>
        /// Replays the last instruction as a timeout prompt when the student has not responded.
        /// </summary>
        AudioWaitEvent ReplayLastInstructionTimeOut();

        #endregion

        #region SFX

        /// <summary>
        /// Sfx calls return SfxWaitEvent, not AudioWaitEvent, so they are waited on separately from
        /// instruction audio.
        /// </summary>
        SfxWaitEvent PlaySfx(string sfx);
        /// <summary>
        /// Default volume is 0.5; loop repeats until paused or interrupted; singleChannel routes
        /// the sound through the shared single channel.
        /// </summary>
        SfxWaitEvent PlaySfx(IAudio audio, float volume = 0.5f, bool loop = false, bool singleChannel = false);
        /// <summary>
        /// singleChannel must match the value the sound was played with so the right channel is
        /// paused.
        /// </summary>
        void PauseSfx(string sfx, bool singleChannel = false);
        void PauseSfx(IAudio audio, bool singleChannel = false);

        void ResumeSfx(string sfx, bool singleChannel = false);
        void ResumeSfx(IAudio audio, bool singleChannel = false);

        /// <summary>
        /// Pairs with ResumeAllSfx; the same pause is applied automatically when
        /// pauseAllSfxWhilePlaying is set.
        /// </summary>
        void PauseAllSfx();
        void ResumeAllSfx();

        /// <summary>
        /// A popout moment: the narration that starts it is heard alone, the sound effects paused
        /// until DropMomet resumes them, as pauseAllSfxWhilePlaying does for one play.
        /// </summary>
        void PopoutMomet();
        void DropMomet();

        #endregion

        #region Events

        /// <summary>
        /// Event raised when audio has started playing.
        /// </summary>
        event AudioEventHandler AudioStarted;

        /// <summary>
        /// Event raised when audio has finish playing.
        /// </summary>
        event AudioEventHandler AudioStopped;

        /// <summary>
        /// Raised once per whole sequence, while AudioStarted and AudioStopped fire for each clip.
        /// </summary>
        event AudioSequenceEventHandler AudioSequenceStarted;

        event AudioSequenceEventHandler AudioSequenceStopped;

        /// <summary>
        /// Setting to true will loop the sfx channel audio continuously until setting to false.
        /// </summary>
        void SetLoopSfxChannel(bool loop);

        /// <summary>
        /// Interrupts audio sequence, not affected by audio sequence level try catch, 
        /// but impacted by the audio used toggle and fade ahead.
        /// </summary>
        void InterruptAudioSequence();

        /// <summary>
        /// Interrupts top added audio in sfx channel, not affected by audio sequence level try catch, 
        /// but is impacted by the audioUsed toggle and fade ahead, 
        /// of the last audio sequence. 
        /// </summary>
        void InterruptSfxChannel();

        /// <summary>
        /// Interrupts audio on single channel only, not affected by audio sequence level try catch
        /// Can play simultaneously with an audio sequence,
        /// still impacted by the audio used toggle and fade ahead.
        /// </summary>
        void InterruptSingleChannelSfx();

        /// <summary>
        /// Counterpart of InterruptSingleChannelSfx: stops sfx outside the single channel only.
        /// </summary>
        void InterruptNonSingleChannelSfx();


        /// <summary>
        /// Interrupts all audio, but is impacted by the audio used toggle and fade ahead, 
        /// of audio sequences and of top added audio in sfx singleChannel queue.
        /// </summary>
        void InterruptAllAudio();


        #endregion
    }
}
