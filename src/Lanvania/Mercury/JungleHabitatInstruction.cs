using System;
using UnityEngine;
using ValneRex.Framework;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Plays spoken instructions one clip after another on the instruction audio source, showing
    /// each clip's message in the message box while it plays, and runs the callback after the last
    /// clip.
    /// </summary>
    public class JungleHabitatInstruction : IInstruction
    {
        private readonly IAudioSourceManager _audioSourceManager;
        private readonly IMessageBox _messageBox;
        private readonly ITimerFactory _timerFactory;
        private readonly ILogger _logger;
        private readonly AudioSource _audioSource;

        private ITimer _timer;

        public JungleHabitatInstruction(IAudioSourceManager audioSourceManager, IMessageBox messageBox, ITimerFactory timerFactory, ILogger logger, AudioSource audioSource)
        {
            _audioSourceManager = audioSourceManager;
            _messageBox = messageBox;
            _timerFactory = timerFactory;
            _logger = logger;
            _audioSource = audioSource;
        }

        /// <summary>
        /// A new instruction cuts off one still playing. Messages are matched to clips by position;
        /// a clip without a message shows none.
        /// </summary>
        public void PlayInstruction(AudioClip[] clips, string[] messages, bool pauseable = true, Action callback = null)
        {
            PlayClip(clips, messages, 0, pauseable, callback);
        }

        public void PlayTutorialAudio(AudioClip[] clips, Action callback = null)
        {
            _messageBox.ShowTutorial(true);
            PlayClip(clips, null, 0, true, callback);
        }

        public void DisableTutorialMessage()
        {
            _messageBox.ShowTutorial(false);
        }

        private void PlayClip(AudioClip[] clips, string[] messages, int index, bool pauseable, Action callback)
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            if (index >= clips.Length)
            {
                if (callback != null)
                    callback();
                return;
            }

            var clip = clips[index];
            if (clip == null)
            {
                _logger.Error("Instruction clip " + index + " is missing.");
                PlayClip(clips, messages, index + 1, pauseable, callback);
                return;
            }

            _audioSource.clip = clip;
            _audioSource.Play();
            _audioSourceManager.DuckingOn();

            if (messages != null && index < messages.Length && !string.IsNullOrEmpty(messages[index]))
                _messageBox.ShowMessage(messages[index], clip.length / 2, clip.length / 2);

            _timer = _timerFactory.Create(() => PlayClip(clips, messages, index + 1, pauseable, callback), clip.length, false, pauseable);
        }
    }
}
