/*
 * Drives the find-a-word decodable book activity automatically by overriding each state handler of
 * the base activity and clicking words on the page. The constructor registers the state keys the
 * run is expected to pass through, picking them by dataset and test mode. Most state handlers
 * follow one pattern: stop if the activity should end, run the base state, then act on the
 * interaction number by verifying the flow, advancing the instruction set or clicking a word. The
 * fields _cameFromState, _previousPageNum and _currentInstrucitonSet carry progress between
 * states. LetsGoFTW checks the whole flow and posts the pass or fail result once.
 */
namespace SelvoVel.Test_DecodableBooks__FindAWord
{
    using SelvoVel.DecodableBooks;
    using Lanvania.Automation;
    using QuaviTix;
    using QuaviTix.DynamicDataPOCOs;
    using QuaviTix.Extensions;
    using static QuaviTix.Punctuation;
    using ValneRex.Attributes;
    using ValneRex.Components;
    using ValneRex.Factory;
    using ValneRex.Framework;
    using ValneRex.Manager;
    using ValneRex.Primitives;
    using ValneRex.Sprites;
    using System;

    /// <summary>
    /// The class runs as an activity test under both TestModes.Run and
    /// TestModes.RunAlsoWithNoListenAvailable; the constructor and SetCorrectIncorrect branch on
    /// which mode is active.
    /// </summary>
    [AutomationModeAttribute(TestModes.RunAlsoWithNoListenAvailable,true),
     AutomationActivityTest,
     AutomationModeAttribute(TestModes.Run,true)]

    public class Test_DecodableBooks__FindAWord : DecodableBooks
    {
        /// <summary>
        /// Shared harness object that holds the expected flow, the mouse controller, the
        /// end-of-test flag and the result posting.
        /// </summary>
        private readonly IAutomation _automation;
        private readonly ILogger _logger;

        /// <summary>
        /// Holds the last state that recorded itself at interaction 0; ClickedCorrectWordFTW reads
        /// it to check that the correct-word state followed the second incorrect state.
        /// </summary>
        private int _cameFromState;

        /// <summary>
        ///     Indicates end of test. Kill running threads
        /// </summary>
        private bool _letsGo {
            // The flag lives on the automation object rather than in this class, so setting it
            // here, as the constructor does for some datasets, changes what the harness sees.
            get { return _automation.EndTest; }

            set { _automation.EndTest = value; }
        }

        /// <summary>
        /// Overrides the base setting so that test runs always report printing as enabled.
        /// </summary>
        public override bool IsPrintingEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Set to -1 until the first state runs. Each handler copies StateManager.Interaction here
        /// before calling the base state, so its switch acts on the interaction the state was
        /// entered with.
        /// </summary>
        private int _currentInteraction = -1;

        /// <summary>
        /// Starts true and is cleared when a state is entered from the wrong predecessor; LetsGoFTW
        /// passes it through VerifyFlowAtEnd before posting.
        /// </summary>
        private bool _passed = true;

        /// <summary>
        /// LetsGoFTW handles both interaction 3 and 4, so this flag keeps the final result from
        /// being posted twice.
        /// </summary>
        private bool _posted = false;

        // foundation Part 1 specific for testing glossary, used to be in FTWAutomationGlossaryClose
        private bool glossaryDone = false;

        private bool mouseReleased = true;
        
        /// <summary>
        /// Chooses which distractor to click when a decodable book needs a wrong answer.
        /// </summary>
        private readonly Random _rand = new Random();

        // Holds index of current highlighted word. Used to select words to highlight.
        // Differs from button index.
        private int _currentInstrucitonSet = 0;
        /// <summary>
        /// Page number stored when the correct-word state is reached; the prompt states compare it
        /// with the current page to decide whether to move to the next instruction set.
        /// </summary>
        private int _previousPageNum = 0;
        /// <summary>
        /// Makes sure the glossary event handlers are attached only on the first readable incorrect
        /// state, so they are not added again and do not fire more than once.
        /// </summary>
        private bool _firstTimeIncorrectInReadable = true;

