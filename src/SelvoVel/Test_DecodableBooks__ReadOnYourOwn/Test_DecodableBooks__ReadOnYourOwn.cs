/*
 * Drives the DecodableBooks read-on-your-own activity through an automated run whose flow keys are
 * always states 1, 2201, 2202, 2204 and 99. Each state method runs the activity's own step and
 * then, using the interaction captured on entry, issues one simulated input per call. A press and
 * its release therefore fall on separate calls, with flags carrying progress between them. Page
 * display first compares a screenshot, then clicks every selectable word, closing glossary boxes
 * for extended-glossary books, and finally turns the page. State 99 posts the combined verdict
 * once and calls AutomationLetsGo on later calls.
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

namespace SelvoVel.Test_DecodableBooks__ReadOnYourOwn
{
    [AutomationActivityTest]
    public class Test_DecodableBooks__ReadOnYourOwn : DecodableBooks.DecodableBooks
    {
        #region Fields
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Set just before PostFinalResult in state 99, so the result is posted on one call and
        /// later calls run AutomationLetsGo.
        /// </summary>
        private bool _posted;

        /// <summary>
        /// Reads and writes the automation's EndTest flag; CheckLetsGo runs LetsGo while it is set.
        /// </summary>
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }

        private int _currentInteraction = -1;
        /// <summary>
        /// Overall verdict; cleared by a failed or unrecognised comparison, then replaced by
        /// VerifyFlowAtEnd's result when posting.
        /// </summary>
        private bool _passed = true;
        private bool _clickingPageTurn = false;
        private bool _turnPageTouchScreen = false;
        /// <summary>
        /// Set once _wordIndex passes the end of the word list; until then the page is not turned
        /// and state 99 keeps clicking words.
        /// </summary>
        private bool _allWordsOnPageClicked = false;

        /// <summary>
        /// The words to click on the current page with their occurrence numbers, reloaded at
        /// interaction 0 of state 2204.
        /// </summary>
        private List<WordOccurrence> _wordsAndInstances;
        private int _wordIndex = 0;
        /// <summary>
        /// True while an extended-glossary word waits for its glossary box to close; blocks further
        /// word clicks and the page turn.
        /// </summary>
        private bool _processingWord = false;
        /// <summary>
        /// Cleared at interaction 0 of state 2204, so page input waits for a fresh comparison;
        /// ImageCompareDone sets it again.
        /// </summary>
        private bool _isImageCompareFinished = true;
        private string _imageBeingCompared;
        /// <summary>
        /// Keeps TakeImage to a single screenshot request per page entry.
        /// </summary>
        private bool _hasTakenImage = false;
        #endregion
        #region Constructor
        /// <summary>
        /// Registers the same flow keys whatever the DataSet, and turns on the automation's Verbose
        /// flag, which the UtilBar debug message in state 2202 checks.
        /// </summary>
        public Test_DecodableBooks__ReadOnYourOwn(ActivityDependencies dependencies, IAutomation auto, IDateTime _datetime, IPreviousActivityData previousActivityData,IBookFactory bookFactory) : base(dependencies, _datetime, previousActivityData, bookFactory)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automation.Flow.Add("1.0", false);
            _automation.Flow.Add("2201.0", false);
            _automation.Flow.Add("2202.0", false);
            _automation.Flow.Add("2204.0", false);
            _automation.Flow.Add("99.0", false);
            _automation.Verbose = true;
        }
        #endregion
        #region 1 - InitializationState 
        [State(1)]
        public void InitializationState()
        {
            // State 1 needs no simulated input, so only the base initialisation runs, wrapped by
            // EmptyAutomationState.
            _automation.EmptyAutomationState(() => base.InitializationState(), StateManager.State, StateManager.Interaction);
        }
        #endregion
        #region 2201 - RAS_STATE_COVER_2201
        [State(2201)]
        public void RAS_STATE_COVER_2201()
        {
            // The cover state needs no input; only the activity step runs.
            _automation.EmptyAutomationState(() => IntroReadableRAS(), StateManager.State, StateManager.Interaction);
        }
        #endregion
        #region 2202 - RAS_STATE_INTRO_2202
        [State(2202)]
        public void RAS_STATE_INTRO_2202()
        {
            // When the automation signals the end of the activity, LetsGo runs and the state's
            // step and input are skipped.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }
            try
            {
                // Captured before the activity step so the switch acts on the interaction current
                // on entry, even if that step moves it on.
                _currentInteraction = StateManager.Interaction;
                // The activity step has its own catch, so an error there is logged as an activity
                // error and the input below still runs.
                try
                {
                    CoverRAS();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);

                }

                switch (_currentInteraction)
                {
                    case 0:
                        // The hard cast throws if UtilBar is not an INavBar, and the outer catch
                        // logs that as an automation error.
                        INavBar utilBar = (INavBar)UtilBar;
                        if (utilBar.IsShowing == true)
                        {
                            if (_automation.Verbose) _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                            utilBar.Disable();
                        }

                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        _turnPageTouchScreen = false;
                        // Each time a glossary box finishes displaying, the handler clicks its
                        // close button; skipped when the book has no glossary component.
                        if (Book.GlossaryComponent != null)
                            Book.GlossaryComponent.DisplayCompleted  += GlossaryComponentOnDisplayCompleted;

                        break;
                    case 7:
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
        #region 2204 - RAS_STATE_DISPLAY_PAGE_2204
        [State(2204)]
        public void RAS_STATE_DISPLAY_PAGE_2204()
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
                    ReadPageRAS();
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
                        // Reloads the word list for the page now current and restarts at its first
                        // word.
                        _wordsAndInstances = Book.Pages[Book.CurrentPage].SelectableWords;

                        _turnPageTouchScreen = false;
                        _hasTakenImage = false;
                        // Each page entry gets its own screenshot comparison before any word is
                        // clicked.
                        _isImageCompareFinished = false;
                        break;
                    case 3:
                        // Interaction 3 works in priority order: finish the comparison, close any
                        // open glossary box, click remaining words, then turn the page once no
                        // extended-glossary word is pending.
                        if (!_isImageCompareFinished)
                        {
                            TakeImage();
                        }
                        else
                        if (GlossaryBoxIsShowing())
                        {
                            // Closing takes two calls: click the close button, then release. The
                            // release call also ends the pending extended-glossary word and
                            // advances to the next word.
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
                        else
                        {
                            if (!_processingWord)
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
        #region 99 - Lets go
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
                    // The activity's LetsGo step runs on every call of state 99, before the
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
                    case 2:
                        // Leftover word clicks finish first, since _allWordsOnPageClicked carries
                        // over from state 2204; any call not taking the word-click branch goes on
                        // to the posting step.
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
                            // Combines the comparison verdict with the flow check before posting.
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
                        // Press on the first occurrence of the tutorial word, releasing it on the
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

        #region Helper Methods
        #region wordclick
        /// <summary>
        /// Issues at most one input per call: release a held button, mark the page done past the
        /// list end, wait on a pending extended-glossary word, or click the next word. For a plain
        /// book with words [a, b] successive calls click a, release, click b, release, then mark
        /// done.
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

            // For extended-glossary books the index stays put here; the state's glossary close
            // step clears _processingWord and advances it.
            _processingWord = BookHelpers.GetDecodableBookType(Book.Number) == BookType.ExtendedGlossary;

            WordOccurrence wordOccurrence = _wordsAndInstances[_wordIndex];
            ClickOnWord(wordOccurrence.Word, wordOccurrence.Occurrence);
            if (_processingWord == false)
                _wordIndex++;
        }

        /// <summary>
        /// Handler for the glossary's DisplayCompleted event; clicks the close button once a box
        /// finishes displaying.
        /// </summary>
        private void GlossaryComponentOnDisplayCompleted(object sender, EventArgs eventArgs)
        {
            _automation.Controller.ClickOnSprite(Book.GlossaryComponent.CloseButton);
        }

        /// <summary>
        /// Clicks the centre of the first rectangle found for the given occurrence of the word on
        /// the current page. An empty result throws on rects[0], which the calling state catches
        /// and logs.
        /// </summary>
        public void ClickOnWord(string word, int occurrence = 1)
        {
            Rect[] rects = Book.Pages[Book.CurrentPage].GetWordRects(word, occurrence);
            double x = rects[0].Center.X;
            double y = rects[0].Center.Y;
            Point p = new Point (x, y);
            _automation.Controller.ClickOnPoint(p);
        }
        #endregion
        public void CheckLetsGo()
        {
            if (_letsGo)
                LetsGo();
        }

        /// <summary>
        /// On touch screens a swipe over the page background is requested until PageTurn returns
        /// true. Otherwise the button state alone decides each call: not pressed clicks the forward
        /// indicator, pressed releases it, so consecutive calls alternate.
        /// </summary>
        public void TurnPage()
        {
            if (IsTouchScreen)
            {
                if (!_turnPageTouchScreen)
                {
                    _turnPageTouchScreen = _automation.Controller.PageTurn(Book.Pages[Book.CurrentPage].BackgroundImage, this, _automation, -1, 40, 0);
                }
            }
            else
            {
                if (!_automation.Controller.IsMouseButtonPressed(0))
                {
                    _automation.Controller.ClickOnSprite(Book.ForwardPageTurnIndicatorGraphic, false, 0, 10f, 1f);
                }
                else
                    _automation.Controller.ReleaseMouseButton(0);
            }
        }
        /// <summary>
        /// The screenshot arrives through ScreenshotDone; _isImageCompareFinished stays false until
        /// ImageCompareDone runs.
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

            // Every page, the first included, uses a Page-N suffix. DataSet 3 on page 0 expects
            // Test_DecodableBooks__ReadOnYourOwn_Page-0, logged as 3-Page-0.png.
            string suffix = "Page-" + Book.CurrentPage.ToString();
            List<string> imageNames;
            imageNames = new List<string>
            {
                "Test_DecodableBooks__ReadOnYourOwn_" + suffix
            };

            _imageBeingCompared = DataSet + "-" + suffix + ".png";
            _automation.CompareImage(image, imageNames, "DecodableBooks__ReadOnYourOwn", DataSet, (result) => ImageCompareDone(result), 15);
        }
        private void ImageCompareDone(string result)
        {
            if (_automation.Controller.Verbose)
                _logger.Info("Compare Image Done: " + result);

            // Matching is case-insensitive. Fail and any unrecognised text clear _passed; the
            // other listed results leave it unchanged.
            switch (result.ToLower())
            {
                case ("pass"):
                    _logger.Info("Image compare passed for (" + _imageBeingCompared + ")!");
                    break;
                case ("fail"):
                    _logger.Error("Image compare failed for (" + _imageBeingCompared + ")!");
                    _passed = false;
                    break;
                case ("pass - new image saved"):
                    _logger.Warning("New baseline image saved.");
                    break;
                case ("disabled"):
                case ("screenshots disabled"):
                    _logger.Info("Image compare disabled.");
                    break;
                case ("not connected to automation server"):
                    _logger.Info("Not Connected to Automation Server.");
                    break;
                default:
                    _logger.Error("Unknown result returned from ImageCompare: " + result);
                    _passed = false;
                    break;
            }

            // Set in every branch, so page input resumes even after a failed comparison.
            _isImageCompareFinished = true;
        }
        #endregion
    }
}
