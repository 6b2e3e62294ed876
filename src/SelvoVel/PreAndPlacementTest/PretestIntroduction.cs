/*
 * Runs a non-scored introduction screen before the first pretest question. It loads three
 * narration clips and a splash graphic, plays the clips in order, and reports the screen as
 * answered once they finish. Initialize must run before SetUp, because SetUp builds the audio
 * sequence from the clips Initialize created. SetUp must run before Play and Dispose, which both
 * use that sequence. The first clip is chosen from the first question's layout, and while the last
 * clip plays the check button is shown centred and flashing.
 */
using System;
using System.Linq;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    class PretestIntroduction: TestQuestionPlayer
    {
        /// <summary>
        /// Chosen once in the constructor from the first question's layout; Initialize uses it to
        /// create the opening clip.
        /// </summary>
        private readonly string _introAudioName;

        private IAudio _introAudio;
        private IAudio _ifQuestionsTooHardDontWorry;
        private IAudio _clickHereWhenYoureDone;
        private AudioSequence _pretestAudioSequence;
        private IGraphic _pretestSplash;

        public PretestIntroduction(QuestionPlayerDependencies dependencies, ClientTestFormatType firstQuestionLayout): base(dependencies, false)
        {
            _introAudioName = GetIntroAudioName(firstQuestionLayout);
            // The introduction is not a real question, so nothing from it goes into the test
            // results.
            ShouldRecordResults = false;
        }

        public override WaitEvent[] Initialize()
        {
            // The base wait events come first and the four downloads below are appended, so
            // callers wait for the base media and this screen's clips and splash together.
            WaitEvent[] result = base.Initialize();

            _introAudio = Factory.AudioFactory.Create(
                MediaSet, 
                _introAudioName, 
                GetAudioTypeByAudioName(_introAudioName), 
                AudioRequirement.Required);
            _ifQuestionsTooHardDontWorry = Factory.AudioFactory.Create(MediaSet,
                "PT_7",
                GetAudioTypeByAudioName("PT_7"),
                AudioRequirement.Required);
            _clickHereWhenYoureDone = Factory.AudioFactory.Create(MediaSet,
                "PT_49",
                GetAudioTypeByAudioName("PT_49"),
                AudioRequirement.Required);
            _pretestSplash = Factory.GraphicFactory.Create(MediaSet, "prestest_splash");
            // Tracked with the question's other disposable media.
            QuestionDisposables.Add(_pretestSplash);
            
            return result.Concat(new []
            {
                new DownloadWaitEvent(_introAudio),
                new DownloadWaitEvent(_ifQuestionsTooHardDontWorry),
                new DownloadWaitEvent(_clickHereWhenYoureDone),
                new DownloadWaitEvent(_pretestSplash)
            }).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            _pretestSplash.Location = new Point(0.0, 0.0);
            // The splash sits at Z index 2 and the check button at 3, so the button is drawn above
            // the splash and stays clickable.
            _pretestSplash.ZIndex = 2;

            CheckButton.Visible = false;
            CheckButton.ZIndex = 3;

            // Clips play in this order: the layout-specific intro, then PT_7, then PT_49; the
            // sequence's Stopped event drives FireAnswered.
            _pretestAudioSequence = new AudioSequence(
                _introAudio, _ifQuestionsTooHardDontWorry, _clickHereWhenYoureDone);
            _pretestAudioSequence.Stopped += PretestAudioSequenceStopped;
            _clickHereWhenYoureDone.Started += ClickHereWhenYoureDoneStarted;
            _clickHereWhenYoureDone.Stopped += ClickHereWhenYoureDoneStopped;
            // The option list is empty because this screen offers nothing to pick; the answer
            // comes only from the audio ending.
            Options = new System.Collections.Generic.List<ISprite>();
        }

        private void ClickHereWhenYoureDoneStopped(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.StopFlashing();
        }

        private void ClickHereWhenYoureDoneStarted(object sender, AudioEventArgs audioEventArgs)
        {
            // Subtracting the button's relative centre from (400, 550) puts the button's centre,
            // not its corner, at that point.
            CheckButton.Location = new Point(400, 550) - CheckButton.ScreenRect.RelativeCenter;
            CheckButton.ButtonHighlight.Location = new Point(-4, -4);
            CheckButton.Visible = true;
            CheckButton.StartFlashing();
        }

        private void PretestAudioSequenceStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            // Marks the introduction answered as soon as the narration sequence stops.
            FireAnswered(this, new EventArgs());
        }

        public override void Play()
        {
            base.Play();

            AudioManager.Play(_pretestAudioSequence);
        }

        /// <summary>
        /// Maps the first question's layout to an intro clip name; for example, WordMeaning gives
        /// PT_4, and layouts with no case return string.Empty.
        /// </summary>
        public string GetIntroAudioName(ClientTestFormatType firstQuestionType)
        {
            var introAudio = string.Empty;
            switch(firstQuestionType)
            {
                case ClientTestFormatType.MultipleChoiceLetterRecognition:
                    introAudio = "PT_1";
                    break;
                case ClientTestFormatType.MultipleChoiceWordRecognition:
                case ClientTestFormatType.MultipleChoiceOSRSentenceCompletion:
                case ClientTestFormatType.MultipleChoiceOSRWordRecognition:
                    introAudio = "PT_2";
                    break;
                case ClientTestFormatType.MultipleChoiceBeginningBookAudio:
                case ClientTestFormatType.MultipleChoiceBeginningBook:
                    introAudio = "PT_3";
                    break;
                case ClientTestFormatType.MultipleChoiceAcademicVocabGraphic:
                case ClientTestFormatType.MultipleChoiceAcademicVocabAudio:
                case ClientTestFormatType.MultipleChoiceBasicVocabAudio:
                case ClientTestFormatType.WordMeaning:
                    introAudio = "PT_4";
                    break;
                case ClientTestFormatType.MultipleChoiceListeningCompGraphic:
                case ClientTestFormatType.MultipleChoiceListeningCompAudio:
                    introAudio = "PT_5";
                    break;
                case ClientTestFormatType.YesNoGrammarAudio:
                case ClientTestFormatType.YesNoGrammarGraphic:
                case ClientTestFormatType.MultipleChoiceGrammarAudio:
                case ClientTestFormatType.MultipleChoiceGrammarText:
                case ClientTestFormatType.MultipleChoiceGrammarSubject:
                case ClientTestFormatType.SentenceCompletion:
                    introAudio = "PT_6";
                    break;
            }
            return introAudio;

        }

        public override void Dispose()
        {
            // Unhooks the three handlers attached in SetUp before base disposal, so the clips and
            // the sequence keep no references back to this screen.
            _pretestAudioSequence.Stopped -= PretestAudioSequenceStopped;
            _clickHereWhenYoureDone.Started -= ClickHereWhenYoureDoneStarted;
            _clickHereWhenYoureDone.Stopped -= ClickHereWhenYoureDoneStopped;
            base.Dispose();
        }
    }
}
