/*
 * Drives the informational-text activity along a scripted path and checks that it visits the
 * expected states, in the expected order, for the current data set. Each method marked [State(n)]
 * handles state n. It reads the current interaction number, runs the base activity's matching
 * step, and then, at set interactions, clicks a table-of-contents number, a bolded word, a
 * glossary entry, a heading, a tab or the sidebar. Interaction 2 of state 1 fills the word lists
 * and the expected state sequence, and every later CheckActivityPath call advances through that
 * sequence using the shared activityPathIndex. State 19 reports the combined result once.
 */
#region Includes

using System;
using Lanvania.Automation;
using QuaviTix;
using QuaviTix.Extensions;
using SelvoVel.InformationalText;
using SelvoVel.TextExpert;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;

#endregion

namespace SelvoVel.Test_TextExpert
{
    using TextBook = SelvoVel.InformationalText.TextBook;
    /// <summary>
    /// Subclasses the activity itself, so the inherited StateManager, DataSet, Test_Book, Test_Data
    /// and the tab, arrow and sidebar sprites used below are read straight from the running
    /// activity.
    /// </summary>
    [AutomationActivityTest]
    public class Test_TextExpert : TextExpert.TextExpert
    {
        #region Fields

        //Automation fields
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Expected sequence of state numbers for the data set, filled by SetActivityPath at state
        /// 1 interaction 2. It is null before then, which is why state 1 does not check the path at
        /// interaction 0.
        /// </summary>
        private int[] ActivityPath;
        /// <summary>
        /// Set from StateManager.Interaction at the start of each state method, before the base
        /// step runs. Every switch branches on this cached value.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Overall result. It starts true, only CheckActivityPath sets it false (on a path
        /// mismatch), and state 19 passes it through VerifyFlowAtEnd before posting.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Per-data-set lists from WordsSetup: heading sprite names with a "Sprite_" prefix, words
        /// bolded in the body text, and glossary entry names ending in a colon. All three stay null
        /// for a data set that WordsSetup does not handle.
        /// </summary>
        private string[] BoldWords, Headings, GlossaryWords;
        /// <summary>
        /// Position in GlossaryWords of the next glossary entry to click in state 7. It advances
        /// only when the click on the current entry is released.
        /// </summary>
        protected int _glossaryWordsIndex = 0;
        protected int _timesThrough_findWord;
        /// <summary>
        /// Passed as the first argument of FindTarget, which searches only while this value is
        /// below 1. This class never changes it from 0.
        /// </summary>
        protected int _timesThrough_target = 0;
        private ISprite _currentTarget;
        protected int _addToX = 0;
        /// <summary>
        /// Position in ActivityPath of the last checked state. It starts at -1 because
        /// CheckActivityPath increments before comparing, so the first check reads entry 0.
        /// </summary>
        protected int activityPathIndex = -1;
        /// <summary>
        /// Set once every glossary entry has been clicked and the back arrow pressed. On the later
        /// visit to state 6 it switches the action from opening the glossary tab to clicking a
        /// wrong bold word.
        /// </summary>
        private bool _beenToGlossary = false;
        /// <summary>
        /// Guards state 19 so the final result is verified, logged and posted only once.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Last answer chosen for a table-of-contents number, bold word or heading, kept so that
        /// the next incorrect attempt can avoid repeating it.
        /// </summary>
        private string _previousAnswer = null;
        /// <summary>
        /// Screen point for the next table-of-contents click. If a search finds no matching page
        /// number, it keeps its last value, which starts at (0, 0).
        /// </summary>
        private Point _relativePoint = new Point(0, 0);

        #endregion

        #region Constructors

        /// <summary>
        /// Public constructor for Test_TextExpert. C# uses this constructor when
        /// creating an instance of Test_TextExpert to run in the Unity environment.
        /// </summary>
        /// <param name="dependencies">An ActivityDependencies object that 
        /// contains objects that the activity needs to run.</param>
        /// <param name="auto">An object for automation calls to interact with the 
        ///activity.</param>
        public Test_TextExpert(ActivityDependencies dependencies,
            IAutomation auto)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            // SetFlow reads DataSet here, so the flow entries come from the data set known when
            // the constructor runs, after the activity has been registered with the automation.
            SetFlow();
        }

