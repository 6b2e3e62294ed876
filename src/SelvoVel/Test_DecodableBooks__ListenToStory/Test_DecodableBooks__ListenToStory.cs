/*
 * Drives the DecodableBooks listen-to-story activity through an automated run. Each state method
 * first runs the activity's own step for that state. It then reads the interaction captured on
 * entry and issues one simulated input, such as a press, a release, a word click or a page turn. A
 * press and its release fall on separate calls, so flags such as _clickingPageTurn,
 * _processingWord and _turnPageTouchScreen carry progress between calls, and interaction 0 of each
 * state resets them. On the cover and page states a screenshot is compared first, and input waits
 * until ImageCompareDone sets _isImageCompareFinished. State 99 posts _passed once and afterwards
 * hands control back with AutomationLetsGo.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.DecodableBooks;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.UI;

namespace SelvoVel.Test_DecodableBooks__ListenToStory
{
    [AutomationActivityTest]
    public class Test_DecodableBooks__ListenToStory : DecodableBooks.DecodableBooks
    {
        #region Fields
        private readonly IAutomation _automation;
        private readonly ILogger     _logger;
        /// <summary>
        /// Set just before the final result is posted in state 99, so the post happens on one call
        /// and later calls run AutomationLetsGo instead.
        /// </summary>
        private bool                 _posted;

        /// <summary>
        /// Interaction number read from StateManager at the start of each state call; -1 until a
        /// state has run.
        /// </summary>
        private int  _currentInteraction    = -1;
        /// <summary>
        /// Overall verdict, starting true; cleared by a failed or unrecognised image comparison,
        /// then replaced by the result of VerifyFlowAtEnd when the run is posted.
        /// </summary>
        private bool _passed                = true;
        private bool _readingPage           = false;
        private int  _timesThrough          = 0;
        /// <summary>
        /// On non-touch screens TurnPage alternates on this flag: it is set when the forward
        /// indicator is clicked and cleared on the next call, when the button is released.
        /// </summary>
        private bool _clickingPageTurn      = false;
        /// <summary>
        /// Holds the result of the touch-screen page turn; once PageTurn returns true no further
        /// swipe is started until interaction 0 of a state resets it.
        /// </summary>
        private bool _turnPageTouchScreen   = false;
        /// <summary>
        /// Set by ProcessWordClicks once _wordIndex passes the end of the page's word list; until
        /// then the page is not turned and state 99 keeps clicking words.
        /// </summary>
        private bool _allWordsOnPageClicked = false;
        /// <summary>
        /// Flipped by the handler on the cover title's Pressed event; state 1101 keeps pressing the
        /// title until it is set.
        /// </summary>
        private bool _titlePressed          = false;

        /// <summary>
        /// The words to click on the current page, each with which occurrence to use, loaded from
        /// SelectableWords at interaction 0 of state 2104.
        /// </summary>
        private List<WordOccurrence> _wordsAndInstances;
        private int                  _wordIndex                 = 0;
        /// <summary>
        /// True while an extended-glossary word click waits for its glossary box to be closed;
        /// blocks further word clicks and the page turn.
        /// </summary>
        private bool                 _processingWord            = false;
        /// <summary>
        /// Starts true but is cleared at interaction 0 of the cover and page states, so input there
        /// waits for a fresh comparison to finish.
        /// </summary>
        private bool                 _isImageCompareFinished    = true;
        private string               _imageBeingCompared;
        /// <summary>
        /// Lets TakeImage request only one screenshot per state entry, although TakeImage is called
        /// on each pass until the comparison finishes.
        /// </summary>
        private bool                 _hasTakenImage             = false;
        #endregion
        #region Constructor
        /// <summary>
        /// The flow keys registered depend on DataSet: DataSet 500 gives 1.0, 1101.0, 2104.0 and
        /// 99.0. DataSet 1001 gives 1.0, 2101.0, 2103.0, 2104.0, 99.0, 906.0 and 907.0, because it
        /// is both above 1000 and equal to 1001.
        /// </summary>
        public Test_DecodableBooks__ListenToStory(ActivityDependencies dependencies, IAutomation auto, IDateTime _datetime, IPreviousActivityData previousActivityData, IBookFactory bookFactory)
            : base(dependencies, _datetime, previousActivityData, bookFactory)
        {
            _automation = auto;
            _logger     = dependencies.Logger;
            _automation.SetupAutomation(this, false);
            _automation.Flow.Add("1.0",  false);
            if (DataSet <= 1000)
            {
                _automation.Flow.Add("1101.0", false);
            }
            else {
                _automation.Flow.Add("2101.0", false);
                _automation.Flow.Add("2103.0", false);
            }
            _automation.Flow.Add("2104.0", false);
            _automation.Flow.Add("99.0", false);
            if (DataSet == 1001)
            {
				_automation.Flow.Add("906.0", false);
                _automation.Flow.Add("907.0", false);
            }
        }
        #endregion

        #region 1 - InitializationState
        [State(1)]
        public void InitializationState()
        {
            // State 1 needs no simulated input, so only the base initialisation runs, wrapped by
            // EmptyAutomationState with the current state and interaction.
            _automation.EmptyAutomationState(() => base.InitializationState(), StateManager.State, StateManager.Interaction);
        }
        #endregion

        #region 1101 - LAS_STATE_COVER_INTRO_1101
        [State(1101)]
        public void State1101()
        {
            // When the automation signals the end of the activity, LetsGo runs and both the
            // state's activity step and its input are skipped.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // Captured before the activity step so the switch acts on the interaction that was
                // current on entry, even if that step moves it on.
                _currentInteraction = StateManager.Interaction;
                // The activity step has its own catch, so an error there is logged as an activity
                // error and the automation input below still runs.
                try
                {
                    IntroDecodableLTAS();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);

                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        _turnPageTouchScreen = false;
                        // Forces a new screenshot comparison of the cover before any clicking at
                        // interaction 5.
                        _isImageCompareFinished = false;
                        _hasTakenImage = false;
                        
                        // Each time a glossary box finishes displaying, the handler clicks its
                        // close button; skipped for books without a glossary component.
                        if (Book.GlossaryComponent != null)
                            Book.GlossaryComponent.DisplayCompleted  += GlossaryComponentOnDisplayCompleted;

                Book.Pages[0].TitleGraphic.Pressed += (s, e) => {_titlePressed = true;};
                        break;
                    case 5:
                        // Interaction 5 moves through three phases across calls: finish the cover
                        // comparison, press and release the title until its Pressed event fires,
                        // then turn the page.
                        if (!_isImageCompareFinished)
                        {
                            TakeImage();
                        }
                        else if (!_titlePressed)
                        {
                            if (!_automation.Controller.IsMouseButtonPressed(0))
                            {
                                _automation.Controller.ClickOnSprite(Book.Pages[0].TitleGraphic, false);
                            }
                            else 
                                _automation.Controller.ReleaseMouseButton(0, true);

                        }
                        else
                        {
                            TurnPage();
                        }
                        break;

                }
            }
            catch (Exception e)
            {
                // Errors from the simulated input itself are logged as automation errors, apart
                // from activity errors.
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }


        }
        #endregion


        #region 2104 - LAS_STATE_ALL_PAGES_2104
        [State(2104)]
        public void State2104()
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
                    ReadPageLTAS();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);

                        _clickingPageTurn = false;
                        _allWordsOnPageClicked = false;
                        _wordIndex = 0;
                        // Reloads the word list for whichever page is now current and restarts at
                        // its first word.
                        _wordsAndInstances = Book.Pages[Book.CurrentPage].SelectableWords;

                        _turnPageTouchScreen = false;

                        // Each page entry gets its own screenshot comparison before any word is
                        // clicked.
                        _isImageCompareFinished = false;
                        _hasTakenImage = false;

                        break;
                    case 2:
                        // Interaction 2 works in priority order: finish the comparison, close any
                        // open glossary box, click the remaining words, then turn the page once no
                        // extended-glossary word is pending.
                        if (!_isImageCompareFinished)
                        {
                            TakeImage();
                        }
                        else             
                        if (GlossaryBoxIsShowing())
                        {
                            // Closing a glossary box takes two calls: click the close button, then
                            // release. The release call also ends the pending extended-glossary
                            // word and advances to the next word.
                            if (!_automation.Controller.IsMouseButtonPressed(0))
                            {
                                _automation.Controller.ClickOnSprite(Book.GlossaryComponent.CloseButton);
                            }
                            else
                            {
                                _processingWord = false;
                                _wordIndex++;
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                        }
                        else if (!_allWordsOnPageClicked)
                        {
                            ProcessWordClicks();
                        }
                        else if (!_processingWord)
                        {
                            TurnPage();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion
        #region 99 - LetsGo
        [State(99)]
        public void State2105()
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
                    // The activity's LetsGo step runs on every call of state 99, before the final
                    // posting logic.
                    LetsGo();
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
                    // Leftover word clicks finish first, since _allWordsOnPageClicked carries over
                    // from state 2104; any call that does not take the word-click branch goes on
                    // to the posting step below.
                    case 2:
                        if (GlossaryBoxIsShowing())
                        {
                            if (!_automation.Controller.IsMouseButtonPressed(0))
                            {
                                _automation.Controller.ClickOnSprite(Book.GlossaryComponent.CloseButton);
                            }
                            else
                            {
                                _processingWord = false;
                                _wordIndex++;
                                _automation.Controller.ReleaseMouseButton(0);
                            }
                        }
                        else if (!_allWordsOnPageClicked)
                        {
                            ProcessWordClicks();
                            break;
                        }

                        if (!_posted)
                        {
                            // Combines the comparison verdict in _passed with the flow check, and
                            // the combined value is what gets posted.
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("***DEBUG*** - Final result posted");
                            _posted = true;
                            _automation.PostFinalResult(_passed);
                        }
                        else
                            _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion


        #region 906 - EXTENSION_STORY_GLOSSARY_A_TUTORIAL_906
        [State(906)]
        public void State906()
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
                    GlossaryTutorialPart1();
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
                        // Press on the first occurrence of the tutorial word, then release on the
                        // next call.
                        if (!_automation.Controller.IsMouseButtonPressed(0))
                        {
                            ClickOnWord("entrance", 1);
                        }
                        else
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                        }
                        break;
                   
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion
        #region 907 - EXTENSION_STORY_GLOSSARY_B_TUTORIAL_907
        [State(907)]
        public void State907()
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
                    GlossaryTutorialPart2();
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
                    case 4:
                        // Clicks the glossary close button, releasing it on the following call.
                        if (!_automation.Controller.IsMouseButtonPressed(0))
                        {
                            _automation.Controller.ClickOnSprite(Book.GlossaryComponent.CloseButton);
                        }
                        else
                        {
                            _automation.Controller.ReleaseMouseButton(0);
                        }
                        break;
                    
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion
        
        #region 2101 - STATE_EASY_INTRO_READABLE_LTAS_2101
        [State(2101)]
        public void State2101()
        {
            // The readable intro needs no input; only the activity step runs under
            // EmptyAutomationState.
            _automation.EmptyAutomationState(() => IntroReadableLTAS(), StateManager.State, StateManager.Interaction);
        }
        #endregion

        #region 2103 - STATE_EASY_INTRO_MODEL_THOUGHTS_LTAS_2102 & STATE_READABLE_INTRO_MODEL_THOUGHTS_LTAS_2103
        [State(2103)]
        public void State2103()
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
                    ModelThoughtsReadableLTAS();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        // Lets TurnPage start a fresh touch swipe at interaction 8.
                        _turnPageTouchScreen = false;
                        break;
                    case 8:
                        TurnPage();
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Issues at most one input per call. A held button is released; past the list end the page
        /// is marked done; a pending extended-glossary word makes it wait; otherwise the next word
        /// is clicked. For a plain book with words [a, b] successive calls click a, release, click
        /// b, release, then set _allWordsOnPageClicked. An empty list is marked done on the first
        /// call.
        /// </summary>
        private void ProcessWordClicks()
        {
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
                _automation.Controller.ReleaseMouseButton(0);
                return;
            }
            if (_wordIndex >= _wordsAndInstances.Count)
            {
                _allWordsOnPageClicked = true;
                return;
            }
            if (_processingWord) return;

            //This extended glossary word click is dependent on the previous interaction in LAS_STATE_ALL_PAGES_2104
            _processingWord = BookHelpers.GetDecodableBookType(Book.Number) == BookType.ExtendedGlossary;

            WordOccurrence wordOccurrence = _wordsAndInstances[_wordIndex];
            ClickOnWord(wordOccurrence.Word, wordOccurrence.Occurrence);
            if (_processingWord == false)   // if not an extended book then bump up to next word
                _wordIndex++;
        }

        /// <summary>
        /// Handler for the glossary's DisplayCompleted event; clicks the close button as soon as a
        /// box finishes displaying.
        /// </summary>
        private void GlossaryComponentOnDisplayCompleted(object sender, EventArgs eventArgs)
        {
            _automation.Controller.ClickOnSprite(Book.GlossaryComponent.CloseButton);
        }

        /// <summary>
        /// Gets the screen rectangles for the given occurrence of the word on the current page and
        /// clicks the centre of the first. An empty result throws on rects[0], which the calling
        /// state catches and logs.
        /// </summary>
        public void ClickOnWord(string word, int occurrence = 1)
        {
            Rect[] rects = Book.Pages[Book.CurrentPage].GetWordRects(word, occurrence);
            double x = rects[0].Center.X;
            double y = rects[0].Center.Y;
            Point p = new Point(x, y);
            _automation.Controller.ClickOnPoint(p);
        }

        /// <summary>
        /// On touch screens a swipe over the page background is requested until PageTurn returns
        /// true. Otherwise the forward indicator is clicked on one call and the button released on
        /// the next, alternating through _clickingPageTurn.
        /// </summary>
        public void TurnPage()
        {
            if (IsTouchScreen)
            {
                if (!_turnPageTouchScreen)
                {
                    _turnPageTouchScreen = _automation.Controller.PageTurn(Book.Pages[Book.CurrentPage].BackgroundImage, this, _automation, -1, 0, 100);
                }
            }
            else
            {
                if (!_clickingPageTurn)
                {
                    _clickingPageTurn = true;
                    _automation.Controller.ClickOnSprite(Book.ForwardPageTurnIndicatorGraphic, false);
                }
                else
                {
                    _clickingPageTurn = false;
					if(_automation.Controller.IsMouseButtonPressed(0))
						_automation.Controller.ReleaseMouseButton(0);
                }
            }
        }
        /// <summary>
        /// The screenshot arrives through ScreenshotDone, and _isImageCompareFinished stays false
        /// until ImageCompareDone runs.
        /// </summary>
        private void TakeImage()
        {
            if (_hasTakenImage == false)
            {
                _hasTakenImage = true;
                _isImageCompareFinished = false;
                _automation.TakeScreenshot(ScreenshotDone);
            }
        }

        private void ScreenshotDone(byte[] image)
        {
            if (_automation.Controller.Verbose)
                _logger.Info("Screenshot Done");

            // Page 0 gives the suffix CoverPage and page 4 gives Page-4. With DataSet 1001 on page
            // 4 the expected image is Test_DecodableBooks__ListenToStory_Page-4, logged as
            // 1001-Page-4.png.
            string suffix = Book.CurrentPage == 0 ? "CoverPage" : "Page-" + Book.CurrentPage.ToString();
            List<string> imageNames;
            imageNames = new List<string>
            {
                "Test_DecodableBooks__ListenToStory_" + suffix
            };

            _imageBeingCompared = DataSet + "-" + suffix + ".png";
            _automation.CompareImage(image, imageNames, "DecodableBooks__ListenToStory", DataSet, (result) => ImageCompareDone(result), 15);
        }
        private void ImageCompareDone(string result)
        {
            if (_automation.Controller.Verbose)
                _logger.Info("Compare Image Done: " + result);

            // Matching is case-insensitive. Fail and any unrecognised text clear _passed; pass,
            // new baseline, disabled and not-connected results leave it as it was.
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed for (" + _imageBeingCompared + ")!");
                    break;
                case "fail":
                    _logger.Error("Image compare failed for (" + _imageBeingCompared + ")!");
                    _passed = false;
                    break;
                case "pass - new image saved":
                    _logger.Warning("New baseline image saved.");
                    break;
                case "disabled":
                case "screenshots disabled":
                    _logger.Info("Image compare disabled.");
                    break;
                case "not connected to automation server":
                    _logger.Info("Not Connected to Automation Server.");
                    break;
                default:
                    _logger.Error("Unknown result returned from ImageCompare: " + result);
                    _passed = false;
                    break;
            }

            // Set in every branch, so the waiting state resumes its input even after a failed
            // comparison.
            _isImageCompareFinished = true;
        }

        #endregion 
    }
}
