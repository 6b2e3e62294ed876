/*
 * Runs a scripted introduction to the test, then one practice question whose result is not
 * recorded. Play starts the intro video. Its Started event arms a timer that plays audio sequence
 * A and pauses the video; the island map fades in and out during A, and the end of A resumes the
 * video and arms a second timer for sequence B. When B ends, the options, box, background and
 * check button fade in and the question sequence plays. A check press either plays correct
 * feedback and calls QuestionAnswered, or plays wrong feedback and lets the correct option replay
 * the check.
 */
using System;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class PlacementTestIntroduction : TestQuestionPlayer
    {
        /// <summary>
        /// Used only to choose the clip for _thisIsATestDoYourBest: TestType.Placement gets one
        /// clip and every other value gets the other.
        /// </summary>
        private readonly TestType _testType;

        // Test Options
        private IText _pickedText;
        private IText _correctText;
        /// <summary>
        /// Holds the PressEventArgs from a wrong-answer check press, so CorrectTextPressed can call
        /// CheckButtonPressed again with the same arguments.
        /// </summary>
        private PressEventArgs _correctTextEventArgs;

        // Images
        private IGraphic _islandMap;

        // Videos
        private IVideo _introVideo;

        // Audio
        private IAudio _letsExploreLanvaniaIsland;
        private IAudio _answerQuestionsMoveAround;
        private IAudio _whereYouAreLookAtMap;
        private IAudio _letsGetGoing;
        private IAudio _thisIsATestDoYourBest;
        private IAudio _firstWeAreGoingPractice;
        private IAudio _clickOnD;
        private IAudio _rightYouClickedD;
        private IAudio _goodJobReadyToAnswerQuestions;
        private IAudio _noThatsNotRight;
        private IAudio _thisIs;
        private IAudio _d;
        private IAudio _clickHereWhenYoureDone;
        private IAudio _clickHere;
        /// <summary>
        /// Set by the first option press and never reset, so _clickHere plays as an instruction at
        /// most once.
        /// </summary>
        private bool _playedClickHere = false;

        // Audio Sequences
        private AudioSequence _introAudioSequenceA;
        private AudioSequence _introAudioSequenceB;
        private AudioSequence _questionAudioSequence;
        private AudioSequence _correctQuestionFeedbackAudioSequence;
        private AudioSequence _incorrectQuestionFeedbackAudioSequence;

        // Background Rect
        private IRectangleSprite _whiteBackgroundBox;
        /// <summary>
        /// Both timers are created in SetUp and started from event handlers; Dispose checks them
        /// for null, since SetUp may not have run.
        /// </summary>
        private IActivityTimer _videoResumeTimer;
        private IActivityTimer _videoStartedTimer;

        public PlacementTestIntroduction(QuestionPlayerDependencies dependencies, TestType testType) : base(dependencies, false) {
            _testType = testType;
            ShouldRecordResults = false;
        }

        public override WaitEvent[] Initialize()
        {
            var waitEvents = base.Initialize();
            
            // Set up images
            _islandMap = Factory.GraphicFactory.Create(MediaSet, "island_map");
            QuestionDisposables.Add(_islandMap);

            // Set up videos
            _introVideo = Factory.VideoFactory.Create(AudioManager, MediaSet, "introwraparound");
            Videos.Add(_introVideo);

            // Set up audio
            _letsExploreLanvaniaIsland = Factory.AudioFactory.Create(MediaSet, "PT_14", GetAudioTypeByAudioName("PT_14"));
            _answerQuestionsMoveAround = Factory.AudioFactory.Create(MediaSet, "PT_15", GetAudioTypeByAudioName("PT_15"));
            _whereYouAreLookAtMap = Factory.AudioFactory.Create(MediaSet, "PT_16", GetAudioTypeByAudioName("PT_16"));
            _letsGetGoing = Factory.AudioFactory.Create(MediaSet, "PT_17", GetAudioTypeByAudioName("PT_17"));
            // Any TestType other than Placement falls through to the second clip.
            _thisIsATestDoYourBest = _testType == TestType.Placement ? 
                Factory.AudioFactory.Create(MediaSet, "PT_18", GetAudioTypeByAudioName("PT_18")) :
                Factory.AudioFactory.Create(MediaSet, "PT_19", GetAudioTypeByAudioName("PT_19"));
            _firstWeAreGoingPractice = Factory.AudioFactory.Create(MediaSet, "PT_20", GetAudioTypeByAudioName("PT_20"));
            _clickOnD = Factory.AudioFactory.Create(MediaSet, "PT_21", GetAudioTypeByAudioName("PT_21"));
            _rightYouClickedD = Factory.AudioFactory.Create(MediaSet, "PT_22", GetAudioTypeByAudioName("PT_22"));
            _goodJobReadyToAnswerQuestions = Factory.AudioFactory.Create(MediaSet, "PT_41", GetAudioTypeByAudioName("PT_41"));
            _noThatsNotRight = Factory.AudioFactory.Create(MediaSet, "PT_23", GetAudioTypeByAudioName("PT_23"));
            _thisIs = Factory.AudioFactory.Create(MediaSet, "PT_47", GetAudioTypeByAudioName("PT_47"));
            _d = Factory.AudioFactory.Create(MediaSet, "PT_letrec_d", GetAudioTypeByAudioName("PT_letrec_d"));
            _clickHereWhenYoureDone = Factory.AudioFactory.Create(MediaSet, "PT_49", GetAudioTypeByAudioName("PT_49"));
            _clickHere = Factory.AudioFactory.Create(MediaSet, "PT_24", GetAudioTypeByAudioName("PT_24"));

            return waitEvents.Concat(new DownloadWaitEvent[] {
                new DownloadWaitEvent(_islandMap),
                new DownloadWaitEvent(_introVideo),
                new DownloadWaitEvent(_letsExploreLanvaniaIsland),
                new DownloadWaitEvent(_answerQuestionsMoveAround),
                new DownloadWaitEvent(_whereYouAreLookAtMap),
                new DownloadWaitEvent(_letsGetGoing),
                new DownloadWaitEvent(_thisIsATestDoYourBest),
                new DownloadWaitEvent(_firstWeAreGoingPractice),
                new DownloadWaitEvent(_clickOnD),
                new DownloadWaitEvent(_rightYouClickedD),
                new DownloadWaitEvent(_goodJobReadyToAnswerQuestions),
                new DownloadWaitEvent(_noThatsNotRight),
                new DownloadWaitEvent(_thisIs),
                new DownloadWaitEvent(_d),
                new DownloadWaitEvent(_clickHereWhenYoureDone),
                new DownloadWaitEvent(_clickHere),
            }).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            CheckButton.Opacity = 0;
            
            // The sequences are built from the clips created in Initialize. A plays during the
            // first video pause, B after the video resumes, the question sequence once the answer
            // area is shown, and one of the two feedback sequences after a check press.
            _introAudioSequenceA = new AudioSequence(_letsExploreLanvaniaIsland, _answerQuestionsMoveAround, _whereYouAreLookAtMap);
            _introAudioSequenceB = new AudioSequence(_letsGetGoing, _thisIsATestDoYourBest);
            _questionAudioSequence = new AudioSequence(_firstWeAreGoingPractice, _clickOnD, _clickHereWhenYoureDone);
            _correctQuestionFeedbackAudioSequence = new AudioSequence(_rightYouClickedD, _goodJobReadyToAnswerQuestions);
            _incorrectQuestionFeedbackAudioSequence = new AudioSequence(_noThatsNotRight, _thisIs, _d, _clickHere);

            // Setting up Videos
            _introVideo.Location = new Point(0, 0);

            // Set up options
            Options = SetUpAnswerTextBoxes(Data.TestQuestionTestOptions.ToList(), 95);

            foreach (ISprite option in Options) {
                // Every option shares this handler, which is what plays _clickHere on the first
                // press only.
                option.Pressed += OptionOnPressed;
            }
            // These two handlers tie the check-button highlight to _clickHere; CheckButtonPressed
            // removes them before the wrong-answer sequence, which also contains _clickHere.
            _clickHere.Started += ClickHereOnStarted;
            _clickHere.Stopped += ClickHereOnStopped;
            
            // SetUp Test Options locations
            var optHeight = Options[0].Height / 2;
            Options.EvenlyDistribute(new Point(0, 336 - optHeight), new Point(800, 336 - optHeight));
            // The options stay invisible until sequence B stops, which keeps them hidden during
            // the intro video and map.
            Options.ForEach(opt => opt.Opacity = 0);

            // Set up background Rect
            _whiteBackgroundBox = Factory.RectangleFactory.Create(Options.BoundingRect(15));
            _whiteBackgroundBox.SetColor(BoxBackgoundColor);
            _whiteBackgroundBox.Opacity = 0;
            _whiteBackgroundBox.ZIndex = 1;
            QuestionDisposables.Add(_whiteBackgroundBox);

            // Set up background
            Background.Opacity = 0;
            // The map, box and background all sit at ZIndex 1; the video is dropped to 0 later so
            // these layers cover it.
            Background.ZIndex = 1;

            // Setting up images
            _islandMap.Location = new Point(0, 0);
            _islandMap.Opacity = 0;
            _islandMap.ZIndex = 1;

            // Timers for starting audios in sync with the video
            _videoStartedTimer = Factory.ActivityTimerFactory.Create(2375, VideoStartedTimerElapsed, false);
            // 1000 ms after the video resumes, sequence B plays.
            _videoResumeTimer = Factory.ActivityTimerFactory.Create(1000, VideoResumeTimerElapsed, false);

            // Register event
            _introVideo.Started += IntroVideoStarted;
            // The map fades in when the second clip of A stops and fades out when the third stops,
            // which is also the end of A.
            _answerQuestionsMoveAround.Stopped += AnswerQuestionsMoveAroundStopped;
            _whereYouAreLookAtMap.Stopped += WhereYouAreLookAtMapStopped;
            _introAudioSequenceB.Stopped += IntroAudioSequenceBStopped;
            _questionAudioSequence.Stopped += QuestionAudioSequenceStopped;
            // Flashing starts with the last clip of the question sequence and stops when that
            // sequence ends.
            _clickHereWhenYoureDone.Started += ClickHereWhenYoureDoneStarted;
        }

        private void ClickHereOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.Highlight();
        }

        private void ClickHereOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.Unhighlight();
        }

        private void OptionOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            if (!_playedClickHere)
            {
                AudioManager.PlayInstruction(_clickHere);
                _playedClickHere = true;
            }
        }

        private void ClickHereWhenYoureDoneStarted(object s, AudioEventArgs e)
        {
            CheckButton.StartFlashing();
        }

        private void QuestionAudioSequenceStopped(object s, AudioSequenceEventArgs e)
        {
            CheckButton.StopFlashing();
            // User input is first enabled here, after all question audio has played; before this
            // point the options cannot be answered.
            EnableUserInput();
        }

        private void IntroAudioSequenceBStopped(object s, AudioSequenceEventArgs e)
        {
            Options.ForEach(opt => opt.FadeIn(250));
            // The box fades to the opacity given by the colour's alpha rather than to 1, so with A
            // = 128 it reaches 128 / 255, about 0.5.
            _whiteBackgroundBox.FadeTo(250, BoxBackgoundColor.A / 255f);
            Background.FadeIn(250);
            CheckButton.FadeIn(250);
            // Subtracting the button's relative centre puts its centre, not its corner, at (400,
            // 550).
            CheckButton.Location = new Point(400, 550) - CheckButton.ScreenRect.RelativeCenter;

            // ZIndex 0 puts the video under the map, box and background at ZIndex 1.
            _introVideo.ZIndex = 0;

            AudioManager.Play(_questionAudioSequence);
        }

        private void WhereYouAreLookAtMapStopped(object s, AudioEventArgs e)
        {
            _islandMap.FadeOut(250);
            // The map's fade-out and the video's resume start together, and B waits on
            // _videoResumeTimer.
            _introVideo.Resume();
            _videoResumeTimer.Start();
        }

        private void AnswerQuestionsMoveAroundStopped(object s, AudioEventArgs e)
        {
            _islandMap.FadeIn(250);
        }

        private void IntroVideoStarted(object s, EventArgs e)
        {
            _videoStartedTimer.Start();
        }

        private void VideoResumeTimerElapsed(object s, ActivityTimerEventArgs e)
        {
            AudioManager.Play(_introAudioSequenceB);
        }

        private void VideoStartedTimerElapsed(object s, ActivityTimerEventArgs e)
        {
            AudioManager.Play(_introAudioSequenceA);
            // Sequence A starts first and then the video pauses, so the narration runs over a
            // still frame.
            _introVideo.Pause();
        }

        protected override void CheckButtonPressed(object s, PressEventArgs e)
        {
            // Input is turned off for the feedback. After a correct answer this method never turns
            // it back on; after a wrong one, IncorrectFeedbackAudioSequenceStopped does.
            DisableCheckButton();
            DisableUserInput();

            // Single requires exactly one highlighted option and throws on zero or several.
            _pickedText = Options.Cast<IText>().Single(opt => opt.IsHighlighted);
            // The option's Vars entry "Correct" must hold a boxed bool, or the cast throws.
            var pickedTextCorrectness = (bool) _pickedText.Vars["Correct"];

            if (pickedTextCorrectness)
            {
                _correctQuestionFeedbackAudioSequence.Stopped += CorrectQuestionFeedbackStopped;

                AudioManager.Play(_correctQuestionFeedbackAudioSequence);
            }
            else
            {
                // The wrong pick is unhighlighted so that, on the replayed check, Single finds
                // only the correct option highlighted.
                if (_pickedText.IsHighlighted) _pickedText.Unhighlight();
                FlashCorrectAndDisableWrong();

                // Exactly one option must have Correct set to true; otherwise Single throws.
                _correctText = Options.Cast<IText>().Single(opt => (bool)opt.Vars["Correct"]);
                _correctTextEventArgs = e;
                // The correct option's press handler is swapped, so pressing it runs
                // CorrectTextPressed instead of SingleSelectionAnswerPressed.
                _correctText.Pressed -= SingleSelectionAnswerPressed;
                _correctText.Pressed += CorrectTextPressed;

                // Unhooked so that _clickHere, played inside the wrong-answer sequence, does not
                // highlight the check button.
                _clickHere.Started -= ClickHereOnStarted;
                _clickHere.Stopped -= ClickHereOnStopped;

                _incorrectQuestionFeedbackAudioSequence.Stopped += IncorrectFeedbackAudioSequenceStopped;

                AudioManager.Play(_incorrectQuestionFeedbackAudioSequence);
            }
        }

        /// <summary>
        /// The method stops any flashing, highlights the correct option, and runs the check again
        /// with the saved arguments, so the correct branch is taken and the flow reaches
        /// QuestionAnswered.
        /// </summary>
        private void CorrectTextPressed(object s1, PressEventArgs e1)
        {
            if(_correctText.IsFlashing) _correctText.StopFlashing();
            _correctText.Highlight();
            CheckButtonPressed(CheckButton, _correctTextEventArgs);
        }

        private void CorrectQuestionFeedbackStopped(object s1, AudioSequenceEventArgs e1)
        {
            // The picked option is passed on; it is the correct one, either chosen directly or
            // highlighted through CorrectTextPressed.
            QuestionAnswered(_pickedText);
        }

        private void IncorrectFeedbackAudioSequenceStopped(object s2, AudioSequenceEventArgs e2)
        {
            // Input returns after the wrong-answer feedback; from here the way forward is pressing
            // the correct option, which replays the check itself.
            EnableUserInput();
        }

        public override void Play()
        {
            base.Play();

            // Starting the video raises Started, which begins the timer-driven chain of intro
            // audio.
            _introVideo.Play();

            // needs to be set for correct asset to play when visiting island map
            AudioManager.SetLastInstruction(_clickOnD);
        }

        public override void Dispose() {
            // The timers are null if SetUp never ran, so each one is disposed only when it exists.
            if (_videoStartedTimer != null) {
                _videoStartedTimer.Dispose();
            }
            if (_videoResumeTimer != null) {
                _videoResumeTimer.Dispose();
            }
            base.Dispose();
        }
    }
}