        #endregion

        #region StateMethods

        /// <summary>
        /// Every state method follows this pattern. If the automation says the activity should end,
        /// it calls LetsGo and skips everything else. Otherwise it caches the interaction, runs the
        /// base step for this state, and then performs the scripted action for that interaction.
        /// Errors in the base step are logged as activity errors and do not stop the scripted
        /// action; errors in the scripted code are logged as automation errors.
        /// </summary>
        [State(1)]
        public void State1()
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
                    State1_Introduction();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;

                    // The word lists and the expected path are built before the first path check,
                    // since CheckActivityPath indexes ActivityPath. Here activityPathIndex goes
                    // from -1 to 0, and ActivityPath[0] is 1 for every data set.
                    case 2:
                        WordsSetup();
                        SetActivityPath();
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Table-of-contents step. At interaction 5 it clicks a page number that is not the correct
        /// one, making the first wrong attempt.
        /// </summary>
        [State(2)]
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

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    // this the 6th interaction
                    case 5:
                        // Takes the first page number whose media name does not contain the
                        // correct number and targets its centre. That point is the ToC background
                        // position plus the entry's offset plus half its size: background at (200,
                        // 100) and an entry at (50, 30), 40 by 20, give (270, 140). The name is
                        // stored so state 4 can choose a different wrong number.
                        foreach (Tuple<IText, IAudio> t in Test_Book.ToC.PageNumbers) {
                            if (!t.Item1.MediaName.Contains (Test_Data.ToCCorrect.ToString())) {
                               _relativePoint = new Point(Test_Book.ToC.Background.Location.X + t.Item1.X + t.Item1.Width/2, Test_Book.ToC.Background.Location.Y + t.Item1.Y + t.Item1.Height/2);
                               _previousAnswer = t.Item1.MediaName;
                               break;
                            }
                        }
                        // ClickLoc presses when no click is in progress and releases otherwise, so
                        // reaching this line again while the press is active completes the click
                        // on the same stored point.
                        ClickLoc(_relativePoint);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

         /// <summary>
         /// Step that ActivityPath lists after each section's correct answer, as in 5, 3, 6 or 12,
         /// 3, 19. At interaction 0 it only verifies the flow and checks the path.
         /// </summary>
         [State(3)]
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
                    State3_CorrectAnswer();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// After the first wrong page number, interaction 4 clicks a second wrong one.
        /// </summary>
        [State(4)]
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
                    State4_ToC1stIncorrect();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;
                        
                    //this is 5th interaction
                    case 4:
                        // Skips both the correct number and the one stored by state 2. With
                        // entries containing 3, 7 and 9, where 3 is correct and 7 was tried, 9 is
                        // clicked. Unlike state 2, this step does not update _previousAnswer.
                        foreach (Tuple<IText, IAudio> t in Test_Book.ToC.PageNumbers) {
                            if (!t.Item1.MediaName.Contains (Test_Data.ToCCorrect.ToString()) && t.Item1.MediaName != _previousAnswer) {
                               _relativePoint = new Point(Test_Book.ToC.Background.Location.X + t.Item1.X + t.Item1.Width/2, Test_Book.ToC.Background.Location.Y + t.Item1.Y + t.Item1.Height/2);
                               break;
                           }
                        }
                        ClickLoc(_relativePoint);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// After two wrong numbers, interaction 5 clicks the page number whose media name contains
        /// the correct number.
        /// </summary>
        [State(5)]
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
                    State5_ToCSecondIncorrect();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    //this is 6th interaction
                    case 5:
                        foreach (Tuple<IText, IAudio> t in Test_Book.ToC.PageNumbers) {
                            if (t.Item1.MediaName.Contains (Test_Data.ToCCorrect.ToString())) {
                               _relativePoint = new Point(Test_Book.ToC.Background.Location.X + t.Item1.X + t.Item1.Width/2, Test_Book.ToC.Background.Location.Y + t.Item1.Y + t.Item1.Height/2);
                               break;
                            }
                        }
                        ClickLoc(_relativePoint);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

