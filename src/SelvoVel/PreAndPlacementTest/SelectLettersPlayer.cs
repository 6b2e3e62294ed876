/*
 * Runs a select-the-letter question on top of the letter-recognition player. Letters sit on a
 * ribbon, the question audio is led by a click-the-letter prompt, and the check button flashes
 * while the click-here or submit prompt plays. The InitializeAudio override loads click-here in
 * place of the listen-again prompt, so the base SetUp wires no listen-again handlers. SetupTimers
 * disposes the base gap timer, and QuestionAudioStopped only enables input, so the letter sound is
 * not replayed after a gap. The first letter press plays the submit prompt when it exists, then
 * detaches the press handler from every letter.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Select Letters player class
    /// </summary>
    internal class SelectLettersPlayer : LetterRecognitionPlayer
    {
        protected IGraphic _theRibbon;
        private IAudio _clickHere;
        protected IAudio _clickTheLetter;
        protected IAudio _clickHereToSubmit;
        /// <summary>
        /// Set on the first letter press so the submit prompt plays only once.
        /// </summary>
        protected bool _haveSelectedAnswer;
        
        protected override int TimeoutInterval
        {
            get { return 15000; }
        }
        
        #region Constructors

        public SelectLettersPlayer(QuestionPlayerDependencies dependencies)
            : this(dependencies, false)
        {
        }

        /// <summary>
        /// The field initializer runs before the constructors, so this is still true in Initialize
        /// unless a subclass constructor clears it. When false, neither the click-the-letter prompt
        /// nor the ribbon is loaded.
        /// </summary>
        protected bool _useOriginalClickTheLetter = true;

        public SelectLettersPlayer(QuestionPlayerDependencies dependencies, bool randomize)
            : base(dependencies)
        {
            SetUpUnitTestSpeaker = true;
            ShouldRandomize = randomize;
            // Turns off the base background rectangle around the options.
            SetUpBackgroundBox = false;
        }
        #endregion
        
        /// <summary>
        /// run at the very beginning of game state
        /// </summary>
        /// <returns>waitevent for downloading assets</returns>
        public override WaitEvent[] Initialize()
        {
            // The base Initialize calls the InitializeAudio override below, so the click-here
            // download is already among these events.
            var events = new List<WaitEvent>(base.Initialize());
            
            if (_useOriginalClickTheLetter)
            {
                _clickTheLetter = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickletter_audio", GetAudioTypeByAudioName("PPT_instruction_clickletter_audio"),
                                                              AudioRequirement.Yes);
                events.Add(_clickTheLetter.Download());

                _theRibbon = Factory.GraphicFactory.Create(MediaSet, "PPT_ribbon");
                events.Add(_theRibbon.Download());
            }

            // The submit prompt exists only while no question has been answered yet.
            if (TestResults.AnsweredQuestionIds.Count == 0)
            {
                _clickHereToSubmit = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clicksubmit_audio", GetAudioTypeByAudioName("PPT_instruction_clicksubmit_audio"),
                                                                 AudioRequirement.Yes);
                events.Add(_clickHereToSubmit.Download());
                
            }

            return events.ToArray();
        }
        
        /// <summary>
        /// set up the current question
        /// </summary>
        public override void SetUp()
        {
            base.SetUp();

            // Null when _useOriginalClickTheLetter was false.
            if (_theRibbon != null)
            {
                _theRibbon.Location = new Point(0, 130);
                
                QuestionDisposables.Add(_theRibbon);
            }

            foreach (var option in Options)
            {
                // Recolours each letter and moves it to y 140, 10 below the ribbon's top,
                // overriding the base vertical centring on y 300.
                option.SetColor(PPUTCommon.COLOR_LETTER);
                option.Y = 140;
                option.ZIndex = 3;
                option.Pressed += OnLetterPressed;

            }

            _clickHere.Started += ClickHere_Started;
            _clickHere.Stopped += ClickHere_Stopped;

            if (_clickHereToSubmit != null)
            {
                // Both prompts share the same handlers, so the check button flashes during either
                // one.
                _clickHereToSubmit.Started += ClickHere_Started;
                _clickHereToSubmit.Stopped += ClickHere_Stopped;
            }

            // The first showing puts the click-the-letter prompt at the front of the question
            // audio.
            if (IsFirstTime)
            {
                AddAudioClickTheLetter();
            }

            SetupTimers();
        }

        public override void Play()
        {
            // Does not call base.Play, so neither the listen-again insertion nor the
            // last-instruction setting of LetterRecognitionPlayer.Play runs.
            NavBar.LegacyShow(false, false);


            AudioManager.PlayInstruction(QuestionAudio);
            // Once any question has been answered, the prompt is added after playback has begun.
            // If SetUp already added it on a first showing, the name check leaves the sequence
            // unchanged.
            if(TestResults.AnsweredQuestionIds.Count > 0)
            {
                AddAudioClickTheLetter();
            }
        }

        #region Private methods
        
        public override void OnUnitTestSpeakerPressed(object sender, PressEventArgs e)
        {
            // Prompts are only inserted at index 0, so the last audio is still the letter sound.
            AudioManager.Play(QuestionAudio.Audios.Last());
        }

        private void AddAudioClickTheLetter()
        {
            // Compares by audio name so the prompt sits at the front at most once. For example,
            // calls from both SetUp and Play leave a single copy.
            if (QuestionAudio.Audios[0].AudioName != _clickTheLetter.AudioName)
            {
                QuestionAudio.Audios.Insert(0, _clickTheLetter);
            }
        }

        private void ClickHere_Stopped(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.StopFlashing();
        }

        private void ClickHere_Started(object sender, AudioEventArgs e)
        {
            CheckButton.StartFlashing();
        }

        private void OnLetterPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Plays the submit prompt directly instead of as an instruction, and still sets
            // click-here as the instruction to repeat.
            if (_clickHereToSubmit != null && !_haveSelectedAnswer)
            {
                AudioManager.Play(_clickHereToSubmit);
                _haveSelectedAnswer = true;
            }
            AudioManager.SetLastInstruction(_clickHere);
            foreach (var option in Options)
            {
                // Detaches this handler from every letter, so it runs only for the first press of
                // the question.
                option.Pressed -= OnLetterPressed;
            }
        }

        /// <summary>
        /// Replaces the base handler, so no gap timer is started and no prompt is removed from the
        /// sequence.
        /// </summary>
        protected override void QuestionAudioStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            EnableUserInput();
        }

        #endregion
        
        #region Virtual methods

        protected override DownloadWaitEvent[] InitializeAudio()
        {
            _clickHere = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickhere_audio", GetAudioTypeByAudioName("PPT_instruction_clickhere_audio"),
                                                                 AudioRequirement.Yes);
            var waitEvents = new List<DownloadWaitEvent>();
            waitEvents.Add(new DownloadWaitEvent(_clickHere));
            return waitEvents.ToArray();
        }

        protected virtual void SetupTimers()
        {
            // Both timers are disposed right after the base SetUp created the gap timer, and the
            // overridden QuestionAudioStopped never starts it.
            CheckButtonFlashTimer.SafeDispose();
            LetterGapTimer.SafeDispose();
        }

        public override void Dispose()
        {
            _clickHere.Started -= ClickHere_Started;
            _clickHere.Stopped -= ClickHere_Stopped;

            if (_clickHereToSubmit != null)
            {
                _clickHereToSubmit.Started -= ClickHere_Started;
                _clickHereToSubmit.Stopped -= ClickHere_Stopped;
            }
            base.Dispose();
        }

        #endregion
    }
}
