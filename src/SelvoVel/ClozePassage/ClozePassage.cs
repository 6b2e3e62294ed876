/*
 * Runs a cloze reading activity as a state machine. A passage with numbered gaps is shown as
 * blanks in a scroll pane; the learner taps a blank to see its four word options and taps an
 * option to drop it in. Each State method steps through StateManager.Interaction cases, and press
 * handlers move between states: filling every box enters ChangeAnswers, emptying one afterwards
 * returns to Setup, the enabled Finished button enters CheckAnswers, and Move On enters
 * ScoreReward. Box index i is paired with ItemInfo[i] throughout, and TimedOut and the audio
 * overrides react to _timeOutState and to which clip is playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.ClozePassage

{
    /// <summary>
    /// Sprites and clips are created step by step in the state methods, so each field is only
    /// usable after the interaction that initializes it has run.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.AllUsers)]
    [ProductFeature(Product.ReadingProgram)]
	public class ClozePassage : Activity
	{
        #region constants
        /// <summary>
        /// Extra height added under the paragraph's natural height before it goes into the scroll
        /// pane.
        /// </summary>
        private const int EndParagraphBuffer = 30;
        /// <summary>
        /// State ids passed to the State attribute and to GoToState; SetupState through
        /// ScrollTimeout map to State1 through State6.
        /// </summary>
        protected const int SetupState = 1;
        protected const int ChangeAnswers = 2;
        protected const int CheckAnswers = 3;
        protected const int ScoreReward = 4;
        protected const int ShowUnanswered = 5;
        protected const int ScrollTimeout = 6;
        /// <summary>
        /// Upper bound for an option's NaturalWidth; ShowAllOptions lowers the font size one point
        /// at a time until the text fits.
        /// </summary>
        private const int MaxOptionWidth = 150;
        /// <summary>
        /// Options shrunk below this size are reset to it before new text is measured, so a short
        /// word after a long one is not left small.
        /// </summary>
        private const double DefaultFontSize = 24d;
        #endregion

        #region other instance variables/properties
        /// <summary>
        /// Reads the dataset for DataSet; built in the constructor from the base
        /// DynamicDataProvider.
        /// </summary>
        protected readonly ClozePassageDataProvider _dynamicDataProvider;
        protected readonly IVerticalScrollPaneFactory _paneFactory;
        protected readonly IParagraphWithBoxesFactory _paragraphFactory;
        private IGraphic _background;
        private IGraphic _optionsBkgd_hi;
        private IGraphic _titleBkgd;
        private IGraphic _titleOptions_bkgd;
        private IGraphic _arrowUp;
        private IGraphic _arrowUpHi;
        private IGraphic _arrowDown;
        private IGraphic _arrowDownHi;
        private IGraphic _passageImage;
        private IGraphic _finishedDim;
        private IGraphic _finishedReg;
        private IGraphic _finishedHigh;
        private IButtonSprite _finishedButtonSprite;
        private IVerticalScrollPane _scrollPane;
        private IText _title;
        private IText _optionsTitle;
        private IText _option1;
        private IText _option2;
        private IText _option3;
        private IText _option4;
        private IParagraphWithBoxes _passage;
        /// <summary>
        /// Static, so these three are shared by all instances and overwritten by each constructor
        /// run; they hold the dataset, the passage with gaps turned into underscores, and the
        /// target words in ItemInfo order.
        /// </summary>
        private static ClozePassageDatasetData _data;
        private static string _passageWithBlanks;
        private static List<string> _targets;
        /// <summary>
        /// The four option texts from top to bottom; position k in this list matches
        /// _currentOption(k+1).
        /// </summary>
        private List<IText> _options;
        /// <summary>
        /// Words from the last pressed box's OptionOrder, kept so ShowAllOptions can restore all
        /// four after one has been blanked.
        /// </summary>
        private string _currentOption1;
        private string _currentOption2;
        private string _currentOption3;
        private string _currentOption4;
        private IAudio _instructCheck1;
        private IAudio _instructCheck2;
        private IAudio _instructCheck3;
        private IAudio _instructCheck4;
        private IAudio _instructCheck5;
        private IAudio _instructCheck6;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instructIntro1;
        private IAudio _instructIntro2;
        private IAudio _instructIntro3;
        private IAudio _instructResults1;
        /// <summary>
        /// Sequence of instruct_2 to instruct_5, set as the last instruction at the end of setup.
        /// </summary>
        private AudioSequence _timeout1;
        private IActivityTimer _flashScrollbarTimer;
        /// <summary>
        /// Stays -1 until the first box is pressed; ShowAllOptions only rewrites the option texts
        /// once this holds a real box index.
        /// </summary>
        private int _clickedIndex = -1;
        private int _timesTimedOut = 0;
        /// <summary>
        /// Intervals passed to TimeOutManager; Setup fills all four, ChangeAnswers overwrites the
        /// second and third, and TimedOut switches between them.
        /// </summary>
        private int _timeoutInterval1;
        private int _timeoutInterval2;
        private int _timeoutInterval3;
        private int _timeoutInterval4;
        private AudioSequence _instructCheckAnswers;
        private IGraphic _resultsBkgd;
        private IGraphic _reward1;
        private IText _results;
        private bool _allCorrect;
        /// <summary>
        /// Set once every box has been filled; after that, emptying a box sends the activity back
        /// to Setup.
        /// </summary>
        private bool _filledAllOnce = false;
        private IAudio _results2;
        private IAudio _instructLetsGo;
        /// <summary>
        /// Counts entries into ChangeAnswers; only the first entry, while it is 1, plays check_1 to
        /// check_3.
        /// </summary>
        private int _firstTimeChangeAnswers = 1;
        /// <summary>
        /// Correct and possible counts per skill name, built in ScoreReward and handed to
        /// SetPercentageScoresData.
        /// </summary>
        private Dictionary<string, ActivityPercentageData> _percentageDatas;
        /// <summary>
        /// Chooses the TimedOut branch: 1 after setup, 2 in ChangeAnswers, 3 after results, 4 in
        /// ScoreReward; any other value falls to the base handler.
        /// </summary>
        private int _timeOutState;
        #endregion

        private ActivityDependencies dependencies;
	    private IParagraphWithBoxesFactory paragraphFactory;
	    private IVerticalScrollPaneFactory scrollPaneFactory;

	    /// <summary>
	    /// Loads the dataset and blanks the passage before any state runs, since Setup interaction
	    /// 0 builds the paragraph from _passageWithBlanks and _targets.
	    /// </summary>
	    public ClozePassage(ActivityDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory, IParagraphWithBoxesFactory paragraphFactory)
            : base(dependencies)
		{
			_dynamicDataProvider = new ClozePassageDataProvider(DynamicDataProvider);
            _paneFactory = scrollPaneFactory;
            _paragraphFactory = paragraphFactory;
			_data = _dynamicDataProvider.GetDatasetData(DataSet);
			PreparePassageAndTargets(_data.Passage);
            // ScoreReward later adds one purple booster bit per correct box.
            RewardManager.SetPurpleBoosterBitChance(.30f);
        }

        #region testingprops
        /// <summary>
        /// Protected read-only views of internal fields for derived classes.
        /// </summary>
        protected ClozePassageDatasetData Test_data { get { return _data; } }
        protected IParagraphWithBoxes Test_passage { get { return _passage; } }
        protected IVerticalScrollPane Test_scrollPane { get { return _scrollPane; } }
        protected IText Test_results { get { return _results; } }
        protected IGraphic Test_finishedDim { get { return _finishedDim; } }
        protected IGraphic Test_finishedReg { get { return _finishedReg; } }
        protected List<IText> Test_options { get { return _options; } }
        protected List<string> Test_targets { get { return _targets; } }
        protected string Test_currentOption1 { get { return _currentOption1; } }
        protected string Test_currentOption2 { get { return _currentOption2; } }
        protected string Test_currentOption3 { get { return _currentOption3; } }
        protected string Test_currentOption4 { get { return _currentOption4; } }
        #endregion
        //Setup state:
        //-Initialize possible audio, graphics, etc, for use in other states
        //-Set up arrows, others
        [State(ClozePassage.SetupState)]
		public void State1()
        {
            // Each case is one interaction of the Setup state; cases that call WaitFor hand it a
            // clip to wait on, and any interaction past 5 repeats.
            switch (StateManager.Interaction)
            {
                case 0:
                    _instructIntro1 = InitializeAudio("intro_1");
                    _instructIntro2 = InitializeAudio("intro_2");
                    // DataSet above 100 picks intro_3, otherwise intro_4; for example DataSet 150
                    // gives intro_3 and DataSet 100 gives intro_4.
                    _instructIntro3 = InitializeAudio(DataSet > 100 ? "intro_3" : "intro_4");
                    _instruct1 = InitializeAudio("instruct_1");
                    _instruct2 = InitializeAudio("instruct_2");
                    _instruct3 = InitializeAudio("instruct_3");
                    _instruct4 = InitializeAudio("instruct_4"); 
                    _instruct5 = InitializeAudio("instruct_5");
                    // Set as the last instruction in case 5, so a replay plays instruct_2 to
                    // instruct_5 in order.
                    _timeout1 = InitializeAudioSequence(new[] { _instruct2, _instruct3, _instruct4, _instruct5 });
                    
                    _arrowUp = InitializeGraphic("arrow_up", null, false, true);
                    _arrowDown = InitializeGraphic("arrow_down", null, false, true);
                    _arrowUp.ZIndex = 10;
                    _arrowDown.ZIndex = 10;
                    _arrowUpHi = InitializeGraphic("arrow_upHi", null, false, true);
                    _arrowDownHi = InitializeGraphic("arrow_downHi", null, false, true);
                    _arrowUpHi.ZIndex = 10;
                    _arrowDownHi.ZIndex = 10;

                    _optionsBkgd_hi = InitializeGraphic("options_bkgd_hi", null, false, true);
                    _optionsBkgd_hi.Visible = false;
                    _optionsBkgd_hi.Location = new Point(637, 48);
                    _optionsBkgd_hi.ZIndex = 5;
                    
                    _passageImage = InitializeGraphic("passageImage", null, false, true);

                    // The paragraph is built here because case 1 sets BoxHeightAdjust and wires
                    // BoxPressed on it, and case 2 adds it to the pane.
                    _passage = _paragraphFactory.Create(_passageWithBlanks, 22, 555, 1500, _targets);
                    break;
                case 1:
                    // Takes the arrow sprites from case 0, so case 0 must run first.
                    _scrollPane = _paneFactory.Create(609, 470, Colors.White, _arrowUp, _arrowDown);
                    _scrollPane.PaneBackgroundColor = Colors.White;
                    _scrollPane.SetSliderColor(new Color(193, 206, 169));
                    _scrollPane.SetSliderPressedColor(new Color(205, 219, 380));

                    _background = InitializeGraphic("background", null, false, true);

                    _titleBkgd = InitializeGraphic("titleBox", null, false, true);
                    _titleOptions_bkgd = InitializeGraphic("titleOptions_bkgd", null, false, true);

                    _title = InitializeText(_data.Title);

                    // Finished exists both as a button sprite and as separate dim and normal
                    // graphics; ChangeAnswers and CheckAnswers attach and detach handlers on both.
                    _finishedButtonSprite = InitializeButtonSprite("btn_finished_norm", "btn_finished_hi", "btn_finished_dim");
                    _finishedDim = InitializeGraphic("btn_finished_dim", null, false, true);

                    _finishedReg = InitializeGraphic("btn_finished_norm", null, false, true);
                    _finishedHigh = InitializeGraphic("btn_finished_hi", _finishedReg, false, true);
                    _finishedReg.HighlightSprite = _finishedHigh;
                    
                    // Pressing the dim Finished button before every box is filled goes to
                    // ShowUnanswered, which points at the first empty box.
                    _finishedDim.Pressed += FinishedBtn_Disabled_AnswerState_Handler;

                    _optionsTitle = InitializeText("Options", 168, 40, new Point(629, 5),center:true);
                    _optionsTitle.TextAlignment = TextAlignment.Center;

                    _passage.BoxHeightAdjust = 1;

                    _background.Location = new Point(0, 0);
                    _scrollPane.Location = new Point(11, 47);
                    _title.Width = 614;
                    _title.TextAlignment = TextAlignment.Center;
                    _title.Location = new Point(20, 5);
                    _titleBkgd.Location = new Point(5, 0);
                    _titleOptions_bkgd.Location = new Point(629, 0);
                    _finishedDim.Location = new Point(333, 535);
                    _finishedReg.Location = new Point (333, 535);
                    _finishedReg.Visible = false;
                    
                    // Options start as a single space and get words only after a box is pressed.
                    _option1 = InitializeText(" ", 168, 40, new Point(629, 85),center:true);
                    _option2 = InitializeText(" ", 168, 40, new Point(629, 165),center:true);
                    _option3 = InitializeText(" ", 168, 40, new Point(629, 245),center:true);
                    _option4 = InitializeText(" ", 168, 40, new Point(629, 325),center:true);
                    _options = new List<IText> { _option1, _option2, _option3, _option4 };
                    foreach (var option in _options)
                    {
                        var o = option;
                        o.TextAlignment = TextAlignment.Center;
                        // Every option shares one handler, which reads the pressed word from the
                        // sender.
                        o.Pressed += OptionBoxHandler;
                    }

                    _passage.BoxPressed += BoxFillPassageHandler;
                    // Boxes and options stay disabled until case 3.
                    DisableTextAndOptions();
                    break;
                case 2:
                    _arrowUp.HighlightSprite = _arrowUpHi;
                    // Highlight sprites take the arrows' current screen position, read after case
                    // 1 created the pane with them.
                    _arrowUpHi.Location = new Point(_arrowUp.ScreenX, _arrowUp.ScreenY);
                    _arrowDown.HighlightSprite = _arrowDownHi;
                    _arrowDownHi.Location = new Point(_arrowDown.ScreenX, _arrowDown.ScreenY);

                    _scrollPane.ScrollBarColor = new Color(240, 240, 240);

                    // The optional image is added to the pane before the passage when it exists.
                    if (_passageImage != null)
                    {
                        _scrollPane.AddItem(_passageImage, 100);
                    }
                
                    // Natural height plus EndParagraphBuffer; for example a natural height of 1200
                    // becomes 1230.
                    _passage.CurrentParagraph.Height = _passage.CurrentParagraph.NaturalHeight + EndParagraphBuffer;
                    _scrollPane.AddItem(_passage, 22);
                    
                    StateManager.WaitFor(AudioManager.Play(_instructIntro3));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_instructIntro1));
                    
                    // Boxes and options become pressable from this interaction on, while intro_2
                    // and instruct_1 still follow.
                    EnableTextAndOptions();
                    UserInput.Enable();
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_instructIntro2));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    
                    // From here TimedOut uses branch 1, starting with the longest interval set
                    // just below.
                    AudioManager.SetLastInstruction(_timeout1);
                    _timeoutInterval1 = 100000;
                    _timeoutInterval2 = 60000;
                    _timeoutInterval3 = 10000;
                    _timeoutInterval4 = 15000;
                    _timeOutState = 1;

                    // The dim Finished button is raised and enabled, so pressing it early can
                    // reach ShowUnanswered.
                    _finishedDim.ZIndex = 10;
                    _finishedDim.Enable();

                    TimeOutManager.Start(_timeoutInterval1);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        //ChangeAnswers State:
        //
        [State(ClozePassage.ChangeAnswers)]
        public void State2()
        {
            // Entered each time OptionBoxHandler sees every box filled, so interaction 0 can run
            // many times.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    
                    _instructCheck1 = InitializeAudio("check_1");
                    _instructCheck2 = InitializeAudio("check_2");
                    _instructCheck3 = InitializeAudio("check_3");
                    _instructCheck4 = InitializeAudio("check_4");
                    
                    _finishedButtonSprite.ButtonDepressed.Pressed -= FinishedBtn_Disabled_AnswerState_Handler;
                    _finishedButtonSprite.ButtonNormal.Pressed -= CheckAnswersState;
                    // Removing before adding keeps exactly one CheckAnswersState subscription on
                    // each Finished representation when this state is entered again.
                    _finishedButtonSprite.ButtonNormal.Pressed += CheckAnswersState;
                    _finishedReg.Pressed -= CheckAnswersState;
                    _finishedReg.Pressed += CheckAnswersState;
                    break;
                case 1:
                    // The first entry plays check_1; later entries jump to interaction 4. The
                    // counter goes from 1 to 2 on the first entry, and on the second entry it is
                    // 2, so that entry jumps.
                    if (_firstTimeChangeAnswers == 1)
                    {
                        _firstTimeChangeAnswers++;
                        StateManager.WaitFor(AudioManager.Play(_instructCheck1));
                    }
                    else
                    {
                        _firstTimeChangeAnswers++;
                        StateManager.GoToInteraction(4);
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instructCheck2));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_instructCheck3));

                    AudioManager.SetLastInstruction(_instructCheck4);
                    // Shorter intervals for branch 2 of TimedOut; interaction 4 starts the timer
                    // with the new second interval.
                    _timeoutInterval2 = 25000;
                    _timeoutInterval3 = 17000;
                    _timeOutState = 2;
                    break;
                case 4:
                    TimeOutManager.Start(_timeoutInterval2);

                    // The dim Finished graphic is swapped for the normal one, whose press now
                    // leads to CheckAnswers.
                    _finishedDim.Disable();
                    _finishedDim.Visible = false;

                    _finishedReg.Visible = true;
                    _finishedReg.Enable();

                    EnableTextAndOptions();
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //CheckAnswers State:
        [State(ClozePassage.CheckAnswers)]
        public void State3()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    DisableOptions();

                    // Taken before ClearPassageAndOptions and the box handler swap, then reused to
                    // pick the audio and the reward path.
                    _allCorrect = _passage.NumCorrectlyFilledBoxes == _passage.NumBoxes;
                    ClearPassageAndOptions();

                    _finishedButtonSprite.ButtonNormal.Pressed -= CheckAnswersState;
                    _finishedButtonSprite.Dispose();
                    _finishedReg.Pressed -= CheckAnswersState;
                    _finishedReg.Dispose();
                   
                    // Boxes get a fully transparent colour before wrong words are highlighted.
                    _passage.BoxColor = new Color(0, 0, 0, 0);
                    _passage.HighlightWrongWords();

                    _resultsBkgd = InitializeGraphic("resultsBkgd", null, false, true);
                    _resultsBkgd.ZIndex = 5;
                    // Score text such as "7 out of 9" when seven of nine boxes hold their targets.
                    _results = InitializeText(_passage.NumCorrectlyFilledBoxes + " out of " + _passage.NumBoxes, 203, 48, new Point (264, 550),center:true);
                    _results.ZIndex = 6;
                    _results.TextAlignment = TextAlignment.Center;
                    
                    _finishedButtonSprite.Disable();
                    _finishedButtonSprite.ButtonNormal.Pressed -= CheckAnswersState;
                    _finishedButtonSprite.Visible = false;
                
                    _passage.BoxPressed -= BoxFillPassageHandler;
                    // From now on, pressing a box shows its target instead of filling it.
                    _passage.BoxPressed += BoxShowCorrectHandler;

                    _instructResults1 = InitializeAudio("results_1");
                    _instruct6 = InitializeAudio("instruct_6");
                    _instruct7 = InitializeAudio("instruct_7");
                    // When all answers are correct, results_3 leads into instruct_6 and instruct_7
                    // and a reward graphic is prepared. Otherwise check_5 and check_6 lead into
                    // the same two clips.
                    if (_allCorrect)
                    {
                        _results2 = InitializeAudio("results_2");
                        _instructCheck6 = InitializeAudio("results_3");

                        _reward1 = InitializeGraphic("reward1", null, false, true);
                        _reward1.HighlightSprite = InitializeGraphic("reward2", null, false, true);
                        _reward1.Location = new Point(270, 440);
                        _reward1.ZIndex = 2;
                        _instructCheckAnswers = InitializeAudioSequence(new[] { _instructCheck6, _instruct6, _instruct7 });
                    }
                    else
                    {
                        _instructCheck5 = InitializeAudio("check_5");
                        _instructCheck6 = InitializeAudio("check_6");
                        _instructCheckAnswers = InitializeAudioSequence(new[] { _instructCheck5, _instructCheck6, _instruct6, _instruct7 });
                    }
                    break;
                case 1:
                    _resultsBkgd.Location = new Point(258, 535);
                    AudioManager.SetLastInstruction(_instructCheckAnswers);
                    // results_1 plays first; the chosen sequence becomes the last instruction for
                    // replays.
                    StateManager.WaitFor(AudioManager.Play(_instructResults1));
                    break;
                case 2:
                    // When not all answers are correct, the reward steps 3 and 4 are skipped.
                    if (!_allCorrect)
                    {
                        StateManager.GoToInteraction(5);
                    }
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_results2));
                    _reward1.StartFlashing();
                    break;
                case 4:
                    _reward1.StopFlashing();
                    _reward1.Visible = false;
                    break;
                case 5:
                    // Move On is enabled only here, after the results have been shown.
                    NavBar.EnableButton(NavBarButton.MoveOn);
                    NavBar.LegacyShow(false, false);
                    // Not waited on, so input opens while the sequence plays.
                    AudioManager.Play(_instructCheckAnswers);
                    _timeOutState = 3;
                    // Boxes with correct words are disabled and boxes with wrong words enabled for
                    // BoxShowCorrectHandler.
                    _passage.DisableCorrect();
                    _passage.EnableIncorrect();
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;

            }
        }

        //Score state:
        [State(ClozePassage.ScoreReward)]
        public void State4()
        {
            // Reached from OnMoveOnButton; builds scores in interactions 1 to 3 before offering
            // Let's Go.
            switch(StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    // Any result audio still playing is cut off before scoring.
                    AudioManager.InterruptAllAudio();
                    NavBar.DisableButton(NavBarButton.MoveOn);
                    NavBar.EnableButton(NavBarButton.LetsGo);
                    _instructLetsGo = InitializeAudio("letsGo");

                    _percentageDatas = new Dictionary<string, ActivityPercentageData>();
                    // Keys are the unique strategy, word-type and cloze grammatical-issue names,
                    // each starting at zero.
                    var strats = GetUniqueSkills();
                    foreach (var strat in strats)
                    {
                        _percentageDatas.Add(strat, new ActivityPercentageData { NumCorrect = 0, NumPossible = 0 });
                    }
                    break;
                case 1:
                    var numCorrect = _passage.NumCorrectlyFilledBoxes;
                    // One purple bit per correct box and one grey bit per remaining box; for
                    // example 7 correct of 9 gives 7 purple and 2 grey.
                    for (var i = 0; i < numCorrect; i++)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Purple);
                    }
                    var numIncorrect = _passage.NumBoxes - numCorrect;
                    for (var i = 0; i < numIncorrect; i++)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Grey);
                    }
                    break;
                case 2:
                    // Hot spot i is scored against ItemInfo[i], so both must be in the same order
                    // and ItemInfo needs at least as many entries.
                    var users = _passage.HotSpots.Select(x => x.CurrentValue).ToList();
                    for (var i = 0; i < users.Count; i++)
                    {
                        var data = _data.ItemInfo[i];
                        var answer = users[i];
                        var qn = GetQuestionNumberForTarget(data.OptionOrder, answer);

                        var strat = data.SkillStrategyType;
                        var word = data.SkillWordType;
                        // A correct answer counts for its strategy and word type, and for its
                        // grammatical issue only when that issue is a cloze key.
                        if (answer == data.Target)
                        {
                            _percentageDatas[strat].NumCorrect += 1;
                            _percentageDatas[word].NumCorrect += 1;
                            if (_percentageDatas.ContainsKey(data.SkillGrammaticalIssue))
                            {
                                _percentageDatas[data.SkillGrammaticalIssue].NumCorrect += 1;
                            }
                        }

                        // The recorded response is the answer's 1-based position in OptionOrder,
                        // from GetQuestionNumberForTarget.
                        _percentageDatas[strat].Responses.Add(new ActivityQuestionInfo { AttemptNumber = 1, QuestionNumber = short.Parse(data.ItemNumber.ToString()), Response = qn });
                        _percentageDatas[strat].NumPossible += 1;
                        _percentageDatas[word].NumPossible += 1;
                        if (_percentageDatas.ContainsKey(data.SkillGrammaticalIssue))
                        {
                            _percentageDatas[data.SkillGrammaticalIssue].NumPossible += 1;
                        }
                    }
                    break;
                case 3:
                    SetPercentageScoresData(_percentageDatas);
                    break;
                case 4:
                    AudioManager.PlayInstruction(_instructLetsGo);
                    _timeOutState = 4;
                    // Branch 4 uses the fourth interval set during Setup.
                    TimeOutManager.Start(_timeoutInterval4);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Splits OptionOrder on spaces and returns target's 1-based position; for example "cat dog
        /// bird fish" with "bird" gives 3. A word not in the list gives 0, because IndexOf returns
        /// -1.
        /// </summary>
        private short GetQuestionNumberForTarget(string itemsInOrder, string target)
        {
            var items = itemsInOrder.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            return (short)(items.IndexOf(target) + 1);
        }

        //Show unfilled spots
        [State(ClozePassage.ShowUnanswered)]
        public void State5()
        {
            // Reached from the dim Finished button; scrolls to the first empty box, flashes the
            // empty boxes during a delay, then re-enables input.
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // The scroll target is the screen Y of the first unanswered box; the other two
                    // numbers go to SmoothScrollTo unchanged.
                    StateManager.WaitFor(_scrollPane.SmoothScrollTo(_passage.GetScreenYOfFirstUnanswered(), 1500, 80));
                    break;
                case 1:
                    _passage.StartFlashingUnanswered();
                    break;
                case 2:
                    StateManager.WaitFor(Delay(2000, true));
                    break;
                case 3:
                    _passage.StopFlashingUnanswered();
                    break;
                case 4:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ClozePassage.ScrollTimeout)]
        public void State6()
        {
            // Flashes both scroll arrows, waits on a delay, then stops them.
            switch (StateManager.Interaction)
            {
                case 0:
                    StartFlashingScrollbar();
                    break;
                case 1:
                    StateManager.WaitFor(Delay(3000, true));
                    break;
                case 2:
                    StopFlashingScrollbar();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #region handlers

        private void FinishedBtn_Disabled_AnswerState_Handler(object s, PressEventArgs e)
        {
            StateManager.GoToState(ClozePassage.ShowUnanswered);
        }

        private void CheckAnswersState(object s, PressEventArgs e)
        {
            StateManager.GoToState(ClozePassage.CheckAnswers);
        }

        //Scroll Timeout Handler:

        private void _scroll_Timeout_Handler(object s, ActivityTimerEventArgs e)
        {
            StateManager.GoToState(ClozePassage.ScrollTimeout);
        }
        #endregion

        #region methods

        /// <summary>
        /// Timer callback set up by FlashScrollbar; it stops the arrows and disposes that timer.
        /// </summary>
        protected void StopFlashingScrollbarHandler(object s, ActivityTimerEventArgs e)
        {
            StopFlashingScrollbar();

            if (_flashScrollbarTimer != null) _flashScrollbarTimer.Dispose();
        }

        //Change answer State:

        protected void BoxFillPassageHandler(object s, BoxPressedEventArgs e)
        {
            // Loads the pressed box's four words from its OptionOrder; only the first four
            // space-separated words are used, so OptionOrder needs at least four.
            _clickedIndex = e.BoxIndex;
            var clickedContents = e.BoxContents;
            var orderList = _data.ItemInfo[_clickedIndex].OptionOrder.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            _currentOption1 = orderList[0];
            _currentOption2 = orderList[1];
            _currentOption3 = orderList[2];
            _currentOption4 = orderList[3];
            // Blanks the option equal to the box's current word. If the box held a word, that word
            // is removed and all four options are shown again; for example a box holding "dog"
            // ends with "dog" back among the options.
            ShowAllOptions(clickedContents);
            if (clickedContents != _passage.ParagraphBlank)
            {
                _passage.RemoveWord(_clickedIndex);
                ShowAllOptions();
            }

            // Once the passage has been full, emptying one box (filled count one below total)
            // restores the dim Finished button. It then goes to Setup interaction 6, which that
            // state's default case repeats.
            if (_passage.NumFilledBoxes == _passage.NumBoxes - 1 && _filledAllOnce)
            {
                _finishedReg.Disable();
                _finishedReg.Visible = false;

                _finishedDim.Enable();
                _finishedDim.Visible = true;

                StateManager.GoToState(ClozePassage.SetupState, 6);
            }
        }

        protected void BoxShowCorrectHandler(object s, BoxPressedEventArgs e)
        {
            // Used after checking: a box whose word differs from its target shows the target in
            // the first option slot.
            _clickedIndex = e.BoxIndex;
            var cbpd = _data.ItemInfo[_clickedIndex];

            if (e.BoxContents != cbpd.Target)
            {
                //all options are in _option1 for now
                _option1.SetText(cbpd.Target);
            }

            _passage.HighlightWrongWords();
            _passage.HighlightSelectedBox();
        }

        private void ShowAllOptions(string clickedContents = "")
        {
            // Fonts shrunk for an earlier word go back to the default before new text is measured.
            foreach (var option in _options)
            {
                var o = option;
                if (o.FontSize < DefaultFontSize)
                {
                    o.FontSize = DefaultFontSize;
                }
            }

            // Texts are only set once a box has been pressed; before that the options keep their
            // current text.
            if (_clickedIndex != -1)
            {
                _option1.SetText(_currentOption1);
                _option2.SetText(_currentOption2);
                _option3.SetText(_currentOption3);
                _option4.SetText(_currentOption4);
            }

            foreach (var option in _options)
            {
                var o = option;
                // Shrinks one point at a time until the text is at most MaxOptionWidth wide; for
                // example a word 170 wide at size 24 steps down until it fits.
                while (o.NaturalWidth > MaxOptionWidth)
                {
                    o.FontSize -= 1;
                }

                // The option matching clickedContents is emptied; with the default empty string,
                // only options that are already empty match.
                if (o.GetText() == clickedContents)
                {
                    o.SetText(string.Empty);
                }
            }
        }
        protected void OptionBoxHandler(object s, PressEventArgs e)
        {
            // The sender is the pressed option, cast to IText.
            var clickedOptionSprite = (IText)s;
            // Restores all four option texts before the pressed one is dropped into the box and
            // then blanked.
            ShowAllOptions("");

            _passage.DropWordOnSelectedBox(clickedOptionSprite.GetText());
            
            clickedOptionSprite.SetText("");

            // Every time the last box is filled, not just the first, the activity goes to
            // ChangeAnswers.
            if (_passage.NumFilledBoxes == _passage.NumBoxes)
            {
                if (!_filledAllOnce)
                {
                    _filledAllOnce = true;
                }
                    StateManager.GoToState(ClozePassage.ChangeAnswers);
            }
        }

        private void PreparePassageAndTargets(string rawPassage)
        {
            // Gaps are marked as # followed by digits, so "The #1 sat" becomes "The _ sat".
            // Targets follow ItemInfo order, which must match the gap order in the passage.
            var pattern = new Regex(@"#[\d]+");
            _targets = _data.ItemInfo.Select(x => x.Target).ToList();
            _passageWithBlanks = pattern.Replace(rawPassage, "_");
            var found = pattern.Matches(rawPassage);
            for (var i = found.Count - 1; i >= 0; i--)
            {
                rawPassage = rawPassage.Replace(found[i].Value, _data.ItemInfo[i].Target);
            }
        }

        private void EnableTextAndOptions()
        {
            // Paragraph boxes and all four options are toggled together.
            _passage.EnableBoxes();
            foreach (var o in _options)
            {
                o.Enable();
            }
        }

        private void DisableTextAndOptions()
        {
            _passage.DisableBoxes();
            foreach (var o in _options)
            {
                o.Disable();
            }
        }

        //Flashing Scroll Methods
        private void FlashScrollbar()
        {
            // Starts the arrow flash plus a timer whose handler stops it and disposes the timer;
            // each call replaces _flashScrollbarTimer.
            StartFlashingScrollbar();
            _flashScrollbarTimer = InitializeActivityTimer(3000, StopFlashingScrollbarHandler);
            _flashScrollbarTimer.Start();
        }

        protected void StartFlashingScrollbar()
        {
            HighlightableHelperMethods.StartFlashing(_arrowUp);
            HighlightableHelperMethods.StartFlashing(_arrowDown);
        }
        protected void StopFlashingScrollbar()
        {
            HighlightableHelperMethods.StopFlashing(_arrowUp);
            HighlightableHelperMethods.StopFlashing(_arrowDown);
        }

        //Submit Button Methods
        private void EnableOptions()
        {
            _option1.Enable();
            _option2.Enable();
            _option3.Enable();
            _option4.Enable();
        }

        private void DisableOptions()
        {
            _option1.Disable();
            _option2.Disable();
            _option3.Disable();
            _option4.Disable();
        }

        private void ResetTimeout2()
        {
            TimeOutManager.Restart();
        }

        //common repeated actions extracted to methods:
        
        private void ClearPassageAndOptions()
        {
            // Used before showing results: removes box highlights and empties every option.
            _passage.UnhighlightBoxes();
            foreach (var o in _options)
            {
                o.SetText(string.Empty);
            }
        }

        private List<string> GetUniqueSkills()
        {
            // Duplicates are removed within each list separately, then the lists are joined.
            // Grammatical issues are kept only when they contain "cloze", which is why scoring
            // checks ContainsKey for them.
            var strat = _data.ItemInfo.Select(x => x.SkillStrategyType).Distinct().ToList();
            var word = _data.ItemInfo.Select(x => x.SkillWordType).Distinct().ToList();
            var gramm = _data.ItemInfo.Select(x => x.SkillGrammaticalIssue).Distinct().Where(x => x.Contains("cloze")).ToList();

            return strat.Concat(word).Concat(gramm).ToList();
        }
        #endregion
        #region timeout

        /// <summary>
        /// timedOutTimes picks the step within the branch that _timeOutState chooses.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            switch (_timeOutState)
            {
                case 1:
                    // Branch 1: the first timeout flashes the arrows and switches to the second
                    // interval; the second also plays instruct_5 and moves to the third; the third
                    // shows the teacher screen.
                    switch (timedOutTimes)
                    {
                        case 1:
                            FlashScrollbar();
                            TimeOutManager.ChangeInterval(_timeoutInterval2);
                            break;
                        case 2:
                            AudioManager.Play(_instruct5);//checkWordsBox
                            FlashScrollbar();
                            TimeOutManager.ChangeInterval(_timeoutInterval3);
                            break;
                        case 3:
                            TimeOutManager.ShowTeacherTimeOutScreen(ContentLevel);
                            break;
                    }
                    break;
                case 2:
                    // Branch 2: one replay of check_4, then the teacher screen.
                    switch (timedOutTimes)
                    {
                        case 1:
                            AudioManager.Play(_instructCheck4);
                            TimeOutManager.ChangeInterval(_timeoutInterval3);
                            break;
                        case 2:
                            TimeOutManager.ShowTeacherTimeOutScreen(ContentLevel);
                            break;
                    }
                    break;
                case 3:
                    // Branch 3: one replay of the results sequence, then the teacher screen.
                    switch (timedOutTimes)
                    {
                        case 1:
                            AudioManager.Play(_instructCheckAnswers);
                            TimeOutManager.ChangeInterval(_timeoutInterval4);
                            break;
                        case 2:
                            TimeOutManager.ShowTeacherTimeOutScreen(ContentLevel);
                            break;
                    }
                    break;
                case 4:
                    // Branch 4: the last instruction is replayed twice before the teacher screen.
                    switch (timedOutTimes)
                    {
                        case 1:
                            AudioManager.PlayInstruction(AudioManager.GetLastInstruction());
                            break;
                        case 2:
                            AudioManager.PlayInstruction(AudioManager.GetLastInstruction());
                            break;
                        case 3:
                            TimeOutManager.ShowTeacherTimeOutScreen(ContentLevel);
                            break;
                    }
                    break;
                default:
                    base.TimedOut(timedOutTimes);
                    break;

            }
        }
        #endregion
        
        public override void OnMoveOnButton()
        {
            // Scoring is started before the base handling runs.
            StateManager.GoToState(ScoreReward);
            base.OnMoveOnButton();
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Visual cues follow specific clips: the arrows flash during instruct_5 and check_5,
            // the normal Finished button during check_3 and check_4, and Move On during
            // instruct_7. AudioManager_AudioStopped undoes each one.
            if (e.Audio == _instruct5)
            {
                StartFlashingScrollbar();
            }
            else if (e.Audio == _instructCheck3)
            {
                _finishedReg.StartFlashing();
            }
            else if (e.Audio == _instructCheck4)
            {
                // check_4 is also the ChangeAnswers timeout replay, so the button is made visible
                // before it flashes.
                _finishedReg.Visible = true;
                _finishedReg.StartFlashing();
            }
            else if (e.Audio == _instructCheck5)
            {
                StartFlashingScrollbar();
            }
            else if (e.Audio == _instruct7)
            {
                NavBar.StartFlashing(NavBarButton.MoveOn);
            }
            base.AudioManager_AudioStarted(sender, e);
        }
        
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Each branch stops the cue that the matching branch in AudioManager_AudioStarted
            // began.
            if (e.Audio == _instruct5)
            {
                StopFlashingScrollbar();
            }
            else if (e.Audio == _instructCheck3)
            {
                _finishedReg.StopFlashing();
            }
            else if (e.Audio == _instructCheck4)
            {
                _finishedReg.StopFlashing();
            }
            else if (e.Audio == _instructCheck5)
            {
                StopFlashingScrollbar();
            }
            else if (e.Audio == _instruct7)
            {
                NavBar.StopFlashing(NavBarButton.MoveOn);
            }
            base.AudioManager_AudioStopped(sender, e);
        }
    }
}
