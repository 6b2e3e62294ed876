/*
 * Runs a letter-recognition question. The question audio plays, the learner picks one of the
 * letter text boxes, and the final letter sound is repeated after a pause. Initialize adds the
 * downloads from the overridable InitializeAudio to the base ones. SetUp builds the audio
 * sequence, lays out the options and creates the gap timer. Play puts a listen-again prompt at the
 * front on the first showing. When the sequence stops, the gap timer starts, input is enabled and
 * that prompt is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    internal class LetterRecognitionPlayer : TestQuestionPlayer
    {
        private IAudio _listenToQuestionAgain;
        private IAudio _letterAudio;
        protected AudioSequence QuestionAudio;
        protected IActivityTimer LetterGapTimer;
        /// <summary>
        /// Subclasses clear this to skip the background rectangle drawn around the options.
        /// </summary>
        protected bool SetUpBackgroundBox = true;
        /// <summary>
        /// Overridable length given to each new letter gap timer, 1000 here.
        /// </summary>
        protected virtual int LetterGapInterval
        {
            get { return 1000; }
        }
        public LetterRecognitionPlayer(QuestionPlayerDependencies dependencies)
            : base(dependencies, false)
        {
        }

        public override WaitEvent[] Initialize()
        {
            var standardEvents = base.Initialize();
            var audioEvents = InitializeAudio();
            return standardEvents.Concat(audioEvents).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            QuestionAudio = new AudioSequence(QuestionAudios.ToArray());
            // The letter sound is the last entry of the question audio. It is the target and the
            // sound replayed after the gap.
            _letterAudio = QuestionAudio.Audios.Last();
            TargetAudioName = _letterAudio;
            Options = SetUpAnswerTextBoxes(Data.TestQuestionTestOptions.ToList(), 95);
            // Centres the row on y 300. For example, a 90-high box gives y = 300 - 45 = 255.
            var y = 300 - (Options[0].Height / 2);
            Options.EvenlyDistribute(new Point(0, y), new Point(800, y));

            if (SetUpBackgroundBox)
            {
                var boundingRect = Factory.RectangleFactory.Create(Options.BoundingRect(15), null); //Hardcoded to match original code.
                boundingRect.SetColor(BoxBackgoundColor);
                QuestionDisposables.Add(boundingRect);
            }

            LetterGapTimer = CreateLetterGapTimer();
            QuestionDisposables.Add(LetterGapTimer);

            QuestionAudio.Stopped += QuestionAudioStopped;

            // Stays null when an InitializeAudio override does not create the prompt, and then
            // nothing is wired.
            if (_listenToQuestionAgain != null)
            {
                _listenToQuestionAgain.Started += ListenToQuestionAgainStarted;
                _listenToQuestionAgain.Stopped += ListenToQuestionAgainStopped;
            }
        }

        public override void Play()
        {
            base.Play();

            // Inserted only on the first showing. QuestionAudioStopped removes it again, so later
            // replays of this same sequence start at the question itself.
            if(IsFirstTime) QuestionAudio.Audios.Insert(0, _listenToQuestionAgain);
            AudioManager.SetLastInstruction(QuestionAudio);
            AudioManager.PlayInstruction(QuestionAudio);
        }

        #region Private methods
        
        private void ListenToQuestionAgainStopped(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.Unhighlight(NavBarButton.answer);
        }

        /// <summary>
        /// Together with the stop handler, this keeps the answer button highlighted exactly while
        /// the listen-again prompt plays.
        /// </summary>
        private void ListenToQuestionAgainStarted(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.Highlight(NavBarButton.answer);
        }

        protected virtual void QuestionAudioStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            LetterGapTimer.Start();
            EnableUserInput();
            if (QuestionAudio.Audios.Contains(_listenToQuestionAgain))
                QuestionAudio.Audios.Remove(_listenToQuestionAgain);
        }

        private void OnLetterGapTimerEnded(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            // Replays the letter sound once. The used timer is then disposed and replaced, so the
            // field holds a fresh timer for the next stop of the question audio.
            AudioManager.Play(_letterAudio);
            LetterGapTimer.SafeDispose();
            LetterGapTimer = CreateLetterGapTimer();
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// The base version loads the listen-again prompt. Overrides replace it, and Initialize
        /// appends whatever they return.
        /// </summary>
        protected virtual DownloadWaitEvent[] InitializeAudio()
        {
            _listenToQuestionAgain = Factory.AudioFactory.Create(MediaSet, "PT_26", GetAudioTypeByAudioName("PT_26"),
                                                                 AudioRequirement.Yes);
            var waitEvents = new List<DownloadWaitEvent>();
            waitEvents.Add(new DownloadWaitEvent(_listenToQuestionAgain));
            return waitEvents.ToArray();
        }

        public override void Dispose()
        {
            QuestionAudio.Stopped -= QuestionAudioStopped;
            LetterGapTimer.SafeDispose();
            if (_listenToQuestionAgain != null)
            {
                _listenToQuestionAgain.Started -= ListenToQuestionAgainStarted;
                _listenToQuestionAgain.Stopped -= ListenToQuestionAgainStopped;
            }
            base.Dispose();
        }

        #endregion

        private IActivityTimer CreateLetterGapTimer()
        {
            return Factory.ActivityTimerFactory.Create(LetterGapInterval, OnLetterGapTimerEnded, false);
        }

    }
}
