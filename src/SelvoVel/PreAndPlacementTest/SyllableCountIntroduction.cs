/*
 * Runs a scripted tutorial question that narrates how to count the sounds in a target word and
 * guides the learner through one answer. Initialize creates and downloads the audio and one
 * numbered button, with a highlight, per test option. SetUp lays out the buttons, wires the
 * handlers and builds the audio sequences. Play starts a chain in which each audio's or sequence's
 * handler starts the next step. Along the way buttons 0 to 2 light up as their sounds start,
 * button 3 flashes and is enabled, and pressing the correct button enables Check. Pressing Check
 * plays a closing sequence before the base check logic runs, and Dispose detaches every handler.
 */
using System.Collections.Generic;
using System.Linq;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.WireEntities;
using ValneRex.Manager;

namespace SelvoVel.PreAndPlacementTest
{
    internal class SyllableCountIntroduction : TestQuestionPlayer
    {
        #region Graphics
        /// <summary>
        /// One button per test option, in option order; the button at index i shows the label i +
        /// 1, so index 0 reads "1".
        /// </summary>
        private List<IGraphic> _circlesGraphics;
        /// <summary>
        /// Highlight sprites that pair by index with _circlesGraphics; SetUp assigns each one as
        /// the HighlightSprite of the button at the same index.
        /// </summary>
        private List<IGraphic> _circleHighlights;

        #endregion Graphics

        #region Audio

        private IAudio _boopSfx;
        private IAudio _listenForTheSoundsAudio;
        private IAudio _thisIsAudio;
        private IAudio _targetWordAudio;
        private IAudio _iWillClickOneButtonForEachSound;
        private IAudio _pauseAudio;
        private IAudio _sSoundAudio;
        private IAudio _kSoundAudio;
        private IAudio _aSoundAudio;
        private IAudio _tSoundAudio;
        private IAudio _helpMeClickTheLastButtonAudio;
        private IAudio _yesThereAreFourSoundsAudio;
        private IAudio _nowClickHereToSubmitAudio;
        private IAudio _greatJob;
        private IAudio _nowYouAreReadyAudio;
        /// <summary>
        /// These sequences are built in SetUp, not Initialize, so they stay null until SetUp has
        /// run.
        /// </summary>
        private AudioSequence _thisIsSkateAudioSequence;
        private AudioSequence _greatJobNowYouAreReadyAudioSequence;
        private AudioSequence _yesThereAreFourSoundsAudioSequence;
        private AudioSequence _soundsAudioSequence;
        /// <summary>
        /// Holds the Check press arguments so that the base check can be run later, once the
        /// closing audio ends.
        /// </summary>
        private PressEventArgs _checkButtonPressedEventArgs;

        #endregion Audio

        public SyllableCountIntroduction(QuestionPlayerDependencies dependencies,
            bool useUnitTestLayout = false)
            : base(dependencies, useUnitTestLayout)
        {
            // Results are not recorded and options are not randomized, so option order stays fixed
            // and button indexes 0 to 3 line up with the order of the sounds.
            SetUpUnitTestIcon = useUnitTestLayout;
            ShouldRecordResults = false;
            AllowsMultipleCorrects = true;
            ShouldRandomize = false;

            // Replaces Data.MediaItems with a single image item for the target word.
            var item = new TestMedia { MediaType = "Image", MediaName = "PPT_target_skate" };
            Data.MediaItems = new List<TestMedia> { item };
        }

