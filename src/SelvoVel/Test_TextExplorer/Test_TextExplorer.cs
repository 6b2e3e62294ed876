/*
 * Runs the TextExplorer activity automatically as a test. Each StateN method runs the base
 * activity's matching step, then acts on the current interaction number: it reports to the
 * automation's flow check, or it simulates the clicks and drags a user would make. The fields hold
 * state across calls. _homePageSwitcher picks which home-page feature State3 clicks next, and
 * _intendedTarget records that choice so a later state can compare it and clear _passed on a
 * mismatch. Searches run once per question under _timesThrough_findWord, and SetupBetweenQuestions
 * must run before the next question so the search and click offsets start fresh. The constructor
 * registers the expected flow from DataSet, and State16 posts the final result.
 */
using System;
using System.Linq;
using SelvoVel.InformationalText;
using SelvoVel.TextExplorer;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.Test_TextExplorer
{
    [AutomationActivityTest]
    public class Test_TextExplorer : TextExplorer.TextExplorer
    {
        /// <summary>
        /// The mouse button this test presses.
        /// </summary>
        private static class MouseButton
        {
            /// <summary>
            /// Button code passed to ReleaseMouseButton when a press started by one of the click or
            /// drag helpers is ended.
            /// </summary>
            public const int Left = 0;
        }

        /// <summary>
        /// TextExplorer's state numbers, by the names this test gives them.
        /// </summary>
        private static class StateEnum
        {
            /// <summary>
            /// Each value is the key a State attribute binds to one of the StateN methods below;
            /// SetFlow registers the expected sequence with the same numbers written as "N.0".
            /// </summary>
            public const int State1 = 1;
            public const int State2 = 2;
            public const int State3 = 3;
            public const int State4 = 4;
            public const int State5 = 5;
            public const int State6 = 6;
            public const int State7 = 7;
            public const int State8 = 8;
            public const int State9 = 9;
            public const int State10 = 10;
            public const int State11 = 11;
            public const int State12 = 12;
            public const int State13 = 13;
            public const int State14 = 14;
            public const int State15 = 15;
            public const int State16 = 16;
            public const int State17 = 17;
        }

        #region Fields
        /// <summary>
        /// Automation service given to the constructor; every click, drag, flow check and result
        /// post goes through it or its Controller.
        /// </summary>
        private readonly IAutomation _automation;

        /// <summary>
        /// Logger taken from the activity dependencies, used for the per-case progress lines, the
        /// final result and the incorrect-click errors.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Sprite chosen for the current question, kept between calls so the press, the later
        /// release, or a whole drag in WalkItem all act on the same target while the search itself
        /// runs only once.
        /// </summary>
        private ISprite _currentTarget;

        /// <summary>
        /// Bold text item found by FindWord for the bold-words question; ClickWord reuses it on
        /// each call of that interaction.
        /// </summary>
        private IText _currentWord;

        /// <summary>
        /// Per-data-set word lists filled by WordsSetup at State1 interaction 5; for a DataSet
        /// outside 1 to 6 they stay null, and indexing them then throws, which the state's outer
        /// catch logs as an automation error.
        /// </summary>
        private string[] BoldWords;

        /// <summary>
        /// Full sprite names of section headings; FindTarget matches these by equality in headings
        /// mode.
        /// </summary>
        private string[] Headings;

        /// <summary>
        /// Glossary entries, each ending in a colon, consumed in order by State13 through
        /// _glossaryWordsIndex.
        /// </summary>
        private string[] GlossaryWords;

        #endregion

        //Private Fields
        #region Private Fields

        private int _currentInteraction = -1;

        /// <summary>
        /// Overall verdict; starts true, is cleared only by FailIncorrectClick, then combined with
        /// the end-of-flow check and posted in State16.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// Guards State16 so the final result is posted once even if interaction 3 runs again.
        /// </summary>
        private bool _posted = false;

        /// <summary>
        /// Passed to FindTarget, which searches only while this is below 1; States 1 to 3 set it
        /// back to 0 when they prepare a question.
        /// </summary>
        private int _timesThrough_target = 0;

        /// <summary>
        /// Counts lookups in the current question so the target is searched for on the first call
        /// only; SetupBetweenQuestions sets it back to 0.
        /// </summary>
        private int _timesThrough_findWord = 0;

        /// <summary>
        /// Selects the home-page feature State3 clicks next: 1 photos, 2 title, 3 headings, 4 bold
        /// words, 5 glossary, 6 index, 7 sidebar. The states that check a feature add one, so after
        /// the title check in State5 the next home-page visit goes to headings.
        /// </summary>
        private int _homePageSwitcher = 1;

        /// <summary>
        /// First stage of the WalkItem drag: set once the target has been pressed.
        /// </summary>
        private bool _mousePressed = false;

        /// <summary>
        /// Second stage of the drag: set once WalkToPoint reports arrival and the button is
        /// released; WalkItem then does nothing until SetupForWalk clears both flags.
        /// </summary>
        private bool _mouseWalkDone = false;

        /// <summary>
        /// Horizontal offset ClickWord adds to the bold word's screen X; it grows by 5 on each
        /// release and is zeroed between questions.
        /// </summary>
        private int _addToX = 0;

        /// <summary>
        /// Position of the next glossary word to look up; when it equals GlossaryWords.Length every
        /// word has been used, and State14 leaves through the back arrow.
        /// </summary>
        private int _glossaryWordsIndex = 0;

        /// <summary>
        /// Lets State14 advance _homePageSwitcher only on its first interaction 5, however many
        /// times that interaction runs.
        /// </summary>
        private bool _glossaryFlag = true;

        /// <summary>
        /// Name of the feature most recently chosen in State3, compared by FailIncorrectClick with
        /// the feature the following state stands for.
        /// </summary>
        private string _intendedTarget = "";

        /// <summary>
        /// Current cursor position of a drag; WalkToPoint moves it by reference on each call, so it
        /// has to persist between calls.
        /// </summary>
        private Point fromPoint;

        /// <summary>
        /// Drag destination: the centre of the sticky note's drop box.
        /// </summary>
        private Point toPoint;

        #endregion

        //Constructors
        #region Constructors

        public Test_TextExplorer(ActivityDependencies dependencies, IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            // Registers this test with the automation before SetFlow runs; SetFlow writes into the
            // automation's Flow, so _automation has to be assigned first.
            _automation.SetupAutomation(this, true);
            SetFlow();
        }

        #endregion

        //State Manager Methods
        #region State Manager Methods

        #region Activity

        [State(StateEnum.State1)]
        public void State1()
        {
            // Every state first asks the automation whether the run should stop; if so the
            // activity ends through LetsGo, and neither the base step nor any input runs.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // Copied before the base step runs, so the switch below acts on the interaction
                // this call started with.
                _currentInteraction = StateManager.Interaction;

                // The base step has its own try, so an activity failure is logged as an activity
                // error and the automated input below still runs.
                try
                {
                    State1_Intro();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                // Only the interaction numbers listed here act; on any other interaction this call
                // runs just the base step.
                switch (_currentInteraction)
                {
                    // Interaction 0 of each state reports the state to the automation's flow
                    // check.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
                        // Prepares the first question: clears the per-question counters and loads
                        // the word lists for the current DataSet before State3 needs them.
                        SetupBetweenQuestions();
                        WordsSetup();
                        _timesThrough_target = 0;
                        break;
                    case 6:
                        // Clicks the textbook cover; ClickPic presses on one call and releases on
                        // the next while that click is still in progress.
                        ClickPic(Test_TextbookCover);
                        break;
                }
            }
            catch (Exception e)
            {
                // Failures in the automated input itself are logged apart from activity errors,
                // together with the state and interaction.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State2)]
        public void State2()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State2_TableOfContents();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 9:
                        SetupBetweenQuestions();
                        _timesThrough_target = 0;
                        break;
                    case 10:
                        // Clicks the centre of the first section heading. The heading rectangle is
                        // relative to the contents background, so the background location, the
                        // heading offset and half its size are added. For example, a background at
                        // (200, 100) and a heading at (20, 40) sized 100 by 30 give (270, 155).
                        Point clickTarget = new Point(Test_Book.ToC.Background.Location.X + Test_Book.ToC.SectionHeadings[0].Item1.X + Test_Book.ToC.SectionHeadings[0].Item1.Width / 2, Test_Book.ToC.Background.Location.Y + Test_Book.ToC.SectionHeadings[0].Item1.Y + Test_Book.ToC.SectionHeadings[0].Item1.Height / 2);
                        ClickLoc(clickTarget);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State3)]
        public void State3()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State3_HomePage();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 10:
                        SetupBetweenQuestions();
                        _timesThrough_target = 0;
                        break;
                    case 11:
                        // _homePageSwitcher chooses the feature; each case stores its name in
                        // _intendedTarget for the check in the state that follows.
                        switch (_homePageSwitcher)
                        {
                            case 1:
                                _logger.Info("CASE 1 - Photos and Charts", false);
                                _intendedTarget = "photos";
                                // The lookup happens only on the first call of this question, so
                                // the release call clicks the same sprite as the press.
                                if (_timesThrough_findWord < 1)
                                {
                                    _timesThrough_findWord++;
                                    // A random visual aid is taken from the left page, or from the
                                    // right page when the left has none; if both are empty,
                                    // _currentTarget keeps its previous value.
                                    if (Test_LeftPageVisAids.Count > 0)
                                    {
                                        _currentTarget = Test_LeftPageVisAids[RandomNumber(Test_LeftPageVisAids.Count)];
                                    }
                                    else if (Test_RightPageVisAids.Count > 0)
                                    {
                                        _currentTarget =
                                            Test_RightPageVisAids[RandomNumber(Test_RightPageVisAids.Count)];
                                    }
                                }
                                ClickPic(_currentTarget);
                                break;

                            case 2:
                                _logger.Info("CASE 2 - Title", false);
                                _intendedTarget = "title";
                                if (_timesThrough_findWord < 1)
                                {
                                    _timesThrough_findWord++;
                                    // Looks for a sprite whose name contains "Section 1" in
                                    // background children 1 up to the last.
                                    _currentTarget = FindTarget(_intendedTarget, _timesThrough_target, Test_Book, "Section 1", 1, Test_Book.Background.Children.Count);
                                }
                                ClickPic(_currentTarget);
                                break;

                            case 3:
                                _logger.Info("CASE 3 - Headings", false);
                                _intendedTarget = "headings";
                                if (_timesThrough_findWord < 1)
                                {
                                    _timesThrough_findWord++;
                                    // Picks a random heading of the data set and matches its exact
                                    // sprite name from child 2 onward.
                                    _currentTarget = FindTarget(_intendedTarget, _timesThrough_target, Test_Book, Headings[RandomNumber(Headings.Length)], 2, Test_Book.Background.Children.Count);
                                }
                                ClickPic(_currentTarget);
                                break;

                            case 4:
                                _logger.Info("CASE 4 - Bold Words", false);
                                _intendedTarget = "bold_words";
                                if (_timesThrough_findWord < 1)
                                {
                                    _timesThrough_findWord++;
                                    string toFind = BoldWords[RandomNumber(BoldWords.Length)];
                                    // Finds the first text item that reports this word as bold,
                                    // walking the readable pages; the result is null if none
                                    // matches.
                                    _currentWord = FindWord(Test_Book, toFind);
                                }
                                // _addToX goes by reference, so each release shifts the next press
                                // 5 to the right.
                                ClickWord(_currentWord, ref _addToX);
                                break;

                            case 5:
                                _logger.Info("CASE 5 - Glossary", false);
                                _intendedTarget = "glossary";
                                ClickPic(Test_GlossTab);
                                break;

                            case 6:
                                _logger.Info("CASE 6 - Index", false);
                                _intendedTarget = "index";
                                // The index tab is clicked only when DataSet is not 1, which
                                // matches SetFlow leaving state 15 out for data set 1.
                                if (DataSet != 1)
                                    ClickPic(Test_IndexTab);
                                break;

                            case 7:
                                _logger.Info("CASE 7 - Sidebar", false);
                                // The sidebar is clicked only for DataSet 3 and up, the data sets
                                // whose flow includes state 12; _intendedTarget keeps its earlier
                                // value here.
                                if (DataSet > 2)
                                    ClickPic(Test_Sidebar);
                                break;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State4)]
        public void State4()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State4_Title();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        SetupBetweenQuestions();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State5)]
        public void State5()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State5_TitlePlacement();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Clears _passed if the feature clicked on the home page was not the
                        // title.
                        FailIncorrectClick("title", _intendedTarget, ref _passed);
                        SetupBetweenQuestions();
                        // Moves the home page on to headings and clears the drag flags for the
                        // drag in interaction 2.
                        _homePageSwitcher = _homePageSwitcher + 1;
                        SetupForWalk();
                        break;
                    case 2:
                        // Drags the title sprite onto the title sticky note's box; WalkItem
                        // advances the drag one step per call.
                        WalkItem(Test_TitleStickyNote.TitleBox, Test_TitleStickyNoteImage, _currentTarget);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State6)]
        public void State6()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State6_CorrectTitle();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        SetupBetweenQuestions();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State7)]
        public void State7()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State7_Headings();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        SetupBetweenQuestions();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State8)]
        public void State8()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State8_HeadingPlacement();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Same check, advance and drag setup as State5, this time for headings.
                        FailIncorrectClick("headings", _intendedTarget, ref _passed);
                        SetupBetweenQuestions();
                        _homePageSwitcher = _homePageSwitcher + 1;
                        SetupForWalk();
                        break;
                    case 2:
                        // Drags the chosen heading onto the heading sticky note's box.
                        WalkItem(Test_HeadingStickyNote.HeadingBox, Test_HeadingStickyNoteImage, _currentTarget);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State9)]
        public void State9()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State9_CorrectHeading();
                    
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        SetupBetweenQuestions();
                        break;
                }
            }
                
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State10)]
        public void State10()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State10_VisualAids();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Checks that a visual aid was the feature clicked, then advances the home
                        // page to the title case.
                        FailIncorrectClick("photos", _intendedTarget, ref _passed);
                        SetupBetweenQuestions();
                        _homePageSwitcher = _homePageSwitcher + 1;
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State11)]
        public void State11()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State11_BoldWords();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Checks the bold-word choice, then advances the home page to the glossary
                        // case.
                        FailIncorrectClick("bold_words", _intendedTarget, ref _passed);
                        _homePageSwitcher = _homePageSwitcher + 1;
                        SetupBetweenQuestions();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State12)]
        public void State12()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State12_Sidebar();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        SetupBetweenQuestions();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State13)]
        public void State13()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State13_Glossary();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
                        // Checks that the glossary tab was the feature clicked.
                        FailIncorrectClick("glossary", _intendedTarget, ref _passed);
                        SetupBetweenQuestions();
                        break;
                    case 6:
                        // Looks up the next glossary word once per question and stops looking once
                        // every word has been used. The search covers background children 0 and 1
                        // and matches names that contain the word with its colon.
                        if (_timesThrough_findWord < 1 && _glossaryWordsIndex != GlossaryWords.Length)
                        {
                            _timesThrough_findWord++;
                            _currentTarget = FindTarget(_intendedTarget, _timesThrough_target, Test_Book, GlossaryWords[_glossaryWordsIndex], 0, 2);
                            // Advances to the next word right after a search, so with the four
                            // words of DataSet 1 the fourth search leaves the index at 4, equal to
                            // the length.
                            if (_timesThrough_findWord == 1)
                                _glossaryWordsIndex++;
                        }
                        // When no new search runs, the previous target is clicked again.
                        ClickPic(_currentTarget);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State14)]
        public void State14()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State14_GlossaryWordClicked();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Glossary check for this state's interaction 1.
                        FailIncorrectClick("glossary", _intendedTarget, ref _passed);
                        SetupBetweenQuestions();
                        break;
                    case 5:
                        // Advances past the glossary case only once, whichever glossary word is
                        // current.
                        if (_glossaryFlag)
                        {
                            _glossaryFlag = false;
                            _homePageSwitcher = _homePageSwitcher + 1;
                        }

                        // Leaves the glossary through the back arrow only after the last word has
                        // been looked up.
                        if (_glossaryWordsIndex == GlossaryWords.Length)
                            ClickPic(Test_BackArrow);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State15)]
        public void State15()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State15_Index();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                        // Checks the index choice, then advances the home page to the sidebar
                        // case.
                        FailIncorrectClick("index", _intendedTarget, ref _passed);
                        SetupBetweenQuestions();
                        _homePageSwitcher = _homePageSwitcher + 1;
                        break;
                    case 8:
                        // Returns from the index page with the back arrow.
                        ClickPic(Test_BackArrow);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State16)]
        public void State16()
        {
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                _currentInteraction = StateManager.Interaction;

                try
                {
                    State16_Finish();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 3:
                        if (!_posted)
                        {
                            // Combines _passed with the automation's end-of-flow check, logs the
                            // result with the data set, and posts it; _posted is set before
                            // posting, so a repeat call cannot post twice.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info(String.Format("Final result: {0} Dataset: {1}", _passed, DataSet), false);
                            _posted = true;
                            _automation.PostFinalResult(_passed);
                        }
                        break;
                    case 4:
                        // Hands control back to the automation to finish the activity.
                        _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [State(StateEnum.State17)]
        public void State17()
        {
            // No automated input here: the automation wraps the base State17 directly.
            _automation.EmptyAutomationState(base.State17, StateManager.State, StateManager.Interaction);
        }

        #endregion

        #endregion

        //Methods
        #region Methods

        private int RandomNumber(int max)
        {
            // Draws from the activity's RandomFactory; callers use the result directly as an index
            // into an array or list whose size is max.
            return RandomFactory.Next(max);
        }

        /// <summary>
        /// Searches book background children fromPage up to but not including toPage, and each
        /// child's own children, for the first sprite whose controller name matches toFind. It
        /// returns null when nothing matches or when timesThrough is 1 or more. In bold_words mode
        /// the name must contain toFind but no colon; in headings and sidebar modes it must equal
        /// toFind; in any other mode it only has to contain it.
        /// </summary>
        private ISprite FindTarget(string mode, int timesThrough, InformationalText.TextBook book, string toFind, int fromPage = 0, int toPage = 3)
        {
            ISprite found = null;
            if (timesThrough < 1)
            {
                for (int i = fromPage; i < toPage; i++)
                {
                    for (int j = 0; j < book.Background.Children[i].Children.Count; j++)
                    {

                        if (mode == "bold_words")
                        {
                            // For example, "path" matches a name containing "path" but not one
                            // containing "path:", so colon-bearing names are skipped in this mode.
                            if (book.Background.Children[i].Children[j].SpriteController.Name.ToString().Contains(toFind) && !book.Background.Children[i].Children[j].SpriteController.Name.ToString().Contains(":"))
                            {
                                found = book.Background.Children[i].Children[j];
                                // This break leaves only the inner loop; the null check after the
                                // loop stops the outer loop on the first match.
                                break;
                            }
                        }
                        else if (mode == "headings" || mode == "sidebar")
                        {
                            if (book.Background.Children[i].Children[j].SpriteController.Name.ToString() ==
                                toFind)
                            {
                                found = book.Background.Children[i].Children[j];
                                break;
                            }
                        }
                        else if (book.Background.Children[i].Children[j].SpriteController.Name.ToString().Contains(toFind))
                        {
                            found = book.Background.Children[i].Children[j];
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            return found;
        }

        private IText FindWord(InformationalText.TextBook book, string toFind)
        {
            // Returns the first text item, in page, paragraph and word order, for which
            // IsBolded(toFind) is true, or null; ClickWord then reads that item's screen position.
            foreach (ReadablePage page in book.ReadablePages)
            {
                foreach (TextBookParagraph para in page.Paragraphs)
                {
                    foreach (IText word in para.Texts)
                    {
                        if (word.IsBolded(toFind))
                        {
                            return word;
                        }
                    }
                }
            }
            return null;
        }

        private void ClickPic(ISprite IGraphic, bool centered = true)
        {
            // Alternates press and release: with no click in progress it clicks the sprite, at its
            // centre by default, and otherwise it releases the left button. One full click
            // therefore takes two successive calls.
            if (!_automation.Controller.IsProcessingClick)
                _automation.Controller.ClickOnSprite(IGraphic, centered);
            else
                _automation.Controller.ReleaseMouseButton(MouseButton.Left);
        }

        private void ClickWord(IText IGraphic, ref int _x, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick)
            {
                // Aims at the word's left edge plus _x, halfway down its natural height. Each
                // release adds 5 to _x, so repeated tries land at ScreenX, then ScreenX + 5, then
                // ScreenX + 10, until SetupBetweenQuestions zeroes the offset.
                Point clickTarget = new Point(IGraphic.ScreenX + _x, IGraphic.ScreenY + IGraphic.NaturalHeight * 0.5);
                _automation.Controller.ClickOnPoint(clickTarget);
            }
            else
            {
                _x += 5;
                _automation.Controller.ReleaseMouseButton(MouseButton.Left);
            }
        }

        private void ClickLoc(Point location)
        {
            // Same press-then-release alternation as ClickPic, for a fixed screen point.
            if (!_automation.Controller.IsProcessingClick)
                _automation.Controller.ClickOnPoint(location);
            else
                _automation.Controller.ReleaseMouseButton(MouseButton.Left);
        }

        private void WordsSetup()
        {
            // Fills the heading, bold-word and glossary lists for DataSet 1 to 6; any other value
            // leaves them as they were.
            switch (DataSet)
            {
                case 1:
                    // Headings hold full sprite names because FindTarget compares them for
                    // equality; glossary entries end with a colon and are matched by containment.
                    Headings = new[] { "Sprite_Land", "Sprite_Water", "Sprite_Air" };
                    BoldWords = new[] { "path", "track", "highway", "ferry" };
                    GlossaryWords = new[] { "path:", "track:", "highway:", "ferry:" };
                    break;
                case 2:
                    Headings = new[] { "Sprite_Living", "Sprite_Not Living" };
                    BoldWords = new[] { "waste", "grow", "react" };
                    GlossaryWords = new[] { "waste:", "grow:", "react:", "healthy:", "oxygen:" };
                    break;
                case 3:
                    Headings = new[] {"Sprite_African Elephants", "Sprite_Asian Elephants"};
                    BoldWords = new[] { "explore", "communicate", "tusks" };
                    GlossaryWords = new[] { "tusks:", "explore:", "communicate:", "ivory:", "predator:"};
                    break;
                case 4:
                    Headings = new[] { "Sprite_Egg", "Sprite_Tadpole", "Sprite_Tadpole with Legs", "Sprite_Froglet",
                        "Sprite_Adult Frog" };
                    BoldWords = new[] { "amphibians", "life cycle", "tadpoles", "froglet" };
                    GlossaryWords = new[] { "amphibians:", "life cycle:", "tadpoles:", "froglet:", "spawn:" };
                    break;
                case 5:
                    Headings = new[] { "Sprite_New Moon", "Sprite_Full Moon", "Sprite_First and Third Quarter" };
                    BoldWords = new[] { "orbit", "shadow" };
                    GlossaryWords = new[] { "orbit:", "shadow:", "crescent moon:", "gibbous moon:", "phase:", "transition:" };
                    break;
                case 6:
                    Headings = new[] { "Sprite_The Asteroid Belt", "Sprite_Ceres", "Sprite_Ida and Dactyl" };
                    BoldWords = new[] { "formation", "gravity", "mass", "solitary", "binary asteroids" };
                    GlossaryWords = new[] { "formation:", "gravity:", "mass:", "solitary:", "binary asteroids:", "dwarf planet:" };
                    break;
            }
        }

        private void WalkItem(IRectangleSprite box, IGraphic stickyNote, ISprite target)
        {
            // Performs a drag over successive calls. The first call computes both end points and
            // presses on the target. Later calls move fromPoint toward toPoint through WalkToPoint
            // until it reports arrival, then release the left button.
            if (!_mousePressed && !_mouseWalkDone)
            {
                // Drag starts at the target's centre: a sprite at X 100 with width 40 starts the
                // drag at X 120.
                fromPoint = new Point(target.X + target.Width/2, target.Y + target.Height/2);
                // The box position is relative to the sticky note, so the note's location is added
                // to the box centre; a note at X 300 with a box at X 10 and width 60 gives X 340.
                toPoint = new Point(stickyNote.X + (box.X + box.Width / 2),stickyNote.Y + (box.Y + box.Height / 2));
                _automation.Controller.ClickOnSprite(target);
                _mousePressed = true;
            }
            else if(_mousePressed && !_mouseWalkDone)
            {
                if (_automation.Controller.WalkToPoint(ref fromPoint, toPoint))
                {
                    _mouseWalkDone = true;
                    _automation.Controller.ReleaseMouseButton(MouseButton.Left);
                }
            }
        }

        private void SetupForWalk()
        {
            // Must run before a new WalkItem drag; otherwise the flags left by the last drag keep
            // WalkItem idle.
            _mousePressed = false;
            _mouseWalkDone = false;
        }

        private void SetupBetweenQuestions()
        {        
            // Resets the word click offset and the once-per-question search counter so the next
            // question searches afresh.
            _addToX = 0;
            _timesThrough_findWord = 0;
        }

        private void FailIncorrectClick(string desired, string actual, ref bool passed)
        {
            // Compares the names as strings. A mismatch logs both names and clears passed; a match
            // leaves it untouched, so a single failure stays failed for the whole run.
            if (desired != actual)
            {
                _logger.Error("Intended target was incorrect! Expected to click on " + desired + ", but clicked on " +
                              actual);
                passed = false;
            }
        }
        #endregion

        //Flow
        #region Flow

        private void SetFlow()
        {
            // Registers the expected state sequence as "N.0" keys added with false. Data set 1
            // leaves out states 12 and 15, data set 2 leaves out 12, and 3 or more includes 1 to
            // 16; a DataSet below 1 adds nothing. These match State3, which clicks the index only
            // when DataSet is not 1 and the sidebar only above 2.
            if (DataSet == 1)
            {
                _automation.Flow.Add("1.0",false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("4.0", false);
                _automation.Flow.Add("5.0", false);
                _automation.Flow.Add("6.0", false);
                _automation.Flow.Add("7.0", false);
                _automation.Flow.Add("8.0", false);
                _automation.Flow.Add("9.0", false);
                _automation.Flow.Add("10.0", false);
                _automation.Flow.Add("11.0", false);
                _automation.Flow.Add("13.0", false);
                _automation.Flow.Add("14.0", false);
                _automation.Flow.Add("16.0", false);
            }
            if (DataSet == 2)
            {
                _automation.Flow.Add("1.0", false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("4.0", false);
                _automation.Flow.Add("5.0", false);
                _automation.Flow.Add("6.0", false);
                _automation.Flow.Add("7.0", false);
                _automation.Flow.Add("8.0", false);
                _automation.Flow.Add("9.0", false);
                _automation.Flow.Add("10.0", false);
                _automation.Flow.Add("11.0", false);
                _automation.Flow.Add("13.0", false);
                _automation.Flow.Add("14.0", false);
                _automation.Flow.Add("15.0", false);
                _automation.Flow.Add("16.0", false);
            }
            if (DataSet >= 3)
            {
                _automation.Flow.Add("1.0", false);
                _automation.Flow.Add("2.0", false);
                _automation.Flow.Add("3.0", false);
                _automation.Flow.Add("4.0", false);
                _automation.Flow.Add("5.0", false);
                _automation.Flow.Add("6.0", false);
                _automation.Flow.Add("7.0", false);
                _automation.Flow.Add("8.0", false);
                _automation.Flow.Add("9.0", false);
                _automation.Flow.Add("10.0", false);
                _automation.Flow.Add("11.0", false);
                _automation.Flow.Add("12.0", false);
                _automation.Flow.Add("13.0", false);
                _automation.Flow.Add("14.0", false);
                _automation.Flow.Add("15.0", false);
                _automation.Flow.Add("16.0", false);
            }
        }

        #endregion
    }
}
