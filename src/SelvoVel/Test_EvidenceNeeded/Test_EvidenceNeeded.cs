/*
 * Drives the EvidenceNeeded activity without a person by deriving from it. Each state handler lets
 * the base activity run its frame and then sends simulated mouse input at chosen interaction
 * numbers. The constructor records the flow of states expected for the current test mode and data
 * set. Interaction 0 of most states reports arrival through VerifyFlow, and several result states
 * compare the outcome with _correctAnswerExpected, clearing _passed on a mismatch. The helpers are
 * frame-by-frame step machines that press on one call and release on a later one, holding progress
 * in fields such as _switchCounter, _ev_noEV_toclose and _automation.State, and LetsGoState posts
 * the final result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.EvidenceNeeded;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Automation;
using SelvoVel;
using ValneRex.Sprites;
using ValneRex.Framework;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Primitives;


namespace SelvoVel.Test_EvidenceNeeded
{
    #region Test_EvidenceNeeded Class
    /// <summary>
    /// The two AutomationMode attributes declare the Controller and Sequence modes. The rest of the
    /// class reads _automation.TestMode to decide whether to give right or deliberately wrong
    /// answers. Any other mode gets only the seven shared entries that setFlow adds.
    /// </summary>
    [AutomationMode(TestModes.Controller, true)]
    [AutomationMode(TestModes.Sequence, true)]
    [AutomationActivityTest]
    public class Test_EvidenceNeeded : EvidenceNeeded.EvidenceNeeded
    {
        #region Private Members

        /// <summary>
        /// Shared automation service. It supplies the mouse Controller, the Flow table of expected
        /// states, TestMode and the EndTest flag. Its State property also serves as the step cursor
        /// of clickOnTheSentence, which the constructor resets to 0.
        /// </summary>
        protected readonly IAutomation _automation;
        /// <summary>
        /// Only IsGUIMode is read from the detector. It chooses the vertical pixel offsets used
        /// when text positions are turned into click points, because GUI and console runs place the
        /// text differently.
        /// </summary>
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// This property forwards to the shared automation's EndTest flag and stores no state of
        /// its own.
        /// </summary>
        private bool _letsGo { get { return _automation.EndTest;} set { _automation.EndTest = value;} }
        /// <summary>
        /// Logger taken from the activity dependencies. Most debug output is gated by printDebug,
        /// but failure messages and a few Info lines are always written.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Screen point computed on one frame and clicked on a later one. clickOnMainPoint,
        /// section_evidence_question and clickOnTheSentence each overwrite it before their press
        /// step.
        /// </summary>
        private Point _endPoint;
        private string paragraphTxt;
        /// <summary>
        /// _evidence_y_or_n holds the last ArticleContainsEvidence answer. sectionEvidence holds
        /// SectionContainsEvidence(0), so that case 2 of section_evidence_question can tell whether
        /// its no-evidence press was the deliberate wrong answer.
        /// </summary>
        private bool _evidence_y_or_n, sectionEvidence;
        /// <summary>
        /// Sentence texts carried between frames: the Sequence main-point target, the wrong
        /// sentence picked by clickOnTheSentence, the type name found by fact_quote_statistic, and
        /// the sentence chosen by section_evidence_question, which in console mode may be a
        /// shortened copy.
        /// </summary>
        private string _correct_sentence_to_click, _incorrect_sentence_to_click, _evidenceTypeForSentence, _sentence_to_use;

        /// <summary>
        /// Choices that appear in Test_allEvidence, each added once with false. Only the keys and
        /// the count are used. IncorrectTypeState clears this dictionary so that a later
        /// identifySentences call rebuilds it.
        /// </summary>
        private Dictionary<string, bool> _correct_sentence_inSection = new Dictionary<string, bool>();
        /// <summary>
        /// Choices absent from Test_allEvidence, keyed by their text. False means not yet tried and
        /// true means already clicked. Case 4 of section_evidence_question sets the flag, and so
        /// does step 0 of clickOnTheSentence in Sequence mode.
        /// </summary>
        private Dictionary<string, bool> _incorrect_sentence = new Dictionary<string, bool>();
        /// <summary>
        /// Maps the quote, statistic and fact buttons to whether Sequence mode has already clicked
        /// them as a wrong type in the current cycle. It is cleared when
        /// _evidenceTypeSelectionCounter reaches 2.
        /// </summary>
        private Dictionary<IGraphic, bool> _Fact_Quote_Statistic_Buttons = new Dictionary<IGraphic, bool>();
        /// <summary>
        /// Button pressed by article_evidence_noevidence and by case 2 of
        /// section_evidence_question. It is chosen before the press frame and left unchanged for
        /// the release frame.
        /// </summary>
        private IGraphic _clickEvidenceBtn;
        
        /// <summary>
        /// Reference time for the release delay in clickOnMainPoint and clickOnTheSentence. Both
        /// compare it with _dateTime.Now against waitTimeBeforeAction.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Injected clock. After field initialisation, every time read in this class goes through
        /// it, so a test clock controls the release delays.
        /// </summary>
        private readonly IDateTime _dateTime;

        /// <summary>
        /// Snapshot of Test_selText.GetChoices, refreshed by identifySentences and by the Sequence
        /// branch of clickOnMainPoint. fact_quote_statistic removes one entry for each released
        /// type click in Sequence mode.
        /// </summary>
        private List<string> _sentences = new List<string>();
        /// <summary>
        /// Correct evidence texts, filled in by CorrectHasEvidenceState. The Controller branches of
        /// clickOnTheSentence and fact_quote_statistic use its first non-null entry, and
        /// fact_quote_statistic removes that entry after each type click.
        /// </summary>
        private List<string> _allCorrectEvidenceList = new List<string>();
        private List<string> _allInCorrectEvidenceList = new List<string>();

        /// <summary>
        /// False until identifySentences runs. FindEvidenceState, SectionHasEvidenceState and
        /// IncorrectSectionState use it to decide whether a frame identifies sentences or clicks.
        /// Case 2 of section_evidence_question resets it when the paragraph held nothing.
        /// </summary>
        private bool _sentenceIdentified = false;
        /// <summary>
        /// Guards the one-time choice of the starting step in section_evidence_question. It is set
        /// on the first call and never cleared.
        /// </summary>
        private bool _runThisOnce = false;
        /// <summary>
        /// The outcome the driver expects from its last answer. CorrectNoEvidence,
        /// CorrectHasEvidence, CorrectType and ForceCorrectType fail the run when it is false.
        /// IncorrectType and IncorrectEvidence fail the run when it is true.
        /// </summary>
        private bool _correctAnswerExpected = true; 
        /// <summary>
        /// Becomes true once the hint button has been released in IncorrectTypeState. After that,
        /// every frame of that state at interaction 4 goes to fact_quote_statistic.
        /// </summary>
        private bool  _clicked_fact_quote_statistic = false; 
        /// <summary>
        /// When true, HintButtonState calls fact_quote_statistic instead of
        /// section_evidence_question. The Sequence branch of fact_quote_statistic sets it, and the
        /// end of a two-selection cycle clears it.
        /// </summary>
        private bool _dontRunSectionEvidenceMethod = false;
        /// <summary>
        /// Raised at the end of a Sequence type-selection cycle so that HintButtonState runs
        /// identifySentences once before it continues.
        /// </summary>
        private bool _reRunIdenfitySentencesAgain = false;
        /// <summary>
        /// Set when the first section check finds no evidence. Case 2 of section_evidence_question
        /// then returns to sentence choice instead of the hint.
        /// </summary>
        private bool _nothingInTheParagraph = false;
        /// <summary>
        /// Holds -1 until the first state handler copies StateManager.Interaction into it.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Extra vertical pixels added to some console-mode click points. clickOnTheSentence raises
        /// it on each missed click. clickOnRdyButton and HasEvidenceState reset it to 0.
        /// </summary>
        private int _moveEndPointCounter = 0;
        /// <summary>
        /// Character offset added to the text index of a target sentence in console-mode lookups.
        /// It starts at 1, so the click lands after the first character rather than on the
        /// boundary.
        /// </summary>
        private int _counterForParagraphLength = 1;
        /// <summary>
        /// Current step of section_evidence_question, kept between frames. Its starting value is
        /// chosen on the first call, from whether the section holds evidence.
        /// </summary>
        private int _switchCounter = 0;
        /// <summary>
        /// Step of evidence_noEvidence_toClose. It moves from 0 to 1 after the first release.
        /// </summary>
        private int _ev_noEV_toclose = 0;
        /// <summary>
        /// Counts released wrong type clicks in Sequence mode. The release at 1 expects a correct
        /// result, and the next press frame at 2 resets it to 0.
        /// </summary>
        private int _evidenceTypeSelectionCounter = 0;
        /// <summary>
        /// Debug switch, false here. It gates the grid, the mouse indicator and most Warning logs.
        /// </summary>
        private bool printDebug = false;
        /// <summary>
        /// Ensures LetsGoState verifies and posts the final result only once.
        /// </summary>
        private bool posted = false;

        /// <summary>
        /// Run result. The state handlers only ever set it to false, and LetsGoState replaces it
        /// with the value returned by VerifyFlowAtEnd before posting.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Copy of the automation script, taken only when TestType lacks the Sequence flag. Here it
        /// is read only for a count check before debug logging.
        /// </summary>
        private Dictionary<string, object> listScriptString = null;

        /// <summary>
        /// Time of the most recent press in clickOnMainPoint and clickOnTheSentence, and of the
        /// last identifySentences call. The constructor sets it again from the injected clock.
        /// </summary>
        private DateTime _started = DateTime.Now; 
        /// <summary>
        /// Milliseconds a press must last, measured from _startTime, before the release is sent.
        /// </summary>
        private int waitTimeBeforeAction = 2000;

        #endregion

        #region ctor
        /// <summary>
        /// The base constructor builds the activity from the dependencies and the selectable text
        /// factory. The logger is then taken from those same dependencies, and the automation,
        /// detector and clock are stored here.
        /// </summary>
        public Test_EvidenceNeeded(ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime, ISelectableTextFactory selText)
            : base(dependencies, selText)
        {
            _automation = auto;
            _automationDetector = automationDetector;
            _logger = dependencies.Logger;
            // SetupAutomation runs before the flow is built, and setFlow reads the TestMode and
            // DataSet that are needed to choose the expected states.
            _automation.SetupAutomation(this, true);
            // Starting clickOnTheSentence's cursor at 0 means its first call picks a wrong
            // sentence (in Sequence mode) before any point is computed.
            _automation.State = 0;
            _dateTime = dateTime;
            // Read again through the injected clock so that the field initialiser's DateTime.Now
            // does not remain.
            _started = _dateTime.Now;
            // The flow table must exist before the first state handler calls VerifyFlow.
            setFlow();
        }
        #endregion

        #region Automation State 1 : Intro

        /// <summary>
        /// Most handlers below share this shape. If the automation asks to end, they call LetsGo.
        /// Otherwise they run the base state inside its own try, so activity exceptions go to
        /// LogActivityError, and then act on the interaction number, with their own exceptions
        /// going to LogAutomationError. An exception stops only the rest of that frame.
        /// </summary>
        [StateAttribute(STATE_INTRO)]
        public void IntroState()
        {
            // When CheckToEndActivity reports the end, LetsGo runs and the base state logic is
            // skipped for this frame.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
                return;
            }

            try
            {
                // Read before the base call, so the switch acts on the interaction that was
                // current when the frame began, even if the base handler advances it.
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.IntroState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            // Marks this state as reached in the flow table that setFlow built.
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // print grid and mouse indicator
                            if (printDebug)
                            {
                                // These sit in case 0, so the grid and the mouse indicator are
                                // created once, on the first frame of the intro.
                                _automation.Verbose = true;
                                _automation.Controller.CreateGrid(this);
                                _automation.Controller.CreateMouseIndicator(this);
                            }
                            // get the automation script
                            if (_automation.Script != null && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
                            {
                                // The script is taken when present unless TestType includes the
                                // Sequence flag. The bitwise test still works when TestType
                                // combines several flags.
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL");
                                listScriptString = _automation.Script;
                            }
                            else
                                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL");


                            // In UserChooseMainPoint mode the script is only inspected for debug
                            // logging, and no input is sent here.
                            if (_automation.TestMode == TestModes.UserChooseMainPoint)
                            {
                                if (listScriptString != null && listScriptString.Count > 1)
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")");
                                        _logger.Info("@@@@ DEBUG @@@@ - testMode = (" + _automation.TestMode + ")");
                                    }
                                }
                            }
                            else if (printDebug)
                                _logger.Warning("**** DEBUG **** listScriptString = null");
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

        #region Automation State 2 :  ReadArticle

        /// <summary>
        /// Only interaction 5 sends input. clickOnRdyButton presses the check button on one frame
        /// and releases it on the next, so this interaction must last at least two frames for a
        /// full click.
        /// </summary>
        [StateAttribute(STATE_READARTICLE)]
        public void ReadArticleState()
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
                    base.ReadArticleState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }
                    case 3:
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            break;
                        }
                    case 5:
                        {
                            // Each call is half of a click, so this case keeps being entered until
                            // the base state moves on.
                            clickOnRdyButton();
                            break;
                        }
                    case 4:
                        {
                            //do nothing
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 3 :  MainPoint

        /// <summary>
        /// At interaction 2 the driver selects a main-point candidate and then submits it. Which
        /// sentence is selected depends on the mode, as chosen in clickOnMainPoint.
        /// </summary>
        [StateAttribute(STATE_MAINPOINT)]
        public void MainPointState()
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
                    base.MainPointState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }
                    case 2:
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                             }

                            // A grayed check button means nothing is selected yet, so the driver
                            // selects first and submits on a later frame.
                            if (Test_checkBtn.IsGrayed)
                            {
                                // clickOnMainPoint itself needs a press frame and one or more
                                // release frames, and its release waits for waitTimeBeforeAction.
                                clickOnMainPoint();
                            }
                            else
                            {
                                clickOnRdyButton();
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        #endregion

        #region Automation State 4  :  CorrectPoints

        /// <summary>
        /// States with nothing to click hand their base call to EmptyAutomationState together with
        /// the state and interaction numbers. These handlers send no input of their own.
        /// </summary>
        [StateAttribute(STATE_CORRECTPOINT)]
        public void CorrectPointState()
        {
            _automation.EmptyAutomationState(
                delegate
                {
                    base.CorrectPointState();
                },
                StateManager.State, StateManager.Interaction);
        }

        #endregion

        #region Automation State 5 : HasEvidenceState

        /// <summary>
        /// Interaction 4 answers the whole-article evidence question through
        /// article_evidence_noevidence.
        /// </summary>
        [StateAttribute(STATE_HASEVIDENCE)]
        public void HasEvidenceState()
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
                    base.HasEvidenceState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }
                    case 4:
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            article_evidence_noevidence();

                            //set these to 0 for Automation of not having the main point first.
                            _moveEndPointCounter = 0;
                            // _counterForParagraphLength goes back to 1, its starting value, while
                            // the pixel counter goes to 0.
                            _counterForParagraphLength = 1;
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

        #region Automation State 6  :  CorrectNoEvidenceState

        /// <summary>
        /// setFlow adds this state only for data sets 3, 8 and 10 in Controller mode. Its
        /// interaction 0 fails the run if the driver had aimed for a wrong answer.
        /// </summary>
        [StateAttribute(STATE_CORRECT_NOEVIDENCE)]
        public void CorrectNoEvidenceState()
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
                    base.CorrectNoEvidenceState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            {
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);

                                if (!_correctAnswerExpected)
                                {
                                    _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State ({0}) when Incorrect answer was expected.", base.StateManager.State));
                                    _passed = false;
                                }

                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                                }
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        #endregion

        #region Automation State 7 : CorrectHasEvidenceState

        /// <summary>
        /// Interaction 0 checks the expected outcome, and interaction 3 captures the evidence list
        /// that later Controller clicks consume.
        /// </summary>
        [StateAttribute(STATE_CORRECT_HASEVIDENCE)]
        public void CorrectHasEvidenceState()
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
                    base.CorrectHasEvidenceState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                 
                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", base.StateManager.State, base.StateManager.Interaction));
                            }

                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State ({0}) when Incorrect answer was expected.", base.StateManager.State));
                                _passed = false;
                            }
                            break;
                        }
                    case 3:
                        {
                            // The correct evidence list is captured here for use by the
                            // Controller-mode clicking in FindEvidence and TypeOfEvidence.
                            _allCorrectEvidenceList = base.Test_allEvidence;
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 8  :  FindEvidenceState

        /// <summary>
        /// At interaction 1, the first frame only classifies the choices. Later frames alternate
        /// between clicking a sentence and clicking check, depending on whether the check button is
        /// still grayed.
        /// </summary>
        [StateAttribute(STATE_FINDEVIDENCE)]
        public void FindEvidenceState()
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
                    base.FindEvidenceState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", base.StateManager.State, base.StateManager.Interaction));
                            }
                            break;
                        }
                    case 1:
                        {
                            if (!_sentenceIdentified)
                            {
                                // After this call _sentenceIdentified is true, so the next frame
                                // takes the click branch.
                                identifySentences();
                            }
                            else
                            {

                                if (Test_checkBtn.IsGrayed)
                                {
                                    // clickOnTheSentence spreads its work over several frames:
                                    // pick a sentence, compute the point, then press and release.
                                    clickOnTheSentence();
                                }
                                else
                                {
                                    clickOnRdyButton();
                                }
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 9  :   TypeOfEvidenceState

        /// <summary>
        /// Interaction 5 makes sure the three type buttons are registered and then lets
        /// fact_quote_statistic choose one.
        /// </summary>
        [StateAttribute(STATE_TYPEOFEVIDENCE)]
        public void TypeOfEvidenceState()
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
                    base.TypeOfEvidenceState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }
                    case 5:
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }

                            // The buttons are registered once with a not-clicked flag.
                            // fact_quote_statistic uses these flags to click each wrong type at
                            // most once per cycle.
                            if (!_Fact_Quote_Statistic_Buttons.ContainsKey(Test_quoteBtn))
                            {
                                // The ContainsKey checks stop repeated frames from adding the same
                                // button twice, because Dictionary.Add throws on a duplicate key.
                                _Fact_Quote_Statistic_Buttons.Add(Test_quoteBtn, false);
                            }

                            if (!_Fact_Quote_Statistic_Buttons.ContainsKey(Test_statBtn))
                            {
                                _Fact_Quote_Statistic_Buttons.Add(Test_statBtn, false);
                            }

                            if (!_Fact_Quote_Statistic_Buttons.ContainsKey(Test_factBtn))
                            {
                                _Fact_Quote_Statistic_Buttons.Add(Test_factBtn, false);
                            }
                         
                            fact_quote_statistic();
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        #endregion

        #region Automation State 10  :   CorrectTypeState

        /// <summary>
        /// Only interaction 0 is handled. It reports arrival and fails the run if a wrong answer
        /// had been expected.
        /// </summary>
        [StateAttribute(STATE_CORRECT_TYPE)]
        public void CorrectTypeState()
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
                    base.CorrectTypeState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }

                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State ({0}) when Incorrect answer was expected.", base.StateManager.State));
                                _passed = false;
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        } 
        #endregion

        #region Automation State 11  :   IncorrectTypeState

        /// <summary>
        /// Interaction 0 fails the run when a correct answer was expected. Interaction 4 first
        /// completes a hint click and then chooses types on later frames.
        /// </summary>
        [StateAttribute(STATE_INCORRECT_TYPE)]
        public void IncorrectTypeState()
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
                    base.IncorrectTypeState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }


                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            if (_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Incorrect Answer State ({0}) when correct answer was expected.", StateManager.State));
                                _passed = false;
                            }
                            break;
                        }
                    case 4:
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                             }

                            // The hint button is clicked and released once. After that, each later
                            // frame goes on to choose an evidence type.
                            if (!_clicked_fact_quote_statistic)
                            {
                                if (_automation.Controller.IsMouseButtonPressed(0))
                                {
                                    if (printDebug)
                                    {
                                        _logger.Warning(string.Format("@@@@@@----- State ({0}.{1}) Release the HINT button ------@@@@@@", StateManager.State, StateManager.Interaction));
                                    }

                                    // The hint counts as clicked only on release, so a held press
                                    // is finished before the type choices begin.
                                    _automation.Controller.ReleaseMouseButton(0, true);
                                    _clicked_fact_quote_statistic = true;
                                }
                                else
                                {
                                    _automation.Controller.ClickOnSprite(Test_hintBtn, true);
                                }
                            }
                            else
                            {
                                fact_quote_statistic();
                            }

                            // Clearing both lists forces the section logic to rebuild them from
                            // the current choices.
                            _incorrect_sentence.Clear();
                            _correct_sentence_inSection.Clear();

                            break;
                        }
                }
            }

            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 12 : ForceCorrectTypeState

        /// <summary>
        /// setFlow adds this state in Sequence mode for data sets other than 3, 8 and 10. Its check
        /// fails the run if a wrong answer was still expected on arrival.
        /// </summary>
        [StateAttribute(STATE_FORCECORRECT_TYPE)]
        public void ForceCorrectTypeState()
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
                    base.ForceCorrectTypeState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (!_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Correct Answer State ({0}) when Incorrect answer was expected.", base.StateManager.State));
                                _passed = false;
                            }
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                             }

                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 13  :   FindAnotherState

        /// <summary>
        /// Interaction 2 repeats the click logic of FindEvidenceState without the identification
        /// step. The cursor in _automation.State is not reset here, so clickOnTheSentence carries
        /// on from the step it last reached.
        /// </summary>
        [StateAttribute(STATE_FINDANOTHER)]
        public void FindAnotherState()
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
                    base.FindAnotherState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                             }

                            break;
                        }
                    case 2:
                        {
                            // A grayed check button means no sentence is selected yet, so the
                            // sentence is clicked before check.
                            if (Test_checkBtn.IsGrayed)
                            {
                                clickOnTheSentence();
                            }
                            else
                            {
                                clickOnRdyButton();
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("  ########click on sentence(2nd time around)########Test_checkBtn.IsGrayed: ({0})###############################################", Test_checkBtn.IsGrayed));
                                 }
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }

        #endregion

        #region Automation State 14  :   IncorrectEvidenceState

        /// <summary>
        /// Interaction 0 fails the run if a correct answer was expected. Interaction 3 only logs.
        /// </summary>
        [StateAttribute(STATE_INCORRECT_EVIDENCE)]
        public void IncorrectEvidenceState()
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
                    base.IncorrectEvidenceState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            if (_correctAnswerExpected)
                            {
                                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - In Incorrect Answer State ({0}) when correct answer was expected.", StateManager.State));
                                _passed = false;
                            }
                            break;
                        }
                    case 3:
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 15  :   SectionHasEvidenceState

        /// <summary>
        /// Interaction 3 drives the section machine. If sentences have not been classified yet,
        /// this frame classifies them and the machine starts on the next one.
        /// </summary>
        [StateAttribute(STATE_SECTIONHASEVIDENCE)]
        public void SectionHasEvidenceState()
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
                    base.SectionHasEvidenceState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }
                    case 3:
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            if (_sentenceIdentified)
                            {
                                section_evidence_question();
                            }
                            else
                            {
                                identifySentences();
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 16 :   CorrectSectionState

        /// <summary>
        /// No input is sent. The base state runs through EmptyAutomationState.
        /// </summary>
        [StateAttribute(STATE_CORRECT_SECTION)]
        public void CorrectSectionState()
        {
            _automation.EmptyAutomationState(
                delegate
                {
                    base.CorrectSectionState();
                },
                StateManager.State, StateManager.Interaction);
        }


        #endregion

        #region Automation State 17  :   IncorrectSectionState

        /// <summary>
        /// Interaction 3 is handled the same way as in SectionHasEvidenceState. Interaction 0
        /// reports arrival but does not check _correctAnswerExpected.
        /// </summary>
        [StateAttribute(STATE_INCORRECT_SECTION)]
        public void IncorrectSectionState()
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
                    base.IncorrectSectionState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }


                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;
                        }
                    case 3:
                        {
                            if (_sentenceIdentified)
                            {
                                section_evidence_question();
                            }
                            else
                            {
                                identifySentences();
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 18 : ApprovArticleState

        /// <summary>
        /// Interaction 6 hands control to evidence_noEvidence_toClose, which keeps pressing an
        /// evidence button until the state changes.
        /// </summary>
        [StateAttribute(STATE_APPROVEARTICLE)]
        public void ApprovArticleState()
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
                    base.ApprovArticleState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }
                    case 6:
                        {

                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                         }
                            evidence_noEvidence_toClose();
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 19  :   CorrectApprovalState

        /// <summary>
        /// No input is sent. The base state runs through EmptyAutomationState.
        /// </summary>
        [StateAttribute(STATE_CORRECT_APPROVAL)]
        public void CorrectApprovalState()
        {
            _automation.EmptyAutomationState(
                delegate
                {
                    base.CorrectApprovalState();
                },
                StateManager.State, StateManager.Interaction);
        }


        #endregion

        #region Automation State 20  :  IncorrectApprovalState

        /// <summary>
        /// Interaction 3 uses the same closing clicks as ApprovArticleState. This handler does not
        /// check _correctAnswerExpected.
        /// </summary>
        [StateAttribute(STATE_INCORRECT_APPROVAL)]
        public void IncorrectApprovalState()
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
                    base.IncorrectApprovalState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }

                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }
                    case 3:
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                         }

                            evidence_noEvidence_toClose();
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State 21:  HintButtonState

        /// <summary>
        /// Interaction 2 either continues the section step machine or, during a Sequence
        /// type-selection cycle, continues choosing types.
        /// </summary>
        [StateAttribute(STATE_HINTBUTTON)]
        public void HintButtonState()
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
                    base.HintButtonState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }
                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        }

                    case 2:
                        {

                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }

                                #region Click on sections that have not been selected
                            // A reset at the end of a type-selection cycle requests fresh sentence
                            // lists before continuing.
                            if (_reRunIdenfitySentencesAgain)
                            {
                                identifySentences();
                                _reRunIdenfitySentencesAgain = false;
                            }

                            if (!_dontRunSectionEvidenceMethod)
                            {
                                section_evidence_question();
                            }
                            else
                            {
                                // While a Sequence type-selection cycle is running, each frame
                                // comes here until the counter in fact_quote_statistic reaches 2
                                // and clears the flag.
                                fact_quote_statistic();
                            }
                                #endregion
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

        #region Automation State 23 : Stamp State

        /// <summary>
        /// No input is sent. The base state runs through EmptyAutomationState.
        /// </summary>
        [StateAttribute(STATE_STAMP)]
        public void StampState()
        {
            _automation.EmptyAutomationState(
                delegate
                 {
                    base.StampState();
                 },
                 StateManager.State, StateManager.Interaction);
        }
        #endregion

        #region Automation State 22  :  OutroState

        /// <summary>
        /// No input is sent. The base state runs through EmptyAutomationState.
        /// </summary>
        [StateAttribute(STATE_OUTRO)]
        public void OutroState()
        {
            _automation.EmptyAutomationState(
                delegate
                {
                    base.OutroState();
                },
                StateManager.State, StateManager.Interaction);
        }
        #endregion

        #region Automation State 24 : LetsGo State

        /// <summary>
        /// Interaction 2 posts the final result on its first frame and ends the activity on each
        /// later frame.
        /// </summary>
        [StateAttribute(STATE_LETSGO)]
        public void LetsGoState()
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
                    base.LetsGoState();
                }
                catch (Exception e)
                {
                    _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
                }


                switch (_currentInteraction)
                {
                    case 0:
                        {
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            break;
                        }
                    case 2:
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%", StateManager.State, StateManager.Interaction));
                            }
                            // The final result is posted once. Later frames only advance the
                            // activity, because the asynchronous post needs time before shutdown.
                            if (!posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);

                                // posted is set before logging and posting, so a later frame does
                                // not repeat the verification even if posting throws.
                                posted = true;

                                // Don't exit the program here because the post is asynchronous and doesn't chug so it may 
                                // not have enough time to finish before we shut program down.
                                _logger.Info(string.Format("Automation LetsGo"));
                                if (printDebug)
                                    _logger.Info(string.Format("<><><><><><><><><><> Final state, exiting program - State: ({0}) Interaction: ({1})", StateManager.State, StateManager.Interaction));
                                _logger.Info(string.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]", _passed, DataSet, _automation.TestMode.ToString()));

                                // PostFinalResult receives _passed after VerifyFlowAtEnd has
                                // combined it with the flow check.
                                _automation.PostFinalResult(_passed);
                            }
                            else
                            {

                                // Each frame after the post asks the automation to finish the
                                // activity.
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Automation State (Negative) -9999 :  RewardScreen State

        /// <summary>
        /// Registered under state number -9999. setFlow adds no entry for it, and it does not call
        /// VerifyFlow.
        /// </summary>
        [StateAttribute(-9999)]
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
                    // Interaction 53 is where the reward screen hands control back to the
                    // automation.
                    case 53:
                        {
                            // Other interactions of the reward screen send no input.
                            _automation.AutomationLetsGo(this);
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
            }
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the flow table of expected states as keys made of the state constant followed by
        /// ".0", each set to false. For example, a state constant of 7 gives the key "7.0". Seven
        /// entries are common, and the rest depend on the mode and the data set.
        /// </summary>
        private void setFlow()
        {
            _logger.Info(string.Format(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow, Dataset: ({0}), Mode: ({1}) <<<<<<<<<<<<<<<<<<<<<<<<<<", this.DataSet, _automation.TestMode.ToString()));

            _automation.Flow.Add(string.Format("{0}.0", STATE_INTRO ), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_READARTICLE), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_MAINPOINT), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_CORRECTPOINT), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_HASEVIDENCE), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_STAMP), false);
            _automation.Flow.Add(string.Format("{0}.0", STATE_LETSGO), false);
            // The expected state flow depends on mode and data set. Data sets 3, 8 and 10 take the
            // no-evidence path, so the evidence-finding and type states are excluded for them.
            if (_automation.TestMode == TestModes.Controller)
            {
                // The two Controller tests are complements, so each data set falls into exactly
                // one of them.
                if ((base.DataSet != 3) && (base.DataSet != 8) && (base.DataSet != 10) )
                {
                    _automation.Flow.Add(string.Format("{0}.0", STATE_CORRECT_HASEVIDENCE), false);
                    _automation.Flow.Add(string.Format("{0}.0", STATE_FINDEVIDENCE), false);
                    _automation.Flow.Add(string.Format("{0}.0", STATE_TYPEOFEVIDENCE), false);
                    _automation.Flow.Add(string.Format("{0}.0", STATE_CORRECT_TYPE), false);
                    _automation.Flow.Add(string.Format("{0}.0", STATE_FINDANOTHER), false);
                    _automation.Flow.Add(string.Format("{0}.0", STATE_CORRECT_APPROVAL), false);
                    _automation.Flow.Add(string.Format("{0}.0", STATE_OUTRO), false);
                }

                if ((base.DataSet == 3) || (base.DataSet == 8) || (base.DataSet == 10)  )
                {
                    _automation.Flow.Add(string.Format("{0}.0", STATE_CORRECT_NOEVIDENCE), false);
                }
            }
            if (_automation.TestMode == TestModes.Sequence)
            {
                // For example, Sequence data set 8 skips the two type-retry states and the
                // TYPEOFEVIDENCE and OUTRO entries but still gets INCORRECT_APPROVAL. Data set 5
                // gets the type states but not INCORRECT_APPROVAL.
                if ((base.DataSet != 3) && (base.DataSet != 8) && (base.DataSet != 10))
                {
                    _automation.Flow.Add(string.Format("{0}.0", STATE_INCORRECT_TYPE), false);
                    _automation.Flow.Add(string.Format("{0}.0", STATE_FORCECORRECT_TYPE), false);
                }

                // Data sets 11 and 5 are not expected to reach IncorrectApprovalState in Sequence
                // mode.
                if ( (base.DataSet != 11) && (base.DataSet !=5 ))
                {
                    // Data set 11 takes the same exclusion here, while still getting the
                    // type-related entries.
                    _automation.Flow.Add(string.Format("{0}.0", STATE_INCORRECT_APPROVAL), false);
                }

                if ((base.DataSet != 3) && (base.DataSet != 8) && (base.DataSet != 10) )
                {
                    _automation.Flow.Add(string.Format("{0}.0", STATE_TYPEOFEVIDENCE), false);
                    _automation.Flow.Add(string.Format("{0}.0", STATE_OUTRO), false);
                }
                // These seven entries are added for every Sequence data set.
                _automation.Flow.Add(string.Format("{0}.0", STATE_INCORRECT_EVIDENCE), false);
                _automation.Flow.Add(string.Format("{0}.0", STATE_SECTIONHASEVIDENCE), false);
                _automation.Flow.Add(string.Format("{0}.0", STATE_CORRECT_SECTION), false);
                _automation.Flow.Add(string.Format("{0}.0", STATE_INCORRECT_SECTION), false);
                _automation.Flow.Add(string.Format("{0}.0", STATE_APPROVEARTICLE), false);
                _automation.Flow.Add(string.Format("{0}.0", STATE_CORRECT_APPROVAL), false);
                _automation.Flow.Add(string.Format("{0}.0", STATE_HINTBUTTON), false);
            }
        }

        /// <summary>
        /// Presses or releases the check button, one half per call, and decides by whether the
        /// primary button is held.
        /// </summary>
        private void clickOnRdyButton()
        {
            if (printDebug)
            {
                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% clickOnRdyButton %%%%%%%%%%%%%%%%%%%%"));
                _logger.Warning(string.Format("   @@@@@@Test mode:  ({0}) ------@@@@@@", _automation.TestMode ));
             }

            // Each call performs only half of a click: it releases if the button is held and
            // presses otherwise. A full click therefore takes two frames.
            if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
            {
                if (printDebug)
                {
                    _logger.Warning(string.Format("@@@@@@----- (clickOnCheckButton) Release the mouse button ------@@@@@@"));
                 }
                _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                // _moveEndPointCounter is reset after submitting so the next sentence click starts
                // without an accumulated offset.
                _moveEndPointCounter = 0;
            }
            else
            {
                // ClickOnSprite presses on the button. The branch above releases it on a later
                // call, while IsMouseButtonPressed reports it held.
                _automation.Controller.ClickOnSprite(Test_checkBtn, true);
            }

        }

        /// <summary>
        /// Computes the target point and then performs one press or release. Controller mode aims
        /// at Test_data.MainPoint and expects a correct answer. Sequence mode aims at another
        /// choice and expects a wrong one. In any other mode no point is computed and the last
        /// _endPoint is used.
        /// </summary>
        private void clickOnMainPoint()
        {
            if (printDebug)
            {
                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% clickOnMainPoint %%%%%%%%%%%%%%%%%%%%"));
                _logger.Warning(string.Format("   @@@@@@Test mode:  ({0}) ------@@@@@@", _automation.TestMode));
            }

            if (_automation.TestMode == TestModes.Controller)
            {
                // The +1 offset targets the second character of the main point, which is inside
                // the sentence rather than on its boundary.
                Point mainPntLoc = Test_selText.TextObject.ConvertPositionToLocation(Test_selText.TextObject.GetText().IndexOf(Test_data.MainPoint) + 1) + Test_selText.Location;
                // The main point is the right answer, so a correct state should follow.
                _correctAnswerExpected = true;

                if (_automationDetector.IsGUIMode)
                {
                    // The GUI offset is a fixed 11 pixels. In console mode _moveEndPointCounter
                    // grows on retries, shifting the click lower each time until a selection
                    // registers.
                    _endPoint = new Point(mainPntLoc.X, mainPntLoc.Y + 11);
                }
                else
                {
                    // _moveEndPointCounter grows only in clickOnTheSentence and is reset by
                    // clickOnRdyButton, so here it holds whatever those left.
                    _endPoint = new Point(mainPntLoc.X, mainPntLoc.Y + _moveEndPointCounter);
                }
            }
            if (_automation.TestMode == TestModes.Sequence)
            {
                _correctAnswerExpected = false ;
                // Choices are read again on every call, so the target is chosen again each frame.
                // If no choice qualifies, _correct_sentence_to_click keeps its earlier value,
                // which is null at first. String.IndexOf throws ArgumentNullException on null, and
                // MainPointState logs it.
                _sentences = Test_selText.GetChoices().ToList();
        
                 for (int i = 0; i < _sentences.Count ; i++)
                 {
                     // The null test comes first so ToString is never called on a null choice. The
                     // comparison is plain string equality.
                     if ( (_sentences[i] != null ) && (_sentences[i]).ToString() != (Test_data.MainPoint).ToString())
                    {
                        if (printDebug)
                        {
                            _logger.Warning(string.Format("@@@@@@----- (clickOnMainPoint) Sentence to click on: ({0}) ------@@@@@@", ((_sentences[i])).ToString()));
                         }
                        _correct_sentence_to_click = _sentences[i];
                        break;
                    }
                }

                // Sequence mode clicks the first non-null choice that is not the main point, so an
                // incorrect answer is expected. _counterForParagraphLength grows each time the
                // press is held, nudging the character position forward on retries.
                Point mainPntLoc = Test_selText.TextObject.ConvertPositionToLocation(Test_selText.TextObject.GetText().IndexOf(_correct_sentence_to_click) + _counterForParagraphLength) + Test_selText.Location;

                if (_automationDetector.IsGUIMode)
                {
                    _endPoint = new Point(mainPntLoc.X, mainPntLoc.Y + 11);
                }
                else
                {
                    _endPoint = new Point(mainPntLoc.X, mainPntLoc.Y +  _moveEndPointCounter);
                }

                if (printDebug)
                {
                    _logger.Warning(string.Format(" %%%%%@@@@@ (clickOnTheSentence) @@@@@%%%%% moveEndPointCounter: ({0}) ", _moveEndPointCounter));
                    _logger.Warning(string.Format(" %%%%%@@@@@ (clickOnTheSentence) @@@@@%%%%% _counterForParagraphLength: ({0}) ", _counterForParagraphLength));
                     }
            }

            if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
            {
                if (printDebug)
                {
                    _logger.Warning(string.Format("@@@@@@----- (ClickOnMainPoint) Release the mouse button ------@@@@@@"));
                    _logger.Warning(string.Format("  ********** checkBtn.isGrayed after MainPoint clicked: ({0}) %%%%%%%%%%%%%%%%%%%%", Test_checkBtn.IsGrayed));
                 }

                // The release happens only once more than waitTimeBeforeAction (2000 ms) has
                // passed since _startTime. Note that the press branch sets _started, not
                // _startTime.
                if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTimeBeforeAction)
                {
                    // Until the delay has passed the button stays held, and this branch runs again
                    // on the next frame.
                    _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                }
                // Incremented on every held frame, whether or not the release was sent. The
                // Controller branch uses a fixed +1 and ignores it.
                _counterForParagraphLength++;
            }
            else
            {
                _started = _dateTime.Now;

                // ClickOnPoint presses at the precomputed _endPoint, and the branch above
                // completes the click on a later frame.
                _automation.Controller.ClickOnPoint(_endPoint);

                if (printDebug)
                {
                    _logger.Warning(string.Format("@@@@@@----- (ClickOnMainPoint) %%%% Click on the main point %%%% ------@@@@@@"));
                    }
           }
        }


        /// <summary>
        /// Chooses the evidence or no-evidence button for the whole article and performs one half
        /// of the click. For example, for an article with evidence, Controller mode presses
        /// Test_evBtn and expects a correct state, while Sequence mode presses Test_noevBtn and
        /// expects a wrong one.
        /// </summary>
        private void article_evidence_noevidence()
        {
            if (printDebug)
            {
                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% article_evidence_noevidence %%%%%%%%%%%%%%%%%%%%"));
                _logger.Warning(string.Format("   @@@@@@Test mode:  ({0}) ------@@@@@@", _automation.TestMode));
             }

            // Evaluated on every call, so the press and release frames choose the same button as
            // long as the article's answer does not change.
            _evidence_y_or_n = ArticleContainsEvidence();



            if (_automation.TestMode == TestModes.Controller)
            {
                _correctAnswerExpected = true;
                if (_evidence_y_or_n)
                {
                    _clickEvidenceBtn = Test_evBtn;
                }
                else
                {
                    _clickEvidenceBtn = Test_noevBtn;
                }
            }

            if (_automation.TestMode == TestModes.Sequence)
            {
                _correctAnswerExpected = false;
                if (_evidence_y_or_n)
                {
                    _clickEvidenceBtn = Test_noevBtn;
                }
                else
                {
                    _clickEvidenceBtn = Test_evBtn;
                }
            }

            // A press from the previous frame is released before anything new is clicked.
            if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
            {
                if (printDebug)
                {
                    _logger.Warning(string.Format("@@@@@@----- (article_evidence_noevidence) Release the mouse button ------@@@@@@"));
                 }
                _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
            }
            else
            {
                _automation.Controller.ClickOnSprite(_clickEvidenceBtn, true);
            }

        }

        /// <summary>
        /// Drives the section evidence question one mouse half-click per frame. It first chooses a
        /// starting step from whether section 0 holds evidence. After that, it tries each untried
        /// wrong sentence and then the correct sentences, and it goes back to identifySentences
        /// after a correct check. _correctAnswerExpected is updated along the way so the result
        /// states can check the outcome.
        /// </summary>
        private void section_evidence_question()
        {
            if (printDebug)
            {
                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% section_evidence_question, Test mode: ({0}) %%%%%%%%%%%%%%%%%%%%", _automation.TestMode));
            }

            int index = 0;
            Point endLoc = new Point();
            // index is always 0, so only the first section is consulted.
            sectionEvidence = SectionContainsEvidence(index);

            // The first call decides the entry path only once. If the section has evidence, the
            // driver deliberately clicks "no evidence" (case 2) and expects a wrong answer. If it
            // has none, the driver starts at the hint (case 0).
            if (!_runThisOnce)
            {
                if (sectionEvidence)
                {
                    _clickEvidenceBtn = Test_noevBtn;
                    _switchCounter = 2;
                    _runThisOnce = true;
                    _correctAnswerExpected = false;
                }
                else
                {
                    // _nothingInTheParagraph stays true once set, which affects every later
                    // release in case 2.
                    _nothingInTheParagraph = true;
                    _switchCounter = 0;
                    _runThisOnce = true;
                }
            }

            // This is a step machine driven by _switchCounter. Each call does one mouse press or
            // one release per frame. 0 is hint, 1 is choose a sentence, 2 is an evidence button, 3
            // is click the sentence, 4 is check, and 5 is re-identify.
            switch (_switchCounter)
            {
                case 0:
                    {
                        if (printDebug)
                        {
                            _logger.Warning(string.Format("   %%%%%%%<<<<section_evidence_question>>>>%%%%%%%  Switchcounter: ({0}) ", _switchCounter));
                         }
                        if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("@@@@@@ ^^^^^^^ (section_evidence_question) Release the HINT button ^^^^^^^ @@@@@@"));
                            }

                            _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                            // Step 1 follows only after the release, so the hint press is complete
                            // before a sentence is chosen.
                            _switchCounter = 1;
                        }
                        else
                        {
                            _automation.Controller.ClickOnSprite(Test_hintBtn, true);
                        }
                        break;
                    }

                case 1:
                    {
                        if (printDebug)
                        {
                            _logger.Warning(string.Format("@@@@@@ ^_^_^_^_^_^_^_^_ (section_evidence_question) Case 1\t _^_^_^_^_^_^_^_ @@@@@@"));
                            _logger.Warning(string.Format(" %%%%%@@@@@ (clickOnTheSentence) @@@@@%%%%% moveEndPointCounter: ({0}) ", _moveEndPointCounter));
                            _logger.Warning(string.Format(" %%%%%@@@@@ (clickOnTheSentence) @@@@@%%%%% _counterForParagraphLength: ({0}) ", _counterForParagraphLength));
                      }

                        // Wrong sentences still marked false are tried before correct ones. The
                        // last false entry found wins, because the loop does not break.
                        if (_incorrect_sentence.ContainsValue(false))
                        {
                            // A wrong sentence is about to be submitted, so an incorrect state
                            // should follow.
                            _correctAnswerExpected = false;
                            foreach (KeyValuePair<string, bool> temp in _incorrect_sentence)
                            {
                                if (!temp.Value)
                                {
                                    _sentence_to_use = temp.Key;

                                    _logger.Info(string.Format("          @@--@@@--@@@--@@@--@@@  Wrong sentence to be clicked ({0})\t@@@--@@@--@@@--@@@--@@", (_sentence_to_use).ToString()));
                                    if (_automationDetector.IsGUIMode)
                                    {
                                        // GUI mode always targets the second character. Console
                                        // mode uses _counterForParagraphLength, which this method
                                        // never changes.
                                        endLoc = Test_selText.TextObject.ConvertPositionToLocation(Test_selText.TextObject.GetText().IndexOf(_sentence_to_use) + 1) + Test_selText.Location;
                                    }
                                    else
                                    {
                                        endLoc = Test_selText.TextObject.ConvertPositionToLocation(Test_selText.TextObject.GetText().IndexOf(_sentence_to_use) + _counterForParagraphLength) + Test_selText.Location;
                                        if (printDebug)
                                        {
                                            _logger.Warning(string.Format("           @@@--@@@  X, Y ({0})\t @@@--@@@--@@@--@@@--@@", Test_selText.Location));
                                            _logger.Warning(string.Format("           @@@--@@@  Height ({0})\t @@@--@@@--@@@--@@@--@@", Test_selText.Height));
                                            _logger.Warning(string.Format("           @@@--@@@  Width ({0})\t @@@--@@@--@@@--@@@--@@", Test_selText.Width));
                                         }
                                    }
                                }
                            }
                        }
                        else
                        {

                            if (printDebug)
                            {
                                _logger.Warning(string.Format("\t\t*@@@@@@  (section_evidence_question) _correct_sentence_inSecion.count ({0})\t@@@@@@*", _correct_sentence_inSection.Count));
                             }

                            // With no untried wrong sentence left, a remaining correct sentence
                            // should be accepted.
                            _correctAnswerExpected = true;
                            if (_correct_sentence_inSection.Count != 0)
                            {
                                // Only the last key survives the loop, so the sentence clicked is
                                // the last correct sentence in dictionary enumeration order.
                                foreach (string tt in _correct_sentence_inSection.Keys)
                                {
                                    _sentence_to_use = tt;
                                    _logger.Info(string.Format("           @@--@@@--@@@--@@@--@@@  Correct sentence to be clicked ({0})\t @@@--@@@--@@@--@@@--@@", (_sentence_to_use).ToString()));
                                }

                                if (_automationDetector.IsGUIMode)
                                {
                                    endLoc = Test_selText.TextObject.ConvertPositionToLocation(Test_selText.TextObject.GetText().IndexOf(_sentence_to_use) + 1) + Test_selText.Location;
                                }
                                else
                                {
                                    // In console mode the click target skips the first ninth of
                                    // the sentence and then searches for the rest, so the click
                                    // lands inside the sentence and not on its first character.
                                    // For a 45-character sentence, 45/9 = 5 characters are
                                    // dropped. This also shortens _sentence_to_use, so a later key
                                    // lookup on _incorrect_sentence uses the shortened text.
                                    int _clicKPoint = (_sentence_to_use.Length)/9;
                                    _sentence_to_use = _sentence_to_use.Remove(0, _clicKPoint);
                                    endLoc = Test_selText.TextObject.ConvertPositionToLocation(Test_selText.TextObject.GetText().IndexOf(_sentence_to_use) + _counterForParagraphLength) + Test_selText.Location;
                            

                                    if (printDebug)
                                    {
                                        _logger.Warning(string.Format("           @@@--@@@  X, Y ({0})\t @@@--@@@--@@@--@@@--@@", Test_selText.Location));
                                        _logger.Warning(string.Format("           @@@--@@@  Height ({0})\t @@@--@@@--@@@--@@@--@@", Test_selText.Height));
                                        _logger.Warning(string.Format("           @@@--@@@  Width ({0})\t @@@--@@@--@@@--@@@--@@", Test_selText.Width));
                                     }
                                }
                            }
                            else
                            {
                                // With no untried wrong sentence and no correct sentence known,
                                // the driver presses no evidence and expects a wrong answer. The
                                // break leaves case 1 before _endPoint and step 3 are set.
                                _clickEvidenceBtn = Test_noevBtn;
                                _correctAnswerExpected = false;
                                _switchCounter = 2;
                                break;
                            }
                        }

                        if (_automationDetector.IsGUIMode)
                        {
                            // The GUI and console layouts need different vertical nudges to land
                            // inside the text line: 11 pixels in GUI mode and 3 in console mode.
                            _endPoint = new Point(endLoc.X, endLoc.Y + 11);
                        }
                        else
                        {
                            _endPoint = new Point(endLoc.X, endLoc.Y +  3);
                        }

                        // Step 3 presses at _endPoint on the next frame.
                        _switchCounter = 3;

                        break;
                    }

                case 2:
                    {
                        if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("@@@@@@ ^_^_^_^_^_^_^_^_ (section_evidence_question) Release the no evidence button _^_^_^_^_^_^_^_ @@@@@@"));
                            }
                            // The evidence button is complete. Where the machine goes next depends
                            // on whether the paragraph held anything.
                            _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);

                            // With an empty paragraph, the driver returns to sentence selection
                            // and forces identifySentences to run again on the next pass.
                            if (_nothingInTheParagraph)
                            {
                                // With _sentenceIdentified cleared, SectionHasEvidenceState and
                                // IncorrectSectionState call identifySentences before the machine
                                // continues at step 1.
                                _switchCounter = 1;
                                _sentenceIdentified = false;
                            }
                            else
                            {
                                // Otherwise the next round starts again at the hint.
                                _switchCounter = 0;
                            }

                            // After the deliberate wrong "no evidence" press, later submissions
                            // are expected to succeed.
                            if (sectionEvidence)
                            {
                                // Only a section that holds evidence makes the no-evidence press
                                // the wrong one, so later answers are expected to be right.
                                _correctAnswerExpected = true;
                            }
                        }
                        else
                        {
                            _automation.Controller.ClickOnSprite(_clickEvidenceBtn, true);
                        }
                        break;
                    }

                case 3:
                    {
                        if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("@@@@@@ ----- (section_evidence_question) Release the mouse button (for sentence)------ @@@@@@"));
                            }
                            // The sentence is now selected, and step 4 presses check.
                            _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                            _switchCounter = 4;
                        }
                        else
                        {
                            _automation.Controller.ClickOnPoint(_endPoint);
                        }
                        break;
                    }

                case 4:
                    {
                        if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("@@@@@@ --&&&&&&& (section_evidence_question) Release the mouse for check &&&&&&&-- @@@@@@"));
                                }
                            _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);

                            // _sentence_to_use is set to an incorrect key only when a wrong
                            // sentence was clicked. In that case the sentence is marked as tried
                            // and the loop goes back to the hint (case 0). Otherwise a correct
                            // sentence was checked, so case 5 rebuilds the sentence lists.
                            if (_incorrect_sentence.ContainsKey(_sentence_to_use))
                            {
                                // For example, with {A:false, B:false}, case 1 picks B, the last
                                // false entry. After its check B becomes true and the machine
                                // returns to step 0, while A is still untried, so a wrong answer
                                // is expected again. After A is checked, no false entries remain
                                // and a correct answer is expected.
                                _incorrect_sentence[_sentence_to_use] = true;
                                _switchCounter = 0;
                            }
                            else
                            {
                                _switchCounter = 5;
                            }
                            // The expected outcome follows the remaining untried wrong sentences.
                            // While any wrong sentence is still false, the next check should land
                            // in an incorrect state.
                            if (_incorrect_sentence.ContainsValue(false))
                            {
                                // Set after the key update above, so the sentence just checked no
                                // longer counts as untried.
                                _correctAnswerExpected = false;
                            }
                            else
                            {
                                _correctAnswerExpected = true;
                                
                            }
                        }
                        else
                        {
                            _automation.Controller.ClickOnSprite(Test_checkBtn, true);
                        }
                        break;
                    }
                case 5:
                    {
                        //identify sentences

                        identifySentences();
                        // If only wrong sentences remain, go back to the hint step. Otherwise
                        // press the evidence button chosen earlier.
                        if (_incorrect_sentence.Count > 0 && _correct_sentence_inSection.Count == 0)
                        {
                            // For example, if identifySentences finds two wrong choices and no
                            // correct ones, the machine returns to the hint. If it finds any
                            // correct choice, or no choices at all, step 2 presses the stored
                            // evidence button.
                            _switchCounter = 0;
                        }
                        else
                        {
                            _switchCounter = 2;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Sorts the current choices into wrong and correct dictionaries by membership in
        /// Test_allEvidence. For example, choices [s1, s2, s3] with only s2 in Test_allEvidence
        /// give _incorrect_sentence {s1, s3} and _correct_sentence_inSection {s2}. Entries are only
        /// ever added here, never removed.
        /// </summary>
        private void identifySentences()
        {
            if (printDebug)
            {
                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% identifySentences, Test mode: ({0}) %%%%%%%%%%%%%%%%%%%%",_automation.TestMode ));
             }
            _sentences = Test_selText.GetChoices().ToList();

            foreach (string temp in _sentences)
            {
                // A choice counts as wrong when it is absent from Test_allEvidence. Existing keys
                // are skipped, so repeated calls keep each sentence's tried flag.
                if (!Test_allEvidence.Contains(temp))
                {
                    // A new wrong sentence starts as untried, so section_evidence_question will
                    // click it before any correct one.
                    if (!_incorrect_sentence.ContainsKey(temp))
                    {
                        _incorrect_sentence.Add(temp, false);
                        if (printDebug)
                        {
                            _logger.Warning(string.Format("\t\t+======== _incorrect_sentence added: {0}  ========+  ", temp));
                        }
                    }
                    else
                    {
                        if (!_incorrect_sentence.ContainsKey(temp))
                        {
                            _incorrect_sentence.Add(temp, false);
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("\t\t+======== _incorrect_sentence added: {0}  ========+  ", temp));
                            }
                        }
                    }
                }
                else
                {
                    if (!_correct_sentence_inSection.ContainsKey(temp))
                    {
                        // Correct sentences are added with false, but only their keys are used
                        // later.
                        _correct_sentence_inSection.Add(temp, false);
                        if (printDebug)
                        {
                            _logger.Warning(string.Format("\t\t+======== _correct_sentence_inSection Added: {0}  ========+  ", temp));
                        }
                    }
                }
            }

            // Setting this flag makes the callers switch from identifying sentences to clicking on
            // the next frame.
            _sentenceIdentified = true;
            // The classification time is recorded with the injected clock.
            _started = _dateTime.Now;
        }

        /// <summary>
        /// Three-step machine over _automation.State. Step 0 picks a sentence, step 1 computes
        /// _endPoint, and step 2 presses or releases, dropping back to step 1 while the check
        /// button stays grayed. Controller mode aims at the first correct evidence, and Sequence
        /// mode at the next untried wrong sentence.
        /// </summary>
        private void clickOnTheSentence()
        {
            int ii = 0;
            if (printDebug)
            {
                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% clickOnTheSentence %%%%%%%%%%%%%%%%%%%%"));
                _logger.Warning(string.Format("   @@@@@@Test mode:  ({0}) ------@@@@@@", _automation.TestMode));
             }
            // _automation.State is reused as a three-step cursor here. 0 picks a wrong sentence
            // (Sequence only), 1 computes the click point, and 2 presses or releases.
            switch (_automation.State)
            {
                case 0:
                    {

                        if (_automation.TestMode == TestModes.Sequence)
                        {
                            foreach (KeyValuePair<string, bool> temp in _incorrect_sentence)
                            {
                                if (!temp.Value)
                                {
                                    // This marks the sentence as used so that the next run picks a
                                    // different wrong sentence. Writing to a dictionary during
                                    // foreach is safe here only because the loop breaks right
                                    // after the write.
                                    _incorrect_sentence[(temp.Key)] = true;
                                    // Step 1 uses this text in Sequence mode to compute the click
                                    // point.
                                    _incorrect_sentence_to_click = temp.Key;
                                    break;
                                }
                            }
                        }
                        // In Controller mode step 0 only advances the cursor.
                        _automation.State = 1;
                        break;
                    }
                case 1:
                    {
                        if (_automation.TestMode == TestModes.Controller)
                        {
                            _correctAnswerExpected = true;
                            // Retries in Controller mode recompute the same point, because this
                            // branch reads neither retry counter.
                            _counterForParagraphLength = 1;
                            // This uses the first non-null correct evidence. If the list is empty,
                            // ii stays 0 and the indexing below throws, which is caught by the
                            // state's error logging.
                            for (int i = 0; i < _allCorrectEvidenceList.Count; i++)
                            {
                                if (_allCorrectEvidenceList[i] != null)
                                {
                                    ii = i;
                                    break;
                                }
                            }

                            if (printDebug)
                            {
                                _logger.Warning(string.Format("@@@@@@----- (clickOnTheSentence) Automation.state ({0}), sentence ({1}), length ({2}) ------@@@@@@", _automation.State, _allCorrectEvidenceList[ii], _counterForParagraphLength));
                                 }

                            // The +1 targets the second character, inside the sentence.
                            Point sentenceLocation = Test_selText.TextObject.ConvertPositionToLocation(Test_selText.TextObject.GetText().IndexOf(_allCorrectEvidenceList[ii]) + 1) + Test_selText.Location;

                            if (_automationDetector.IsGUIMode)
                            {
                                _endPoint = new Point(sentenceLocation.X, sentenceLocation.Y + 11);
                            }
                            else
                            {
                                _endPoint = new Point(sentenceLocation.X, sentenceLocation.Y + 1);
                            }

                        }
                        if (_automation.TestMode == TestModes.Sequence)
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format(" %%%%%@@@@@ (clickOnTheSentence) sentence: ({0}), Length: ({1}) @@@@@%%%%%", _incorrect_sentence_to_click, _incorrect_sentence_to_click.Length));
                             }
                            _correctAnswerExpected = false;
                            // If step 0 found no untried wrong sentence, the previous
                            // _incorrect_sentence_to_click is used again. While it is still null,
                            // IndexOf throws and the calling state logs the exception.
                            Point sentenceLocation = Test_selText.TextObject.ConvertPositionToLocation(Test_selText.TextObject.GetText().IndexOf(_incorrect_sentence_to_click)  + _counterForParagraphLength) + Test_selText.Location;
                            if (_automationDetector.IsGUIMode)
                            {
                                _endPoint = new Point(sentenceLocation.X, sentenceLocation.Y + 11);
                            }
                            else
                            {
                                _endPoint = new Point(sentenceLocation.X, sentenceLocation.Y + _moveEndPointCounter);
                            }
                        }
                        // The next call presses or releases at _endPoint.
                        _automation.State = 2;
                        break;
                    }
                case 2:
                    {
                        if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("@@@@@@----- (clickOnTheSentence) Release the mouse button ------@@@@@@"));
                            }

                            // The button stays held until waitTimeBeforeAction has passed since
                            // _startTime.
                            if ((_dateTime.Now - _startTime).TotalMilliseconds > waitTimeBeforeAction)
                            {
                                _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                            }


                            // A still-grayed check button means the click missed a sentence. The
                            // driver steps back to recompute the point, with the y offset and
                            // character position each advanced by one.
                            if (Test_checkBtn.IsGrayed == true)
                            {
                                // The grayed test runs on every held frame, including frames where
                                // the delay has not yet let the release through.
                                _automation.State = 1;
                                _moveEndPointCounter++;
                                _counterForParagraphLength++;

                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("  ********** checkBtn.isGrayed ({0}), automation.state({1}), counter: ({2}) **********", Test_checkBtn.IsGrayed, _automation.State, _moveEndPointCounter));
                                }
                            }
                        }
                        else
                        {
                            // The press records its time in _started and is finished by the
                            // release branch on a later frame.
                            _started = _dateTime.Now;
                            _automation.Controller.ClickOnPoint(_endPoint);
                            
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Chooses an evidence type button and performs one half of the click. Controller mode
        /// looks up the real type of the first correct evidence and clicks it. Sequence mode clicks
        /// a type that does not match, at most once for each button. After two Sequence releases
        /// the cycle resets so that section handling can resume.
        /// </summary>
        private void fact_quote_statistic()
        {
            int ii = 0;
            if (printDebug)
            {
                _logger.Warning(string.Format("   %%%%%%%%%%%%%%%%%%%% fact_quote_statistic %%%%%%%%%%%%%%%%%%%%"));
                _logger.Warning(string.Format("   @@@@@@Test mode:  ({0}) ------@@@@@@", _automation.TestMode));
             }
            if (_automation.TestMode == TestModes.Controller)
            {
                _correctAnswerExpected = true;
                for (int i = 0; i < _allCorrectEvidenceList.Count; i++)
                {
                    if (_allCorrectEvidenceList[i] != null)
                    {
                        // ii stays 0 when the list is empty or every entry is null.
                        ii = i;
                        break;
                    }
                }

                foreach (KeyValuePair<string, EvidenceType> k in Test_evidenceTypes)
                {
                    // On an empty list, indexing at 0 throws, and the calling state logs the
                    // exception.
                    if (k.Key == (_allCorrectEvidenceList[ii]).ToString())
                    {
                        if (printDebug)
                        {
                            _logger.Warning(string.Format("   @@@@@@Test mode:  ({0}) ------@@@@@@", _automation.TestMode));
                            _logger.Warning(string.Format("   @@@@@@----- The sentence ({1}) is:  ({0}) ------@@@@@@", k.Value, _allCorrectEvidenceList[ii]));
                         }
                        // The type's ToString text is compared below with "Statistic", "Quote" and
                        // "Fact". If no key matches, the text from the previous call is kept.
                        _evidenceTypeForSentence = ((k.Value)).ToString();
                        break;
                    }
                }

                if (printDebug)
                {
                    _logger.Warning(string.Format("\t\t@@@@@@----- Click on the ({0}) button -----@@@@@@ ", _evidenceTypeForSentence));
                 }
                // The release branch consumes the evidence entry, so the next call targets the
                // next correct sentence.
                if (_automation.Controller.IsProcessingClick)
                {
                    if (printDebug)
                    {
                        _logger.Warning(string.Format("@@@@@@----- (fact_quote_statistic) Release the mouse button ------@@@@@@"));
                    }
                    // Releasing is based on IsProcessingClick here, unlike the
                    // IsMouseButtonPressed checks elsewhere.
                    _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                    // RemoveAt shrinks _allCorrectEvidenceList, which is the same list object as
                    // Test_allEvidence after the assignment in CorrectHasEvidenceState.
                    _allCorrectEvidenceList.RemoveAt(ii);
                }
                else
                {
                    // At most one of the three texts can match, and any other text presses no
                    // button on this frame.
                    if (_evidenceTypeForSentence == "Statistic")
                    {
                        _automation.Controller.ClickOnSprite(Test_statBtn, true);
                    }

                    if (_evidenceTypeForSentence == "Quote")
                    {
                        _automation.Controller.ClickOnSprite(Test_quoteBtn, true);
                    }

                    if (_evidenceTypeForSentence == "Fact")
                    {
                        _automation.Controller.ClickOnSprite(Test_factBtn, true);
                    }
                }
                }
            if (_automation.TestMode == TestModes.Sequence)
            {
                // Each Sequence type choice is meant to be wrong until the counter check during
                // release changes this.
                _correctAnswerExpected = false;
                // Raising this flag keeps HintButtonState sending frames here until the cycle
                // ends.
                _dontRunSectionEvidenceMethod = true;
                for (int i = 0; i < _sentences.Count; i++)
                {
                    if (_sentences[i] != null)
                    {
                        ii = i;
                        break;
                    }
                }
                // An empty list would make the indexing fail, so the type lookup is skipped and
                // the previous _evidenceTypeForSentence is kept.
                if (_sentences.Count > 0)
                {
                    // The lookup uses the first non-null entry of _sentences, the same entry that
                    // is removed on release.
                    foreach (KeyValuePair<string, EvidenceType> k in Test_evidenceTypes)
                    {
                        if (k.Key == (_sentences[ii]).ToString())
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("   @@@@@@----- The sentence ({1}).  The type is:  ({0}) ------@@@@@@", k.Value, _sentences[ii]));
                             }
                            _evidenceTypeForSentence = ((k.Value)).ToString();
                            break;
                        }
                    }
                }

                if (_automation.Controller.IsProcessingClick)
                {
                    if (printDebug)
                    {
                        _logger.Warning(string.Format("@@@@@@----- (fact_quote_statistic) Release the mouse button ------@@@@@@"));
                    }
                    // The first type chosen is wrong and the second wrong one triggers the forced
                    // correction. So only the release at counter 1 expects a correct-state
                    // transition.
                    if (_evidenceTypeSelectionCounter == 1)
                        _correctAnswerExpected = true;
                    // For example, counter 0: press a wrong type, release, counter 1. Then press a
                    // second unclicked wrong type; its release sees 1, expects a correct state and
                    // moves to 2. The next press frame resets the cycle.
                    _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                    _evidenceTypeSelectionCounter++;
                    // Each release removes one choice from _sentences. When the list is already
                    // empty, RemoveAt(0) throws, and the calling state logs the exception.
                    _sentences.RemoveAt(ii);
                }
                else
                {
                    if (printDebug)
                    {
                        _logger.Warning(string.Format("   @@@@@@----- _evidenceTypeSelectionCounter ({0}) ------@@@@@@", _evidenceTypeSelectionCounter));
                     }
                    // After two selections the cycle resets: sentences are re-identified, section
                    // evidence handling resumes, and the button tracking is cleared.
                    if (_evidenceTypeSelectionCounter == 2)
                    {
                        // The reset happens on a press frame and sends no click during that frame.
                        _reRunIdenfitySentencesAgain = true;
                        _evidenceTypeSelectionCounter = 0;
                        _dontRunSectionEvidenceMethod = false;
                        _Fact_Quote_Statistic_Buttons.Clear();
                    }
                    else
                    {
                        if (_evidenceTypeForSentence == "Statistic")
                        {
                            foreach (KeyValuePair<IGraphic, bool> i in _Fact_Quote_Statistic_Buttons)
                            {
                                // Sequence mode clicks a type button that does not match the
                                // sentence's real type and has not been clicked yet. Button
                                // identity is matched by MediaName.
                                if (((i.Key).MediaName).ToString() != "statBtn" && i.Value == false)
                                {
                                    // For the type "Statistic", the first unclicked button in the
                                    // dictionary's enumeration whose MediaName is not statBtn is
                                    // pressed. Changing the value during foreach works here only
                                    // because of the break that follows.
                                    _automation.Controller.ClickOnSprite(i.Key, true);
                                    _Fact_Quote_Statistic_Buttons[(i.Key)] = true;
                                    break;
                                }
                            }
                        }

                        if (_evidenceTypeForSentence == "Quote")
                        {
                            foreach (KeyValuePair<IGraphic, bool> i in _Fact_Quote_Statistic_Buttons)
                            {
                                if (((i.Key).MediaName).ToString() != "quoteBtn" && i.Value == false)
                                {
                                    // The same choice for "Quote": any unclicked button other than
                                    // quoteBtn.
                                    _automation.Controller.ClickOnSprite(i.Key, true);
                                    _Fact_Quote_Statistic_Buttons[(i.Key)] = true;
                                    break;
                                }
                            }
                        }

                        if (_evidenceTypeForSentence == "Fact")
                        {
                            foreach (KeyValuePair<IGraphic, bool> i in _Fact_Quote_Statistic_Buttons)
                            {
                                if (((i.Key).MediaName).ToString() != "factBtn" && i.Value == false)
                                {
                                    // The same choice for "Fact": any unclicked button other than
                                    // factBtn.
                                    _automation.Controller.ClickOnSprite(i.Key, true);
                                    _Fact_Quote_Statistic_Buttons[(i.Key)] = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Closes the approval question by pressing evidence buttons one half-click per frame. Each
        /// frame calls it again until the activity leaves the state.
        /// </summary>
        private void evidence_noEvidence_toClose()
        {
            // Step 0 presses whichever of noev or ev matches Test_noEvidenceClicked. Step 1 keeps
            // pressing the available button until the state changes. The counter never returns to
            // 0.
            switch (_ev_noEV_toclose)
            {
                case 0:
                    {
                        // Test_noEvidenceClicked selects the button. When it is false, the
                        // no-evidence button is pressed, and when it is true, the evidence button
                        // is pressed.
                        if (!Test_noEvidenceClicked)
                        {
                            if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
                            {
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("@@@@@@----- (evidence_noEvidence_toClose) Release the mouse button for noevBtn ------@@@@@@"));
                                 }
                                _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                                // From here on only case 1 runs, for as long as the state lasts.
                                _ev_noEV_toclose = 1;
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(Test_noevBtn, true);
                            }
                        }
                        else
                        {
                            if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
                            {
                                if (printDebug)
                                {
                                    _logger.Warning(string.Format("@@@@@@----- (evidence_noEvidence_toClose) Release the mouse button for evBtn ------@@@@@@"));
                                 }
                                _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                                _ev_noEV_toclose = 1;
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(Test_evBtn, true);
                            }

                        }

                        break;
                    }
                case 1:
                    {
                        if (_automation.Controller.IsMouseButtonPressed((int)MouseButton.primary))
                        {
                            if (printDebug)
                            {
                                _logger.Warning(string.Format("@@@@@@----- (evidence_noEvidence_toClose) Release the mouse button  ------@@@@@@"));
                             }
                            _automation.Controller.ReleaseMouseButton((int)MouseButton.primary);
                            // The counter stays at 1, so the next frame presses again.
                            _ev_noEV_toclose = 1;
                        }
                        else
                        {
                            // The evidence button is preferred while it is clickable. Otherwise
                            // the no-evidence button is pressed.
                            if (Test_evBtn.IsClickable)
                            {
                                _automation.Controller.ClickOnSprite(Test_evBtn, true);
                            }
                            else
                            {
                                _automation.Controller.ClickOnSprite(Test_noevBtn, true);
                            }
                        }
                        break;
                    }
            }
        }
        #endregion 
    }
    #endregion
}