        public override WaitEvent[] Initialize()
        {
            // The base wait events come first and are joined with this method's downloads at the
            // return, so callers get one array covering both.
            WaitEvent[] baseWaitEvents = base.Initialize();
            var downloadWaitEvents = new List<DownloadWaitEvent>();

            // create the audio
            _pauseAudio = Factory.AudioFactory.Create(MediaSet, "pause", AudioType.Sfx);
            _boopSfx = Factory.AudioFactory.Create(MediaSet, "PPT_Boop_SFX", AudioType.Sfx);
            _listenForTheSoundsAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_1", AudioType.Instruction);
            _thisIsAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_2", AudioType.Instruction);
            _targetWordAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_target_skate", AudioType.Letter);
            _iWillClickOneButtonForEachSound = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_3", AudioType.Instruction);
            _sSoundAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_ltrsnd_s_beg", AudioType.Letter);
            _kSoundAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_ltrsnd_k_med", AudioType.Letter);
            _aSoundAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_ltrsnd_a_med", AudioType.Letter);
            _tSoundAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_ltrsnd_t_end", AudioType.Letter);
            _helpMeClickTheLastButtonAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_4", AudioType.Instruction);
            _yesThereAreFourSoundsAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_5", AudioType.Letter);
            _nowClickHereToSubmitAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_6", AudioType.Instruction);
            _greatJob = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_7", AudioType.Instruction);
            _nowYouAreReadyAudio = Factory.AudioFactory.Create(MediaSet, "PPT_phseg_8", AudioType.Instruction);

            // Every audio created above is downloaded here; _pauseAudio is reused several times in
            // the sounds sequence but is downloaded only once.
            downloadWaitEvents.Add(_pauseAudio.Download());
            downloadWaitEvents.Add(_boopSfx.Download());
            downloadWaitEvents.Add(_listenForTheSoundsAudio.Download());
            downloadWaitEvents.Add(_thisIsAudio.Download());
            downloadWaitEvents.Add(_targetWordAudio.Download());
            downloadWaitEvents.Add(_iWillClickOneButtonForEachSound.Download());
            downloadWaitEvents.Add(_sSoundAudio.Download());
            downloadWaitEvents.Add(_kSoundAudio.Download());
            downloadWaitEvents.Add(_aSoundAudio.Download());
            downloadWaitEvents.Add(_tSoundAudio.Download());
            downloadWaitEvents.Add(_helpMeClickTheLastButtonAudio.Download());
            downloadWaitEvents.Add(_yesThereAreFourSoundsAudio.Download());
            downloadWaitEvents.Add(_nowClickHereToSubmitAudio.Download());
            downloadWaitEvents.Add(_greatJob.Download());
            downloadWaitEvents.Add(_nowYouAreReadyAudio.Download());

            // create the graphics
            _circlesGraphics = new List<IGraphic>();
            _circleHighlights = new List<IGraphic>();
            // Builds one button and one highlight per option. Each gets a centered text child with
            // the same 1-based number, so both states show the same label.
            for (int i = 0; i < Data.TestQuestionTestOptions.Count; i++)
            {
                IGraphic circle = Factory.GraphicFactory.Create(MediaSet, "PPT_phonics_button");
                IGraphic circleHi = Factory.GraphicFactory.Create(MediaSet, "PPT_phonics_button_hi");
                IText circleText = Factory.TextFactory.Create((i + 1).ToString(), circle);
                circleText.CenterOnParent();
                IText circleHighlightText = Factory.TextFactory.Create((i + 1).ToString(), circleHi);
                circleHighlightText.CenterOnParent();

                _circlesGraphics.Add(circle);
                _circleHighlights.Add(circleHi);

                // Both graphics go into QuestionDisposables and both downloads are added to the
                // wait list.
                QuestionDisposables.Add(circle);
                QuestionDisposables.Add(circleHi);
                downloadWaitEvents.Add(circle.Download());
                downloadWaitEvents.Add(circleHi.Download());
            }

            return baseWaitEvents.Concat(downloadWaitEvents.ToArray()).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();
            // Buttons sit 150 apart starting at x 50 and y 315, each resized to 100 by 100; four
            // options land at x 50, 200, 350 and 500.
            int x = 50;
            var index = 0;
            var ops = new List<ISprite>();

            foreach (TestQuestionTestOption option in Data.TestQuestionTestOptions)
            {
                SetSpriteProperties(option, _circlesGraphics[index], index);

                _circlesGraphics[index].Location = new Common.Point(x + index * 150, 315);
                _circlesGraphics[index].Resize(100, 100);
                
                _circleHighlights[index].Resize(100, 100);
                _circleHighlights[index].Location = Common.Point.Origin;

                _circlesGraphics[index].ZIndex = 2;

                // Every button starts disabled; only button 3 is enabled later, when the help
                // instruction finishes.
                _circlesGraphics[index].Disable();

                ops.Add(_circlesGraphics[index]);

                index++;
            }

            // First throws if no button has Correct set to true, and the cast requires the value
            // to be a bool. Only this one button is subscribed to CorrectAnswerPressed.
            IGraphic correctCircle =
                _circlesGraphics.First(circlesGraphic => (bool)circlesGraphic.Vars["Correct"]);
            correctCircle.Pressed += CorrectAnswerPressed;

            Options = ops;


            // Pairing by index works because Options was filled in the same order as
            // _circleHighlights.
            for (int i = 0; i < Options.Count; i++)
            {
                var  option = (IGraphic)Options[i];
                option.HighlightSprite = _circleHighlights[i];
            }

            // These subscriptions form the narration chain: the intro ends and the word intro
            // plays, which then leads into the sounds; the letter sounds light up buttons, and the
            // help audio flashes and then enables the last button.
            _listenForTheSoundsAudio.Stopped += ListenForTheSoundsAudioOnStopped;
            _nowClickHereToSubmitAudio.Started += ClickHereSubmitAnswerStarted;
            _nowClickHereToSubmitAudio.Stopped += ClickHereSubmitAnswerStopped;
            _helpMeClickTheLastButtonAudio.Started += HelpMeClickTheLastButtonAudioOnStarted;
            _helpMeClickTheLastButtonAudio.Stopped += HelpMeClickTheLastButtonAudioOnStopped;
            _sSoundAudio.Started += LetterS_SoundAudioOnStarted;
            _kSoundAudio.Started += LetterK_SoundAudioOnStarted;
            _aSoundAudio.Started += LetterA_SoundAudioOnStarted;

            // The sequence lists _thisIsAudio twice and the target word twice, and it plays them
            // in that order.
            _thisIsSkateAudioSequence = new AudioSequence(
                _thisIsAudio,
                _thisIsAudio,
                _targetWordAudio,
                _iWillClickOneButtonForEachSound,
                _targetWordAudio);
            _thisIsSkateAudioSequence.Stopped += ThisIsSkateAudioSequenceOnStopped;

            // It's really hard to tell the difference between plural and singular so one sound was recorded per audio
            _soundsAudioSequence = new AudioSequence(
                _sSoundAudio,
                _pauseAudio,
                _pauseAudio,
                _kSoundAudio,
                _pauseAudio,
                _pauseAudio,
                _aSoundAudio,
                _pauseAudio,
                _pauseAudio,
                _tSoundAudio,
                _pauseAudio,
                _pauseAudio,
                _helpMeClickTheLastButtonAudio
                );

            _greatJobNowYouAreReadyAudioSequence = new AudioSequence(
                _greatJob,
                _nowYouAreReadyAudio);
            _greatJobNowYouAreReadyAudioSequence.Stopped += GreatJobNowYouAreReadyAudioSequenceOnStopped;

            // Played after the correct button is pressed; when it stops, Check is enabled and the
            // submit instruction plays.
            _yesThereAreFourSoundsAudioSequence = new AudioSequence(_yesThereAreFourSoundsAudio, _targetWordAudio);
            _yesThereAreFourSoundsAudioSequence.Stopped += YesThereAreFourSoundsAudioSequenceOnStopped;

            // The speaker icon stays hidden until the first instruction ends, and Check stays
            // disabled until after the correct answer.
            UnitTestIcon.Visible = false;
            CheckButton.Disable();       
        }

