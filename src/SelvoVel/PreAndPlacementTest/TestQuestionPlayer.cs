/*
 * Runs one multiple-choice test question from media loading to reporting the answer, and is
 * specialised by subclasses that build the option sprites. The call order is: the constructor,
 * then `Initialize`, which creates audio, background, check button, progress bar and optional icon
 * or speaker, and returns download wait events. After those downloads, `SetUp` places the shared
 * pieces and opens the results record, and then `Play` runs. Subclasses pass their options through
 * `SetSpriteProperties`, which stores `OptionId`, `Correct`, `Selected` and `Index` in each
 * sprite's `Vars` and wires the selection handlers. Pressing the check button, or calling
 * `ForceAnswer`, records picks in `TestResults` and raises `Answered`. In pretest-like types that
 * happens only after feedback audio, and a wrong pick leaves the correct option as the only way
 * forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Enum;
using ValneRex.Static;
using ValneRex.UI;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal abstract class TestQuestionPlayer : IDisposable
    {
        /// <summary>
        /// Names listed here count as L2 in `GetAudioTypeByAudioName` even when they match the
        /// instruction pattern; other instruction or number names count as L1.
        /// </summary>
        private static readonly List<string> PlacementTestL2Audio = new List<string> { "PT_1", "PT_2", "PT_3", "PT_4", "PT_5", "PT_6", "PT_7", "PT_8", "PT_9", "PT_10", "PT_11", "PT_12", "PT_13", "PT_21", "PT_39", "PT_42", "PT_47", "PT_49", "PT_50", "PT_51" };

        protected const int LetterFontSize = 95;
        protected const int OptionFontSize = 32;
        protected const int QuestionFontSize = 24;
        /// <summary>
        /// Alpha 204 of 255 makes the boxes about 80% opaque; the same alpha is used for the
        /// highlighted box.
        /// </summary>
        protected readonly Color BoxBackgoundColor = new Color(255, 255, 255, 204);
        protected readonly Color HighlightBoxBackgoundColor = new Color(255, 255, 128, 204);
        protected readonly Color RegularColor = new Color(0, 0, 0, 255);
        protected readonly Color HighlightColor = new Color(0, 192, 255, 255);
        /// <summary>
        /// Alpha 103 of 255 gives grayed option text about 40% opacity.
        /// </summary>
        protected readonly Color DimColor = new Color(0, 0, 0, 103);

        /// <summary>
        /// Stacking order is background, then boxes, then content. `SetUp` puts the background at
        /// -1, and the check button and every option sprite go to 2.
        /// </summary>
        protected const int BackgroundZIndex = -1;
        protected const int BoxZIndex = 1;
        protected const int ContentZIndex = 2;

        protected const int FrameGraphicSize = 150;
        /// <summary>
        /// The drop shadow offsets are removed from the frame size only in the non-PPT,
        /// non-unit-test branch of `GetIconPointInFrame`.
        /// </summary>
        protected const int FrameDropShadowX = 7;
        protected const int FrameDropShadowY = 8;
        /// <summary>
        /// Offset of an option picture inside its frame in `SetUpPicturesWithFrames`.
        /// </summary>
        protected const int WhiteBoxMargin = 15;

        protected IFactory Factory;
        protected IMediaSet MediaSet;

        protected IAudioManager AudioManager;
        protected IRandomFactory RandomFactory;

        protected TestType TestType;

        protected NavBar NavBar;

        protected ISprite Background;
        /// <summary>
        /// Non-null only for PPT and Mini. It must hold the keys "NumOfSeparators" and
        /// "NumOfAnsweredQuestions"; when it is null, all progress bar work in `Initialize` and
        /// `SetUp` is skipped.
        /// </summary>
        protected Dictionary<string, int> ProgressBarDict;
        private IGraphic _progressBarBase;
        private IGraphic _progressBar;
        private List<IGraphic> _progressBarSeparators;
        
        protected List<IGraphic> UnitTestFrames;
        protected List<IGraphic> UnitTestFramesHi;
        protected IGraphic UnitTestFrame;
        protected IGraphic UnitTestIcon;
        protected IButtonSprite UnitTestSpeaker;
        /// <summary>
        /// Subclasses set these before `Initialize`. They are honoured only in PPT or unit-test
        /// layout: the first adds a framed question icon with a speaker, the second a lone speaker.
        /// </summary>
        protected bool SetUpUnitTestIcon;
        protected bool SetUpUnitTestSpeaker;
        /// <summary>
        /// `SetUpTheIcon` resizes an icon that is not exactly 150 by 150 to 135 by 135.
        /// </summary>
        private const double IconWidth = 150;
        private const double IconHeight = 150;
        private const int Padding = 15;
        
        private readonly bool _useUnitTestLayout;

        TestQuestion data;

        protected TestQuestion Data
        {
            get { return data; }
            private set { data = value; }
        }

        /// <summary>
        /// Copied once from the dependencies in the constructor for use by subclasses.
        /// </summary>
        protected bool IsFirstTime { get; private set; }
        protected bool IsNewPassage { get; private set; }

        protected readonly LocationManager LocationManager;
        /// <summary>
        /// Exposes the option sprites built by the subclass; the list is null before they are built
        /// and after `Dispose`.
        /// </summary>
        public List<ISprite> test_Options
        {
            get { return Options; }
        }
        protected List<ISprite> Options;
        protected TestResultsManager TestResults;
        /// <summary>
        /// Defaults to true in the constructor. When false, `SetUp`, `SetSpriteProperties`,
        /// `QuestionAnswered` and `ForceAnswer` make no `TestResults` calls.
        /// </summary>
        protected bool ShouldRecordResults;
        /// <summary>
        /// Defaults to false. It decides, at `SetSpriteProperties` time, whether options toggle
        /// independently or act as a single choice, and how picks are recorded.
        /// </summary>
        protected bool AllowsMultipleCorrects;

        protected IButtonSprite CheckButton;
        protected IActivityTimer CheckButtonFlashTimer;

        private IAudio _correctAffirmation;
        private IAudio _noThatsNotRight;
        private IAudio _clickHere;
        private IAudio _thisIs;
        private readonly Activity _activity;
        private List<IAudio> _optionAudios;

        /// <summary>
        /// When true, a single-choice press plays the option's `PressAudio` if
        /// `SetSpriteProperties` attached one.
        /// </summary>
        protected bool PlayTheAttachedAudio = true;
        /// <summary>
        /// Taken from the dependencies; when true, `Initialize` shuffles the option order once
        /// before any sprite is built.
        /// </summary>
        protected bool ShouldRandomize;

        protected List<IDisposable> QuestionDisposables
        {
            get { return questionDisposables; }
            set { questionDisposables = value; }
        }

        protected List<IAudio> QuestionAudios
        {
            get { return questionAudios; }
            set { questionAudios = value; }
        }

        protected List<IVideo> Videos
        {
            get { return videos; }
            set { videos = value; }
        }

        /// <summary>
        /// Kept from `QuestionAnswered` so `CorrectAffirmationStopped` can unhighlight the picks
        /// after the reward audio ends.
        /// </summary>
        private ISprite[] _pickedOptions;
        /// <summary>
        /// When non-null, a wrong answer plays `_thisIs`, this audio, then `_clickHere`, instead of
        /// `_noThatsNotRight` then `_clickHere`.
        /// </summary>
        protected virtual IAudio TargetAudioName
        {
            get { return targetAudioName; }
            set { targetAudioName = value; }
        }

        protected ILogger LoggingManager { get; set; }

        /// <summary>
        /// Passed to the activity each time `EnableUserInput` actually turns input on.
        /// </summary>
        protected virtual int TimeoutInterval { get { return 30000; } }

        public IButtonSprite test_CheckButton
        {
            get { return CheckButton; }
        }

        /// <summary>
        /// Raised once the question is finished: right away in non-pretest types, after the reward
        /// audio for a correct pretest answer, or from `ForceAnswer`.
        /// </summary>
        public event EventHandler<EventArgs> Answered
        {
            add { _answered += value; }
            remove { _answered -= value; }
        }

        public void FireAnswered(TestQuestionPlayer sender, EventArgs args)
        {
            _answered.RaiseEvent(sender, args);
        }

        EventHandler<EventArgs> _answered;

        /// <summary>
        /// Only copies dependencies and sets defaults; no media is created until `Initialize`.
        /// </summary>
        protected TestQuestionPlayer(QuestionPlayerDependencies dependencies, bool useUnitTestLayout = false)
        {
            this.Factory = dependencies.Activity.Factory;
            this.MediaSet = dependencies.Activity.MediaSet;

            this.AudioManager = dependencies.Activity.AudioManager;
            this.RandomFactory = dependencies.RandomFactory;

            this.TestType = dependencies.TestType;

            this.NavBar = dependencies.Activity.NavBar;

            this.IsFirstTime = dependencies.IsFirstQuestionOfLayout;
            this.IsNewPassage = dependencies.IsFirstQuestionOfPassage;
            this.Data = dependencies.TestQuestion;
            this.TestResults = dependencies.TestResults;
            this.LocationManager = dependencies.LocationManager;

            this.LoggingManager = dependencies.LoggingManager;

            _useUnitTestLayout = useUnitTestLayout;

            QuestionDisposables = new List<IDisposable>(); // this is present so classes extended from this can override them without causing null exceptions
            Videos = new List<IVideo>();

            ShouldRecordResults = true;
            AllowsMultipleCorrects = false;

            _activity = dependencies.Activity;

            ShouldRandomize = dependencies.Randomize;

            // For any other test type `ProgressBarDict` stays null, which switches the progress
            // bar off.
            if (this.TestType == TestType.PPT || this.TestType == TestType.Mini) this.ProgressBarDict = dependencies.ProgressBarData;
        }

        /// <summary>
        /// The default ignores `times` and runs the supplied timeout action; overrides can react
        /// differently to repeated timeouts.
        /// </summary>
        public virtual void TimeOutQuestion(int times, Action baseTimeout)
        {
            baseTimeout();
        }

        public virtual void MoveOnButton(Action baseMoveOn)
        {
            baseMoveOn();
        }

        /// <summary>
        /// Checks the global `UserInput` state, so a repeated call only logs instead of enabling
        /// input again.
        /// </summary>
        public void EnableUserInput()
        {
            if (!UserInput.IsEnabled)
            {
                _activity.EnableUserInput(TimeoutInterval);
            }
            else
            {
                LoggingManager.Info("Tried to enable input while already enabled; ignoring.", false);
            }
        }

        /// <summary>
        /// Mirror of `EnableUserInput`; the nav bar stays visible while input is off.
        /// </summary>
        public void DisableUserInput()
        {
            if (UserInput.IsEnabled)
            {
                _activity.DisableUserInput(hideNavBar: false);
            }
            else
            {
                LoggingManager.Info("Tried to disable input while already disabled; ignoring.", false);
            }
        }

        /// <summary>
        /// Chooses check button art by test type and speaker art by layout, then hands the names to
        /// the overload that builds the media.
        /// </summary>
        public virtual WaitEvent[] Initialize()
        {
            string checkButtonName;
            string checkButtonHiName;

            string speakerButtonName = string.Empty;
            string speakerButtonHiName = string.Empty;

            if (TestType == TestType.PPT)
            {
                checkButtonName = "PPT_check_mark";
                checkButtonHiName = "PPT_check_mark_hi";
            }
            else
            {
                checkButtonName = "check_button";
                checkButtonHiName = "check_button_hi";
            }

            if (_useUnitTestLayout)
            {
                speakerButtonName = "speaker_button";
                speakerButtonHiName = "speaker_button_hi";
            }
            else
            {
                speakerButtonName = "PPT_speaker_button";
                speakerButtonHiName = "PPT_speaker_button_hi";
            }

            return Initialize(checkButtonName, checkButtonHiName, speakerButtonName, speakerButtonHiName);
        }

        /// <summary>
        /// Builds every audio and graphic this question needs and returns one wait event per item
        /// that needs downloading. The caller waits on them before `SetUp`.
        /// </summary>
        protected virtual WaitEvent[] Initialize(string checkButtonGraphicName, string checkButtonHighlightName, string speakerButtonGraphicName = "PPT_speaker_button", string speakerButtonHighlightName = "PPT_speaker_button_hi")
        {
            // The shuffled list replaces the question's own option list, so every later index,
            // including the `Index` var, follows the shuffled order.
            if (ShouldRandomize)
            {
                var options = Data.TestQuestionTestOptions.ToList();
                options.Shuffle(RandomFactory);
                Data.TestQuestionTestOptions = options;
            }

            this.QuestionAudios = new List<IAudio>();
            foreach (var audioName in Data.MediaItems.GetAudioNames())
            {
                var audioString = audioName;
                this.QuestionAudios.Add(this.Factory.AudioFactory.Create(MediaSet, audioString, this.GetAudioTypeByAudioName(audioString), AudioRequirement.Low));
            }

            _optionAudios = new List<IAudio>();
            // Option audios are loaded only if every option has an audio. If any option lacks one,
            // `_optionAudios` stays empty and no sprite gets `PressAudio`. `Single` throws when an
            // option has more than one audio name.
            if (Data.TestQuestionTestOptions.All(opt => opt.MediaItems.GetAudioNames().Any()))
            {
                foreach (var option in Data.TestQuestionTestOptions)
                {
                    if (option.MediaItems.GetAudioNames().Any())
                    {
                        var tmpAudioName = option.MediaItems.GetAudioNames().Single();
                        _optionAudios.Add(Factory.AudioFactory.Create(MediaSet, tmpAudioName, GetAudioTypeByAudioName(tmpAudioName), AudioRequirement.Low));
                    }
                }
            }

            // The reward clip name takes its number from `RandomFactory.Next(5, 8)`, so it can
            // differ from question to question.
            var correctAffirmationName = "PT_reward_" + RandomFactory.Next(5, 8);
            _correctAffirmation = Factory.AudioFactory.Create(MediaSet, correctAffirmationName, this.GetAudioTypeByAudioName(correctAffirmationName), AudioRequirement.Low);
            _noThatsNotRight = Factory.AudioFactory.Create(MediaSet, "PT_42", this.GetAudioTypeByAudioName("PT_42"), AudioRequirement.Low);
            _clickHere = Factory.AudioFactory.Create(MediaSet, "PT_24", this.GetAudioTypeByAudioName("PT_24"), AudioRequirement.Low);
            _thisIs = Factory.AudioFactory.Create(MediaSet, "PT_47", this.GetAudioTypeByAudioName("PT_47"), AudioRequirement.Low);
            
            // The pixel strip and separators are created as children of the base, so their
            // locations in `SetUpProgressBar` are relative to it; all of them are disposed with
            // the question.
            if (ProgressBarDict != null)
            {
                _progressBarBase = Factory.GraphicFactory.Create(MediaSet, "PPT_progressbar_base");
                QuestionDisposables.Add(_progressBarBase);
                _progressBar = Factory.GraphicFactory.Create(MediaSet, "PPT_progressbar_pixel", parent: _progressBarBase);
                QuestionDisposables.Add(_progressBar);
                _progressBarSeparators = new List<IGraphic>();
                for (int i = 0; i < ProgressBarDict["NumOfSeparators"]; i++)
                {
                    _progressBarSeparators.Add(Factory.GraphicFactory.Create(MediaSet, "PPT_progressbar_separator", parent: _progressBarBase));
                }
                foreach (IGraphic separator in _progressBarSeparators)
                {
                    QuestionDisposables.Add(separator);
                }
            }

            // PPT uses a downloaded background graphic, which gets a wait event below. Other types
            // draw a plain 800 by 600 light blue rectangle, which needs no download.
            if (TestType == TestType.PPT)
            {
                this.Background = this.Factory.GraphicFactory.Create(this.MediaSet, "PPT_green_bkgnd");
            }
            else
            {
                Background = Factory.RectangleFactory.Create(new Rect(0, 0, 800, 600));
                Background.SetColor(new Color(230, 242, 255));
            }
            QuestionDisposables.Add(Background);

            if (TestType == TestType.PPT || _useUnitTestLayout)
            {
                // The icon comes from the question's first graphic name, and the frame and speaker
                // are created alongside it.
                if (SetUpUnitTestIcon)
                {
                    SetUpUnitTestIcon = true;
                    UnitTestIcon = this.Factory.GraphicFactory.Create(MediaSet, this.Data.MediaItems.GetGraphicNames().First());
                    UnitTestFrame = this.Factory.GraphicFactory.Create(MediaSet, "PPT_icon_frame");
                    UnitTestSpeaker = Factory.ButtonFactory.Create(MediaSet, speakerButtonGraphicName, mediaNameHighlight: speakerButtonHighlightName);
                    QuestionDisposables.Add(UnitTestIcon);
                    QuestionDisposables.Add(UnitTestFrame);
                    QuestionDisposables.Add(UnitTestSpeaker);
                }

                if (SetUpUnitTestSpeaker)
                {
                    UnitTestSpeaker = Factory.ButtonFactory.Create(MediaSet, speakerButtonGraphicName, mediaNameHighlight: speakerButtonHighlightName);
                    QuestionDisposables.Add(UnitTestSpeaker);
                }
                
            }
            
			// The highlight name is passed for both of the last two media names.
			CheckButton = this.Factory.ButtonFactory.Create(this.MediaSet, checkButtonGraphicName, checkButtonHighlightName, checkButtonHighlightName);
            QuestionDisposables.Add(CheckButton);

            // Wait events are ordered as question audios, option audios, the four fixed feedback
            // clips, the check button, progress bar parts, then the PPT background and icon or
            // speaker parts.
            var toDownloadWaitEvents = QuestionAudios.Select(a => new DownloadWaitEvent(a)).Concat(_optionAudios.Select(a => new DownloadWaitEvent(a)));
            var waitEvents = toDownloadWaitEvents.Concat(new[] { new DownloadWaitEvent(_correctAffirmation), new DownloadWaitEvent(_noThatsNotRight), new DownloadWaitEvent(_clickHere), new DownloadWaitEvent(_thisIs), new DownloadWaitEvent(CheckButton)}).ToList();
            if (ProgressBarDict != null)
            {
                waitEvents.AddRange(new[] { new DownloadWaitEvent(_progressBarBase), new DownloadWaitEvent(_progressBar) });
                waitEvents.AddRange(_progressBarSeparators.Select(a => new DownloadWaitEvent(a)).ToList());
            }

            List<DownloadWaitEvent> extraEvents = new List<DownloadWaitEvent>();
            if (TestType == TestType.PPT)
            {
                extraEvents.Add(new DownloadWaitEvent(Background as IGraphic));
            }
            if (TestType == TestType.PPT || _useUnitTestLayout)
            {
                // Mirrors the creation branches; if the icon was built, its speaker is already
                // included, so the speaker-only case is checked as an else.
                if (SetUpUnitTestIcon)
                {
                    extraEvents.Add(new DownloadWaitEvent(UnitTestIcon));
                    extraEvents.Add(new DownloadWaitEvent(UnitTestFrame));
                    extraEvents.Add(new DownloadWaitEvent(UnitTestSpeaker));
                }
                else if (SetUpUnitTestSpeaker)
                {
                    extraEvents.Add(new DownloadWaitEvent(UnitTestSpeaker));
                }
                waitEvents.AddRange(extraEvents);
            }
            return waitEvents.ToArray();
        }

        /// <summary>
        /// Must run after the `Initialize` downloads complete. It opens the results record that
        /// `QuestionAnswered` and `ForceAnswer` check through `TestResults.HasStartedQuestion`.
        /// </summary>
        public virtual void SetUp()
        {
            if (ShouldRecordResults) TestResults.StartQuestion(Data.TestQuestionId, AllowsMultipleCorrects);

            if (TestType == TestType.PPT || _useUnitTestLayout)
            {
                this.Background.Location = Point.Origin;

                if (SetUpUnitTestIcon)
                {
                    SetUpTheIcon();
                }

                if (SetUpUnitTestSpeaker)
                {
                    SetUpTheSpeaker();
                }                
            }
            this.Background.ZIndex = BackgroundZIndex;
            // The check button starts gray. The first selection ungrays it, and
            // `CheckButtonPressed` answers the question.
            this.CheckButton.Gray();
            this.CheckButton.ZIndex = ContentZIndex;
            this.CheckButton.Pressed += this.CheckButtonPressed;
            
			if (TestType == TestType.PPT)
            {
                // Subtracting the relative center makes (400, y) the button's center rather than
                // its top-left corner.
                this.CheckButton.Location = new Point(400, 563) - this.CheckButton.ScreenRect.RelativeCenter;
            }
            else
            {
				this.CheckButton.Location = new Point(400, 550) - this.CheckButton.ScreenRect.RelativeCenter;
                this.CheckButton.ButtonHighlight.Location = new Point(-4, -4);
            }
            // The timer is only started by the first single-choice selection, then makes the check
            // button flash after its 5000 interval.
            this.CheckButtonFlashTimer = this.Factory.ActivityTimerFactory.Create(5000, (s, e) => this.CheckButton.StartFlashing(), false);

            if (ProgressBarDict != null)
            {
                SetUpProgressBar();
            }
        }

        /// <summary>
        /// Only shows the nav bar; subclasses extend this to start the question's audio or
        /// animation.
        /// </summary>
        public virtual void Play()
        {
            NavBar.LegacyShow(false, false);
        }

        /// <summary>
        /// Options are unhooked from both possible handlers before disposal, so it does not matter
        /// which one `SetSpriteProperties` attached.
        /// </summary>
        public virtual void Dispose()
        {
            if (Options != null)
            {
                foreach (var option in Options)
                {
                    option.Pressed -= SingleSelectionAnswerPressed;
                    option.Pressed -= CheckButtonPressed;
                    option.Dispose();
                }
            }
            Options = null;

            if (UnitTestSpeaker != null)
            {
                UnitTestSpeaker.Pressed -= OnUnitTestSpeakerPressed;
                // Don't need to dispose since it will be disposed in the QuestionDisposables collection too
            }

            if (CheckButtonFlashTimer != null)
            {
                CheckButtonFlashTimer.Dispose();
            }

            if (CheckButton != null)
            {
                CheckButton.Pressed -= CheckButtonPressed;
                CheckButton.Dispose();
            }

            // Everything created in `Initialize` was added here, so this releases the background,
            // progress bar, icon, frame and speaker.
            if (QuestionDisposables != null)
                QuestionDisposables.ForEach(s => s.Dispose());
            QuestionDisposables = null;

            QuestionAudios = null;
        }

        /// <summary>
        /// `Dispose` does not touch `Videos`; this must be called separately to release them.
        /// </summary>
        public void DisposeVideos()
        {
            foreach (var vid in Videos)
            {
                vid.Dispose();
            }
        }

        /// <summary>
        /// Makes one text sprite per option with the shared colours, passing the option's list
        /// position as its `Index`.
        /// </summary>
        protected List<ISprite> SetUpAnswerTextBoxes(List<TestQuestionTestOption> options, int fontSize = OptionFontSize)
        {
            var retVal = new List<ISprite>();
            for (int i = 0; i < options.Count; i++)
            {
                TestQuestionTestOption option = options[i];

                IText optionText = Factory.TextFactory.Create(option.Text);
                optionText.FontSize = fontSize;
                optionText.SetColor(RegularColor);
                optionText.SetHighlightColor(HighlightColor);
                optionText.SetGrayColor(DimColor);

                SetSpriteProperties(option, optionText, i);

                retVal.Add(optionText);
            }

            return retVal;
        }

        /// <summary>
        /// Pairs each option with the one graphic whose child carries the option's first graphic
        /// name; `Single` throws if no graphic or more than one matches.
        /// </summary>
        protected List<ISprite> SetUpAnswerGraphics(List<TestQuestionTestOption> options, List<IGraphic> graphics)
        {
            var retVal = new List<ISprite>();
            for (int i = 0; i < options.Count; i++)
            {
                TestQuestionTestOption option = options[i];

				IGraphic graphic = graphics.Single(g => g.Children.Select(child => child.MediaName).Contains(option.MediaItems.GetGraphicNames().First())); //Accessing the Child because Buttons take the name of the display state.

				SetSpriteProperties(option, graphic, i);
                
                retVal.Add(graphic);
            }

            return retVal;
        }

        /// <summary>
        /// Every option sprite must pass through here: it gains the `Vars` that the answer handlers
        /// read, and its press handler is fixed by `AllowsMultipleCorrects` at this moment.
        /// </summary>
        protected void SetSpriteProperties(TestQuestionTestOption option, ISprite sprite, int index)
        {
            sprite.Vars.Add("OptionId", option.TestOptionId);
            sprite.Vars.Add("Correct", option.Target);
            sprite.Vars["Selected"] = false;
            sprite.Vars["Index"] = index;

            if(ShouldRecordResults) TestResults.AddOption(option.TestOptionId);            

            // The sprite gets the option audio whose name equals the option's one audio name;
            // `Single` requires exactly one such audio.
            if (_optionAudios.Any())
                sprite.Vars.Add("PressAudio", _optionAudios.Single(a => a.AudioName == option.MediaItems.GetAudioNames().Single()));

            if (AllowsMultipleCorrects)
                sprite.Pressed += MultipleSelectionAnswerPressed;
            else
                sprite.Pressed += SingleSelectionAnswerPressed;

            sprite.ZIndex = ContentZIndex;

            sprite.Enable();
        }

        List<IDisposable> questionDisposables;

        List<IAudio> questionAudios;

        List<IVideo> videos;

        IAudio targetAudioName;
        
        /// <summary>
        /// Example: a base 740 wide with 9 separators gives (740 - 40) / 10 = 70 per segment. With
        /// 3 earlier answers plus 2 answered this run, the bar is 5 × 70 = 350 wide. Separators sit
        /// at X = 22 + 70 = 92, then 162, and so on.
        /// </summary>
        private void SetUpProgressBar()
        {
            _progressBarBase.Location = new Point(8, 552);
            if (Videos.Count == 0)
            {
                // The bar is raised above the content only when the question has no videos.
                _progressBarBase.ZIndex = 12;
            }
            var separatorSpace = (_progressBarBase.Width - 40) / (ProgressBarDict["NumOfSeparators"] + 1);
            var pixelsNeeded = ProgressBarDict["NumOfAnsweredQuestions"] + TestResults.AnsweredQuestionIds.Count;
            _progressBar.Width = (separatorSpace * pixelsNeeded);
            _progressBar.Location = new Point(22, 14);
            for (int i = 0; i < _progressBarSeparators.Count; i++)
            {
                _progressBarSeparators[i].Location = i == 0 ? new Point(_progressBar.X + separatorSpace, 12) : new Point(_progressBarSeparators[i - 1].X + separatorSpace, 12);                
            }
        }

        /// <summary>
        /// Each press toggles that option's `Selected` and highlight. The check button grays again
        /// once no highlightable option remains highlighted, and ungrays on the first new
        /// highlight.
        /// </summary>
        protected virtual void MultipleSelectionAnswerPressed(object sender, PressEventArgs e)
        {
            var optSprite = sender as ISprite;
            if (optSprite != null)
            {
                if ((bool)optSprite.Vars["Selected"]) optSprite.Vars["Selected"] = false;
                else optSprite.Vars["Selected"] = true;

                var hlSprite = sender as IHighlightable;
                if (hlSprite != null)
                {
                    if (hlSprite.IsHighlighted)
                    {
                        hlSprite.Unhighlight();

                        if (!Options.Where(opt => opt is IHighlightable && ((IHighlightable)opt).IsHighlighted).ToArray().Any())
                        {
                            CheckButton.Gray();
                            CheckButton.Disable();
                        }
                    }
                    else
                    {
                        hlSprite.Highlight();

                        if (CheckButton.IsGrayed)
                        {
                            CheckButton.Ungray();
                            CheckButton.Enable();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selection and highlight on every option, then marks the pressed one, so
        /// exactly one option is `Selected` after each press.
        /// </summary>
        protected void SingleSelectionAnswerPressed(object sender, PressEventArgs e)
        {
            foreach (var option in Options)
            {
                option.Vars["Selected"] = false;

                var hlSprite = option as IHighlightable;
                if (hlSprite != null) hlSprite.Unhighlight();
            }
            var senderSprite = sender as ISprite;


            senderSprite.Vars["Selected"] = true;
            if (sender is IHighlightable) ((IHighlightable)sender).Highlight();

            if (PlayTheAttachedAudio) { if (sender is ISprite && (sender as ISprite).Vars.ContainsKey("PressAudio")) AudioManager.Play((IAudio)(sender as ISprite).Vars["PressAudio"]); }

            // The button is gray only until the first pick after `SetUp`, so the flash timer
            // starts once per question.
            if (CheckButton.IsGrayed)
            {
                CheckButtonFlashTimer.Start();
                CheckButton.Ungray();
                CheckButton.Enable();
            }
        }

        /// <summary>
        /// Attached only by `ForceCorrectPressToMoveOn`. Pressing the flashing correct option
        /// answers with it alone, which leads to the reward path.
        /// </summary>
        private void AnswerPressedAsIntendedAnswer(object sender, PressEventArgs e)
        {
            if (sender is IHighlightable)
            {
                (sender as IHighlightable).StopFlashing();
                (sender as IHighlightable).Highlight();
            }

            QuestionAnswered(sender as ISprite);
        }

        /// <summary>
        /// Locks the check button before recording so it cannot answer twice. A single-choice
        /// question with more than one `Selected` option throws instead of recording.
        /// </summary>
        protected virtual void CheckButtonPressed(object sender, PressEventArgs e)
        {
            DisableCheckButton();

            var count = Options.Count(opt => (bool) opt.Vars["Selected"]);
            if (!AllowsMultipleCorrects && count > 1)
                throw new ArgumentException("Too many options");
            QuestionAnswered(Options.Where(opt => (bool)opt.Vars["Selected"]).ToArray());

            if (TestType == TestType.PPT)
            {
                AudioManager.InterruptAllAudio();
            }
        }

        /// <summary>
        /// Reverses the ungray done by the selection handlers and also disposes the flash timer.
        /// </summary>
        protected void DisableCheckButton()
        {
            if (CheckButton.IsFlashing) CheckButton.StopFlashing();
            CheckButton.Gray();
            CheckButton.Disable();
            CheckButtonFlashTimer.Dispose();
        }

        /// <summary>
        /// Input is turned off first so nothing can be pressed during feedback. Picks are recorded
        /// only when results are on and a question was started; multi-choice records against the
        /// count of target options, single-choice records each pick.
        /// </summary>
        protected void QuestionAnswered(params ISprite[] pickedOptions)
        {
            DisableUserInput();

            // Some tests (E.g. Listening Game) stil may have ShouldRecordResults as true, but never end up starting the a question in the results manager, causing null ref exceptions
            if (ShouldRecordResults && TestResults.HasStartedQuestion)
            {
                if (AllowsMultipleCorrects)
                {
                    var targetCorrectAmount = GetTargetAmountForMultipleCorrect();
                    TestResults.PickMultiOptions(pickedOptions, targetCorrectAmount);
                }
                else
                {
                    foreach (var option in pickedOptions)
                    {
                        TestResults.PickOption(option.Vars["OptionId"].ToString(), (bool)option.Vars["Correct"]);
                    }
                }
                TestResults.EndQuestion();
            }
            _pickedOptions = pickedOptions;

            // Pretest-like types give spoken feedback before finishing. All other types raise
            // `Answered` at once.
            if (TestType.BehavesLikePretest())
            {
                if (pickedOptions.All(option => (bool)option.Vars["Correct"]))
                {
                    _correctAffirmation.Stopped += CorrectAffirmationStopped; 
                    AudioManager.Play(_correctAffirmation);
                }
                else
                {
                    // Rewiring happens before the correction audio, so by the time input returns,
                    // a press on the correct option answers directly.
                    ForceCorrectPressToMoveOn();

                    AudioSequence seqToPlay;
                    if (TargetAudioName != null)
                        seqToPlay = new AudioSequence(_thisIs, TargetAudioName, _clickHere);
                    else
                        seqToPlay = new AudioSequence(_noThatsNotRight, _clickHere);

                    // Hooked to the first clip of the sequence, so the correct option starts
                    // flashing as the correction audio begins.
                    seqToPlay.Audios.First().Started += IncorrectAudioSequenceStarted; 
                    AudioManager.Play(seqToPlay);
                }
            }
            else
            {
                FireAnswered(this, new EventArgs());
            }
        }

        /// <summary>
        /// Runs when the reward clip ends; it clears the picks' highlights, then finishes the
        /// question.
        /// </summary>
        private void CorrectAffirmationStopped(object sender, AudioEventArgs audioEventArgs)
        {
            foreach (var sprite in _pickedOptions)
            {
                if (sprite is IHighlightable) (sprite as IHighlightable).Unhighlight();
            }

            FireAnswered(this, new EventArgs());
        }

        /// <summary>
        /// Removes itself so it runs only once. Because `FlashCorrectAndDisableWrong` runs before
        /// input returns, only correct options can be pressed afterwards.
        /// </summary>
        private void IncorrectAudioSequenceStarted(object sender, AudioEventArgs audioEventArgs)
        {
            IAudio audioOpt = (IAudio) sender;
            if (audioOpt != null)
            {
                audioOpt.Started -= IncorrectAudioSequenceStarted;
            }

            FlashCorrectAndDisableWrong();
            EnableUserInput();
        }

        /// <summary>
        /// Swaps handlers on every correct option. Removing a handler that was never added is a
        /// no-op for C# events, so both removals are harmless.
        /// </summary>
        protected void ForceCorrectPressToMoveOn()
        {
            foreach (var option in Options)
            {
                if ((bool)option.Vars["Correct"])
                {
                    option.Pressed -= SingleSelectionAnswerPressed;
                    option.Pressed -= MultipleSelectionAnswerPressed;
                    option.Pressed += AnswerPressedAsIntendedAnswer;
                }
            }
        }

        /// <summary>
        /// Wrong options are unhighlighted, disabled and grayed. If several options are correct,
        /// only the last one in the list flashes.
        /// </summary>
        protected void FlashCorrectAndDisableWrong()
        {
            ISprite correctOption = null;

            foreach (var option in Options)
            {
                if ((bool)option.Vars["Correct"])
                {
                    correctOption = option;
                }
                else
                {
                    if (option is IHighlightable) (option as IHighlightable).Unhighlight();
                    option.Disable();
                    if (option is IGrayable)
                    {
                        (option as IGrayable).Gray();
                        // Each child is cast to `IGrayable`, so every child of a grayable option
                        // must implement it.
                        foreach (IGrayable child in option.Children)
                        {
                            child.Gray();
                        }
                    }
                }
            }

            if (correctOption is IHighlightable) (correctOption as IHighlightable).StartFlashing();
        }

        /// <summary>
        /// Index i of the frames, highlights and `Options` must refer to the same option. The frame
        /// takes the option's old spot, the picture sits 15 by 15 inside it, and the frame drops
        /// one Z level.
        /// </summary>
        protected void SetUpPicturesWithFrames(List<IGraphic> theFrames, List<IGraphic> theFrameHighlights)
        {
            for (int i = 0; i < theFrames.Count; i++)
            {
                theFrames[i].HighlightSprite = theFrameHighlights[i];
                theFrames[i].Location = Options[i].Location;
                Options[i].ChangeParentTo(theFrames[i], false);
                Options[i].Location = new Point(WhiteBoxMargin, WhiteBoxMargin);
                var theFrame = theFrames[i];
                theFrame.ZIndex = theFrame.ZIndex - 1;
            }
        }

        /// <summary>
        /// The icon is centered on the frame's middle, and the frame is centered on x 400 at y 60.
        /// A 150-wide frame therefore lands at x 325, with the speaker centered 20 above the
        /// frame's bottom edge. Pressing any of the three replays the instruction.
        /// </summary>
        private void SetUpTheIcon()
        {
            if (UnitTestIcon.Width != IconWidth || UnitTestIcon.Height != IconHeight)
            {
                UnitTestIcon.Resize(IconWidth - 15, IconHeight - 15);
            }
            UnitTestIcon.Pressed += OnUnitTestSpeakerPressed;
            UnitTestIcon.Enable();
            UnitTestIcon.ChangeParentTo(UnitTestFrame, false);
            UnitTestIcon.CenterRegPoint(false, true, false);
            UnitTestIcon.Location = new Point(UnitTestFrame.Width / 2, UnitTestFrame.Height / 2);
            UnitTestFrame.Location = new Point(400 - UnitTestFrame.Width / 2, 60);
            var upFrame = UnitTestFrame;
            upFrame.ZIndex = upFrame.ZIndex - 1;
            UnitTestFrame.Pressed += OnUnitTestSpeakerPressed;
            UnitTestFrame.Enable();
            UnitTestSpeaker.ChangeParentTo(UnitTestFrame, false);
            UnitTestSpeaker.Location = new Point(UnitTestFrame.Width / 2 - UnitTestSpeaker.Width / 2, UnitTestFrame.Height - 20);
            UnitTestSpeaker.Pressed += OnUnitTestSpeakerPressed;
            UnitTestSpeaker.Enable();
        }

        /// <summary>
        /// Centers the lone speaker horizontally on x 400, 50 from the top.
        /// </summary>
        private void SetUpTheSpeaker()
        {
            UnitTestSpeaker.Location = new Point(400 - UnitTestSpeaker.Width / 2, 50);
            UnitTestSpeaker.Pressed += OnUnitTestSpeakerPressed;
            UnitTestSpeaker.Enable();
        }

        /// <summary>
        /// Replays whatever the audio manager reports as the last instruction.
        /// </summary>
        public virtual void OnUnitTestSpeakerPressed(object sender, PressEventArgs e)
        {
            AudioManager.Play(AudioManager.GetLastInstruction());
        }

        /// <summary>
        /// Finishes the question without user input or feedback audio. Multi-choice always records
        /// exactly the target options whatever `correct` is. Single-choice records the first option
        /// whose `Target` equals `correct`, and `First` throws if none matches.
        /// </summary>
        public void ForceAnswer(bool correct)
        {
            // Just update the test results and fire this.Answered
            if (ShouldRecordResults && TestResults.HasStartedQuestion)
            {
                if (AllowsMultipleCorrects)
                {
                    var targetCorrectAmount = GetTargetAmountForMultipleCorrect();
                    var optionsYouNeedToChoose = new List<ISprite>();

                    foreach (var opt in Options)
                    {
                        if ((bool)opt.Vars["Correct"])
                        {
                            optionsYouNeedToChoose.Add(opt);
                        }
                    }
                    TestResults.PickMultiOptions(optionsYouNeedToChoose.ToArray(), targetCorrectAmount);
                }
                else if (Data.TestQuestionTestOptions.Any())
                {
                    var opt = Data.TestQuestionTestOptions.First(o => o.Target == correct);
                    TestResults.PickOption(opt.TestOptionId, opt.Target);
                }
                TestResults.EndQuestion();
            }

            FireAnswered(this, new EventArgs());
        }

        protected AudioType GetAudioTypeByAudioName(string audioName)
        {
            // The pattern needs "PT_" followed by one or two digits at the very end and is not
            // anchored at the start. "PT_24" matches and is not listed, so it is L1. "PT_42" is
            // listed, so it is L2. "PT_100" and "PT_reward_6" do not match, so they are L2.
            bool isInstructionAudio = Regex.Match(audioName, "PT_[0-9]{1,2}\\z").Success || audioName.StartsWith("PPT_instruction");
            bool isNumberAudio = audioName.StartsWith("PPT_number");
            bool isL2Audio = PlacementTestL2Audio.Contains(audioName);

            if (isInstructionAudio || isNumberAudio) return isL2Audio ? AudioType.L2 : AudioType.L1;
            else return AudioType.L2;
        }

        /// <summary>
        /// In the other layouts the shadow is removed first. A 157 by 158 frame with a 100 by 100
        /// icon gives (157 - 7) / 2 - 50 = 25 and (158 - 8) / 2 - 50 = 25.
        /// </summary>
        protected Point GetIconPointInFrame(IGraphic frame, IGraphic icon)
        {
            if (TestType == TestType.PPT || _useUnitTestLayout)
            {
                return new Point(frame.Width / 2 - icon.Width / 2, frame.Height / 2 - icon.Height / 2);
            }
            return new Point((frame.Width - FrameDropShadowX) / 2 - icon.Width / 2, (frame.Height - FrameDropShadowY) / 2 - icon.Height / 2);
        }

        /// <summary>
        /// Plain centering with no shadow adjustment in any layout.
        /// </summary>
        protected Point GetOptionPointInFrame(IGraphic frame, ISprite option)
        {
            return new Point(frame.Width / 2 - option.Width / 2, frame.Height / 2 - option.Height / 2);
        }

        /// <summary>
        /// Counts the options flagged as targets; for example, two targets among four options give
        /// 2.
        /// </summary>
        private int GetTargetAmountForMultipleCorrect()
        {
            var output = 0;
            foreach (var opt in Data.TestQuestionTestOptions)
            {
                if (opt.Target)
                {
                    output++;
                }
            }

            return output;
        }
    }
}