        public Test_DecodableBooks__FindAWord(
            ActivityDependencies dependencies,
            IAutomation auto,
            IDateTime dateTime,
            IPreviousActivityData previousActivityData,
            IBookFactory bookFactory)
            : base(dependencies, dateTime, previousActivityData, bookFactory)
        {
            // SetupAutomation is called before any flow entries are added, so the harness is bound
            // to this activity first.
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            
            // for debugging
            _logger.Info(
                $"             @@@@@@@@@@@@@@@  TestMode = ({_automation.TestMode})  @@@@@@@@@@@@@@");

            // Each key has the form "state.0", which matches the state and interaction 0 that the
            // handlers pass to VerifyFlow. Every run expects these six states.
            _automation.Flow.Add($"{DB_STATE_INIT}.0", false);
            _automation.Flow.Add($"{FTW_STATE_INTRO}.0", false);
            _automation.Flow.Add($"{FTW_STATE_GO_TO_NEXT_PAGE}.0", false);
            _automation.Flow.Add($"{FTW_STATE_CORRECT}.0", false);
            _automation.Flow.Add($"{FTW_STATE_LETS_GO}.0", false);
            _automation.Flow.Add($"{FTW_STATE_PRINT}.0", false);
            
            // These were copied from there respective PromptForWords
            if (DataSet <= 62)
            {
                // Datasets 62 and below use the decodable prompt. Only the no-listen mode
                // deliberately clicks wrong words, so only that mode expects the incorrect states.
                if (_automation.TestMode == TestModes.RunAlsoWithNoListenAvailable)
                {
                    _automation.Flow.Add($"{DECODABLE_FTW_STATE_INCORRECT}.0", false);
                    _automation.Flow.Add($"{FTW_STATE_INCORRECT2}.0", false);
                }
                _automation.Flow.Add($"{DECODABLE_FTW_STATE_PROMPT}.0", false);
            }
            else
            {
                // Datasets above 62 use the readable prompt; in no-listen mode they also expect
                // the readable incorrect and incorrect-finish states in addition to the second
                // incorrect state.
                if (_automation.TestMode == TestModes.RunAlsoWithNoListenAvailable)
                {
                    _automation.Flow.Add($"{FTW_STATE_INCORRECT2}.0", false);
                    _automation.Flow.Add($"{READABLE_FTW_STATE_INCORRECT}.0", false);
                    _automation.Flow.Add($"{READABLE_FTW_STATE_INCORRECT_FINISH}.0", false);
                }
                _automation.Flow.Add($"{READABLE_FTW_STATE_PROMPT}.0", false);
            }

            // For datasets 3001 and 3003 the end-of-test flag is raised while the test is being
            // constructed.
            if (DataSet == 3001 || DataSet == 3003) _letsGo = true;
        }

        [StateAttribute(DB_STATE_INIT)]
        public void State1()
        {
            // The base init state runs through EmptyAutomationState, with no word clicking added.
            _automation.EmptyAutomationState(base.InitializationState, StateManager.State,
                                             StateManager.Interaction);
        }

        [StateAttribute(FTW_STATE_INTRO)]
        public void IntroFTW()
        {
            _automation.EmptyAutomationState(base.IntroFTW, StateManager.State,
                                             StateManager.Interaction);
        }

        [StateAttribute(FTW_STATE_GO_TO_NEXT_PAGE)]
        public void FTWGoToNextPage()
        {
            _automation.EmptyAutomationState(base.FTWGoToNextPage, StateManager.State,
                                             StateManager.Interaction);
        }