         /// <summary>
         /// Glossary-word step, visited twice in every path (1, 2, 4, 5, 3, 6, 7, 6, 8 …). The path
         /// check therefore runs at interaction 1 on each visit, and the action at interaction 6
         /// depends on _beenToGlossary.
         /// </summary>
         [State(6)]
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
                    State6_GlossaryWord();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                        
                    //this is 2nd interaction
                    case 1:
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;
                    
                    //this is 7th interaction
                    case 6:
                        // On the first visit this opens the glossary tab, and the path then
                        // expects state 7. On the return visit it clicks the first entry of
                        // BoldWords that differs from Test_Data.CorrectGlossWord and records it
                        // for state 8.
                        if (!_beenToGlossary) {
                            ClickPic(Test_GlossTab);
                        }
                        else {
                            foreach (string word in BoldWords) {
                                if (word != Test_Data.CorrectGlossWord) {
                                    _previousAnswer = word;
                                    break;
                                }
                            }
                            IText text = FindWord(Test_Book, _previousAnswer);
                            ClickWord(text, _previousAnswer);
                        }
                        break;    
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Glossary page. Each time interaction 3 is handled, it clicks the next unclicked glossary
        /// entry; once all of them are done, it presses the back arrow.
        /// </summary>
        [State(7)]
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
                    State7_GlossaryPage();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        _timesThrough_findWord = 0;
                        break;

