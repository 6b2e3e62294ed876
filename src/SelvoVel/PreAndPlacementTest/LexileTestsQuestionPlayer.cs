/*
 * Runs one reading test question: it loads its graphics and audio, lays out a stem with
 * radio-marked answer options, and adds a scrollable passage panel when the question has passage
 * text. Initialize must run before SetUp, because SetUp positions and wires the sprites Initialize
 * creates. Play either starts the intro audio once per test or goes straight to OnStopBeginAudio,
 * which enables input and starts the event shield. While the shield is visible, a press on it
 * opens a pop-up. Pop-up dismissals are counted in a string dictionary taken from the
 * dependencies, so the count persists for as long as that dictionary does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;

using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    internal class LexileTestsQuestionPlayer : TestQuestionPlayer
    {
        //Sizing

        private const int FULL_WIDTH = 758;
        /// <summary>
        /// With a passage, the screen splits into two panels of this width, and the second panel
        /// starts PANEL_2_OFFSET pixels to the right.
        /// </summary>
        private const int PANEL_WIDTH = 379;
        private const int PANEL_HEIGHT = 430;
        private const int PANEL_2_OFFSET = 382;
        private const int PANEL_OUTSIDE_MARGIN = 21;
        private const int PANEL_INSIDE_X_MARGIN = 31;
        private const int PANEL_INSIDE_Y_MARGIN = 50;
        private const int STEM_ANSWER_MARGIN = 50;
        private const int MID_ANSWER_MARGIN = 20;
        private const int QUESTION_FONT_SIZE = 24;
        private const int PASSAGE_FONT_SIZE = 24;
        private const int SCROLL_INCREMENT = 90;
        private const FontFamily FONT_FAMILY = FontFamily.ComicSans;

        //Media

        private const string BACKGROUND = "LT_background";
        private const string QUESTION_BACKDROP_1 = "LT_questionBackdrop1";
        private const string QUESTION_BACKDROP_2 = "LT_questionBackdrop2";
        private const string CLICK_SFX = "LT_clickSFX";

        private const string TIMEOUT_WITH_PASSAGE_AUDIO = "LT_timeoutWithParagraph";
        private const string TIMEOUT_WITHOUT_PASSAGE_AUDIO = "LT_timeoutWithoutParagraph";
        private const string BEGIN_WORK_AUDIO = "LT_beginWorking";

        private const string UNSELECTED_MARK = "LT_emptyMark";
        private const string SELECTED_MARK = "LT_selectedMark";

        private const string CHECK = "LT_check";

        private const string DO_YOUR_BEST = "LT_doYourBest";
        private const string DO_YOUR_BEST_CLOSE = "LT_doYourBestClose";

        private const string SCROLL_UP = "LT_scrollUp";
        private const string SCROLL_DOWN = "LT_scrollDown";
        private const string SCROLL_BAR = "LT_scrollBar";
        private const string SCROLL_BACKDROP = "LT_scrollBackdrop";
        private const string SCROLL_OVERLAY = "LT_scrollOverlay";

        private const string HI_SUFFIX = "_hi";

        //Option constants
        private const int POP_UP_COUNT_MAX = 2;

        //Back-End Var Keys
        private const string POP_UP_COUNT_KEY = "PopUpCount";

        private const string PLAYED_FIRST_QUESTION_KEY = "QuestionIndex";

        #region Fields

        private IGraphic _background;
        private IGraphic _containerSprite;
        private IGraphic _popUp;
        private IGraphic _scrollOverlay;
        private IButtonSprite _popUpClose;

        //Passage
        private IVerticalScrollPane _scrollPane;
        private readonly IVerticalScrollPaneFactory _scrollPaneFactory;
        private IButtonSprite _scrollUpButton;
        private IButtonSprite _scrollDownButton;
        private IButtonSprite _scrollBarButton;
        private IButtonSprite _scrollBackdrop;

        //Radios
        private readonly List<IGraphic> _radioMarks = new List<IGraphic>();

        //Audio
        private IAudio _beginAudio;

        private IAudio _timeoutAudio;

        protected IAudio ClickSfx;

        //Misc.
        private bool _hasPassage;

        public LexileTestsQuestionPlayer(QuestionPlayerDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory)
            : base(dependencies, false)
        {
            _scrollPaneFactory = scrollPaneFactory;
            //Back-End Var Keys
            _questionToQuestionData = dependencies.QuestionToQuestionData;
        }

        #region Back-End Vars

        /// <summary>
        /// Stored as a string in the shared dictionary. On first read the getter writes "0" and
        /// then parses it, so a missing key reads as 0.
        /// </summary>
        private int PopUpCount
        {
            get
            {
                if (!_questionToQuestionData.ContainsKey(POP_UP_COUNT_KEY))
                    PopUpCount = 0;
                return int.Parse(_questionToQuestionData[POP_UP_COUNT_KEY]);
            }
            set { _questionToQuestionData[POP_UP_COUNT_KEY] = value + ""; }
        }

        /// <summary>
        /// A missing key reads as false. The setter stores bool.ToString() ("True"/"False"), which
        /// bool.Parse reads back.
        /// </summary>
        private bool PlayedFirstQuestion
        {
            get
            {
                return _questionToQuestionData.ContainsKey(PLAYED_FIRST_QUESTION_KEY) &&
                       bool.Parse(_questionToQuestionData[PLAYED_FIRST_QUESTION_KEY]);
            }
            set { _questionToQuestionData[PLAYED_FIRST_QUESTION_KEY] = value + ""; }
        }

        #endregion

        /// <summary>
        /// When a subclass returns false, Initialize neither loads the intro audio nor marks the
        /// first question as played.
        /// </summary>
        protected virtual bool IsRealQuestion
        {
            get { return true; }
        }

        #region GameObjects

        protected IRectangleSprite EventShield;

        private IActivityTimer _eventShieldTimer;
        private readonly Dictionary<string, string> _questionToQuestionData;

        #endregion

        /// <summary>
        /// Gives outside code access to the pop-up close button.
        /// </summary>
        public IButtonSprite test_popUpClose
        {
            get { return _popUpClose; }
        }

        #endregion

        protected override int TimeoutInterval
        {
            // 2 * 60 * 1000 = 120000, passed to the base class as the timeout.
            get { return 2 * 60 * 1000; }
        }

        public override WaitEvent[] Initialize()
        {
            // The base class loads the check and speaker button media. This method appends its own
            // loads to that list, and the caller gets back every wait event.
            var allowedAnswerMediaLoads = base.Initialize(CHECK, "LT_check" + HI_SUFFIX,
                                                          "PPT_speaker_button","PPT_speaker_button"+HI_SUFFIX).ToList();

            // A passage only counts when its text is non-null and not empty or whitespace-only.
            // That flag then chooses the backdrop, the timeout audio, the scroll parts, the shield
            // area and the layout.
            _hasPassage = Data.TestPassage != null && !string.IsNullOrEmpty(Data.TestPassage.Text) &&
                          !string.IsNullOrEmpty(Data.TestPassage.Text.Trim());

            //Load resources: All
            _background = Factory.GraphicFactory.Create(MediaSet, BACKGROUND);
            _containerSprite = Factory.GraphicFactory.Create(MediaSet, _hasPassage ? QUESTION_BACKDROP_2 : QUESTION_BACKDROP_1);
            ClickSfx = Factory.AudioFactory.Create(MediaSet, CLICK_SFX, AudioType.Sfx);

            _timeoutAudio = Factory.AudioFactory.Create(MediaSet,
                _hasPassage ? TIMEOUT_WITH_PASSAGE_AUDIO : TIMEOUT_WITHOUT_PASSAGE_AUDIO, AudioType.Instruction);

            //Load resources: Passage
            var passageItems = new List<IDownloadable>();
            if (_hasPassage)
            {
                _scrollUpButton = Factory.ButtonFactory.Create(MediaSet, SCROLL_UP, null, SCROLL_UP + HI_SUFFIX);
                _scrollDownButton = Factory.ButtonFactory.Create(MediaSet, SCROLL_DOWN, null, SCROLL_DOWN + HI_SUFFIX);
                _scrollBarButton = Factory.ButtonFactory.Create(MediaSet, SCROLL_BAR, null, SCROLL_BAR + HI_SUFFIX);
                _scrollBackdrop = Factory.ButtonFactory.Create(MediaSet, SCROLL_BACKDROP);
                _scrollOverlay = Factory.GraphicFactory.Create(MediaSet, SCROLL_OVERLAY);

                passageItems.AddRange(new IDownloadable[]
                {_scrollUpButton, _scrollDownButton, _scrollBarButton, _scrollBackdrop, _scrollOverlay});
            }

            //Load resources: Real Problems
            if (IsRealQuestion)
            {
                // The flag is read before it is set. Only the first real question in a shared data
                // dictionary loads the intro audio, and every later one skips it.
                if (!PlayedFirstQuestion)
                    _beginAudio = Factory.AudioFactory.Create(MediaSet, BEGIN_WORK_AUDIO, AudioType.Instruction);
                PlayedFirstQuestion = true;
            }


            //Load resources: no passage and answer time
            _popUp = Factory.GraphicFactory.Create(MediaSet, DO_YOUR_BEST);
            _popUpClose = Factory.ButtonFactory.Create(MediaSet, DO_YOUR_BEST_CLOSE, null, DO_YOUR_BEST_CLOSE + HI_SUFFIX, _popUp);
            // With a passage, the rectangle is 400x600 and SetUp puts it at x=400, over the right
            // half; without one, it is 800x600 at x=0. The passage side stays usable either way.
            EventShield = Factory.RectangleFactory.Create(new Rect(0, 0, _hasPassage ? 400 : 800, 600));


            // Splitting on single spaces counts the separators plus one, so runs of spaces add
            // empty entries. With no passage the count is 0.
            var wordCount = _hasPassage && Data.TestPassage != null ? Data.TestPassage.Text.Split(' ').Length : 0;
            // The first test compares against MID_ANSWER_MARGIN (20). For example, 10 words gives
            // 1500, 30 words gives 5000 and 80 words gives 10000.
            int length = wordCount < MID_ANSWER_MARGIN ? 1500 : wordCount < 50 ? 5000 : 10000;
            _eventShieldTimer = Factory.ActivityTimerFactory.Create(length, OnTimerEnd);

            //Load resources: Answers
            for (var i = 0; i < Data.TestQuestionTestOptions.Count; i++)
            {
                // Each answer option gets one mark, with its selected image as the highlight
                // sprite. SetUp pairs mark i with option i.
                var parent = Factory.GraphicFactory.Create(MediaSet, UNSELECTED_MARK);
                parent.HighlightSprite = Factory.GraphicFactory.Create(MediaSet, SELECTED_MARK);
                _radioMarks.Add(parent);
            }

            // Every sprite and sound made above is added as a download wait, so the caller can
            // wait until they have all loaded.
            allowedAnswerMediaLoads.AddRange(new DownloadWaitEvent[]
            {new DownloadWaitEvent(_background), new DownloadWaitEvent(_containerSprite), new DownloadWaitEvent(ClickSfx), new DownloadWaitEvent(_timeoutAudio), new DownloadWaitEvent(_popUp), new DownloadWaitEvent(_popUpClose)});
            // The base marks and their highlight sprites are two separate downloads, so both get a
            // wait event.
            allowedAnswerMediaLoads.AddRange(_radioMarks.Select(x => new DownloadWaitEvent(x)).Cast<WaitEvent>());
            allowedAnswerMediaLoads.AddRange(
                _radioMarks.Select(x => new DownloadWaitEvent(x.HighlightSprite as IDownloadable)));

            
            if (_beginAudio != null)
                allowedAnswerMediaLoads.Add(new DownloadWaitEvent(_beginAudio));

            if (_hasPassage)
                allowedAnswerMediaLoads.AddRange(passageItems.Select(x => new DownloadWaitEvent(x)));

            return allowedAnswerMediaLoads.ToArray();
        }

        // Element wrangling and setup
        public override void SetUp()
        {
            base.SetUp();

            // The base background sits at -20. Below it the layering rises: -10 backdrop, -9
            // panel, -8 scroll pane, -7 overlay, 5 shield, 10 pop-up.
            Background.ZIndex = -20;

            // The intro audio exists only on the first real question. Its Stopped event is what
            // later lets OnStopBeginAudio start input.
            if (_beginAudio != null)
            {
                _beginAudio.Stopped += OnStopBeginAudio;
                QuestionDisposables.Add(_beginAudio);
            }
            QuestionDisposables.Add(_timeoutAudio);
            QuestionDisposables.Add(ClickSfx);
            // Content width is 317 with a passage (379 - 62) or 696 without (758 - 62).
            var backdropWidth = (_hasPassage ? PANEL_WIDTH : FULL_WIDTH) - (PANEL_INSIDE_X_MARGIN * 2);
            // Content starts at x=434 in the right panel with a passage (21 + 31 + 382), or at
            // x=52 without one.
            var contentOffsetX = PANEL_OUTSIDE_MARGIN + PANEL_INSIDE_X_MARGIN + (_hasPassage ? PANEL_2_OFFSET : 0);
            _background.Location = new Point(0, 0);
            _background.ZIndex = -10;
            QuestionDisposables.Add(_background);

            _containerSprite.Location = new Point(PANEL_OUTSIDE_MARGIN, PANEL_OUTSIDE_MARGIN);
            _containerSprite.ZIndex = -9;
            QuestionDisposables.Add(_containerSprite);

            var stem = Factory.TextFactory.Create(Data.Text);
            stem.FontSize = QUESTION_FONT_SIZE;
            stem.Width = backdropWidth;
            stem.Location = new Point(contentOffsetX, PANEL_INSIDE_Y_MARGIN + PANEL_OUTSIDE_MARGIN);
            QuestionDisposables.Add(stem);

            // Text boxes are only built when Options is still null, so a list already set is kept.
            // Its order must match _radioMarks, because marks are paired by index.
            if (Options == null)
                Options = SetUpAnswerTextBoxes(Data.TestQuestionTestOptions.ToList(), 24);

            // Options stack 50px below the stem, each 20px below the previous one. They are
            // shifted right by one mark's width, leaving room for the mark.
            var optionsY = (int) (stem.Y + stem.Height + STEM_ANSWER_MARGIN);
            foreach (var option in Options)
            {
                option.Location = new Point(contentOffsetX + _radioMarks.First().Width, optionsY);
                optionsY += (int) (option.Height + MID_ANSWER_MARGIN);
            }

            Options.ForEach(x => x.Pressed += OnOptionPressed);

            for (var i = 0; i < _radioMarks.Count; i++)
            {
                // Once the mark is a child of its option, its location is relative. At x = -(width
                // + 5) it sits just left of the option text, 3px down.
                _radioMarks[i].ChangeParentTo(Options[i]);
                _radioMarks[i].Location = new Point(-_radioMarks[i].Width - 5, 3);
                _radioMarks[i].Enable();
                _radioMarks[i].Pressed += OnRadioPressed;
                QuestionDisposables.Add(_radioMarks[i]);
                QuestionDisposables.Add(_radioMarks[i].HighlightSprite);
            }

            CheckButton.Location = new Point(375, 539);
            CheckButton.ButtonHighlight.Location = new Point(0, 0);

            if (_hasPassage)
            {
                // The pane takes the left panel at x=52, y=71, 317 wide and 430 high, matching the
                // content margins of the right panel.
                _scrollPane = _scrollPaneFactory.Create(
                    PANEL_WIDTH - PANEL_INSIDE_X_MARGIN * 2, PANEL_HEIGHT,
                    _scrollUpButton, _scrollDownButton, _scrollBarButton, _scrollBackdrop);

                // Alpha 0 leaves the pane background transparent, so the panel backdrop below it
                // shows through.
                _scrollPane.PaneBackgroundColor = new Color(255, 255, 255, 0);
                _scrollPane.ScrollIncrement = SCROLL_INCREMENT;
                _scrollPane.ZIndex = -8;
                _scrollPane.Location = new Point(PANEL_OUTSIDE_MARGIN + PANEL_INSIDE_X_MARGIN, PANEL_INSIDE_Y_MARGIN + PANEL_OUTSIDE_MARGIN);

                _scrollOverlay.ZIndex = -7;
                _scrollOverlay.Location = new Point(_scrollPane.X, 0);

                var passage = Factory.TextFactory.Create(Data.TestPassage.Text.Trim());
                passage.FontFamily = FONT_FAMILY;
                passage.FontSize = PASSAGE_FONT_SIZE;
                passage.Location = new Point(0, 0);

                // The passage width comes from the pane's VisibleWidth and is set after the
                // passage is added to the pane.
                _scrollPane.AddItem(passage, 0, 0);
                passage.Width = _scrollPane.VisibleWidth;

                QuestionDisposables.Add(_scrollPane);
                QuestionDisposables.Add(_scrollOverlay);
                QuestionDisposables.Add(passage);
            }

            // The pop-up starts hidden. With PassthroughEvents false, it takes presses itself
            // instead of passing them to the sprites below it.
            _popUp.Location = new Point(PANEL_OUTSIDE_MARGIN - 1.5f, PANEL_OUTSIDE_MARGIN - 1.5f);
            _popUp.ZIndex = 10;
            _popUp.Enable();
            _popUp.PassthroughEvents = false;
            _popUp.Visible = false;

            // The 720 x-offset is absolute. It assumes the close button lines up with the pop-up
            // image.
            _popUpClose.Location = new Point(720, -15);
            _popUpClose.Enable();
            _popUpClose.PassthroughEvents = false;
            _popUpClose.Pressed += OnPopUpClose;

            // The shield starts visible and blocks presses in its area. OnTimerEnd hides it when
            // the timer ends, and OnPopUpClose hides it after enough dismissals.
            EventShield.Location = new Point(_hasPassage ? 400 : 0, 0);
            EventShield.ZIndex = 5;
            EventShield.Enable();
            EventShield.PassthroughEvents = false;
            EventShield.Pressed += OnEventShieldIntercept;

            QuestionDisposables.Add(_popUp);
            QuestionDisposables.Add(_popUpClose);
            QuestionDisposables.Add(EventShield);
            QuestionDisposables.Add(_eventShieldTimer);
        }

        /// <summary>
        /// The base Play runs only from OnStopBeginAudio. When there is no intro audio, that
        /// handler is called directly, so input and the base Play start at once.
        /// </summary>
        public override void Play()
        {
            if (_beginAudio != null)
                AudioManager.Play(_beginAudio, false);
            else
                OnStopBeginAudio(this, null);

            // Registers the timeout prompt; which version was loaded depends on whether there is a
            // passage.
            AudioManager.SetLastInstruction(_timeoutAudio);
        }

        protected override void CheckButtonPressed(object sender, PressEventArgs args)
        {
            // Plays the click at half volume before the base class handles the check.
            AudioManager.PlaySfx(ClickSfx, 0.5f);
            base.CheckButtonPressed(sender, args);
        }

        /// <summary>
        /// Unsubscribes the handlers this class added before the base class disposes the question's
        /// sprites and audio.
        /// </summary>
        public override void Dispose()
        {
            if (_beginAudio != null)
                _beginAudio.Stopped -= OnStopBeginAudio;

            //Disable all pressed callbacks
            _radioMarks.ForEach(x => x.Pressed -= OnRadioPressed);
            _popUpClose.Pressed -= OnPopUpClose;
            EventShield.Pressed -= OnEventShieldIntercept;
            _eventShieldTimer.ActivityTimerEventHandler -= OnTimerEnd;

            base.Dispose();
        }

        /// <summary>
        /// Also the Stopped handler of the intro audio. Once the dismissal count reaches
        /// POP_UP_COUNT_MAX (2), later questions hide the shield at once and never start its timer.
        /// </summary>
        private void OnStopBeginAudio(object sender, AudioEventArgs audioEventArgs)
        {
            EnableUserInput();

            if (PopUpCount < POP_UP_COUNT_MAX)
                _eventShieldTimer.Start();
            else
                EventShield.Visible = false;

            base.Play();
        }

        /// <summary>
        /// Selection is exclusive. Every mark is unhighlighted before the pressed option's mark is
        /// highlighted, so at most one mark shows as selected. A sender that is not in Options
        /// throws.
        /// </summary>
        private void OnOptionPressed(object sender, PressEventArgs e)
        {
            var option = sender as ISprite;
            if (option != null && Options.Contains(option))
            {
                AudioManager.PlaySfx(ClickSfx, 0.5f);
                _radioMarks.ForEach(x => x.Unhighlight());
                GetRadioFromOption(option).Highlight();
            }
            else
                throw new Exception("OnOptionPressed called from an invalid and/or non-sprite option.");
        }

        /// <summary>
        /// A press on a mark is routed to its parent option, so it has the same effect as pressing
        /// the option itself.
        /// </summary>
        private void OnRadioPressed(object sender, PressEventArgs args)
        {
            var radio = sender as IGraphic;
            if (radio != null && _radioMarks.Contains(radio))
                SimulateOptionPress(GetOptionFromRadio(radio));
            else
                throw new Exception("OnRadioPressed called from an invalid and/or non-graphic option.");
        }

        /// <summary>
        /// Each press on the shield just shows the pop-up again; it is only counted when the pop-up
        /// is closed.
        /// </summary>
        private void OnEventShieldIntercept(object sender, PressEventArgs e)
        {
            _popUp.Visible = true;
        }

        /// <summary>
        /// The shared count goes up on every close. At 2 the shield is hidden and its timer
        /// stopped, so further presses reach the options.
        /// </summary>
        private void OnPopUpClose(object sender, PressEventArgs e)
        {
            _popUp.Visible = false;
            PopUpCount++;
            if (PopUpCount >= POP_UP_COUNT_MAX)
            {
                EventShield.Visible = false;
                _eventShieldTimer.Stop();
            }
        }

        private void OnTimerEnd(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            EventShield.Visible = false;
        }

        /// <summary>
        /// Updates the marks here and then lets the base single-selection handler record the
        /// answer, in that order.
        /// </summary>
        protected void SimulateOptionPress(ISprite option)
        {
            OnOptionPressed(option, new PressEventArgs());
            SingleSelectionAnswerPressed(option, new PressEventArgs());
        }

        protected IGraphic GetRadioFromOption(ISprite option)
        {
            // First throws when the option has no child that is one of this question's marks.
            return option.Children.Select(x => x as IGraphic).First(x => _radioMarks.Contains(x));
        }

        protected ISprite GetOptionFromRadio(IGraphic radio)
        {
            return radio.ParentSprite;
        }

        protected ISprite SelectedOption
        {
            // Checks whether an option is highlighted. Single throws unless exactly one option is
            // highlighted.
            get { return Options.Single(x => x is IHighlightable && (x as IHighlightable).IsHighlighted); }
        }

        protected ISprite CorrectOption
        {
            // Reads each option's "Correct" var as a bool. Single throws unless exactly one option
            // is marked correct.
            get { return Options.Single(x => (bool) x.Vars["Correct"]); }
        }
    }
}