        [StateAttribute(DECODABLE_FTW_STATE_PROMPT)]
        public void PromptForWordDecodableFTW()
        {
            // Every click-driving handler checks first whether the activity should end, and calls
            // LetsGo and skips the base state if it should.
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
                    // Errors from the base activity are logged as activity errors and caught here,
                    // so the switch below still runs. The outer catch records automation errors
                    // separately.
                    base.PromptForWordDecodableFTW();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                
                switch (_currentInteraction)
                {
                    case 0:
                        // Interaction 0 is the state's entry, so the "state.0" key registered in
                        // the constructor is checked here.
                        _automation.VerifyFlow(StateManager.State,
                                               _currentInteraction);
                        break;

                    case 3:
                        // A new prompt on the same page means the next instruction set is needed.
                        // For example, if the correct word was found on page 2 and the prompt
                        // returns on page 2, the index goes from 0 to 1. If the prompt opens on
                        // page 3, the index resets to 0.
                        if (_previousPageNum == Book.CurrentPage) _currentInstrucitonSet++;
                        else _currentInstrucitonSet = 0;
                        break;

                    case 4:
                        // In Run mode this clicks the target word. In no-listen mode it clicks a
                        // wrong word to drive the activity into its incorrect states.
                        FindWordToClick(SetCorrectIncorrect());
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }
        
        [StateAttribute(READABLE_FTW_STATE_PROMPT)]
        public void PromptForWordReadableFTW()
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
                    base.PromptForWordReadableFTW();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                // The readable prompt uses the same steps one interaction later than the decodable
                // prompt: the instruction set is updated at 4 and the click happens at 5.
                switch (_currentInteraction)
                {
                    case 0:
                        // Recorded so that ClickedCorrectWordFTW can see which state came before
                        // it.
                        _cameFromState = READABLE_FTW_STATE_PROMPT;
                        _automation.VerifyFlow(StateManager.State,
                                               _currentInteraction);
                        
                        break;

                    case 4:
                        if (_previousPageNum == Book.CurrentPage) _currentInstrucitonSet++;
                        else _currentInstrucitonSet = 0;
                        break;

                    case 5:
                        FindWordToClick(SetCorrectIncorrect());
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(FTW_STATE_CORRECT)]
        public void ClickedCorrectWordFTW()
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
                    base.ClickedCorrectWordFTW();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,_currentInteraction);
                        // Stored for the next prompt state, which compares it with the current
                        // page to decide whether to advance or reset the instruction set index.
                        _previousPageNum = Book.CurrentPage;

                        // In no-listen mode the only planned route to a correct answer is through
                        // the second incorrect state. Any other predecessor marks the run as
                        // failed, but the test keeps going.
                        if (_automation.TestMode == TestModes.RunAlsoWithNoListenAvailable &&
                            _cameFromState != FTW_STATE_INCORRECT2)
                        {
                            _logger.Error("Should be coming from incorrect state two, instead came from" +
                                          _cameFromState);
                            _passed = false;
                        }
                        // Overwritten after the check, so the next state sees this state as its
                        // predecessor.
                        _cameFromState = FTW_STATE_CORRECT;
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }
        
        [StateAttribute(DECODABLE_FTW_STATE_INCORRECT)]
        public void ClickedIncorrectWordDecodableFTW()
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
                    base.ClickedIncorrectWordDecodableFTW();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _cameFromState = DECODABLE_FTW_STATE_INCORRECT;
                        _automation.VerifyFlow(StateManager.State,
                                               _currentInteraction);
                        break;

