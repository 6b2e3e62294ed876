/*
 * Drives the TimeToRead activity automatically for testing. Each overridden state handler first
 * runs the base activity step. Then, by interaction number, it verifies the expected flow, resets
 * the automation step, or calls ProcessPage. ProcessPage is a step machine keyed on
 * _automation.State: a positive step issues one action (a screenshot, a page-curl click or a
 * glossary-word click), and negating it makes the next call release the mouse and continue.
 * Screenshot results return through ScreenshotDone and ImageCompareDone. Glossary words are seeded
 * as unclicked, clicked on the visible spread, marked when their dialog opens, and any word left
 * unmarked fails the run before the final verdict is posted.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SelvoVel.Passage;
using SelvoVel.TimeToRead;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_TimeToRead
{
    [AutomationActivityTest]
    public class Test_TimeToRead : TimeToRead.TimeToRead
    {
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Injected clock; the 800 ms click pacing in ProcessPage reads time only through this.
        /// </summary>
        private IDateTime _dateTime;
        private string _imageName;
        /// <summary>
        /// Always set to the same value as _imageName before a screenshot, and read only for the
        /// pass or fail messages in ImageCompareDone.
        /// </summary>
        private string _imageBeingCompared;
        /// <summary>
        /// Time of the last click; ProcessPage refuses every non-negative step until 800 ms have
        /// passed since it.
        /// </summary>
        private DateTime _clicked;
        private int _currentInteraction = -1;
        /// <summary>
        /// Number of the left page of the spread being compared; starts at 0 and grows by 2 on
        /// steps 2 and 8, so image names run TTR_0-1, TTR_2-3 and so on.
        /// </summary>
        private int _page = 0;
        /// <summary>
        /// Overall verdict. It starts true and is cleared only by a failed or unrecognised image
        /// compare, or by an unclicked glossary word. VerifyFlowAtEnd then decides the final value.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Replaced with Data.GetGlossaryWords() on step 3, just before the page scan.
        /// </summary>
        private List<string> GlossaryWords = new List<string>();
        /// <summary>
        /// Worklist of glossary-word hits on the current spread. Step 3 fills it, and steps 4 and 5
        /// consume it from its end.
        /// </summary>
        private readonly List<GlossaryWord> ProcessWordsList = new List<GlossaryWord>();
        /// <summary>
        /// Maps each lower-cased glossary word to whether its dialog has been seen; step 0 seeds it
        /// with false and step 5 sets entries to true.
        /// </summary>
        private Dictionary<string, bool> _processedGlossaryWords = new Dictionary<string, bool>();
        /// <summary>
        /// The entry clicked in step 4, held so step 5 can remove it from the worklist and name it
        /// in logs.
        /// </summary>
        private GlossaryWord _currentgwr;

        /// <summary>
        /// Resets the automation step to 0 and stamps _clicked with the current time, so even the
        /// first ProcessPage call waits 800 ms. SetFlow runs last because it reads the inherited
        /// DataSet.
        /// </summary>
        public Test_TimeToRead(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            _dateTime = datetime;
            _clicked = _dateTime.Now;
            SetFlow();
        }

        [State(1)]
        public new void State1()
        {
            // State 1 only hands base.State1 to EmptyAutomationState with the current state and
            // interaction; it never reaches ProcessPage.
            _automation.EmptyAutomationState(base.State1, StateManager.State, StateManager.Interaction);
        }

        [State(2)]
        public new void State2()
        {
            // Checked before anything else; when the automation asks to end, LetsGo runs and the
            // base step is skipped.
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                // Snapshot taken before the base step, so the switch acts on the interaction
                // current on entry even if base.State2 changes StateManager.Interaction.
                _currentInteraction = StateManager.Interaction;
                // The inner try logs a failure in activity code as an activity error and still
                // lets the switch run; the outer catch records failures in the automation code
                // itself.
                try { base.State2(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                // In state 2, interaction 0 checks the flow, 6 rewinds ProcessPage to step 0, and
                // 7 drives the page steps.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 6:
                        _automation.State = 0;
                        break;
                    case 7:
                        ProcessPage();
                        break;
                }
            }
            catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        [State(3)]
        public new void State3()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State3(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                // In state 3, interaction 5 rewinds ProcessPage to step 0 and interaction 6 drives
                // it.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
                        _automation.State = 0;
                        break;
                    case 6:
                        ProcessPage();
                        break;
                }
            }
            catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        [State(4)]
        public new void State4()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State4(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                // State 4 mirrors state 3: interaction 5 rewinds to step 0 and interaction 6
                // drives ProcessPage.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
                        _automation.State = 0;
                        break;
                    case 6:
                        ProcessPage();
                        break;
                }
            }
            catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        [State(5)]
        public new void State5()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State5(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                // In state 5, interaction 8 jumps to step 3 (screenshot and glossary scan), and
                // interactions 9 and 10 drive ProcessPage.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 8:
                        _automation.State = 3;
                        break;
                    case 9:
                    case 10:
                        ProcessPage();
                        break;
                }
            }
            catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        [State(8)]
        public new void State8()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State8(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                // In state 8, interaction 4 is matched but does nothing, so only interaction 5
                // drives ProcessPage.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 4:
                        break;
                    case 5:
                        ProcessPage();
                        break;
                }
            }
            catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        [State(9)]
        public new void State9()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State9(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                // In state 9, interaction 5 jumps to step 10, which checks for glossary words that
                // were never clicked.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 5:
                        _automation.State = 10;
                        break;
                    case 6:
                        ProcessPage();
                        break;
                }
            }
            catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        [State(10)]
        public new void State10()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State10(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                // In state 10, interaction 2 jumps to step 3 and interaction 3 drives ProcessPage.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        _automation.State = 3;
                        break;
                    case 3:
                        ProcessPage();
                        break;
                }
            }
            catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        [State(11)]
        public new void State11()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State11(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                // State 11 mirrors state 10: interaction 2 jumps to step 3 and interaction 3
                // drives ProcessPage.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 2:
                        _automation.State = 3;
                        break;
                    case 3:
                        ProcessPage();
                        break;
                }
            }
            catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        [State(12)]
        public new void State12()
        {
            if (_automation.CheckToEndActivity()) { LetsGo(); return; }
            try
            {
                _currentInteraction = StateManager.Interaction;
                try { base.State12(); }
                catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }
                // In state 12, interactions 1 and 2 both drive ProcessPage, with no step reset, so
                // the final steps can run to completion.
                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case 1:
                    case 2:
                        ProcessPage();
                        break;
                }
            }
            catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
        }

        #region Process State

        /// <summary>
        /// A value type, so List.Contains and Remove in step 5 match an entry by equal Word and
        /// Rect; Remove deletes the first equal entry.
        /// </summary>
        public struct GlossaryWord
        {
            public string Word;
            public Rect Rect;
        }


        /// <summary>
        /// Callback for a finished screenshot. The baseline name is the text after the last dot of
        /// ToString() plus _imageName. For example, if ToString() gives
        /// "SelvoVel.Test_TimeToRead.Test_TimeToRead" and _imageName is "TTR_2-3", the screen is
        /// "Test_TimeToReadTTR_2-3". The step is then changed through PreviousState and an
        /// increment; until this runs, ProcessPage waits at -1.
        /// </summary>
        private void ScreenshotDone(byte[] image)
        {
            if (_automation.Verbose) _logger.Info("Screenshot Done", false);
            var split = Regex.Split(ToString(), @"\.");
            List<string> screens;
            screens = new List<string>() { split[split.Length - 1] + _imageName };
            _automation.CompareImage(image, screens, "TimeToRead", DataSet, ImageCompareDone, 15, 0.5f);
            _automation.PreviousState();
            _automation.State++;
        }

        private void ImageCompareDone(string result)
        {
            if (_automation.Verbose) _logger.Info("Compare Image Done: " + result, false);

            // Matched in lower case, so the result's letter case does not matter. Only "fail" and
            // unrecognised strings clear _passed; disabled compares and a missing server still
            // leave the verdict as it was.
            switch (result.ToLower())
            {
                case "pass": _logger.Info("Image compare passed for (" + _imageBeingCompared + ")!", false); break;
                case "fail": _logger.Error("Image compare failed for (" + _imageBeingCompared + ")!"); _passed = false; break;
                case "pass - new image saved": _logger.Warning("New baseline image saved."); break;
                case "disabled":
                case "screenshots disabled": _logger.Info("Image compare disabled.", false); break;
                case "not connected to automation server": _logger.Info("Not Connected to Automation Server.", false); break;
                default: _logger.Error("Unknown result returned from ImageCompare: " + result); _passed = false; break;
            }
        }

        /// <summary>
        /// Each call performs at most one step of _automation.State. Negative steps release any
        /// held mouse button and usually turn -n into n+1. So an action at step n that negates the
        /// step makes the following call continue at n+1.
        /// </summary>
        private void ProcessPage()
        {
            // Pacing applies only to non-negative steps. If the last click was 500 ms ago the call
            // returns at once; at 900 ms it proceeds. Negative steps run immediately so the mouse
            // is released without delay.
            if (_automation.State >= 0 && (_dateTime.Now - _clicked).TotalMilliseconds < 800) { return; }
            switch (_automation.State)
            {
                // Step -4 follows a word click. It releases with true, where the other release
                // cases pass false, and moves to step 5 to inspect the glossary dialog.
                case -4:
                    if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton(0, true);
                    _automation.State *= -1;
                    _automation.State++;
                    break;
                // Step -5 follows closing the dialog and returns to step 4, so the word loop
                // repeats until ProcessWordsList is empty.
                case -5:
                    if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton(0, false);
                    _automation.State = 4;
                    break;
                case -8:
                case -7:
                case -6:
                // Wrap-ups after page turns: -2 leads to 3, -6 to 7, -7 to 8 and -8 to 9.
                case -2:
                    if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton(0, false);
                    _automation.State *= -1;
                    _automation.State++;
                    break;
                case 0:
                    // Seeds every glossary word as not yet clicked, keyed in lower case; a word
                    // listed twice in different cases keeps a single key.
                    foreach (var glossaryWord in Data.GetGlossaryWords())
                    {
                        if (!_processedGlossaryWords.ContainsKey(glossaryWord.ToLower()))
                            _processedGlossaryWords.Add(glossaryWord.ToLower(), false);
                    }
                    _automation.State++;
                    break;
                case 1:
                    // With _page 0 this yields "TTR_0-1".
                    _imageName = string.Format("TTR_{0}-{1}", _page, _page + 1);
                    _imageBeingCompared = _imageName;
                    _automation.State = -1; //Stop interactions until screenshot is done
                    // If attaching the screenshot throws, the step returns to 1, so the next call
                    // tries the screenshot again.
                    try { _automation.TakeScreenshot(ScreenshotDone, new UnityEngine.Rect(0, (float)60, 800, 495)); }
                    catch (Exception ex) { _logger.Warning(string.Format("Exception Attaching Screenshot code to camera.  Message: {0}", ex.Message)); _automation.State = 1; }
                    break;
                case 2:
                    // Turns forward with the right corner curl. _page grows by 2, so step 3 names
                    // the next spread, for example TTR_2-3.
                    _clicked = _dateTime.Now;
                    _automation.Controller.ClickOnSprite(Book.PageGraphics.RightCornerCurl,true);
                    _page += 2;
                    _automation.State *= -1;
                    break;
                case 3:
                    _imageName = string.Format("TTR_{0}-{1}", _page, _page + 1);
                    _imageBeingCompared = _imageName;
                    _automation.State = -1;
                    // The screenshot is requested first. The glossary scan below then runs in the
                    // same call while the step stays at -1 until ScreenshotDone moves it.
                    _automation.TakeScreenshot(ScreenshotDone, new UnityEngine.Rect(0, 60, 800, 495));
                    GlossaryWords = Data.GetGlossaryWords();

                    // Collect glossary words to process.
                    ProcessWordsList.Clear();
                    // Pages are numbered from 1 in Book.Pages order, and every page counts whether
                    // or not it has text. With _page 2, only pages numbered 2 and 3 contribute;
                    // with _page 0, only page 1 can match.
                    var pagenumber = 1;
                    foreach (PassagePage page in Book.Pages)
                    {
                        if (page.HasText && GlossaryWords.Count > 0)
                        {
                            foreach (var glossaryWord in GlossaryWords)
                            {
                                string wordText = glossaryWord;
                                Rect[] rect;
                                // Looks up occurrences 1 to 5 of each word on the page. An empty
                                // result or a zero first rectangle counts as not found, and only
                                // the first rectangle of each occurrence is kept.
                                for (var instance = 1; instance < 6; instance++)
                                {
                                    rect = page.GetWordRects(wordText, instance);
                                    if (rect.Length > 0 && rect[0] != new Rect(0, 0, 0, 0))
                                    {
                                        if (_automation.Verbose) _logger.Info(string.Format("Instance: {2} Length: {0} Rect: {1} Word: {3}", rect.Length, rect[0], instance, wordText), false);
                                        // Each matching occurrence adds its own entry, so a word
                                        // appearing three times on the spread is clicked up to
                                        // three times.
                                        if (_page == pagenumber || _page + 1 == pagenumber)
                                        {
                                            var gwr = new GlossaryWord();
                                            gwr.Word = wordText;
                                            gwr.Rect = rect[0];
                                            _logger.Info(string.Format("Found Glossary Word: Page {2}, Word {0}, rect {1}", wordText, rect[0], pagenumber), false);
                                            ProcessWordsList.Add(gwr);
                                        }
                                    }
                                }

                            }
                        }
                        pagenumber++;
                    }
                    break;
                case 4:
                    if (ProcessWordsList.Count > 0)
                    {
                        // The last entry is clicked first; it is removed only in step 5, after the
                        // dialog check.
                        _currentgwr = ProcessWordsList[ProcessWordsList.Count - 1];
                        ClickOnWord(_currentgwr);
                        // Becomes -4, so the next call releases the mouse and goes to step 5.
                        _automation.State *= -1;
                    }
                    else
                    {
                        if (_automation.Verbose) _logger.Info("Done Processing words.. moving on.", false);
                        // With no hits left, step 6 turns back with the left corner curl.
                        _automation.State = 6;
                    }
                    break;
                case 5:
                    // Removal happens whether or not the dialog opened, so a click that opens
                    // nothing moves on to the next hit instead of repeating the same one.
                    if (ProcessWordsList.Contains(_currentgwr)) ProcessWordsList.Remove(_currentgwr);
                    if (!Book.Glossary.IsOpen)  //something went wrong - try again.
                    {
                        _automation.State = 4;
                        _logger.Info(string.Format("Glossary dialog did NOT open.  Try next instance of {0}", _currentgwr.Word), false);
                        break;
                    }
                    var word = string.Empty;
                    try
                    {
                        // word keeps the dialog text for logging, while text becomes the key that
                        // gets marked.
                        var text = word = Book.Glossary.WordText.GetText().ToLower();
                        if (!_processedGlossaryWords.ContainsKey(word))
                        {
                            // When the dialog text is not a key, each key is tested for containing
                            // it, or it minus a trailing "y", and the last match wins. For
                            // "colony", "colon" is also tried, so a key "colonies" is chosen. If
                            // nothing matches, the dialog text itself is added as a new key marked
                            // true.
                            foreach (var pgw in _processedGlossaryWords)
                            {
                                var modified = word;
                                if (modified.EndsWith("y")) { modified = modified.Substring(0, modified.Length - 1); }
                                if (pgw.Key.Contains(word) || pgw.Key.Contains(modified))
                                {
                                    text = pgw.Key;
                                }
                            }
                        }
                        _processedGlossaryWords[text] = true;
                        if (_automation.Verbose) _logger.Info(string.Format("Glossary Word [{0}] processed", word), false);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(string.Format("Exception: [{0}] {1}", word, e.Message));
                    }
                    // Reads the dialog text again outside the try, so this line is logged even
                    // when marking failed.
                    _logger.Info(string.Format("Glossary Word {0} processed", Book.Glossary.WordText.GetText()), false);
                    _clicked = _dateTime.Now;
                    // Closes the dialog; the step becomes -5, so the next call releases the mouse
                    // and returns to step 4.
                    _automation.Controller.ClickOnSprite(Book.Glossary.GlossaryGraphics.CloseGlossary, true);
                    _automation.State *= -1;
                    break;
                case 6:
                    // Step 6 turns back with the left curl and step 7 turns forward with the right
                    // curl, neither changing _page. Step 8 turns forward again and adds 2 to
                    // _page.
                    _clicked = _dateTime.Now;
                    _automation.Controller.ClickOnSprite(Book.PageGraphics.LeftCornerCurl,true);
                    _automation.State *= -1;
                    break;
                case 7:
                    _clicked = _dateTime.Now;
                    _automation.Controller.ClickOnSprite(Book.PageGraphics.RightCornerCurl,true);
                    _automation.State *= -1;
                    break;
                case 8:
                    _clicked = _dateTime.Now;
                    _automation.Controller.ClickOnSprite(Book.PageGraphics.RightCornerCurl,true);
                    _automation.State *= -1;
                    _page += 2;
                    break;
                case 10:
                    // Any key still false never had its dialog seen, which fails the run and is
                    // named in the error log.
                    foreach (KeyValuePair<string, bool> entry in _processedGlossaryWords)
                    {
                        if (!entry.Value)
                        {
                            _logger.Error(string.Format("Glossary Word never clicked on: {0}", entry.Key));
                            _passed = false;
                        }
                    }
                    _automation.State++;
                    break;
                // VerifyFlowAtEnd receives the accumulated verdict, and its return value replaces
                // it before posting.
                case 11: _passed = _automation.VerifyFlowAtEnd(_passed);
                    _logger.Info("Final result: " + _passed + " Dataset: " + DataSet, false);
                    _automation.PostFinalResult(_passed);
                    _automation.State++;
                    break;
                case 12:
                    // Step 12 does not change the step, so every later call repeats
                    // AutomationLetsGo.
                    _automation.AutomationLetsGo(this);
                    break;
                // The screenshot is still pending, so wait for ScreenshotDone to move the state.
                case -1:
                    break;
                // Any state without a case here, such as -3, 9 or one past 12, turns
                // automation off. ProcessPage is therefore only meaningful while _automation.State
                // holds one of the listed values.
                default:
                    _automation.Controller.DisableAutomation();
                    break;
            }
        }

        public void ClickOnWord(GlossaryWord glossaryRect)
        {
            // Clicks the centre of the word's rectangle: top-left (100, 200), width 40 and height
            // 20 give (120, 210). It stamps _clicked, so the 800 ms pacing counts from this click.
            var point = new Point(glossaryRect.Rect.TopLeft.X + glossaryRect.Rect.Width / 2, glossaryRect.Rect.TopLeft.Y + glossaryRect.Rect.Height / 2);
            _logger.Info(string.Format("Clicking on word: {0} at {1}", glossaryRect.Word, point), false);
            _clicked = _dateTime.Now;
            _automation.Controller.ClickOnPoint(point);
        }

        #endregion Process State

        #region Set Flow

        /// <summary>
        /// Registers keys of the form "state.0" for the DataSet's range, all starting false,
        /// matching the state and interaction 0 that the handlers pass to VerifyFlow. The ranges
        /// are disjoint, so at most one block runs. A DataSet outside all ranges, such as 6 or
        /// 1000, registers nothing.
        /// </summary>
        private void SetFlow()
        {
            // Datasets 1 and 2 expect states 1, 2, 5, 8, 9 and 12, leaving out 10 and 11.
            if (DataSet == 1 || DataSet == 2)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 8), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
            }
            // Datasets 3 to 5 add states 10 and 11 to the same list.
            if (DataSet >= 3 && DataSet <= 5)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 2), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 8), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                _automation.Flow.Add(string.Format("{0}.0", 10), false);
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
            }
            // Range 1001–1025 puts state 3 in the second slot, while 2001–2025 and 3001–3025 use
            // state 4. All three then share states 5, 8, 9, 10, 11 and 12.
            if (DataSet >= 1001 && DataSet <= 1025)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 8), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                _automation.Flow.Add(string.Format("{0}.0", 10), false);
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
            }
            if (DataSet >= 2001 && DataSet <= 2025)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 8), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                _automation.Flow.Add(string.Format("{0}.0", 10), false);
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
            }
            if (DataSet >= 3001 && DataSet <= 3025)
            {
                _automation.Flow.Add(string.Format("{0}.0", 1), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.0", 8), false);
                _automation.Flow.Add(string.Format("{0}.0", 9), false);
                _automation.Flow.Add(string.Format("{0}.0", 10), false);
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
            }
        }

        #endregion Set Flow
    }
}