                    //this is 4th interaction
                    case 3:
                        //all glossary words have been clicked
                        if (_glossaryWordsIndex == GlossaryWords.Length) {
                          ClickPic(Test_BackArrow);
                          // This flag is set on every call through this branch, including the call
                          // that only releases the back-arrow press.
                          _beenToGlossary = true;
                        }
                        //glossary words are left to click
                        else if (_glossaryWordsIndex < GlossaryWords.Length) {
                          // FindTarget searches background pages 0 and 1 for a clickable sprite
                          // whose name contains the entry, such as "path:" in data set 1. The ref
                          // overload advances _glossaryWordsIndex on the release, so with four
                          // entries the index reaches 4 after the fourth released click, and the
                          // next pass takes the back-arrow branch.
                          _currentTarget = FindTarget(_timesThrough_target, Test_Book, GlossaryWords[_glossaryWordsIndex], 0, 2);
                          ClickPic(_currentTarget,ref _glossaryWordsIndex);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// The first wrong glossary answer was made in state 6. At interaction 4 this step clicks a
        /// second wrong bold word.
        /// </summary>
        [State(8)]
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
                    State8_Glossary1stIncorrect();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    //this is 4th interaction
                    case 3:
                        _addToX = 0;
                        break;

                    //this is 5th interaction
                    case 4:
                        // Skips the correct glossary word and the word clicked in state 6, then
                        // stores the new choice. With BoldWords "waste", "grow", "react", if
                        // "react" were correct and "waste" already tried, "grow" is clicked.
                        foreach (string word in BoldWords) {
                            if (word != Test_Data.CorrectGlossWord && word != _previousAnswer) {
                                _previousAnswer = word;
                                break;
                            }
                        }
                        IText text = FindWord(Test_Book, _previousAnswer);
                        ClickWord(text, _previousAnswer);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// After the second wrong glossary answer, interaction 5 clicks the bold word equal to the
        /// correct glossary word.
        /// </summary>
        [State(9)]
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
                    State9_Glossary2ndIncorrect();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    //this is 5th interaction
                    case 4:
                        _addToX = 0;
                        break;

                    //this is 6th interaction
                    case 5:
                        // If no bold word equals CorrectGlossWord, _previousAnswer keeps the word
                        // from state 8, and that word is located and clicked again.
                        foreach (string word in BoldWords) {
                            if (word == Test_Data.CorrectGlossWord) {
                                _previousAnswer = word;
                                break;
                            }
                        }
                        IText text = FindWord(Test_Book, _previousAnswer);
                        ClickWord(text, _previousAnswer);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Headings step. Interaction 3 clicks the first heading that is not the correct one.
        /// </summary>
        [State(10)]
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
                    State10_Headings();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    //this is 4th interaction
                    case 3:                        
                        foreach (string head in Headings) {
                            // Headings carry a "Sprite_" prefix, so the correct heading from
                            // Test_Data gets the same prefix before comparing.
                            string correctHead = "Sprite_" + Test_Data.CorrectHeading;
                            if (head != correctHead) {
                                _previousAnswer = head;
                                break;
                            }
                        }
                        // FindTarget searches from background child 2 up to the last child, beyond
                        // the two pages searched for glossary entries.
                        ISprite picture = FindTarget(_timesThrough_target, Test_Book, _previousAnswer, 2, Test_Book.Background.Children.Count);
                        ClickPic(picture);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Second heading attempt, made at interaction 5.
        /// </summary>
        [State(11)]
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
                    State11_Headings1stIncorrect();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                        // this is 6th interaction
                        case 5:
                        foreach (string head in Headings) {
                            string correctHead = "Sprite_" + Test_Data.CorrectHeading;
                            // With fewer than three headings there is no second wrong heading
                            // left, so the name "Section 1" becomes the target; data sets 2 and 3,
                            // with two headings each, take this branch. Because the check sits
                            // inside the loop, an empty Headings array leaves _previousAnswer
                            // unchanged.
                            if (Headings.Length < 3) {
                                _previousAnswer = "Section 1";
                                break;
                            }
                            if (head != correctHead && head != _previousAnswer) {
                                _previousAnswer = head;
                                break;
                            }
                        }
                        ISprite picture = FindTarget(_timesThrough_target, Test_Book, _previousAnswer, 2, Test_Book.Background.Children.Count);
                        ClickPic(picture);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// After two wrong headings, interaction 6 clicks the heading equal to the prefixed correct
        /// heading.
        /// </summary>
        [State(12)]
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
                    State12_Headings2ndIncorrect();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    //this is 7th interaction
                    case 6:
                        foreach (string head in Headings) {
                            string correctHead = "Sprite_" + Test_Data.CorrectHeading;
                            if (head == correctHead) {
                                _previousAnswer = head;
                                break;
                            }
                        }
                        ISprite picture = FindTarget(_timesThrough_target, Test_Book, _previousAnswer, 2, Test_Book.Background.Children.Count);
                        ClickPic(picture);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

          /// <summary>
          /// Index step, present only in data set 2's path. Interaction 4 clicks the
          /// table-of-contents tab.
          /// </summary>
          [State(13)]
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
                    State13_Index();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    // this is 5th interaction
                    case 4:
                        ClickPic(Test_TocTab);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

         /// <summary>
         /// Index step at path position 14 in data set 2. Interaction 5 clicks the glossary tab.
         /// </summary>
         [State(14)]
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
                    State14_Index();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    // this is 6th interaction
                    case 5:
                        ClickPic(Test_GlossTab);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

         /// <summary>
         /// Last index step before the path returns to state 3. Interaction 5 clicks the index tab.
         /// </summary>
         [State(15)]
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
                    State15_Index2ndIncorrect();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    // this is 6th interaction
                    case 5:
                        ClickPic(Test_IndexTab);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Sidebar step in data sets 3 to 6. Interaction 4 clicks the first bold word in the list.
        /// </summary>
        [State(16)]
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
                    State16_Sidebar();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;
                    
                    //this is 4th interaction
                    case 3:
                        _addToX = 0;
                        break;

                     //this is 5th interaction
                    case 4:
                        // BoldWords[0] is located wherever it is bolded in the readable pages, for
                        // example "explore" in data set 3.
                        IText text = FindWord(Test_Book, BoldWords[0]);
                        ClickWord(text, BoldWords[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 5 clicks the sprite of the first heading in Headings, found among background
        /// children from index 2 onward.
        /// </summary>
        [State(17)]
        public void State17()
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
                    State17_Sidebar1stIncorrect();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    //this is 6th interaction
                    case 5:
                        ISprite picture = FindTarget(_timesThrough_target, Test_Book, Headings[0], 2, Test_Book.Background.Children.Count);
                        ClickPic(picture);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Interaction 6 clicks the sidebar sprite, after which the path expects state 3 and then
        /// 19.
        /// </summary>
        [State(18)]
        public void State18()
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
                    State18_Sidebar2ndIncorrect();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    //this is 7th interaction
                    case 6:
                        ClickPic(Test_Sidebar);
                        break;
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        /// <summary>
        /// Finish step. Interaction 2 reports the result and interaction 3 hands control back
        /// through AutomationLetsGo.
        /// </summary>
        [State(19)]
        public void State19()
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
                    State19_Finish();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {

                    //Start of State.
                    case 0:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        CheckActivityPath(ref activityPathIndex, StateManager.State);
                        break;

                    // this is the 3rd interaction
                    case 2:
                        // VerifyFlowAtEnd receives the path result and returns the final result,
                        // which is logged with the data set and posted. _posted stops repeated
                        // handling of interaction 2 from posting again.
                        if (!_posted) {
                            _passed = _automation.VerifyFlowAtEnd(_passed);
                            _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
                            _posted = true;
                            _automation.PostFinalResult(_passed);
                        }
                        break;

                    case 3:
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

        #region Helper Methods

        /// <summary>
        /// Walks the readable pages, then their paragraphs, then each paragraph's texts in order,
        /// and returns the first text that reports toFind as bolded. When none does it returns
        /// null, so the following ClickWord throws on its press and the state logs an automation
        /// error.
        /// </summary>
        private IText FindWord(TextBook book, string toFind) {
            foreach (ReadablePage page in book.ReadablePages) {
                foreach (TextBookParagraph para in page.Paragraphs) {
                    foreach (IText text in para.Texts) {
                        if (text.IsBolded(toFind)) {
                            return text;
                        } 
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Scans background children from fromPage up to, but not including, toPage, and the
        /// children of each in order. It returns the first clickable sprite whose controller name
        /// contains toFind, and the outer break stops at the first page with a match. Because the
        /// test is containment, "Sprite_Tadpole" also matches "Sprite_Tadpole with Legs", and
        /// whichever comes first wins. It returns null when timesThrough is 1 or more, or when
        /// nothing matches.
        /// </summary>
        private ISprite FindTarget(int timesThrough, TextBook book, string toFind, int fromPage = 0, int toPage = 3) { 
            ISprite target = null;
            if (timesThrough < 1)
            {
                for (int i = fromPage; i < toPage; i++)
                {
                    for (int j = 0; j < book.Background.Children[i].Children.Count; j++)
                    {
                        if (book.Background.Children[i].Children[j].SpriteController.Name.Contains(toFind) && book.Background.Children[i].Children[j].IsClickable)
                        {
                            target = book.Background.Children[i].Children[j];
                            break;
                        }
                    }
                    if (target != null)
                    {
                        break;
                    }
                }
            }
            return target;
        }

         /// <summary>
         /// Each click takes two calls. When the controller is not processing a click, this presses
         /// on the sprite (centred by default). When it is, it releases mouse button 0 without
         /// using the sprite.
         /// </summary>
         private void ClickPic(ISprite IGraphic, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick) _automation.Controller.ClickOnSprite(IGraphic, centered);
            else _automation.Controller.ReleaseMouseButton(0);
        }

        /// <summary>
        /// Same press and release as the other overload, but the caller's index is incremented only
        /// on the release, so it counts completed clicks rather than presses.
        /// </summary>
        private void ClickPic(ISprite IGraphic, ref int indexToIncrement, bool centered = true)
        {
            if (!_automation.Controller.IsProcessingClick) _automation.Controller.ClickOnSprite(IGraphic, centered);
            else
            {
                indexToIncrement += 1;
                _automation.Controller.ReleaseMouseButton(0);
            }
        }

        /// <summary>
        /// Strips HTML formatting so the index counts displayed characters, finds the first
        /// occurrence of the word, and clicks the centre of its first text rectangle offset by the
        /// text's screen position. A text at ScreenX 100 with a rectangle centred at X 40 is
        /// clicked at X 140. The release call does not read the text, so a null text fails only on
        /// the press.
        /// </summary>
        private void ClickWord(IText text, string word) {
            if (!_automation.Controller.IsProcessingClick) {
                var textToParse = text.GetText().StripHtmlFormatting();
                var index = textToParse.IndexOf(word);
                var rect = text.GetTextRects(word, 1, index, true);
                var x = text.ScreenX + rect[0].Center.X;
                var y = text.ScreenY + rect[0].Center.Y;
                Point p = new Point(x, y);
                _automation.Controller.ClickOnPoint(p);
            }
            else _automation.Controller.ReleaseMouseButton(0);
        }

        /// <summary>
        /// Same press-or-release alternation as ClickPic, aimed at a fixed screen point.
        /// </summary>
        private void ClickLoc(Point location) {
            if (!_automation.Controller.IsProcessingClick) _automation.Controller.ClickOnPoint(location);
            else _automation.Controller.ReleaseMouseButton(0);
         }

        //depending on thedataset given, the words used throughout the program will change accordingly
        private void WordsSetup() {
            // Any other DataSet leaves all three arrays null, and states that read them then throw
            // into the automation error log. The list lengths differ by set: data set 2 has five
            // glossary entries but three bold words, so state 7 clicks five entries.
            switch (DataSet) {
                case 1:
                    Headings = new string[] {"Sprite_Land", "Sprite_Water", "Sprite_Air"};
                    BoldWords = new string[] {"path", "track", "highway", "ferry"};
                    GlossaryWords = new string[] {"path:", "track:", "highway:", "ferry:"};
                    break;
                case 2:
                    Headings = new string[] {"Sprite_Living", "Sprite_Not Living"};
                    BoldWords = new string[] {"waste", "grow", "react"};
                    GlossaryWords = new string[] {"waste:", "grow:", "react:", "healthy:", "oxygen:"};
                    break;
                case 3:
                    Headings = new string[] {"Sprite_African Elephants", "Sprite_Asian Elephants"};
                    BoldWords = new string[] {"explore", "communicate", "tusks"};
                    GlossaryWords = new string[] {"tusks:", "explore:", "communicate:", "ivory:", "predator:"};
                    break;
                case 4:
                    Headings = new string[] {"Sprite_Egg", "Sprite_Tadpole", "Sprite_Tadpole with Legs", "Sprite_Froglet", "Sprite_Adult Frog"};
                    BoldWords = new string[] {"amphibians", "life cycle", "tadpoles", "froglet"};
                    GlossaryWords = new string[] {"amphibians:", "life cycle:",  "tadpoles:", "froglet:", "spawn:"};
                    break;
                case 5:
                    Headings = new string[] {"Sprite_New Moon", "Sprite_Full Moon", "Sprite_First and Third Quarter"};
                    BoldWords = new string[] {"orbit", "shadow", "phase"};
                    GlossaryWords = new string[] {"orbit:", "shadow:", "crescent moon:", "gibbous moon:", "phase:", "transition:"};
                    break;
                case 6:
                    Headings = new string[] {"Sprite_The Asteroid Belt", "Sprite_Ceres", "Sprite_Ida and Dactyl"};
                    BoldWords = new string[] {"formation", "gravity", "mass", "solitary", "binary asteroids"};
                    GlossaryWords = new string[] {"formation:", "gravity:", "mass:", "solitary:", "binary asteroids:", "dwarf planet:"};
                    break;
            }
        }

         //The dataset number determines the expected order of states in this activity
        private void SetActivityPath() {
            // Every path runs the table-of-contents, glossary and headings sections, each ending
            // in state 3. The paths differ only afterwards: data set 1 goes straight to 19, data
            // set 2 runs states 13 to 15, and data sets 3 to 6 run states 16 to 18. That gives 16
            // or 20 entries, one per expected CheckActivityPath call.
            switch (DataSet) {
                case 1:
                    ActivityPath = new int[] {1,2,4,5,3,6,7,6,8,9,3,10,11,12,3,19};
                    break;
                case 2:
                    ActivityPath = new int[] {1,2,4,5,3,6,7,6,8,9,3,10,11,12,3,13,14,15,3,19};
                    break;
                case 3:
                    ActivityPath = new int[] {1,2,4,5,3,6,7,6,8,9,3,10,11,12,3,16,17,18,3,19};
                    break;
                case 4:
                    ActivityPath = new int[] {1,2,4,5,3,6,7,6,8,9,3,10,11,12,3,16,17,18,3,19};
                    break;
                case 5:
                    ActivityPath = new int[] {1,2,4,5,3,6,7,6,8,9,3,10,11,12,3,16,17,18,3,19};
                    break;
                case 6:
                    ActivityPath = new int[] {1,2,4,5,3,6,7,6,8,9,3,10,11,12,3,16,17,18,3,19};
                    break;
            }
        }

        /// <summary>
        /// Advances first, then compares. A mismatch is logged and clears _passed, but the run
        /// carries on and the index still moves, so one extra or missing state shifts every later
        /// comparison. If state 3 arrives where index 2 expects 4, the error names 4 as expected
        /// and 3 as actual. A check beyond the last entry throws into the state's outer catch.
        /// </summary>
        private void CheckActivityPath(ref int index, int currentState) {
            index += 1;
            if (currentState != ActivityPath[index]) {
                _logger.Error("Activity did not follow expected path. Expected to be in state (" + ActivityPath[index] + "). Instead went to state (" + currentState + ")");
                _passed = false;
            }
        }

        private void SetFlow()
        {
            // Keys are built by concatenation, so 19 + ".0" gives "19.0", pairing a state number
            // with interaction 0, the interaction at which every state method calls VerifyFlow.
            // Each branch lists every distinct state in that data set's ActivityPath once, all
            // starting false.
            if (DataSet == 1)
            {
                _automation.Flow.Add((1 + ".0"), false);
                _automation.Flow.Add((2 + ".0"), false);
                _automation.Flow.Add((3 + ".0"), false);
                _automation.Flow.Add((4 + ".0"), false);
                _automation.Flow.Add((5 + ".0"), false);
                _automation.Flow.Add((6 + ".0"), false);
                _automation.Flow.Add((7 + ".0"), false);
                _automation.Flow.Add((8 + ".0"), false);
                _automation.Flow.Add((9 + ".0"), false);
                _automation.Flow.Add((10 + ".0"), false);
                _automation.Flow.Add((11 + ".0"), false);
                _automation.Flow.Add((12 + ".0"), false);
                _automation.Flow.Add((19 + ".0"), false);
            }

            if (DataSet == 2)
            {
                _automation.Flow.Add((1 + ".0"), false);
                _automation.Flow.Add((2 + ".0"), false);
                _automation.Flow.Add((3 + ".0"), false);
                _automation.Flow.Add((4 + ".0"), false);
                _automation.Flow.Add((5 + ".0"), false);
                _automation.Flow.Add((6 + ".0"), false);
                _automation.Flow.Add((7 + ".0"), false);
                _automation.Flow.Add((8 + ".0"), false);
                _automation.Flow.Add((9 + ".0"), false);
                _automation.Flow.Add((10 + ".0"), false);
                _automation.Flow.Add((11 + ".0"), false);
                _automation.Flow.Add((12 + ".0"), false);
                _automation.Flow.Add((13 + ".0"), false);
                _automation.Flow.Add((14 + ".0"), false);
                _automation.Flow.Add((15 + ".0"), false);
                _automation.Flow.Add((19 + ".0"), false);
            }

            // DataSet values outside 1 to 6 match no branch and register no flow entries.
            if (DataSet > 2 && DataSet < 7)
            {
                _automation.Flow.Add((1 + ".0"), false);
                _automation.Flow.Add((2 + ".0"), false);
                _automation.Flow.Add((3 + ".0"), false);
                _automation.Flow.Add((4 + ".0"), false);
                _automation.Flow.Add((5 + ".0"), false);
                _automation.Flow.Add((6 + ".0"), false);
                _automation.Flow.Add((7 + ".0"), false);
                _automation.Flow.Add((8 + ".0"), false);
                _automation.Flow.Add((9 + ".0"), false);
                _automation.Flow.Add((10 + ".0"), false);
                _automation.Flow.Add((11 + ".0"), false);
                _automation.Flow.Add((12 + ".0"), false);
                _automation.Flow.Add((16 + ".0"), false);
                _automation.Flow.Add((17 + ".0"), false);
                _automation.Flow.Add((18 + ".0"), false);
                _automation.Flow.Add((19 + ".0"), false);
            }
        }
            #endregion
    }
}
