/*
 * Drives the WordMaze activity with scripted input for automated testing. The class inherits the
 * activity, and each [State]-marked method runs the matching base state method, then acts on the
 * current StateManager.Interaction number. At interaction 0 a state reports itself with VerifyFlow
 * against the flow list the constructor builds for the test mode. At a set later interaction it
 * picks a word and calls a helper that presses the word's centre and stores a target in EndPoint;
 * at the interactions after that it walks the pointer from StartPoint toward EndPoint and releases
 * a held button. StartPoint, EndPoint, the answer indices and the counters failedPassThroughCount
 * and RandomAnswer are fields shared by all states, so the order of wrong and right answers
 * carries from one call to the next.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.WordMaze;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_WordMaze
{
    /// <summary>
    /// Marks the class for the automation framework in Pass, Fail and Random modes; the constructor
    /// and the state methods also branch on a Validate mode.
    /// </summary>
    [AutomationModeAttribute(TestModes.Pass)]
    [AutomationModeAttribute(TestModes.Fail)]
    [AutomationModeAttribute(TestModes.Random)]
    [AutomationActivityTestAttribute]
    public class Test_WordMaze : global::SelvoVel.WordMaze.WordMaze
    {
        /// <summary>
        /// The data set this test treats apart: none of this program's WordMaze data sets is the
        /// OpenWord set.
        /// </summary>
        private static class WordMazeDataSet
        {
            /// <summary>
            /// Compared against the inherited DataSet in the constructor: when DataSet equals this
            /// value, a Random run does not expect the DraggedIncorrect state.
            /// </summary>
            public const int OpenWord = -1;
        }

        /// <summary>
        /// The test mode this test names apart from TestModes.
        /// </summary>
        private static class AutomationModes
        {
            /// <summary>
            /// Used in the same comparisons as the TestModes values, so Validate runs take their
            /// own branches in the constructor, the state methods and the drag helpers.
            /// </summary>
            public const TestModes Validate = TestModes.Validate;
        }

        /// <summary>
        /// WordMaze's state numbers, by the names this test gives them.
        /// </summary>
        private static class VisualElementState
        {
            public const int DraggedCorrect = DraggedCorrectState;
            public const int DraggedIncorrect = DraggedIncorrectState;
            /// <summary>
            /// Entire holds the select-word state number, so the state method bound to it drives
            /// base.SelectWord.
            /// </summary>
            public const int Entire = SelectWordState;
            /// <summary>
            /// GameComplete holds the drag-word state number; State5 runs base.DragWord under it.
            /// </summary>
            public const int GameComplete = DragWordState;
            public const int Intro = IntroState;
            public const int RewardScreen = RewardScreenState;
            public const int SelectedCorrect = SelectedCorrectState;
            public const int SelectedIncorrect = SelectedIncorrectState;
        }

        #region Data Members
        /// <summary>
        /// Automation host passed to the constructor; the state methods read the test mode, the
        /// pointer controller and the flow checks through it.
        /// </summary>
        private readonly global::Lanvania.Automation.IAutomation _automation;
        /// <summary>
        /// Where the next press starts: the helpers set it to a word's centre, and the walk steps
        /// pass it by ref, so WalkToPoint can update it between calls.
        /// </summary>
        private global::QuaviTix.Point StartPoint;
        /// <summary>
        /// Target of the current drag: the centre of the question mazel for the maze helpers, or a
        /// point over hotspot 0 of the paragraph for the sentence helpers.
        /// </summary>
        private global::QuaviTix.Point EndPoint;
        private readonly global::ValneRex.Framework.ILogger _logger;
        /// <summary>
        /// Index into Test_words of a word whose IsCorrect is true; if more than one is true, the
        /// last one found wins because each loop keeps overwriting it.
        /// </summary>
        private int correctAnswerIndex;
        /// <summary>
        /// The first and second indices, in order, of words whose IsCorrect is false.
        /// </summary>
        private int distractor1;
        private int distractor2;
        /// <summary>
        /// Only its Count is read, as the bound for the loops over Test_words, so those loops look
        /// at the first three words.
        /// </summary>
        private List<string> wordList;

        /// <summary>
        /// Reads and writes the automation's EndTest flag directly and holds no state of its own.
        /// </summary>
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }
        /// <summary>
        /// Stays -1 until a state method first copies StateManager.Interaction into it.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Starts true and is replaced by VerifyFlowAtEnd's result when the reward state posts.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Stops the final result from being posted twice; once set, later interaction-2 visits of
        /// the reward state call AutomationLetsGo instead.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Step counter for the wrong-then-right answer order, shared by the maze and sentence
        /// helpers. It is 0 at the start, 1 or 2 after the first distractor, 3 after the second,
        /// and 5 after Random mode's distractor; each order returns to 0 once the correct word is
        /// pressed.
        /// </summary>
        private int failedPassThroughCount = 0;
        /// <summary>
        /// Cycle position for DragRandomToSentence: 0 presses the correct word, 1 the first
        /// distractor, 2 the second distractor.
        /// </summary>
        private int RandomAnswer = 0;

       
        #region Constructor

        /// <summary>
        /// Passes the activity dependencies to WordMaze, then registers this instance with the
        /// automation, resets its state to 0 and fills the expected-state list for the current test
        /// mode.
        /// </summary>
        public Test_WordMaze(ActivityDependencies dependencies, IAccelerometerController accelerometer, IAutomation auto, IDateTime datetime, IApplication application, IProgressDotsFactory progressDotsFactory, IAudioSyncHighlighterFactory highlighterFactory, IParagraphWithHotspotsFactory paragraphWithHotspotsFactory )
            : base(dependencies, accelerometer, application, progressDotsFactory, highlighterFactory, paragraphWithHotspotsFactory )
        {
            _logger = dependencies.Logger;
            _automation = auto;
            _automation.SetupAutomation(this, true);
            _automation.State = 0;

            // Each flow key is the state number followed by ".0" and starts false. The six added
            // here are expected in every mode, and each state method's interaction-0 step passes
            // VerifyFlow its own state and interaction.
            _automation.Flow.Add(string.Format("{0}.0", (int) VisualElementState.Intro), false);
            _automation.Flow.Add(string.Format("{0}.0", (int) VisualElementState.Entire), false);
            _automation.Flow.Add(string.Format("{0}.0", (int) VisualElementState.SelectedCorrect), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)VisualElementState.GameComplete), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)VisualElementState.DraggedCorrect), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)VisualElementState.RewardScreen), false);

            // Fail runs go through both wrong-answer states, so both are expected.
            if (_automation.TestMode == TestModes.Fail)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)VisualElementState.SelectedIncorrect), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)VisualElementState.DraggedIncorrect), false);
            }
            // Random mode always expects SelectedIncorrect, but expects DraggedIncorrect only when
            // DataSet is not OpenWord. For example, a Random run on data set -1 ends with seven
            // flow entries, and on any other set with eight.
            if (_automation.TestMode == TestModes.Random)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)VisualElementState.SelectedIncorrect), false);
            }

            if (DataSet != (int)WordMazeDataSet.OpenWord && _automation.TestMode == TestModes.Random)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)VisualElementState.DraggedIncorrect), false);
            }
            // Validate runs may answer wrongly at either step, so both wrong-answer states are
            // expected.
            if (_automation.TestMode == AutomationModes.Validate)
            {
                _automation.Flow.Add(string.Format("{0}.0", (int)VisualElementState.SelectedIncorrect), false);
                _automation.Flow.Add(string.Format("{0}.0", (int)VisualElementState.DraggedIncorrect), false);
            }
            // The word list is built once, from the question at Test_setIndex at construction
            // time, and nothing in this class rebuilds it.
            WordList();    
        }

        #endregion
        #endregion
       #region Automation States
       
       
       /// <summary>
       /// Each State attribute binds the method below it to one state number from
       /// VisualElementState.
       /// </summary>
       [State((int)VisualElementState.Intro)]
       public void State1()
       {
           // Intro needs no input, so EmptyAutomationState is given only the base Intro method and
           // the current state and interaction.
           _automation.EmptyAutomationState(base.Intro, StateManager.State, StateManager.Interaction);
       }
       [State((int)VisualElementState.Entire)]
       public void State2()
       {
           // When the automation says the activity should end, LetsGo runs and the rest of this
           // state is skipped.
           if (_automation.CheckToEndActivity()) { LetsGo(); return; }
           try
           {
               _currentInteraction = StateManager.Interaction;
               // The base state runs in its own try, so a failure inside the activity is logged as
               // an activity error and the automation steps below still run; the outer catch logs
               // failures of the automation steps themselves.
               try
               {
                   base.SelectWord();
               }
               catch (Exception ex)
               {
                   _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
               }
               switch (_currentInteraction)
               {
                   // Interaction 0 reports that this state was reached.
                   case 0:
                       _automation.VerifyFlow(StateManager.State, _currentInteraction);
                       break;
                   case 2:
                       // Finds the correct word and the two distractors among the first
                       // wordList.Count words. For example, IsCorrect flags false, true, false
                       // give correctAnswerIndex 1, distractor1 0 and distractor2 2. With fewer
                       // than two wrong words, wrongAnswerIndex[1] throws and the outer catch logs
                       // it.
                       List<int> wrongAnswerIndex = new List<int>();
                       for (int i = 0; i < wordList.Count; i++)
                       {
                           if (Test_words[i].IsCorrect)
                           { correctAnswerIndex = i; }
                           if (!Test_words[i].IsCorrect)
                               wrongAnswerIndex.Add(i);
                       }
                       distractor1 = wrongAnswerIndex[0];
                       distractor2 = wrongAnswerIndex[1];
                       // Pass presses the right word at once. Fail and Random continue the
                       // wrong-answer order kept in failedPassThroughCount. Validate asks
                       // GetAnswer about the target word and drags the right word only when it
                       // returns true.
                       if (_automation.TestMode == TestModes.Pass)
                       {
                           DragCorrectWordToMazel(correctAnswerIndex);
                       }
                       else if (_automation.TestMode == TestModes.Fail ||
                           _automation.TestMode == TestModes.Random)
                       {
                           DragIncorrectWordToMazel(correctAnswerIndex, distractor1, distractor2);
                       }
                       else if (_automation.TestMode == AutomationModes.Validate)
                       {
                           if (_automation.GetAnswer(Test_wordMazeData.QuestionDatas[Test_setIndex].TargetWord))
                           {
                               DragCorrectWordToMazel(correctAnswerIndex);
                           }
                           else
                           {
                               DragIncorrectWordToMazel(correctAnswerIndex, distractor1, distractor2);
                           }
                       }
                       break;
                   // Interactions 3 to 6 keep walking the pointer; once WalkToPoint returns true,
                   // a button still held is released, which drops the word.
                   case 3:
                   case 4:
                   case 5:
                   case 6:
                       if (_automation.Controller.WalkToPoint(ref StartPoint, EndPoint, 2.0f, true))
                           if (_automation.Controller.IsProcessingClick)
                               _automation.Controller.ReleaseMouseButton();
                       break;
               }
           }
           catch (Exception ex)
           {
               _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
           } 
       }

       [State((int)VisualElementState.SelectedCorrect)]
       public void State3()
       {
           if (_automation.CheckToEndActivity()) { LetsGo(); return; }
           try
           {
               _currentInteraction = StateManager.Interaction;
               try
               {
                   // SelectedCorrect runs before the automation step for this interaction, as in
                   // every state method here.
                   base.SelectedCorrect();
               }
               catch (Exception ex)
               {
                   _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
               }
               switch (_currentInteraction)
               {                          
                   case 0:
                       _automation.VerifyFlow(StateManager.State, _currentInteraction);
                       break;
                   // After a correct selection, the correct word is dragged to the mazel in every
                   // mode; the indices are found again first so the press uses the current words.
                   case 4:
                       List<int> wrongAnswerIndex = new List<int>();
                       for (int i = 0; i < wordList.Count; i++)
                       {
                           if (Test_words[i].IsCorrect)
                           {
                               correctAnswerIndex = i;
                           }
                           else if (!Test_words[i].IsCorrect)
                               wrongAnswerIndex.Add(i);
                       }
                       distractor1 = wrongAnswerIndex[0];
                       distractor2 = wrongAnswerIndex[1];
                       DragCorrectWordToMazel(correctAnswerIndex);
                       break;

                   // Interaction 5 is the only walk step in this state.
                   case 5:
                       if (_automation.Controller.WalkToPoint(ref StartPoint, EndPoint, 2.0f, true))
                           if (_automation.Controller.IsProcessingClick)
                               _automation.Controller.ReleaseMouseButton();
                       break;
               }
           }
           catch (Exception ex)
           {
               _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
           }
       }

       [State((int)VisualElementState.SelectedIncorrect)]
       public void State4()
       {
           if (_automation.CheckToEndActivity()) { LetsGo(); return; }
           try
           {
               _currentInteraction = StateManager.Interaction;
               try
               {
                   base.SelectedIncorrect();
               }
               catch (Exception ex)
               {
                   _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
               }
               switch (_currentInteraction)
               {

                   case 0:
                       _automation.VerifyFlow(StateManager.State, _currentInteraction);
                       break;
                   // The correct index and the wrong indices are found in two separate passes; the
                   // result matches the single loop in State2.
                   case 2:
                       List<int> wrongAnswerIndex = new List<int>();
                       for (int i = 0; i < wordList.Count; i++)
                       {
                           if (Test_words[i].IsCorrect)
                           {
                               correctAnswerIndex = i;
                           }
                       }

                       for (int i = 0; i < wordList.Count; i++)
                       {
                           if (!Test_words[i].IsCorrect)
                           { 
                               wrongAnswerIndex.Add(i);                              
                           }
                       }
                       distractor1 = wrongAnswerIndex[0];
                       distractor2 = wrongAnswerIndex[1];
                       // Pass mode has no branch here, so nothing is pressed in this state for
                       // Pass; Fail and Random continue the wrong-answer order, and Validate
                       // decides by GetAnswer.
                       if (_automation.TestMode == TestModes.Fail  ||
                           _automation.TestMode == TestModes.Random)
                       {
                           DragIncorrectWordToMazel(correctAnswerIndex, distractor1, distractor2);
                       }
                       else if (_automation.TestMode == AutomationModes.Validate)
                       {
                           if (_automation.GetAnswer(Test_wordMazeData.QuestionDatas[Test_setIndex].TargetWord))
                           {
                               DragCorrectWordToMazel(correctAnswerIndex);
                           }
                           else
                           {
                               DragIncorrectWordToMazel(correctAnswerIndex, distractor1, distractor2);
                           }
                       }
                       break;
                   // Interaction 4 walks the pointer and releases the button, as in the other drag
                   // states.
                   case 4:
                       if (_automation.Controller.WalkToPoint(ref StartPoint, EndPoint, 2.0f, true))
                           if (_automation.Controller.IsProcessingClick)
                               _automation.Controller.ReleaseMouseButton();
                       break;
               }
           }
           catch (Exception ex)
           {
               _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
           }
       }

       [State((int)VisualElementState.GameComplete)]
       public void State5()
       {
           if (_automation.CheckToEndActivity()) { LetsGo(); return; }
           try
           {
               _currentInteraction = StateManager.Interaction;

               try
               {
                   // Runs base.DragWord, the method that the GameComplete state number maps to.
                   base.DragWord();
               }
               catch (Exception ex)
               {
                   _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
               }
               switch (_currentInteraction)
               {
                   case 0:
                       _automation.VerifyFlow(StateManager.State, _currentInteraction);
                       break;
                   case 2:
                       List<int> wrongAnswerIndex = new List<int>();
                       for (int i = 0; i < wordList.Count; i++)
                       {
                           if (Test_words[i].IsCorrect)
                           { correctAnswerIndex = i; }
                       }

                       for (int i = 0; i < wordList.Count; i++)
                       {
                           if (!Test_words[i].IsCorrect)
                           {
                               wrongAnswerIndex.Add(i);
                           }
                       }
                       distractor1 = wrongAnswerIndex[0];
                       distractor2 = wrongAnswerIndex[1];
                       // The sentence step: Pass drags the right word into the sentence, Fail runs
                       // the wrong-then-right order, Random uses the RandomAnswer cycle, and
                       // Validate decides by GetAnswer.
                       if (_automation.TestMode == TestModes.Pass)
                       {
                           DragCorrectWordToSentence(correctAnswerIndex);
                       }
                       else if (_automation.TestMode == TestModes.Fail)
                       {
                           DragIncorrectWordToSentenece(correctAnswerIndex, distractor1, distractor2);
                       }
                       else if (_automation.TestMode == TestModes.Random)
                       {
                           DragRandomToSentence(correctAnswerIndex, distractor1, distractor2);
                       }
                       else if (_automation.TestMode == AutomationModes.Validate)
                       {
                           if (_automation.GetAnswer(Test_wordMazeData.QuestionDatas[Test_setIndex].TargetWord))
                           {
                               DragCorrectWordToSentence(correctAnswerIndex);
                           }
                           else
                           {
                               DragIncorrectWordToSentenece(correctAnswerIndex, distractor1, distractor2);
                           }
                       }
                       break;
                   // Interactions 3 and 4 walk toward the hotspot point set by the sentence
                   // helper.
                   case 3:
                   case 4:
                       if (_automation.Controller.WalkToPoint(ref StartPoint, EndPoint, 2.0f, true))
                           if (_automation.Controller.IsProcessingClick)
                               _automation.Controller.ReleaseMouseButton();
                       break;
               }
           }
           catch (Exception ex)
           {
               _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
           }  
           
       }
       
       [State((int)VisualElementState.DraggedCorrect)]
       public void State6()
       {
           // DraggedCorrect needs no input, so only the base method runs, through
           // EmptyAutomationState.
           _automation.EmptyAutomationState(base.DraggedCorrect, StateManager.State, StateManager.Interaction);
       }
       [State((int)VisualElementState.DraggedIncorrect)]
       public void State7()
       {
           if (_automation.CheckToEndActivity()) { LetsGo(); return; }
           try
           {
               _currentInteraction = StateManager.Interaction;
               try
               {
                   base.DraggedIncorrect();
               }
               catch (Exception ex)
               {
                   _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
               }
               switch (_currentInteraction)
               {
                   case 0:
                       _automation.VerifyFlow(StateManager.State, _currentInteraction);
                       break;
                   case 2:
                       List<int> wrongAnswerIndex = new List<int>();
                       for (int i = 0; i < wordList.Count; i++)
                       {
                           if (Test_words[i].IsCorrect)
                           { correctAnswerIndex = i; }
                       }

                       for (int i = 0; i < wordList.Count; i++)
                       {
                           if (!Test_words[i].IsCorrect)
                           {
                               wrongAnswerIndex.Add(i);
                           }
                       }
                       distractor1 = wrongAnswerIndex[0];
                       distractor2 = wrongAnswerIndex[1];
                       // Fail and Random both continue the sentence wrong-answer order here, so in
                       // Random mode this path steps failedPassThroughCount rather than
                       // RandomAnswer.
                       if (_automation.TestMode == TestModes.Fail ||
                           _automation.TestMode == TestModes.Random)
                       {
                           DragIncorrectWordToSentenece(correctAnswerIndex, distractor1, distractor2);
                       }
                       else if (_automation.TestMode == AutomationModes.Validate)
                       {
                           if (_automation.GetAnswer(Test_wordMazeData.QuestionDatas[Test_setIndex].TargetWord))
                           {
                               DragCorrectWordToSentence(correctAnswerIndex);
                           }
                           else
                           {
                               DragIncorrectWordToSentenece(correctAnswerIndex, distractor1, distractor2);
                           }
                       }
                       break;
                   // Interaction 4 walks the pointer to EndPoint and releases a held button.
                   case 4:
                       if (_automation.Controller.WalkToPoint(ref StartPoint, EndPoint, 2.0f, true))
                           if (_automation.Controller.IsProcessingClick)
                               _automation.Controller.ReleaseMouseButton();
                       break;
               }
           }
           catch (Exception ex)
           {
               _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
           }
       }
       [State((int)VisualElementState.RewardScreen)]
       public void State11()
       {
           if (_automation.CheckToEndActivity()) { LetsGo(); return; }
           try
           {
               _currentInteraction = StateManager.Interaction;
               try
               {
                   base.RewardScreen();
               }
               catch (Exception ex)
               {
                   _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
               }
               switch (_currentInteraction)
               {
                   case 0:
                       _automation.VerifyFlow(StateManager.State, _currentInteraction);
                       break;
                   case 2:
                       // The first interaction-2 visit checks the whole flow list with
                       // VerifyFlowAtEnd, logs the result and posts it; any later interaction-2
                       // visit calls AutomationLetsGo.
                       if (!_posted)
                       {
                           _passed = _automation.VerifyFlowAtEnd(_passed);
                           _posted = true;
                           _logger.Info("Automation PostFinalResult - _passed = (" + _passed + ")");
                           _automation.PostFinalResult(_passed);
                       }
                       else
                       {
                           _automation.AutomationLetsGo(this);
                       }
                       break;
               }
           }
           catch (Exception ex)
           {
               _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
           }
       }
        /// <summary>
        /// Bound to state -9999 and runs base.RewardScreenState; only interaction 53 does anything
        /// further, handing control to AutomationLetsGo.
        /// </summary>
        [State(-9999)]
       public void RewardScreenState2()
       {
           if (_automation.CheckToEndActivity()) { LetsGo(); return; }
           try
           {
               _currentInteraction = StateManager.Interaction;
               try
               {
                   base.RewardScreenState();
               }
               catch (Exception ex)
               {
                   _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
               }
               switch (_currentInteraction)
               {                  
                   case 53:
                       _automation.AutomationLetsGo(this);
                       break;
               }
           }
           catch (Exception ex)
           {
               _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
           }
       }
       #endregion
        #region Helper Methods
        /// <summary>
        /// Holds the target word first, then the two distractors, so Count is always 3 whatever the
        /// words are.
        /// </summary>
        private void WordList()
        {
            wordList = new List<string>
            {
                Test_wordMazeData.QuestionDatas[Test_setIndex].TargetWord,
                Test_wordMazeData.QuestionDatas[Test_setIndex].DistractorOne,
                Test_wordMazeData.QuestionDatas[Test_setIndex].DistractorTwo,
            };

        }

        /// <summary>
        /// Aims at the centre of the word's Text box: for example, X 100, Width 60, Y 40 and Height
        /// 20 give (130, 50). A button still held from an earlier drag is released before the new
        /// press, and EndPoint becomes the centre of Test_questionMazel. The drag itself happens in
        /// the later walk steps.
        /// </summary>
        private void DragCorrectWordToMazel(int correctWordIndex)
        {
            StartPoint = new Point(
                Test_words[correctWordIndex].Text.X + Test_words[correctWordIndex].Text.Width / 2.0,
                Test_words[correctWordIndex].Text.Y +
                Test_words[correctWordIndex].Text.Height / 2.0);
            if (_automation.Controller.IsProcessingClick)
                _automation.Controller.ReleaseMouseButton();

            _automation.Controller.ClickOnPoint(StartPoint);

            EndPoint = new Point(
                Test_questionMazel.Location.X + Test_questionMazel.Width / 2.0,
                Test_questionMazel.Location.Y + Test_questionMazel.Height / 2.0);
        }

        /// <summary>
        /// Picks the next word by failedPassThroughCount and mode. Fail goes 0 to the first
        /// distractor (1), then the second (3), then the correct word (0). Validate goes 0 to the
        /// first distractor (set straight to 2), then the second (3), then correct (0). Random
        /// skips the chain and uses the checks after it: 0 to the second distractor (5), then
        /// correct (0).
        /// </summary>
        private void DragIncorrectWordToMazel(int correctWordIndex, int distractor1Index, int distractor2Index)
        {
            #region First Word
            if ((failedPassThroughCount == 0 && _automation.TestMode != TestModes.Random) ||
                (failedPassThroughCount == 1 && _automation.TestMode == AutomationModes.Validate))
            {
                StartPoint = new Point(
                    Test_words[distractor1Index].Text.X + Test_words[distractor1Index].Text.Width / 2.0,
                    Test_words[distractor1Index].Text.Y + Test_words[distractor1Index].Text.Height / 2.0);
                if (_automation.Controller.IsProcessingClick)
                    _automation.Controller.ReleaseMouseButton();

                _automation.Controller.ClickOnPoint(StartPoint);
                EndPoint = new Point(
                    Test_questionMazel.Location.X + Test_questionMazel.Width / 2.0,
                    Test_questionMazel.Location.Y + Test_questionMazel.Height / 2.0);
                // Validate jumps straight to 2 so that the next call takes the second-word branch.
                failedPassThroughCount = 1;
                if (_automation.TestMode == AutomationModes.Validate)
                    failedPassThroughCount = 2;

            }
            #endregion
            #region Second Word
            else if ((failedPassThroughCount == 1 && _automation.TestMode == TestModes.Fail) || 
                (failedPassThroughCount == 2 && _automation.TestMode == AutomationModes.Validate))
            {
                StartPoint = new Point(
                    Test_words[distractor2Index].Text.X + Test_words[distractor2Index].Text.Width / 2.0,
                    Test_words[distractor2Index].Text.Y + Test_words[distractor2Index].Text.Height / 2.0);
                if (_automation.Controller.IsProcessingClick)
                    _automation.Controller.ReleaseMouseButton();

                _automation.Controller.ClickOnPoint(StartPoint);
                EndPoint = new Point(Test_questionMazel.Location.X + Test_questionMazel.Width / 2.0,
                    Test_questionMazel.Location.Y + Test_questionMazel.Height / 2.0);
                failedPassThroughCount = 3;
            }
            #endregion
            #region Correct Word
            else if ((failedPassThroughCount == 3) ||
                (failedPassThroughCount == 3 && _automation.TestMode == AutomationModes.Validate))
            {
                StartPoint = new Point(
                    Test_words[correctWordIndex].Text.X + Test_words[correctWordIndex].Text.Width / 2.0,
                    Test_words[correctWordIndex].Text.Y +
                    Test_words[correctWordIndex].Text.Height / 2.0);
                if (_automation.Controller.IsProcessingClick)
                    _automation.Controller.ReleaseMouseButton();

                _automation.Controller.ClickOnPoint(StartPoint);

                EndPoint = new Point(
                    Test_questionMazel.Location.X + Test_questionMazel.Width / 2.0,
                    Test_questionMazel.Location.Y + Test_questionMazel.Height / 2.0);
                failedPassThroughCount = 0;
            }
            #endregion
            // These checks run after the chain in the same call. They never fire outside Random
            // mode, and in Random the chain's conditions never hold for the values 0 and 5 it
            // uses, so each call presses one word.
            if (failedPassThroughCount == 0 && _automation.TestMode == TestModes.Random )
            {
                // Uses the distractor2 field, which the callers also pass in as distractor2Index.
                StartPoint = new Point(
                    Test_words[distractor2].Text.X + Test_words[distractor2].Text.Width / 2.0,
                    Test_words[distractor2].Text.Y + Test_words[distractor2].Text.Height / 2.0);
                if (_automation.Controller.IsProcessingClick)
                    _automation.Controller.ReleaseMouseButton();

                _automation.Controller.ClickOnPoint(StartPoint);
                EndPoint = new Point(
                    Test_questionMazel.Location.X + Test_questionMazel.Width / 2.0,
                    Test_questionMazel.Location.Y + Test_questionMazel.Height / 2.0);
                failedPassThroughCount = 5;

            }
            else if (failedPassThroughCount == 5 && _automation.TestMode == TestModes.Random)
            {
                StartPoint = new Point(
                    Test_words[correctWordIndex].Text.X + Test_words[correctWordIndex].Text.Width / 2.0,
                    Test_words[correctWordIndex].Text.Y +
                    Test_words[correctWordIndex].Text.Height / 2.0);
                if (_automation.Controller.IsProcessingClick)
                    _automation.Controller.ReleaseMouseButton();

                _automation.Controller.ClickOnPoint(StartPoint);

                EndPoint = new Point(
                    Test_questionMazel.Location.X + Test_questionMazel.Width / 2.0,
                    Test_questionMazel.Location.Y + Test_questionMazel.Height / 2.0);
                failedPassThroughCount = 0;
            }
            
        }

        /// <summary>
        /// A correct sentence drop has only one target, so this just delegates to CorrectSentence.
        /// </summary>
        private void DragCorrectWordToSentence(int correctWordIndex)
        {
            CorrectSentence(correctWordIndex);
        }
        /// <summary>
        /// Follows the same order and counter values as DragIncorrectWordToMazel, with the sentence
        /// helpers doing the press and aim. Because both methods share failedPassThroughCount, an
        /// order left half done at the maze step carries into the sentence step.
        /// </summary>
        private void DragIncorrectWordToSentenece(int correctWordIndex, int distractor1Index, int distractor2Index)
        {
            #region First Word
            if ((failedPassThroughCount == 0 && _automation.TestMode != TestModes.Random) ||
                (failedPassThroughCount == 1 && _automation.TestMode == AutomationModes.Validate))
            {
                FirstIncorrectSentence(distractor1Index);
                failedPassThroughCount = 1;
                if (_automation.TestMode == AutomationModes.Validate)
                    failedPassThroughCount = 2;

            }
            #endregion
            #region Second Word
            else if ((failedPassThroughCount == 1 && _automation.TestMode == TestModes.Fail) ||
                (failedPassThroughCount == 2 && _automation.TestMode == AutomationModes.Validate))
            {
                SecondIncorrectSentence(distractor2Index);
                failedPassThroughCount = 3;
            }
            #endregion
            #region Correct Word
            else if ((failedPassThroughCount == 3) ||
                (failedPassThroughCount == 3 && _automation.TestMode == AutomationModes.Validate))
            {

                CorrectSentence(correctWordIndex);
                failedPassThroughCount = 0;
            }
            #endregion
            if (failedPassThroughCount == 0 && _automation.TestMode == TestModes.Random)
            {
                SecondIncorrectSentence(distractor2Index);
                failedPassThroughCount = 5;

            }
            else if (failedPassThroughCount == 5 && _automation.TestMode == TestModes.Random)
            {
                CorrectSentence(correctWordIndex);
                failedPassThroughCount = 0;
            }

        }
        /// <summary>
        /// Recomputes correctAnswerIndex, distractor1 and distractor2 from Test_words, then presses
        /// a word chosen by RandomAnswer.
        /// </summary>
        private void DragRandomToSentence(int correctWordIndex, int distractor1Index, int distractor2Index)
        {
            List<int> wrongAnswerIndex = new List<int>();
            for (int i = 0; i < wordList.Count; i++)
            {
                if (Test_words[i].IsCorrect)
                { correctAnswerIndex = i; }
            }

            for (int i = 0; i < wordList.Count; i++)
            {
                if (!Test_words[i].IsCorrect)
                {
                    wrongAnswerIndex.Add(i);
                }
            }
            distractor1 = wrongAnswerIndex[0];
            distractor2 = wrongAnswerIndex[1];
            // RandomAnswer 0 presses the correct word and 1 the first distractor. The branch for 2
            // presses the second distractor and sets 3, which the check below catches in the same
            // call, pressing the correct word and going back to 0.
            if (RandomAnswer == 0)
            {
                CorrectSentence(correctAnswerIndex);
                RandomAnswer = 1;
            }
            else if(RandomAnswer == 1)
            {
                FirstIncorrectSentence(distractor1);
                RandomAnswer = 2;
            }
            else if (RandomAnswer == 2)
            {
                SecondIncorrectSentence(distractor2);
                RandomAnswer = 3;
            }
            if (RandomAnswer == 3 )
            {
                CorrectSentence(correctAnswerIndex);
                RandomAnswer = 0;
            }
        }

        /// <summary>
        /// Aims at the centre of hotspot 0, shifted by the paragraph and the sentence background.
        /// For example, rect (10, 5, 40, 20), paragraph Location.X 100 and Y 60, and background
        /// (50, 200) give (10+20+100+50, 5+10+30+200) = (180, 245). Y adds half of
        /// CurrentParagraph.Y, while X adds the full Location.X.
        /// </summary>
        private void CorrectSentence(int correctWordIndex)
        {
            StartPoint = new Point(
                Test_words[correctWordIndex].Text.X + Test_words[correctWordIndex].Text.Width / 2.0,
                Test_words[correctWordIndex].Text.Y + Test_words[correctWordIndex].Text.Height / 2.0);
            if (_automation.Controller.IsProcessingClick)
                _automation.Controller.ReleaseMouseButton();

            _automation.Controller.ClickOnPoint(StartPoint);
            Rect rect = Test_paragraphWithHotspots.getHotspotRectAtIndex(0);

            EndPoint = new Point(rect.X + rect.Width / 2.0 + Test_paragraphWithHotspots.CurrentParagraph.Location.X + Test_sentenceBackground.X,
                rect.Y + rect.Height / 2.0 + (Test_paragraphWithHotspots.CurrentParagraph.Y / 2.0) + Test_sentenceBackground.Y);
        }
        /// <summary>
        /// Same aim as CorrectSentence but presses the word at the given index; the parameter hides
        /// the distractor1 field.
        /// </summary>
        private void FirstIncorrectSentence(int distractor1)
        {
            StartPoint = new Point(
                Test_words[distractor1].Text.X + Test_words[distractor1].Text.Width / 2.0,
                Test_words[distractor1].Text.Y +
                Test_words[distractor1].Text.Height / 2.0);
            if (_automation.Controller.IsProcessingClick)
                _automation.Controller.ReleaseMouseButton();

            _automation.Controller.ClickOnPoint(StartPoint);
            Rect rect = Test_paragraphWithHotspots.getHotspotRectAtIndex(0);

            EndPoint = new Point(rect.X + rect.Width / 2.0 + Test_paragraphWithHotspots.CurrentParagraph.Location.X + Test_sentenceBackground.X,
                rect.Y + rect.Height / 2.0 + (Test_paragraphWithHotspots.CurrentParagraph.Y / 2.0) + Test_sentenceBackground.Y);
        }
        /// <summary>
        /// Same aim as CorrectSentence but presses the word at the given index; the parameter hides
        /// the distractor2 field.
        /// </summary>
        private void SecondIncorrectSentence(int distractor2)
        {
            StartPoint = new Point(
                Test_words[distractor2].Text.X + Test_words[distractor2].Text.Width / 2.0,
                Test_words[distractor2].Text.Y +
                Test_words[distractor2].Text.Height / 2.0);
            if (_automation.Controller.IsProcessingClick)
                _automation.Controller.ReleaseMouseButton();

            _automation.Controller.ClickOnPoint(StartPoint);
            Rect rect = Test_paragraphWithHotspots.getHotspotRectAtIndex(0);

            EndPoint = new Point(rect.X + rect.Width / 2.0 + Test_paragraphWithHotspots.CurrentParagraph.Location.X + Test_sentenceBackground.X,
                rect.Y + rect.Height / 2.0 + (Test_paragraphWithHotspots.CurrentParagraph.Y / 2.0) + Test_sentenceBackground.Y);
        }
        #endregion
    }
}