                    // Once the feedback for a wrong decodable answer has played, another word is
                    // clicked. In no-listen mode this is again a wrong word, which leads to the
                    // second incorrect state.
                    case 12:
                        FindWordToClick(SetCorrectIncorrect());
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(FTW_STATE_PRINT)]
        public void PrintoutFTW()
        {
            // The printout state needs no clicks, so it only wraps the base state.
            _automation.EmptyAutomationState(base.PrintoutFTW, StateManager.State,
                                             StateManager.Interaction);
        }

        [StateAttribute(READABLE_FTW_STATE_INCORRECT)]
        public void ClickedIncorrectWordReadableFTW()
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
                    base.ClickedIncorrectWordReadableFTW();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _cameFromState = READABLE_FTW_STATE_INCORRECT;
                        _automation.VerifyFlow(StateManager.State,
                                               _currentInteraction);

                        // The handlers stay attached after this, so they keep closing the glossary
                        // on later visits without being added again.
                        if (_firstTimeIncorrectInReadable)
                        {
                            _firstTimeIncorrectInReadable = false;
                            // Wrong answers in readable books can leave the glossary open. These
                            // handlers click its close button when the reading stops and release
                            // the mouse when that press begins.
                            Book.GlossaryComponent.ReadingStopped +=
                                FTWAutomationGlossaryComponentOnReadingStopped;

                            Book.GlossaryComponent.CloseButton.PressBegan +=
                                FTWAutomationGlossaryCloseButtonOnPressBegan;
                        }

                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(READABLE_FTW_STATE_INCORRECT_FINISH)]
        public void ClickedIncorrectWordReadableFTWFinish()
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
                    base.ClickedIncorrectWordReadableFTWFinish();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                               _currentInteraction);
                        break;

                    case 2:
                        // After a wrong readable answer has finished, the next word is clicked,
                        // chosen by the test mode.
                        FindWordToClick(SetCorrectIncorrect());
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(FTW_STATE_INCORRECT2)]
        public void ClickedSecondIncorrectWordFTW()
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
                    base.ClickedSecondIncorrectWordFTW();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _cameFromState = FTW_STATE_INCORRECT2;
                        _automation.VerifyFlow(StateManager.State,
                                               _currentInteraction);
                        break;

                    case 7:
                        // The second wrong answer is always followed by a click on the target
                        // word, so the correct state comes next, as ClickedCorrectWordFTW expects.
                        FindWordToClick(true);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        [StateAttribute(FTW_STATE_LETS_GO)]
        public void LetsGoFTW()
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
                    base.LetsGoFTW();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e,
                                                 StateManager.State,
                                                 StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        _automation.VerifyFlow(StateManager.State,
                                               _currentInteraction);
                        break;

                    case 3:
                    case 4:
                        if (!_posted)
                        {
                            // The flow check is done once at the end and combined with the
                            // predecessor check already stored in _passed.
                            _passed = _automation.VerifyFlowAtEnd(_passed);

                            _logger.Info("Final result: " + _passed + " TestMode: " +
                                         _automation.TestMode.ToString() +
                                         " Dataset: " + DataSet, false);

                            _posted = true;
                            _automation.PostFinalResult(_passed);
                        }

                        // Runs on each entry to interaction 3 or 4, even after the result has been
                        // posted.
                        _automation.AutomationLetsGo(this);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State,
                                               StateManager.Interaction);
            }
        }

        /// <summary>
        /// Reward screen state, registered under the number -9999. At interaction 53 it hands
        /// control to AutomationLetsGo.
        /// </summary>
        [State(-9999)]
        public void RewardScreenState()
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
                    base.RewardScreenState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                
                switch (_currentInteraction)
                {
                    case 53:
                        _automation.AutomationLetsGo(this);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
         
        }

        /// <summary>
        ///     Finds next instruction word, and clicks it.
        /// </summary>
        private void FindWordToClick(bool correct)
        {
            string word = null;
            int wordOccurance = 0;
            int randomWord;
            FindWordInstructionData instructions;

            // If a click is still being processed, the mouse button is released and no word is
            // clicked on this call.
            if (!_automation.Controller.IsProcessingClick)
            {
                

                // Get instructions for the current set, go to next set next time. 
                instructions =
                    Book.GetFindWordInstructionData(Book.CurrentPage)[_currentInstrucitonSet];


                // The target word and its occurrence number come from the current instruction set
                // for the current page.
                if (correct)
                {
                    word = instructions.Target.Word;
                    wordOccurance = instructions.Target.Instance;
                }
                else if(BookHelpers.GetDecodableBookType(Book.Number) == BookType.Decodable)
                {
                    // Random.Next excludes its upper bound, so this picks an index from 1 to
                    // Count-1, skipping index 0. For example, Count 4 gives index 1, 2 or 3.
                    randomWord = _rand.Next(1, instructions.Distractors.Count);//Exclude the main answer
                    word = instructions.Distractors[randomWord].Word;
                    wordOccurance = instructions.Distractors[randomWord].Instance;
                }
                else
                {
                    // Readable books take the first selectable word on the page that does not
                    // match the target, ignoring case.
                    foreach (var boldword in Book.Pages[Book.CurrentPage].SelectableWords)
                    {
                        if (string.Equals(boldword.Word, instructions.Target.Word, StringComparison.CurrentCultureIgnoreCase))
                        {
                            continue;
                        }
                        else
                        {
                            word = boldword.Word;
                            wordOccurance = boldword.Occurrence;
                            var wholetext = Book.Pages[Book.CurrentPage].TextBoxes[1].GetText().GetText();
                            // When the target is a punctuation mark, a candidate is skipped if the
                            // character before its occurrence, or the character right after the
                            // occurrence's first character, is that mark. For example, in "so a,
                            // b" the word "a" is followed by ",", so it is skipped when the target
                            // is ",". If every candidate is skipped, the last one assigned is
                            // still clicked.
                            if (ExtendedPunctuationMarks.Contains(instructions.Target.Word))
                            {
                                var index = wholetext.NthIndexOf(word, wordOccurance);
                                if (index > 0 && index < wholetext.Length-1 &&
                                    (wholetext[index-1]==instructions.Target.Word[0] || wholetext[index+1] == instructions.Target.Word[0]) )
                                {
                                    continue;
                                }
                            }
                            break;
                        }
                    }
                }

                // The click happens once, after the word and its occurrence have been chosen by
                // the correct, decodable-distractor or readable branch.
                ClickWord(word, wordOccurance);
            }
            else
            {
                _automation.Controller.ReleaseMouseButton(0, true);
            }
        }

        private void ClickWord(string word, int wordOccurance)
        {
            int rectIndex;
            double x, y;
            // An apostrophe is located from its character position in the text rather than from
            // word rectangles.
            if (word == "'")
            {
                var loc = GetApostropheLocation();
                x = loc.X;
                y = loc.Y;
            }
            else
            {
                // One word occurrence can return several rectangles. Clicking the center of the
                // widest one gives the largest hit area.
                Rect[] decWordRects =
                    Book.Pages[Book.CurrentPage].GetWordRects(word, wordOccurance);
                rectIndex = GetWidestRect(decWordRects);
                x = decWordRects[rectIndex].Center.X;
                y = decWordRects[rectIndex].Center.Y;
            }
            var clickPoint = new Point(x, y);
            _automation.Controller.ClickOnPoint(clickPoint);
            
        }

        private Point GetApostropheLocation()
        {
            var text = Book.Pages[Book.CurrentPage].TextBoxes[1].GetText();
            // Finds the first apostrophe in the page's second text box. Its text-relative position
            // is converted to a screen point by adding the sprite's screen location and a
            // one-pixel offset.
            var clicked = text.GetText().NthIndexOf("'", 1);
            var clickLocation = text.ConvertPositionToLocation(clicked);
            return clickLocation + ((ISprite)text).ScreenLocation + new Point(1, 1);
        }

        private int GetWidestRect(Rect[] rects)
        {
            // Keeps the first rectangle that is strictly wider than all those before it, so of two
            // equally wide rectangles the earlier one wins. The result is -1 if the array is empty
            // or no rectangle has a positive width.
            int rectIndex = -1;
            double width = 0;
            for (int i = 0; i < rects.Length; i++)
            {
                if (rects[i].Width > width)
                {
                    rectIndex = i;
                    width = rects[rectIndex].Width;
                }
            }
            return rectIndex;
        }

        private bool SetCorrectIncorrect()
        {
            // True only in Run mode, where the test answers correctly. In every other mode wrong
            // words are clicked.
            return (_automation.TestMode == TestModes.Run);
        }

        

        // Specific for when you click the wrong word and come back, you get stuck in the glossary
        private void FTWAutomationGlossaryComponentOnReadingStopped(object sender, AudioEventArgs e)
        {
            // Fires once the glossary's audio finishes and clicks the close button, so the
            // activity can leave the glossary.
            _automation.Controller.ClickOnSprite(Book.GlossaryComponent.CloseButton, true);
        }

        private void FTWAutomationGlossaryCloseButtonOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // Releases mouse button 0 as soon as the close button reports that its press began.
            _automation.Controller.ReleaseMouseButton(0, true);
        }
    }
}
