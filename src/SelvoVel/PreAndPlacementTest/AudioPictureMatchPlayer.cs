/*
 * Runs one picture-matching test question. Two target sounds play, and the learner picks one of
 * the option pictures, each shown inside a frame that highlights when chosen. Initialize creates
 * every audio and graphic and returns their downloads as wait events. SetUp wires them into two
 * audio sequences and into the press and audio events. Play starts the full instruction on the
 * first showing and only the target sounds after that. When the second target sound first stops,
 * input is enabled and a short pause timer replays the targets once.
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
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class AudioPictureMatchPlayer : TestQuestionPlayer
    {
        /// <summary>
        /// Flashes the check button while it plays. It becomes the last instruction after a picture
        /// press once the submit prompt has been used, or when there is no submit prompt.
        /// </summary>
        private IAudio _clickHere;
        private IAudio _clickThePicture;
        private IAudio _clickHereToSubmit;
        private IAudio _targetAudio1;
        private IAudio _targetAudio2;
        private AudioSequence _theInstruction;
        private AudioSequence _targetAudios;
        private bool _targetStated = false;
        /// <summary>
        /// Set on the first picture press so the submit prompt plays only once per question.
        /// </summary>
        private bool _havePressedAnswer = false;
        /// <summary>
        /// Holds plain and highlighted frames, one of each per option, at the same index as the
        /// matching entry in Options.
        /// </summary>
        private List<IGraphic> _theFrames;
        private List<IGraphic> _theFramesHi;
        /// <summary>
        /// Created in SetUp with 750. When it fires, OnAudioPauseTimerDone replays the two target
        /// sounds.
        /// </summary>
        protected IActivityTimer AudioPauseTimer;
        protected override int TimeoutInterval
        {
            get { return 15000; }
        }
        public AudioPictureMatchPlayer(QuestionPlayerDependencies dependencies)
            : base(dependencies, false)
        {
            // Turns on the unit-test speaker, whose press handler below replays both target
            // sounds.
            SetUpUnitTestSpeaker = true;
        }

        /// <summary>
        /// init media
        /// </summary>
        /// <returns></returns>
        public override WaitEvent[] Initialize()
        {
            // Starts from the base player's wait events so that they are awaited together with
            // this question's media.
            var waitEvents = new List<WaitEvent>(base.Initialize());

            _clickHere = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickhere_audio", GetAudioTypeByAudioName("PPT_instruction_clickhere_audio"), AudioRequirement.Yes);
            _clickThePicture = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickpicturesounds_audio", GetAudioTypeByAudioName("PPT_instruction_clickpicturesounds_audio"), AudioRequirement.Yes);


            // The submit prompt is created only when no question of the test has been answered
            // yet. Otherwise the field stays null, and every later use checks for that.
            if (TestResults.AnsweredQuestionIds.Count == 0)
            {
                _clickHereToSubmit = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clicksubmit_audio", GetAudioTypeByAudioName("PPT_instruction_clicksubmit_audio"), AudioRequirement.Yes);
                waitEvents.Add(_clickHereToSubmit.Download());

            }

            // The target sounds come from the first and last media items. With a single item both
            // fields load the same sound, and with no items First throws.
            _targetAudio1 = Factory.AudioFactory.Create(MediaSet, Data.MediaItems.ToList().First().MediaName, GetAudioTypeByAudioName(Data.MediaItems.ToList().First().MediaName),
                                                        AudioRequirement.Yes);
            _targetAudio2 = Factory.AudioFactory.Create(MediaSet, Data.MediaItems.ToList().Last().MediaName, GetAudioTypeByAudioName(Data.MediaItems.ToList().Last().MediaName), AudioRequirement.Yes);

            Options = new List<ISprite>();

            _theFrames = new List<IGraphic>();
            _theFramesHi = new List<IGraphic>();

            foreach (var testQuestionTestOption in Data.TestQuestionTestOptions)
            {
                // Single requires each option to carry exactly one media item, otherwise it
                // throws.
                var option = Factory.GraphicFactory.Create(MediaSet, testQuestionTestOption.MediaItems.Single().MediaName);

                var theFrame = Factory.GraphicFactory.Create(MediaSet, "PPT_icon_frame");
                var theFrameHi = Factory.GraphicFactory.Create(MediaSet, "PPT_icon_frame_hi");



                // Each pass appends to all three lists, so option i, frame i and highlighted frame
                // i share an index.
                _theFrames.Add(theFrame);
                _theFramesHi.Add(theFrameHi);
                Options.Add(option);
                QuestionDisposables.Add(option);
                QuestionDisposables.Add(theFrame);
                QuestionDisposables.Add(theFrameHi);
                waitEvents.Add(option.Download());
                waitEvents.Add(theFrame.Download());
                waitEvents.Add(theFrameHi.Download());
            }

            waitEvents.Add(_clickThePicture.Download());
            waitEvents.Add(_clickHere.Download());
            waitEvents.Add(_targetAudio1.Download());
            waitEvents.Add(_targetAudio2.Download());

            return waitEvents.ToArray();
        }

        /// <summary>
        /// setup needed stuff for current question
        /// </summary>
        public override void SetUp()
        {
            base.SetUp();

            // The full instruction is the click-the-picture prompt followed by both target sounds.
            // Play uses it on the first showing and always registers it as the last instruction.
            _theInstruction = new AudioSequence(_clickThePicture, _targetAudio1, _targetAudio2);

            // Holds the targets alone, used for later showings and for the replay after the pause
            // timer.
            _targetAudios = new AudioSequence(_targetAudio1, _targetAudio2);

            for (var i = 0; i < Options.Count; i++)
            {
                // Option data is re-enumerated by index, which relies on TestQuestionTestOptions
                // yielding the same order as when Options was built in Initialize.
                SetSpriteProperties(Data.TestQuestionTestOptions.ToList()[i], Options[i], i);

                Options[i].Pressed += OptionPressed;
                Options[i].Enable();
            }

            SetUpPicturesWithFrames(_theFrames, _theFramesHi);
            // Spreads the frames along y 150 between x 0 and x 800.
            _theFrames.EvenlyDistribute(new Point(0, 150), new Point(800, 150));

            // Only the end of the second target triggers StartTimer, and StartTimer removes
            // itself. Input is therefore enabled after the first complete play of the targets.
            _targetAudio2.Stopped += StartTimer;

            _clickHere.Started += ClickHereAudio_Started;
            _clickHere.Stopped += ClickHereAudio_Stopped;


            if (_clickHereToSubmit != null)
            {
                _clickHereToSubmit.Started += ClickHereToSubmitStarted;
                _clickHereToSubmit.Stopped += ClickHereToSubmitStopped; ;
            }

            // Dispose checks this timer for null, which covers a player disposed before SetUp ran.
            AudioPauseTimer = Factory.ActivityTimerFactory.Create(750, OnAudioPauseTimerDone, false);
        }

        /// <summary>
        /// play
        /// </summary>
        public override void Play()
        {
            base.Play();

            // For example, the first showing plays click-picture, target 1 and target 2, while a
            // later showing plays only target 1 and target 2.
            AudioManager.Play(IsFirstTime ? _theInstruction : _targetAudios, false);
            AudioManager.SetLastInstruction(_theInstruction);
        }

        /// <summary>
        /// dispose
        /// </summary>
        public override void Dispose()
        {
            _clickHere.Started -= ClickHereAudio_Started;
            _clickHere.Stopped -= ClickHereAudio_Stopped;


            foreach (var option in Options)
            {
                option.Pressed -= OptionPressed;
            }

            if (_clickHereToSubmit != null)
            {
                _clickHereToSubmit.Started -= ClickHereToSubmitStarted;
                _clickHereToSubmit.Stopped -= ClickHereToSubmitStopped; ;
            }

            if (AudioPauseTimer != null)
            {
                AudioPauseTimer.Dispose();
            }

            base.Dispose();
        }

        public override void OnUnitTestSpeakerPressed(object sender, PressEventArgs e)
        {
            AudioManager.Play(new AudioSequence(_targetAudio1, _targetAudio2));
        }

        #region Private methods

        private void StartTimer(object sender, AudioEventArgs e)
        {
            // Starts the 750 pause, after which the targets are replayed. Unsubscribing keeps a
            // later stop of target 2, such as during that replay, from starting the timer again.
            AudioPauseTimer.Start();
            EnableUserInput();
            _targetAudio2.Stopped -= StartTimer;
        }

        private void ClickHereToSubmitStopped(object sender, AudioEventArgs e)
        {
            CheckButton.StopFlashing();
        }

        private void ClickHereToSubmitStarted(object sender, AudioEventArgs e)
        {
            CheckButton.StartFlashing();
        }

        private void ClickHereAudio_Started(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.StartFlashing();
        }

        private void ClickHereAudio_Stopped(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.StopFlashing();
        }

        private void OptionPressed(object sender, PressEventArgs pressEventArgs)
        {
            // The pressed option's parent sprite is cast to its frame, so each option must be
            // parented to a frame graphic when this runs.
            ISprite pressed = (ISprite)sender;
            IGraphic theFrame = (IGraphic)pressed.ParentSprite;
            // Keeps exactly one frame highlighted: every other frame is unhighlighted, then the
            // pressed one is highlighted.
            foreach (var gfx in _theFrames)
            {
                if (gfx != theFrame)
                {
                    gfx.Unhighlight();
                }
            }
            theFrame.Highlight();

            // The first press, when a submit prompt exists, plays that prompt as an instruction.
            // Later presses, or questions without that prompt, make click-here the instruction to
            // repeat.
            if (_clickHereToSubmit != null && !_havePressedAnswer)
            {
                AudioManager.PlayInstruction(_clickHereToSubmit);
                _havePressedAnswer = true;
            }
            else
            {
                AudioManager.SetLastInstruction(_clickHere);
            }

            // Hands the press on to the base single-selection handling after the frame and prompt
            // updates.
            SingleSelectionAnswerPressed(pressed, pressEventArgs);
        }

        /// <summary>
        /// Replays only the two targets, without the click-the-picture prompt.
        /// </summary>
        private void OnAudioPauseTimerDone(object s, ActivityTimerEventArgs e)=> AudioManager.Play(_targetAudios);
        #endregion

    }
}
