/*
 * Runs a reading question in two stages: first a passage with its illustration and intro audio,
 * then the question text, answer options and a backing box. The constructor reads a string
 * dictionary shared across questions so the passage reopens on the last page viewed, and the page
 * arrows write the current page back into it. Initialize creates frames, icons, arrows and
 * instruction audios and returns download waits for them. SetUp lays them out and builds the intro
 * and question audio sequences, and Play picks which stage to show. PassageText is never assigned
 * here, so a subclass such as PagedPassagePlayer must set it before the intro plays or the arrows
 * are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal abstract class BookQuestionPlayer : TestQuestionPlayer
    {
        /// <summary>
        /// Keys into the shared question-to-question dictionary, whose values are stored as
        /// strings.
        /// </summary>
        private const string PREVIOUS_QUESTION_PAGE_NUM_KEY = "previousQuestionPageNum";
        private const string PREVIOUS_QUESTION_PASSAGE_ID_KEY = "previousQuestionPassageID";

        /// <summary>
        /// Page index captured once at construction; later arrow presses update the dictionary, not
        /// this field.
        /// </summary>
        private readonly int _previousQuestionPageNum;
        protected IAudio ClickRightAnswer;
        /// <summary>
        /// When false, PlayQuestionPart shows the question text but leaves the answer options
        /// hidden.
        /// </summary>
        protected bool SetUpAnswers = true;
        protected AudioSequence QuestionAudioSequence, IntroAudioSequence;
        protected IGraphic PassageTextFrame;
        protected IText QuestionText;
        protected PagedText PassageText;
        /// <summary>
        /// Switches media names, positions, highlight colour and audio behaviour throughout this
        /// class.
        /// </summary>
        protected bool UnitTestPassageComp;
        private IButtonSprite _leftArrow, _rightArrow;
        protected List<IGraphic> PassageIcons;
        private IGraphic _passageIconFrame;
        private IRectangleSprite _whiteBox;

        /// <summary>
        /// Layout values in pixels; SetUp measures against an 800 by 600 screen.
        /// </summary>
        private int QuestionAreaX = 460;
        private int ExternalBoxVerticalMargin = 60;
        private int ExternalBoxHorizontalMargin = 15;
        private int InternalBoxMargin = 10;
        private int OptionIndent = 25;
        private int OptionVerticalGap = 20;
        private int ButtonY = 265;

        private IAudio _letsReadAnotherStory, _letsReadOneMoreStory, _nowWeAreGoingToReadStory,
            _clickHereWhenReadyToTurnPage, _whenYoureFinished, _clickHereToTurnThePage;

        /// <summary>
        /// Set from the second timeout on, so the move-on audio handlers leave the nav bar's
        /// flashing alone.
        /// </summary>
        private bool _navBarFlashing;
        private readonly Dictionary<string, string> _questionToQuestionData;
        private readonly string _previousQuestionPassageID;

        public BookQuestionPlayer(QuestionPlayerDependencies dependencies) : base(dependencies)
        {
            _questionToQuestionData = dependencies.QuestionToQuestionData;

            // Missing key or a passage's first question resets the page to "0", and the value is
            // written into the shared dictionary so it persists.
            if (!_questionToQuestionData.ContainsKey(PREVIOUS_QUESTION_PAGE_NUM_KEY) || dependencies.IsFirstQuestionOfPassage)
            {
                // If no marked page number then start at 0
                _questionToQuestionData[PREVIOUS_QUESTION_PAGE_NUM_KEY] = "0";
            }

            // int.Parse throws on a non-integer value; the values written here come from "0" or
            // CurrentPage.ToString().
            _previousQuestionPageNum = int.Parse(_questionToQuestionData[PREVIOUS_QUESTION_PAGE_NUM_KEY]);

            if (_questionToQuestionData.ContainsKey(PREVIOUS_QUESTION_PASSAGE_ID_KEY))
            {
                _previousQuestionPassageID = _questionToQuestionData[PREVIOUS_QUESTION_PASSAGE_ID_KEY];
            }
        }

        public override WaitEvent[] Initialize()
        {
            // The base class's wait events come first, followed by this class's downloads.
            var waitEvents = base.Initialize();

            PassageTextFrame = Factory.GraphicFactory.Create(MediaSet,
                !UnitTestPassageComp ? "passage_frame" : "PPT_passage_background");
            _passageIconFrame = Factory.GraphicFactory.Create(MediaSet,
                !UnitTestPassageComp ? "image_icon_frame" : "PPT_spotillustration_frame");
            PassageIcons = new List<IGraphic> { };
            // One graphic is created for each graphic name in the passage's media items.
            foreach (string name in Data.TestPassage.MediaItems.GetGraphicNames().ToList())
            {
                PassageIcons.Add(Factory.GraphicFactory.Create(MediaSet, name));
            }
            _leftArrow = Factory.ButtonFactory.Create(MediaSet, "back_button", "back_button_hi");
            _rightArrow = Factory.ButtonFactory.Create(MediaSet, "forward_button", "forward_button_hi");

            QuestionDisposables.AddRange(new ISprite[] { PassageTextFrame, _passageIconFrame, _leftArrow, _rightArrow });
            foreach (var icon in PassageIcons)
            {
                QuestionDisposables.Add(icon);
            }

            _letsReadAnotherStory = Factory.AudioFactory.Create(MediaSet, "PT_28", GetAudioTypeByAudioName("PT_28"));
            _letsReadOneMoreStory = Factory.AudioFactory.Create(MediaSet, "PT_29", GetAudioTypeByAudioName("PT_29"));
            _nowWeAreGoingToReadStory = !UnitTestPassageComp ?
                Factory.AudioFactory.Create(MediaSet, "PT_30", GetAudioTypeByAudioName("PT_30")) :
                Factory.AudioFactory.Create(MediaSet, "PPT_instruction_readpassage_audio", GetAudioTypeByAudioName("PPT_instruction_readpassage_audio"));
            _clickHereWhenReadyToTurnPage = Factory.AudioFactory.Create(MediaSet, "PT_45", GetAudioTypeByAudioName("PT_45"));
            if (!UnitTestPassageComp)
            {
                _whenYoureFinished = Factory.AudioFactory.Create(MediaSet, "PT_31", GetAudioTypeByAudioName("PT_31"));
            }
            else
            {
                // In unit-test mode the closing instruction depends on whether any question has
                // been answered yet.
                if (TestResults.AnsweredQuestionIds.Count > 0)
                {
                    _whenYoureFinished = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_readnextques_audio", GetAudioTypeByAudioName("PPT_instruction_readnextques_audio"));
                }
                else
                {
                    _whenYoureFinished = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_finishedfirstquestion_audio", GetAudioTypeByAudioName("PPT_instruction_finishedfirstquestion_audio"));
                }
            }
            // Same audio name as _clickHereWhenReadyToTurnPage but a separate instance; only this
            // one gets the Started and Stopped arrow-flash handlers.
            _clickHereToTurnThePage = Factory.AudioFactory.Create(MediaSet, "PT_45", GetAudioTypeByAudioName("PT_45"));
            ClickRightAnswer = !UnitTestPassageComp ? Factory.AudioFactory.Create(MediaSet, "PT_33", GetAudioTypeByAudioName("PT_33"))
                : Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickcorrectanswer_audio", GetAudioTypeByAudioName("PPT_instruction_clickcorrectanswer_audio"));
            // With two or more icons only the first two get download waits; otherwise Single()
            // needs exactly one icon and throws on zero.
            if (PassageIcons.Count > 1)
            {
                return waitEvents.Concat(new DownloadWaitEvent[]
                {
                    new DownloadWaitEvent(PassageTextFrame), new DownloadWaitEvent(_passageIconFrame),
                    new DownloadWaitEvent(PassageIcons[0]), new DownloadWaitEvent(PassageIcons[1]),
                    new DownloadWaitEvent(_leftArrow), new DownloadWaitEvent(_rightArrow), new DownloadWaitEvent(_letsReadAnotherStory), new DownloadWaitEvent(_letsReadOneMoreStory),
                    new DownloadWaitEvent(_nowWeAreGoingToReadStory), new DownloadWaitEvent(_clickHereWhenReadyToTurnPage), new DownloadWaitEvent(_whenYoureFinished),
                    new DownloadWaitEvent(_clickHereToTurnThePage), new DownloadWaitEvent(ClickRightAnswer)
                }).ToArray();
            }
            else
            {
                return waitEvents.Concat(new DownloadWaitEvent[]
               {
                    new DownloadWaitEvent(PassageTextFrame), new DownloadWaitEvent(_passageIconFrame),
                    new DownloadWaitEvent(PassageIcons.Single()),
                    new DownloadWaitEvent(_leftArrow), new DownloadWaitEvent(_rightArrow), new DownloadWaitEvent(_letsReadAnotherStory),
                    new DownloadWaitEvent(_letsReadOneMoreStory),
                    new DownloadWaitEvent(_nowWeAreGoingToReadStory), new DownloadWaitEvent(_clickHereWhenReadyToTurnPage), new DownloadWaitEvent(_whenYoureFinished),
                    new DownloadWaitEvent(_clickHereToTurnThePage), new DownloadWaitEvent(ClickRightAnswer)
               }).ToArray();
            }
        }

        public override void SetUp()
        {
            base.SetUp();

            PassageTextFrame.Location = !UnitTestPassageComp ? new Point(41, 11) : new Point(20, 20);
            PassageTextFrame.ZIndex = 2;
            if (!UnitTestPassageComp)
            {
                // Puts the check button 10 px right of the frame's bottom-right corner, with its
                // bottom edge level with the frame's.
                CheckButton.Location = PassageTextFrame.ScreenRect.BottomRight + new Point(10, -CheckButton.Height);
            }
            _passageIconFrame.ZIndex = !UnitTestPassageComp ? 2 : 12;
            // Centres the icon frame vertically on y 300 (290 in unit-test mode); a 200 px tall
            // frame lands at y 200.
            _passageIconFrame.Location = !UnitTestPassageComp ? new Point(536, 300 - _passageIconFrame.Height / 2) : new Point(412, 290 - _passageIconFrame.Height / 2);
            foreach (var icon in PassageIcons)
            {
                // Icons are parented to the icon frame first, so the location assigned below is
                // set after that reparenting.
                icon.ChangeParentTo(_passageIconFrame, false);
                // Only non-placement tests resize icons to 150 by 150; placement tests keep the
                // graphic's own size.
                if (TestType != TestType.Placement)
                {
                    icon.Resize(150, 150, true, true, false);
                }
                icon.Location = GetIconPointInFrame(_passageIconFrame, icon);
            }

            // With the defaults, columnY = 60 + 10 = 70 and columnX = 15 + 10 = 25.
            int columnY = ExternalBoxVerticalMargin + InternalBoxMargin;
            int columnX = ExternalBoxHorizontalMargin + InternalBoxMargin;
            QuestionText = Factory.TextFactory.Create(Data.Text);
            // The question text starts at x 460 + 25 = 485, or 435 in unit-test mode.
            QuestionText.Location = !UnitTestPassageComp ? new Point(QuestionAreaX + columnX, columnY) : new Point(QuestionAreaX + columnX - 50, columnY);
            QuestionText.ZIndex = 2;
            QuestionText.FontSize = 20;
            // 800 - 460 - 2 * 25 = 290 px, filling the right column minus the margins on both
            // sides.
            QuestionText.Width = 800 - QuestionAreaX - 2 * columnX;
            QuestionText.SetHighlightColor(!UnitTestPassageComp ? HighlightColor : new Color(255, 140, 0));
            QuestionText.Visible = false;
            QuestionDisposables.Add(QuestionText);

            Options = SetUpAnswerTextBoxes(Data.TestQuestionTestOptions.ToList(), 18);
            foreach (ISprite option in Options)
            {
                // Options are indented 25 px, so each is 290 - 25 = 265 px wide.
                option.Width = 800 - QuestionAreaX - 2 * columnX - OptionIndent;
                option.Visible = false;
            }
            // Spreads options from 20 px below the question text down to y 600 - 70 = 530 (500 in
            // unit-test mode); this needs QuestionText's final size, set above.
            Options.EvenlyDistribute(
                new Point(QuestionText.X + OptionIndent, QuestionText.Y + QuestionText.Height + OptionVerticalGap),
                !UnitTestPassageComp ? new Point(QuestionText.X + OptionIndent, 600 - columnY) : new Point(QuestionText.X + OptionIndent, 600 - columnY - 30));

            // The box wraps the question text and options with 10 px padding, so it must be built
            // after they are positioned.
            _whiteBox = Factory.RectangleFactory.Create(
                Options.Concat(new IText[] { QuestionText }).BoundingRect(InternalBoxMargin));
            _whiteBox.SetColor(BoxBackgoundColor);
            _whiteBox.Visible = false;
            QuestionDisposables.Add(_whiteBox);

            IntroAudioSequence = new AudioSequence();
            // The opening line depends on whether the passage is new; the finished instruction
            // always follows, and SetUpForMultiPagePassage can insert between them.
            if (IsNewPassage)
                IntroAudioSequence.Audios.Add(_nowWeAreGoingToReadStory);
            else
                IntroAudioSequence.Audios.Add(_letsReadAnotherStory);
            IntroAudioSequence.Audios.Add(_whenYoureFinished);

            // Starts empty; if still empty when PlayQuestionPart runs, input is enabled at once
            // instead of waiting for this sequence to stop.
            QuestionAudioSequence = new AudioSequence();

            _passageIconFrame.Visible = false;
            QuestionAudioSequence.Stopped += QuestionSequenceStopped;
        }

        private void QuestionSequenceStopped(object s, AudioSequenceEventArgs e)
        {
            // Records ClickRightAnswer as the last instruction, or in unit-test mode the question
            // sequence's first audio, and only then lets the user answer.
            AudioManager.SetLastInstruction(!UnitTestPassageComp ? ClickRightAnswer : QuestionAudioSequence.Audios[0]);
            EnableUserInput();
        }

        /// <summary>
        /// Attached by the subclass so the passage text flashes only while the intro audio plays.
        /// </summary>
        protected void IntroSequenceStopped(object s, AudioSequenceEventArgs e)
        {
            PassageText.StopFlashing();
        }

        protected void IntroSequenceStarted(object s, AudioSequenceEventArgs e)
        {
            PassageText.StartFlashing();
        }

        /// <summary>
        /// Disables move-on while the audio plays and flashes it, unless a repeated timeout already
        /// made it flash.
        /// </summary>
        protected void MoveOnAudioStarted(object sender, AudioEventArgs args)
        {
            NavBar.EnableButton(NavBarButton.MoveOn, false);
            NavBar.LegacyShow(false, false);
            if (!_navBarFlashing)
                NavBar.StartFlashing(NavBarButton.MoveOn);
        }

        /// <summary>
        /// Stops only a flash this handler pair started, and restores input if it is still off.
        /// </summary>
        protected void MoveOnAudioStopped(object sender, AudioEventArgs args)
        {
            if (!_navBarFlashing)
                NavBar.StopFlashing(NavBarButton.MoveOn);
            if (!UserInput.IsEnabled)
                EnableUserInput();
        }
        
        /// <summary>
        /// In normal mode the stage follows IsNewPassage; in unit-test mode a null or empty
        /// question text shows the passage instead.
        /// </summary>
        public override void Play()
        {
            base.Play();
            if (!UnitTestPassageComp)
            {
                if (IsNewPassage)
                    PlayPassagePart();
                else
                    PlayQuestionPart();
            }
            else
            {
                if (QuestionText.GetText() == "" || QuestionText.GetText() == null)
                {
                    PlayPassagePart();
                }
                else
                {
                    PlayQuestionPart();
                }
            }
        }

        private void PlayPassagePart()
        {
            // Hidden by opacity rather than visibility, because PlayQuestionPart fades the button
            // in only when its opacity is 0.
            CheckButton.Opacity = 0;
            _passageIconFrame.Visible = true;
            AudioManager.PlayInstruction(IntroAudioSequence, false);
        }

        public virtual void PlayQuestionPart()
        {
            if (CheckButton.Opacity == 0)
                CheckButton.FadeIn(250, 0);
            _passageIconFrame.Visible = false;
            if (!UnitTestPassageComp)
            {
                _whiteBox.Visible = true;
            }
            QuestionText.Visible = true;

            if (SetUpAnswers)
            {
                Options.ForEach(opt => opt.Visible = true);
            }
            // In unit-test mode the question audio plays only before the first answer; afterwards
            // its first audio is just recorded as the last instruction.
            if (!UnitTestPassageComp || TestResults.AnsweredQuestionIds.Count == 0)
            {
                AudioManager.PlayInstruction(QuestionAudioSequence, false);
            }
            else
            {
                AudioManager.SetLastInstruction(QuestionAudioSequence.Audios[0]);
            }

            // Input stays off while the question audio plays, and QuestionSequenceStopped turns it
            // back on.
            if (QuestionAudioSequence.Audios.Count == 0 || (UnitTestPassageComp && TestResults.AnsweredQuestionIds.Count > 0))
                EnableUserInput();
            else
                DisableUserInput();

            NavBar.LegacyShow(false, false);
        }

        public override void Dispose()
        {
            // Every handler attached here or in SetUpForMultiPagePassage, including the intro
            // handlers a subclass adds, is detached before the base disposes.
            IntroAudioSequence.Started -= IntroSequenceStarted;
            IntroAudioSequence.Stopped -= IntroSequenceStopped;
            QuestionAudioSequence.Stopped -= QuestionSequenceStopped;
            _clickHereToTurnThePage.Started -= ClickHereToTurnThePageOnStarted;
            _clickHereToTurnThePage.Stopped -= ClickHereToTurnThePageOnStopped;
            _leftArrow.Pressed -= LeftArrowOnPressed;
            _rightArrow.Pressed -= RightArrowOnPressed;
            base.Dispose();
        }

        public override void TimeOutQuestion(int times, Action baseTimeout)
        {
            // The first timeout only flashes move-on; later ones run the base timeout and mark the
            // nav bar as flashing.
            switch (times)
            {
                case 1:
                    NavBar.StartFlashing(NavBarButton.MoveOn);
                    break;
                default:
                    base.TimeOutQuestion(times, baseTimeout);
                    _navBarFlashing = true;
                    break;
            }
        }

        /// <summary>
        /// Ignores baseMoveOn: moving on from the passage shows this question's own question part.
        /// </summary>
        public override void MoveOnButton(Action baseMoveOn)
        {
            NavBar.DisableButton(NavBarButton.MoveOn, true);
            NavBar.LegacyShow(false, false);

            PlayQuestionPart();
        }

        /// <summary>
        /// Needs IntroAudioSequence from SetUp and an assigned PassageText; the turn-page prompt
        /// goes at index 1, between the opening line and the finished instruction.
        /// </summary>
        protected void SetUpForMultiPagePassage()
        {
            IntroAudioSequence.Audios.Insert(1, _clickHereToTurnThePage);
            PassageText.GoToPage(_previousQuestionPageNum);
            _leftArrow.ZIndex = 2;
            // The arrows sit flush against the frame's left and right edges at y 265.
            _leftArrow.Location = new Point(PassageTextFrame.Location.X - _leftArrow.Width, ButtonY);
            _leftArrow.Enable();
            _rightArrow.ZIndex = 2;
            _rightArrow.Location = new Point(PassageTextFrame.Location.X + PassageTextFrame.Width, ButtonY);
            _rightArrow.Enable();
            UpdatePageButtons();
            _clickHereToTurnThePage.Started += ClickHereToTurnThePageOnStarted;
            _clickHereToTurnThePage.Stopped += ClickHereToTurnThePageOnStopped;
            _leftArrow.Pressed += LeftArrowOnPressed;
            _rightArrow.Pressed += RightArrowOnPressed;
        }

        private void RightArrowOnPressed(object s, PressEventArgs e)
        {
            PassageText.PageForward();
            // Saving the page lets the next question on the same passage reopen here.
            _questionToQuestionData[PREVIOUS_QUESTION_PAGE_NUM_KEY] = PassageText.CurrentPage.ToString();
            UpdatePageButtons();
        }

        private void LeftArrowOnPressed(object s, PressEventArgs e)
        {
            PassageText.PageBackward();
            _questionToQuestionData[PREVIOUS_QUESTION_PAGE_NUM_KEY] = PassageText.CurrentPage.ToString();
            UpdatePageButtons();
        }

        private void ClickHereToTurnThePageOnStopped(object s, AudioEventArgs e)
        {
            _rightArrow.StopFlashing();
        }

        private void ClickHereToTurnThePageOnStarted(object s, AudioEventArgs e)
        {
            _rightArrow.StartFlashing();
        }

        /// <summary>
        /// Each arrow is enabled at full opacity when it can turn a page, otherwise disabled and
        /// dimmed to 0.4.
        /// </summary>
        private void UpdatePageButtons()
        {
            if (PassageText.CanPageForward)
            { 
                _rightArrow.Enable();
                _rightArrow.Opacity = 1;
            }
            else
            {
                _rightArrow.Disable();
                _rightArrow.Opacity = 0.4;
            }
            if (PassageText.CanPageBackward)
            {
                _leftArrow.Enable();
                _leftArrow.Opacity = 1;
            }
            else
            {
                _leftArrow.Disable();
                _leftArrow.Opacity = 0.4;
            }
        }
    }
}