        private void LetterS_SoundAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            // Fired when the s sound starts; highlights the first button. The k and a handlers
            // below do the same for buttons 1 and 2.
            _circlesGraphics[0].Highlight();
        }

        private void LetterK_SoundAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _circlesGraphics[1].Highlight();
        }

        private void LetterA_SoundAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _circlesGraphics[2].Highlight();
        }

        private void ListenForTheSoundsAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            UnitTestIcon.Visible = true;
            // Reveals the speaker icon once the opening instruction finishes, then continues the
            // chain.
            AudioManager.Play(_thisIsSkateAudioSequence);
        }

        private void ThisIsSkateAudioSequenceOnStopped(object sender,
            AudioSequenceEventArgs audioSequenceEventArgs)
        {
            AudioManager.Play(_soundsAudioSequence);
        }

        private void HelpMeClickTheLastButtonAudioOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            // Uses index 3, so the layout needs at least four options. The help audio is also
            // stored as the AudioManager's last instruction.
            _circlesGraphics[3].StartFlashing();
            AudioManager.SetLastInstruction(_helpMeClickTheLastButtonAudio);
        }

        private void HelpMeClickTheLastButtonAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            // Only button 3 is enabled here; buttons 0 to 2 stay disabled for the whole question.
            _circlesGraphics[3].Enable();
            EnableUserInput();
        }

        private void YesThereAreFourSoundsAudioSequenceOnStopped(object sender,
            AudioSequenceEventArgs audioSequenceEventArgs)
        {
            EnableUserInput();
            // Starts the Check flashing timer; CheckButtonPressed stops the flashing.
            CheckButtonFlashTimer.Start();
            CheckButton.Enable();
            AudioManager.PlayInstruction(_nowClickHereToSubmitAudio);
        }

        private void ClickHereSubmitAnswerStarted(object sender, AudioEventArgs e)
        {
            // Check stays highlighted while the submit instruction plays and is unhighlighted when
            // it stops.
            CheckButton.Highlight();
        }

        private void ClickHereSubmitAnswerStopped(object sender, AudioEventArgs e)
        {
            CheckButton.Unhighlight();
        }

        /// <summary>
        /// Defers the base behavior. Input is disabled and the press arguments are kept, and the
        /// base handler runs only when the closing sequence stops.
        /// </summary>
        protected override void CheckButtonPressed(object s, PressEventArgs e)
        {
            DisableUserInput();
            CheckButton.StopFlashing();
            CheckButton.Highlight();
            _checkButtonPressedEventArgs = e;
            AudioManager.Play(_greatJobNowYouAreReadyAudioSequence);
        }

        private void GreatJobNowYouAreReadyAudioSequenceOnStopped(object sender,
            AudioSequenceEventArgs audioSequenceEventArgs)
        {
            // Passes CheckButton as the sender together with the arguments stored at the press.
            base.CheckButtonPressed(CheckButton, _checkButtonPressedEventArgs);
        }

        private void CorrectAnswerPressed(object sender, PressEventArgs e)
        {
            // Button 3 is disabled and marked Selected in its Vars, and Check is ungrayed. Check
            // is only enabled after the confirmation sequence stops.
            DisableUserInput();
            _circlesGraphics[3].Disable();
            _circlesGraphics[3].StopFlashing();
            _circlesGraphics[3].Highlight();
            _circlesGraphics[3].Vars["Selected"] = true;
            CheckButton.Ungray();
            AudioManager.Play(_yesThereAreFourSoundsAudioSequence);
        }

        public override void OnUnitTestSpeakerPressed(object sender, PressEventArgs e)
        {
            // The speaker replays only the target word.
            AudioManager.Play(_targetWordAudio);
        }

        public override void Play()
        {
            base.Play();
            // Starts the narration chain; every later step follows from Stopped and Started
            // handlers.
            AudioManager.Play(_listenForTheSoundsAudio);
        }

        public override void Dispose()
        {
            // Unsubscribes every button even though only the correct one was subscribed; removing
            // a handler that is not attached does nothing in C#.
            foreach (IGraphic circlesGraphic in _circlesGraphics)
            {
                circlesGraphic.Pressed -= CorrectAnswerPressed;
            }
            _listenForTheSoundsAudio.Stopped -= ListenForTheSoundsAudioOnStopped;
            _nowClickHereToSubmitAudio.Started -= ClickHereSubmitAnswerStarted;
            _nowClickHereToSubmitAudio.Stopped -= ClickHereSubmitAnswerStopped;
            _helpMeClickTheLastButtonAudio.Started -= HelpMeClickTheLastButtonAudioOnStarted;
            _helpMeClickTheLastButtonAudio.Stopped -= HelpMeClickTheLastButtonAudioOnStopped;
            _thisIsSkateAudioSequence.Stopped -= ThisIsSkateAudioSequenceOnStopped;
            _yesThereAreFourSoundsAudioSequence.Stopped -= YesThereAreFourSoundsAudioSequenceOnStopped;
            _greatJobNowYouAreReadyAudioSequence.Stopped -= GreatJobNowYouAreReadyAudioSequenceOnStopped;
            _sSoundAudio.Started -= LetterS_SoundAudioOnStarted;
            _kSoundAudio.Started -= LetterK_SoundAudioOnStarted;
            _aSoundAudio.Started -= LetterA_SoundAudioOnStarted;

            // The base disposal runs last, after every handler on this question's audio and
            // buttons is detached.
            base.Dispose();
        }
    }
}
