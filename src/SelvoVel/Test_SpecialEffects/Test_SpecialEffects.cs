using System;
using System.Collections.Generic;
using System.Linq;

using QuaviTix;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Sprites;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.Test_SpecialEffects
{
  /// <summary>
  /// The class carries an AutomationMode attribute for each of BestCase and WorstCase. At run time
  /// every interactive state reads _automation.TestMode to choose its path: BestCase goes directly
  /// to the correct answer, and WorstCase first clicks or drags other choices before the correct
  /// one.
  /// </summary>
  [AutomationActivityTest]
  [AutomationMode(TestModes.BestCase, true)]
  [AutomationMode(TestModes.WorstCase, true)]
  public class Test_SpecialEffects : SpecialEffects.SpecialEffects
  {
    private Random rnd = new Random();
    /// <summary>
    /// Injected clock read by the waits in the state methods; every wait compares _dateTime.Now
    /// with _startTime in milliseconds.
    /// </summary>
    private IDateTime _dateTime;
    /// <summary>
    /// Reference time for the millisecond waits. Releases, finished drags, interaction-0 branches
    /// and some click steps restart it, so each wait is measured from the most recent of these
    /// events; CheckLetsGo also measures its timeout from it.
    /// </summary>
    private DateTime _startTime;
    /// <summary>
    /// Start point of the current drag, returned by the press on the draggable sprite. It is passed
    /// by ref to WalkToPoint, which may update it between calls, and the button is released once
    /// WalkToPoint returns true for the walk toward _endPoint.
    /// </summary>
    private Point _beginPoint;
    private Point _endPoint;
    /// <summary>
    /// Counts selections within the current question, starting at 1. Click steps increment it,
    /// interaction-0 branches reset it, and WorstCase branches on its value; in the signal states,
    /// for example, counts 1 and 2 pick choices other than the correct one and 3 picks the correct
    /// word.
    /// </summary>
    private int _clickAttempts = 1;
    /// <summary>
    /// Value passed to WalkToPoint in the grade-4 drags; starts at 20 and is lowered to 3 when the
    /// detector reports no GUI mode. Grade-3 drags pass a fixed 10 or _endPointDropLocationModifier
    /// in that argument instead.
    /// </summary>
    private int _walkSpeed = 20;
    /// <summary>
    /// Used in two ways: Practice1CauseState_3 passes it in the WalkToPoint argument that
    /// _walkSpeed fills elsewhere (80, or 2 without GUI mode), and QuestionEffectState_4 adds it to
    /// an effect box's top edge to get the drop height (44 without GUI mode). Once lowered it is
    /// never raised again.
    /// </summary>
    private int _endPointDropLocationModifier = 80;
    /// <summary>
    /// Milliseconds the grade-4 question states wait after _startTime before clicking the chosen
    /// sentence. Interaction-0 branches set a per-question value between 8000 and 52000, and each
    /// click step sets it to 8000 for the placements that follow.
    /// </summary>
    private int _walkToPointDelayTimer = 8500;
   
    /// <summary>
    /// Only IsGUIMode is read from the detector; without GUI mode several drags use smaller speed
    /// or offset values.
    /// </summary>
    private readonly IAutomationDetector _automationDetector;
    private readonly IAutomation _automation;
    private readonly ILogger _logger;
    /// <summary>
    /// Screen point of the next click: usually a word centre from GetCenterOfFirstWordWithin, which
    /// is relative to the text object, plus that object's ScreenLocation. Most states recompute it
    /// before their click step runs.
    /// </summary>
    private Point _wordInSentence;
    
    /// <summary>
    /// Interaction number read before the base state method runs, so the switch after each base
    /// call acts on the interaction this call started in, even if the base call moved StateManager
    /// on. It is -1 until the first state runs.
    /// </summary>
    private int _currentInteraction = -1;
    /// <summary>
    /// Step counters for the click and drag sequences that span several calls. Each is shared by
    /// several grade-3 states, so interaction-0 branches reset the counters that the current or
    /// following states will use; Practice1CauseState_3 also sets _grade3SwitchCount_309 to zero on
    /// every call.
    /// </summary>
    private int _grade3SwitchCount_309 = 0;
    private int _grade3SwitchCount_310 = 0;
    private int _grade3SwitchCount_311 = 0;
    /// <summary>
    /// Grade-4 step counters: _grade4SwitchCount_1 drives QuestionEffectState_4 and
    /// QuestionSignalState_4, and _grade4SwitchCount_2 drives QuestionState_4.
    /// </summary>
    private int _grade4SwitchCount_1 = 0;
    private int _grade4SwitchCount_2 = 0;
    private int _counter_grade4 = 1;
    private int _counter_grade4_2 = 1;
    /// <summary>
    /// Count the finished drops in QuestionState_4 and QuestionEffectState_4; in BestCase a state
    /// stops choosing new targets once its count reaches the number of boxes.
    /// </summary>
    private int _causeAttempts = 0;
    private int _effectAttempts = 0;
    
    /// <summary>
    /// WorstCase record of choices already clicked as wrong answers, so each findKeyWord call picks
    /// a choice not yet tried. Several interaction-0 branches clear it.
    /// </summary>
    private List<string> _wrongSelectableWords = new List<string>();
    /// <summary>
    /// Maps each correct grade-4 signal word of the current question to whether findKeyWord's
    /// third-attempt path has already used it. It is filled only while _useOnce is false.
    /// </summary>
    private Dictionary<string, bool> _correctSignalWord = new Dictionary<string, bool>();

    /// <summary>
    /// Correct grade-3 signal word set by findKeyWord; the grade-3 signal states click it directly
    /// once _clickAttempts reaches 3.
    /// </summary>
    private string word = "";
    /// <summary>
    /// Choice findKeyWord targeted last: the matched or wrong grade-3 choice, or the wrong grade-4
    /// signal it just recorded.
    /// </summary>
    private string _testVar = "";
    /// <summary>
    /// Key of the sentence choice that the grade-4 question states click next; its paired value in
    /// Test_selectablesPairs_4 is the sentence to be placed.
    /// </summary>
    private string _text = "";
    /// <summary>
    /// Grade-4 correct signal word currently targeted; QuestionSignalState_4 clears it after each
    /// click.
    /// </summary>
    private string corrSignal = "";

    /// <summary>
    /// Gate for the grade-4 click and drag steps: while it is false, the WorstCase target could not
    /// be computed on this call and the steps are skipped.
    /// </summary>
    private bool _audioDone = false;
    /// <summary>
    /// Flag with several uses. In the grade-3 question states it means the target word must be
    /// chosen again; in QuestionEffectState_4 it means the listen button still has to be pressed;
    /// in Swap3State_3 and QuestionSignalState_4 findKeyWord runs only while it is false.
    /// </summary>
    private bool _runOnce = false;
    /// <summary>
    /// Select the grade-3 branch of findKeyWord: _secondWord, set in Swap3State_3, aims at the
    /// swapping text; _thirdWord, set in QuestionState_3, which also clears _secondWord, aims at
    /// the passage; with neither set it aims at the cause-and-effect sentence.
    /// </summary>
    private bool _secondWord = false;
    private bool _thirdWord = false;
    /// <summary>
    /// Grade-4 flag meaning a target has been chosen: while it is true, _text and _wordInSentence
    /// are kept, and clearing it after a drop makes the next call choose and locate a new sentence.
    /// </summary>
    private bool _tmpBool = false;
    /// <summary>
    /// Keeps findKeyWord from filling _correctSignalWord more than once; CauseEffectReview2State_4
    /// sets it back to false.
    /// </summary>
    private bool _useOnce = false;

    /// <summary>
    /// Set once the final result has been posted; later outro calls then only call
    /// AutomationLetsGo.
    /// </summary>
    private bool _posted = false;
    /// <summary>
    /// Overall pass flag, true at the start. Intro1State_3 clears it on a dataset mismatch, and the
    /// outro states replace it with the result of VerifyFlowAtEnd before posting.
    /// </summary>
    private bool _passed = true;
    /// <summary>
    /// Set by CheckLetsGo when the timeout has passed; the next CheckLetsGo call then calls LetsGo.
    /// </summary>
    private bool _letsGo = false;
    private bool printDebug = false;

    /// <summary>
    /// Index of the next plate to click in the signal-setup states. It starts at 0 for grade 3, and
    /// CauseEffectReview2State_4 resets it for grade 4.
    /// </summary>
    private int _soccerPlateCounter = 0;
    
    public Test_SpecialEffects(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector, 
      ISelectableTextFactory selectableTextFactory, IProgressDotsFactory progressDotsFactory, IAudioSyncHighlighterFactory audioSyncHighlighterFactory)
      : base(dependencies, selectableTextFactory, progressDotsFactory, audioSyncHighlighterFactory)
    {
      // assign activity context
      _automation = auto;
      _automationDetector = automationDetector;
      _logger = dependencies.Logger;
      // Registers this activity with the automation before the controller and State are used
      // below.
      _automation.SetupAutomation(this, true);
      if (printDebug)
      {
        _automation.Verbose = true;
        _automation.Controller.CreateGrid(this);
        _automation.Controller.CreateMouseIndicator(this);
      }

      // State serves as the step counter of the posting sequence in OutroState_3, so it must start
      // at 0.
      _automation.State = 0;
      _dateTime = datetime;
      // Starts the reference time, so the first waits and the timeout in CheckLetsGo count from
      // construction.
      _startTime = _dateTime.Now;
      // setFlow branches on DataSet and runs here, after the base constructor has completed.
      setFlow();
    }

    /// <summary>
    /// Like the other interactive states, each call does one small piece of work. If
    /// CheckToEndActivity reports that the run should end, it calls LetsGo; otherwise it runs the
    /// base state and then acts on the interaction captured at entry. At interaction 5 it clicks
    /// the button through clickOnASprite, which alternates between pressing and releasing on
    /// successive calls.
    /// </summary>
    [State(301)]
    public void Intro1State_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          // Base-state failures are logged here and do not stop the automation step below; the
          // outer try catches failures in the automation code itself.
          try
          {
            base.Intro1State_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              // At interaction 0 each state reports its state and interaction numbers to
              // VerifyFlow; setFlow registered one entry per expected state for this.
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              break;
            case 5:
              // The grade-3 states belong to DataSet 1 (see setFlow); reaching this code with any
              // other dataset marks the run as failed, but clicking continues.
              if (DataSet != 1)
              {
                _logger.Error(string.Format("**AUTOMATION TEST FAILED** - Running Dataset ({1}) (State: {0}),  but running code for Dataset 1.", StateManager.State, DataSet));
                _passed = false;
              }
              clickOnASprite(Test_clickHereButton_3);
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }//Intro1State_3

    /// <summary>
    /// Some states add no input of their own: EmptyAutomationState receives the base method and the
    /// current state and interaction numbers, and this class makes no clicks here.
    /// </summary>
    [State(302)]
    public void Intro2State_3()
    {
      _automation.EmptyAutomationState(base.Intro2State_3, StateManager.State, StateManager.Interaction);
    }//Intro2State_3

    [State(303)]
    public void ExplainIntroState_3()
    {
      _automation.EmptyAutomationState(base.ExplainIntroState_3, StateManager.State, StateManager.Interaction);
    }//ExplainIntroState_3

    /// <summary>
    /// At interaction 4 it clicks the cause label and restarts _startTime on every call, so the
    /// one-second wait in Intro4State_3 counts from the last call made here.
    /// </summary>
    [State(304)]
    public void Intro3State_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.Intro3State_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              break;
            case 4:
              clickOnASprite(Test_causeLabelGraphic_3);
              _startTime = _dateTime.Now;
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }//Intro3State_3

    [State(305)]
    public void Intro4State_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.Intro4State_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              break;
            case 4:
              // Waits more than 1000 ms after _startTime. clickOnASprite restarts that time
              // whenever it releases the button, so each press comes at least a second after the
              // previous release.
              if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
              {
                clickOnASprite(Test_effectLabelGraphic_3);
              }
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }//Intro4State_3

    [State(306)]
    public void IntroCleanState_3()
    {
      _automation.EmptyAutomationState(base.IntroCleanState_3, StateManager.State, StateManager.Interaction);
    }//IntroCleanState_3

    /// <summary>
    /// At interaction 5 it clicks the plates in Test_soccerPlates_3 one at a time in index order,
    /// releasing the button between them.
    /// </summary>
    [State(307)]
    public void SignalSetupState_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.SignalSetupState_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              // Restarts the wait base, so the first plate is clicked no sooner than two seconds
              // after this state's interaction 0.
              _startTime = _dateTime.Now;
              break;
            case 5:
              // A held button is released first and the timer restarted, so each following plate
              // waits at least 2000 ms after a release.
              if (_automation.Controller.IsMouseButtonPressed())
              {
                _automation.Controller.ReleaseMouseButton(0, true);
                _startTime = _dateTime.Now;
              }
              var count = Test_soccerPlates_3.Count();
              // The count check comes first, and && stops before the index is read once all plates
              // are clicked. With 3 plates the counter runs 0, 1, 2 and then equals the count,
              // after which nothing more is clicked. A plate that is not clickable is waited on,
              // not skipped.
              if (count != _soccerPlateCounter && Test_soccerPlates_3[_soccerPlateCounter].IsClickable
                && (_dateTime.Now - _startTime).TotalMilliseconds > 2000)
              {
                _automation.Controller.ClickOnSprite(Test_soccerPlates_3[_soccerPlateCounter]);
                _soccerPlateCounter++;
              }
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }

    [State(308)]
    public void CleanSignalState_3()
    {
      _automation.EmptyAutomationState(base.CleanSignalState_3, StateManager.State, StateManager.Interaction);
    }//CleanSignalState_3

    /// <summary>
    /// At interaction 5 it clicks a word in Test_selectCauseEffectText_3 and then drags
    /// Test_draggable_3 onto Test_effectBox_3; in WorstCase it does this twice.
    /// </summary>
    [State(309)]
    public void Practice1EffectState_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.Practice1EffectState_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              break;
            case 5:
              // BestCase targets choice index 1, recomputed on every call.
              if (_automation.TestMode == TestModes.BestCase)
              {
                string _clickword = Test_selectCauseEffectText_3.GetChoices().ElementAt(1);
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectCauseEffectText_3.TextObject, _clickword, 1) + Test_selectCauseEffectText_3.TextObject.ScreenLocation;
              }
              // In WorstCase the target follows _clickAttempts: at 1 it is choice 0, and after the
              // first click step raises the count to 2 it is choice 1. The drag then restarts at
              // step 0 only when the count is 2, giving choice 0, drag, choice 1, drag.
              if (_automation.TestMode == TestModes.WorstCase)
              {
                // switch words twice, then switch to correct word
                if (_clickAttempts == 1)
                {
                  string _clickWord = Test_selectCauseEffectText_3.GetChoices().ElementAt(0);
                  _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectCauseEffectText_3.TextObject, _clickWord, 1) + Test_selectCauseEffectText_3.TextObject.ScreenLocation;
                }
                else
                {
                  string _clickWord = Test_selectCauseEffectText_3.GetChoices().ElementAt(1);
                  _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectCauseEffectText_3.TextObject, _clickWord, 1) + Test_selectCauseEffectText_3.TextObject.ScreenLocation;
                }
              }
              // Steps: 0 releases any held button, 1 clicks the word, 2 releases and counts the
              // attempt, 3 drags, and 4 has no branch, so later calls do nothing here. Each call
              // runs exactly one step.
              switch (_grade3SwitchCount_309)
              {
                case 0:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_309 = 1;
                  }
                  else
                  {
                    _grade3SwitchCount_309 = 1;
                  }
                  break;
                case 1:
                  _automation.Controller.ClickOnPoint(_wordInSentence);
                  _grade3SwitchCount_309 = 2;
                  break;
                case 2:
                  // A click that is still held is released before the drag; the count grows in
                  // either case.
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_309 = 3;
                    _clickAttempts++;
                  }
                  else
                  {
                    _grade3SwitchCount_309 = 3;
                    _clickAttempts++;
                  }
                  break;
                case 3:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    // While the button is held, the pointer walks toward _endPoint; only when
                    // WalkToPoint returns true is the button released, dropping the draggable.
                    if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 10, true))
                    {
                      _logger.Info($"PRACTICE_1_EFFECT_STATE_3 ============ Release mouse after walk complete");
                      releaseMouse();
                      _grade3SwitchCount_309 = 4;
                      // Only the first WorstCase drop loops back; after the second click the count
                      // is 3, and the state stays at step 4.
                      if (_automation.TestMode == TestModes.WorstCase && _clickAttempts == 2)
                      {
                        _grade3SwitchCount_309 = 0;
                      }
                    }
                  }
                  else
                  {
                    // With no button held, this presses on the draggable at half its width and 90%
                    // of its height, and the returned point becomes the walk start. The drop
                    // target is the effect box's horizontal centre at the start height plus 60% of
                    // the box height; e.g. a box height of 100 and a start Y of 400 give Y 460.
                    _beginPoint = _automation.Controller.ClickOnSprite(Test_draggable_3.ContainerSprite,
                      false,
                      0,
                      (float)(Test_draggable_3.Width * .5),
                      (float)(Test_draggable_3.Height * .9)
                      );
                    _endPoint = new Point(Test_effectBox_3.Location.X + Test_effectBox_3.Width / 2,
                      _beginPoint.Y + Test_effectBox_3.Height * .6);
                  }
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
    }//Practice1EffectState_3

    /// <summary>
    /// At interaction 3 it clicks a word in Test_selectCauseEffectText_3 and drags Test_draggable_3
    /// onto Test_causeBox_3; in WorstCase it does this twice.
    /// </summary>
    [State(310)]
    public void Practice1CauseState_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.Practice1CauseState_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              // The question starts at attempt 1 with _runOnce set, so the target word is chosen
              // on the first call at interaction 3.
              _clickAttempts = 1;
              _runOnce = true;
              if (!_automationDetector.IsGUIMode)
              {
                // Without GUI mode, the drag in this state passes 2 to WalkToPoint instead of 80.
                _endPointDropLocationModifier = 2;
              }
              break;
            case 3:
              // Zeroed on every call, so this counter is at step 0 whenever this state is left.
              _grade3SwitchCount_309 = 0;
              // The target is chosen once per click: BestCase takes choice 0, and WorstCase takes
              // choice 1 at attempt 1 and choice 0 after that.
              if (_runOnce)
              {
                if (_automation.TestMode == TestModes.BestCase)
                {
                  string _clickWord = Test_selectCauseEffectText_3.GetChoices().ElementAt(0);
                  _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectCauseEffectText_3.TextObject, _clickWord, 1) + Test_selectCauseEffectText_3.TextObject.ScreenLocation;
                }
                if (_automation.TestMode == TestModes.WorstCase)
                {
                  // switch words twice, then switch to correct word
                  if (_clickAttempts == 1)
                  {
                    string _clickWord = Test_selectCauseEffectText_3.GetChoices().ElementAt(_clickAttempts);
                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectCauseEffectText_3.TextObject, _clickWord, 1) + Test_selectCauseEffectText_3.TextObject.ScreenLocation;
                  }
                  else
                  {
                    string _clickWord = Test_selectCauseEffectText_3.GetChoices().ElementAt(0);
                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectCauseEffectText_3.TextObject, _clickWord, 1) + Test_selectCauseEffectText_3.TextObject.ScreenLocation;
                  }
                }
                _runOnce = false;
              }
              switch (_grade3SwitchCount_310)
              {
                case 0:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_310 = 1;
                  }
                  else
                  {
                    _grade3SwitchCount_310 = 1;
                  }
                  break;
                case 1:

                  _automation.Controller.ClickOnPoint(_wordInSentence);
                  _grade3SwitchCount_310 = 2;
                  break;
                case 2:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_310 = 3;
                    _clickAttempts++;
                  }
                  else
                  {
                    _grade3SwitchCount_310 = 3;
                    _clickAttempts++;
                  }
                  break;
                case 3:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, _endPointDropLocationModifier, true))
                    {
                      _logger.Info($"PRACTICE_1_CAUSE_STATE_3 ============ Release mouse after walk complete");
                      releaseMouse();
                      _grade3SwitchCount_310 = 4;
                      // A WorstCase drop made at count 2 restarts at step 1, skipping the release
                      // step, and sets _runOnce so the next call picks choice 0 for the second
                      // click.
                      if (_automation.TestMode == TestModes.WorstCase && _clickAttempts == 2)
                      {
                        _grade3SwitchCount_310 = 1;
                        _runOnce = true;
                      }
                    }
                  }
                  else
                  {
                    _beginPoint = _automation.Controller.ClickOnSprite(Test_draggable_3.ContainerSprite,
                      false, 
                      0, 
                      (float)(Test_draggable_3.Width * .5), 
                      (float)(Test_draggable_3.Height * .9)
                      );
                    // Unlike the effect drop, the cause drop height is absolute: the box top plus
                    // 70% of its height, e.g. a top of 300 and a height of 100 give 370.
                    _endPoint = new Point(Test_causeBox_3.Location.X + Test_causeBox_3.Width / 2,
                      Test_causeBox_3.Location.Y + Test_causeBox_3.Height * .7);
                  }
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
    }//Practice1CauseState_3

    /// <summary>
    /// At interaction 3 it clicks signal words in Test_selectCauseEffectText_3 through findKeyWord,
    /// which aims at "so" while neither _secondWord nor _thirdWord is set.
    /// </summary>
    [State(311)]
    public void Practice1SignalState_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.Practice1SignalState_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              _clickAttempts = 1;
              break;
            case 3:
              // From the third attempt on, the stored correct word is clicked directly; before
              // that, findKeyWord chooses the target again on every call.
              if (_clickAttempts == 3)
              {
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectCauseEffectText_3.TextObject, word, 1) + Test_selectCauseEffectText_3.TextObject.ScreenLocation;
              }
              else
              {
                findKeyWord();
              }
              switch (_grade3SwitchCount_311)
              {
                case 0:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_311 = 1;
                  }
                  else
                  {
                    _grade3SwitchCount_311 = 1;
                  }
                  break;
                case 1:

                  _automation.Controller.ClickOnPoint(_wordInSentence);
                  _grade3SwitchCount_311 = 2;
                  break;
                case 2:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _clickAttempts++;
                    // The step advances only once the press is seen as held. After the release the
                    // count grows; WorstCase always clicks again, while BestCase clicks again only
                    // until the count reaches 3, which gives two clicks on the correct word.
                    if (_automation.TestMode == TestModes.WorstCase || _clickAttempts != 3)
                    {
                      _grade3SwitchCount_311 = 1;
                    }
                  }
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
    }//Practice1SignalState_3

    [State(312)]
    public void Practice1CleanState_3()
    {
      _automation.EmptyAutomationState(base.Practice1CleanState_3, StateManager.State, StateManager.Interaction);
    }//Practice1CleanState_3

    /// <summary>
    /// At interaction 5 it clicks once on the first swappable text item, after resetting the
    /// grade-3 counters, the attempt count and the wrong-word list that the following states use.
    /// </summary>
    [State(313)]
    public void Swap1State_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.Swap1State_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              _startTime = _dateTime.Now;
              _grade3SwitchCount_309 = 0;
              _grade3SwitchCount_310 = 0;
              _grade3SwitchCount_311 = 0;
              _clickAttempts = 1;
              _wrongSelectableWords.Clear();
              break;
            case 5:
              // The click point is the first swappable item's screen location moved down by a
              // third of the backdrop height; e.g. a backdrop height of 90 adds 30 to Y.
              _wordInSentence = Test_swappableText_3[0].ScreenLocation;
              _wordInSentence.Y += Test_textBackdropGraphic_3.Height / 3;
              switch (_grade3SwitchCount_310)
              {
                case 0:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_310 = 1;
                  }
                  else
                  {
                    _grade3SwitchCount_310 = 1;
                  }
                  break;
                case 1:
                  _automation.Controller.ClickOnPoint(_wordInSentence);
                  _grade3SwitchCount_310 = 2;
                  break;
                // Step 2 only releases the button; nothing later in this state clicks again.
                case 2:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                  }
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
    }//Swap1State_3

    [State(314)]
    public void Swap2State_3()
    {
      _automation.EmptyAutomationState(base.Swap2State_3, StateManager.State, StateManager.Interaction);
    }//Swap2State_3

    /// <summary>
    /// At interaction 3 it clicks signal words in Test_selectSignalInSwapping_3; _secondWord, set
    /// here, makes findKeyWord aim at "since".
    /// </summary>
    [State(315)]
    public void Swap3State_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.Swap3State_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              _grade3SwitchCount_310 = 0;
              _grade3SwitchCount_311 = 0;
              word = "";
              _testVar = "";
              _secondWord = true;
              break;
            case 3:
              if (_clickAttempts == 3)
              {
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectSignalInSwapping_3.TextObject, word, 1) + Test_selectSignalInSwapping_3.TextObject.ScreenLocation;
              }
              else
              {
                // findKeyWord runs only on a call where _runOnce is false, and _runOnce is set
                // right after, so attempts below 3 keep clicking the point chosen then.
                // _clickAttempts continues from the 1 set in Swap1State_3.
                if (!_runOnce)
                {
                  findKeyWord();
                }
              }
              _runOnce = true;
              switch (_grade3SwitchCount_311)
              {
                case 0:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_311 = 1;
                  }
                  else
                  {
                    _grade3SwitchCount_311 = 1;
                  }
                  break;
                case 1:

                  _automation.Controller.ClickOnPoint(_wordInSentence);
                  _grade3SwitchCount_311 = 2;
                  break;
                case 2:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _clickAttempts++;
                    // Same exit rule as Practice1SignalState_3: WorstCase keeps clicking, and
                    // BestCase stops once the count reaches 3.
                    if (_automation.TestMode == TestModes.WorstCase || _clickAttempts != 3)
                    {
                      _grade3SwitchCount_311 = 1;
                    }
                  }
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
    }//Swap3State_3

    [State(316)]
    public void SwapCleanState_3()
    {
      _automation.EmptyAutomationState(base.SwapCleanState_3, StateManager.State, StateManager.Interaction);
    }//SwapCleanState_3

    /// <summary>
    /// At interaction 5 it clicks a choice in Test_passageText_3 and drags Test_draggable_3 onto
    /// Test_effectBox_3; WorstCase repeats the click and drag.
    /// </summary>
    [State(317)]
    public void QuestionEffectState_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.QuestionEffectState_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              _grade3SwitchCount_310 = 0;
              _grade3SwitchCount_311 = 0;
              word = "";
              _testVar = "";
              _runOnce = true;
              _clickAttempts = 1;
              _wrongSelectableWords.Clear();
              break;
            case 5:
              if (_runOnce)
              {
                if (_automation.TestMode == TestModes.BestCase)
                {
                  string _clickWord = Test_passageText_3.GetChoices().ElementAt(3);
                  // BestCase clicks choice index 3 by character position rather than by word
                  // centre: the location of the character four places after the start of its first
                  // occurrence in the passage, moved down by a quarter of the text height. If the
                  // choice is not found, IndexOf gives -1 and position 3 is used.
                  _wordInSentence = Test_passageText_3.TextObject.ConvertPositionToLocation(Test_passageText_3.TextObject.GetText().IndexOf(_clickWord) + 4) +
                    Test_passageText_3.TextObject.ScreenLocation;
                  _wordInSentence.Y += Test_passageText_3.TextObject.Height / 4;//add a little extra to the click for this case
                }
                if (_automation.TestMode == TestModes.WorstCase)
                {
                  // switch selections twice, then select correct choice
                  if (_clickAttempts == 1)
                  {
                    string _clickWord = Test_passageText_3.GetChoices().ElementAt(_clickAttempts);
                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_3.TextObject, _clickWord, 1) + Test_passageText_3.TextObject.ScreenLocation;
                  }
                  if (_clickAttempts <= 3)
                  {
                    string _clickWord = Test_passageText_3.GetChoices().ElementAt(0);
                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_3.TextObject, _clickWord, 1) + Test_passageText_3.TextObject.ScreenLocation;
                  }
                }
                _runOnce = false;
              }
              switch (_grade3SwitchCount_309)
              {
                case 0:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_309 = 1;
                  }
                  else
                  {
                    _grade3SwitchCount_309 = 1;
                  }
                  break;
                case 1:
                  _automation.Controller.ClickOnPoint(_wordInSentence);
                  _grade3SwitchCount_309 = 2;
                  break;
                case 2:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_309 = 3;
                    _clickAttempts++;
                  }
                  else
                  {
                    _grade3SwitchCount_309 = 3;
                    _clickAttempts++;
                  }
                  break;
                case 3:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 10, true))
                    {
                      _logger.Info($"QUESTION_EFFECT_STATE_3 ============ Release mouse after walk complete");
                      releaseMouse();
                      _grade3SwitchCount_309 = 4;
                      // WorstCase returns to step 1 with _runOnce set after each drop while the
                      // count is at most 3. The counts after the first three clicks are 2, 3 and
                      // 4, so three drags are made in all.
                      if (_automation.TestMode == TestModes.WorstCase && _clickAttempts <= 3)
                      {
                        _grade3SwitchCount_309 = 1;
                        _runOnce = true;
                      }
                    }
                  }
                  else
                  {
                    _beginPoint = _automation.Controller.ClickOnSprite(Test_draggable_3.ContainerSprite,
                      false, 
                      0, 
                      (float)(Test_draggable_3.Width * .5), 
                      (float)(Test_draggable_3.Height * .9)
                      );
                    // Same drop target as in Practice1EffectState_3: the box's centre X, and the
                    // start height plus 60% of the box height.
                    _endPoint = new Point(Test_effectBox_3.Location.X + Test_effectBox_3.Width / 2,
                      _beginPoint.Y + Test_effectBox_3.Height * .6);
                  }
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
    }//QuestionEffectState_3

    /// <summary>
    /// At interaction 3 it clicks a choice in Test_passageText_3 and drags it onto Test_causeBox_3,
    /// stepping _grade3SwitchCount_310, which QuestionEffectState_3 reset.
    /// </summary>
    [State(318)]
    public void QuestionState_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.QuestionState_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              // Switches findKeyWord to its passage branch for QuestionSignalState_3.
              _secondWord = false;
              _thirdWord = true;
              _testVar = "";
              _grade3SwitchCount_311 = 0;
              _runOnce = true;
              _clickAttempts = 1;
              _wrongSelectableWords.Clear();
              break;
            case 3:
              if (_runOnce)
              {
                if (_automation.TestMode == TestModes.BestCase)
                {
                  // BestCase uses choice index 2, located by the same character-position method as
                  // in QuestionEffectState_3.
                  string _clickWord = Test_passageText_3.GetChoices().ElementAt(2);
                  _wordInSentence = Test_passageText_3.TextObject.ConvertPositionToLocation(Test_passageText_3.TextObject.GetText().IndexOf(_clickWord) + 4) +
                    Test_passageText_3.TextObject.ScreenLocation;
                  _wordInSentence.Y += (Test_passageText_3.TextObject.Height / 4);
                }
                if (_automation.TestMode == TestModes.WorstCase)
                {
                  // switch selections twice, then select correct choice
                  if (_clickAttempts == 1)
                  {
                    string _clickWord = Test_passageText_3.GetChoices().ElementAt(_clickAttempts);
                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_3.TextObject, _clickWord, 1) + Test_passageText_3.TextObject.ScreenLocation;
                  }
                  if (_clickAttempts <= 3)
                  {
                    string _clickWord = Test_passageText_3.GetChoices().ElementAt(0);
                    _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_3.TextObject, _clickWord, 1) + Test_passageText_3.TextObject.ScreenLocation;
                  }
                }
                _runOnce = false;
              }
              switch (_grade3SwitchCount_310)
              {
                case 0:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_310 = 1;
                  }
                  else
                  {
                    _grade3SwitchCount_310 = 1;
                  }
                  break;
                case 1:

                  _automation.Controller.ClickOnPoint(_wordInSentence);
                  _grade3SwitchCount_310 = 2;
                  break;
                case 2:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_310 = 3;
                    _clickAttempts++;
                  }
                  else
                  {
                    _grade3SwitchCount_310 = 3;
                    _clickAttempts++;
                  }
                  break;
                case 3:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, 10, true))
                    {
                      _logger.Info($"QUESTION_CAUSE_STATE_3(318) ============ Release mouse after walk complete");
                      releaseMouse();
                      _grade3SwitchCount_310 = 4;
                      // As in QuestionEffectState_3, WorstCase drops at counts 2 and 3 loop back,
                      // and the drop at count 4 ends the state's work.
                      if (_automation.TestMode == TestModes.WorstCase && _clickAttempts <= 3)
                      {
                        _grade3SwitchCount_310 = 1;
                        _runOnce = true;
                      }
                    }
                  }
                  else
                  {
                    _beginPoint = _automation.Controller.ClickOnSprite(Test_draggable_3.ContainerSprite, false, 0, (float)(Test_draggable_3.Width * .5), (float)(Test_draggable_3.Height * .9));
                    _endPoint = new Point(Test_causeBox_3.Location.X + Test_causeBox_3.Width / 2,
                    Test_causeBox_3.Location.Y + Test_causeBox_3.Height * .7);
                  }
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
    }//QuestionState_3

    /// <summary>
    /// At interaction 3 it clicks signal words in Test_passageText_3; with _thirdWord set,
    /// findKeyWord aims at "Because".
    /// </summary>
    [State(319)]
    public void QuestionSignalState_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.QuestionSignalState_3();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              // Zeroes the counters used by the two previous states; QuestionState_3 already reset
              // _grade3SwitchCount_311.
              _grade3SwitchCount_309 = 0;
              _grade3SwitchCount_310 = 0;
              _clickAttempts = 1;
              break;
            case 3:
              if (_clickAttempts == 3)
              {
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_3.TextObject, word, 1) + Test_passageText_3.TextObject.ScreenLocation;
              }
              else
              {
                findKeyWord();
              }
              switch (_grade3SwitchCount_311)
              {
                case 0:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _grade3SwitchCount_311 = 1;
                  }
                  else
                  {
                    _grade3SwitchCount_311 = 1;
                  }
                  break;
                case 1:

                  _automation.Controller.ClickOnPoint(_wordInSentence);
                  _grade3SwitchCount_311 = 2;
                  break;
                case 2:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    _clickAttempts++;
                    // Unlike the other grade-3 signal states, BestCase also loops back while the
                    // count is at most 3: counts 2 and 3 repeat the click and count 4 ends it, so
                    // three clicks are made, the third aimed directly at word.
                    if (_automation.TestMode == TestModes.WorstCase || _clickAttempts <= 3)
                    {
                      _grade3SwitchCount_311 = 1;
                    }
                  }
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
    }//QuestionSignalState_3

    /// <summary>
    /// At interaction 4 it completes the grade-3 run over several calls and then returns control
    /// with AutomationLetsGo on every later call.
    /// </summary>
    [State(320)]
    public void OutroState_3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.OutroState_3();
          }
          catch (Exception e)
          {
            // Failures in the base outro are reported with LogActivityError, as in
            // RewardScreenState; failures in the automation steps still go to LogAutomationError.
            _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              break;
            case 4:
              if (!_posted)
              {
                // One step per call, counted in _automation.State, which starts at 0: verify the
                // flow into _passed, log the result, post it, then set _posted. From the fifth
                // call on, only AutomationLetsGo runs.
                switch (_automation.State)
                {
                  case 0:
                    _passed = _automation.VerifyFlowAtEnd(_passed);
                    _automation.State++;
                    break;
                  case 1:
                    _logger.Info(string.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]", _passed, DataSet, _automation.TestMode.ToString()));
                    _automation.State++;
                    break;
                  case 2:
                    _automation.PostFinalResult(_passed);
                    _automation.State++;
                    break;
                  case 3:
                    _posted = true;
                    break;
                }
              }
              else
              {
                _automation.AutomationLetsGo(this);
              }
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }//OutroState_3


    /// <summary>
    /// Grade-4 states, registered by setFlow for any dataset other than 1.
    /// </summary>
    [State(401)]
    public void CauseEffectReview1State_4()
    {
      _automation.EmptyAutomationState(base.CauseEffectReview1State_4, StateManager.State, StateManager.Interaction);
    }//CauseEffectReview1State_4

    /// <summary>
    /// At interaction 4 it clicks Test_causeLabel_4 and, like Intro3State_3, restarts _startTime on
    /// every call; it also prepares shared state for later grade-4 states.
    /// </summary>
    [State(402)]
    public void CauseEffectReview2State_4()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.CauseEffectReview2State_4();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              // Lets findKeyWord fill _correctSignalWord again for the grade-4 signal question.
              _useOnce = false;
              break;
            case 4:
              clickOnASprite(Test_causeLabel_4);
              _startTime = _dateTime.Now;
              // Starts the plate index at 0 for SignalSetupState_4.
              _soccerPlateCounter = 0;
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }//CauseEffectReview2State_4

    /// <summary>
    /// Clicks Test_effectLabel_4 at interaction 4 once more than 1000 ms have passed since the last
    /// release here or the last call at interaction 4 of the previous state.
    /// </summary>
    [State(403)]
    public void CauseEffectReview3State_4()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.CauseEffectReview3State_4();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              break;
            case 4:
              if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
              {
                clickOnASprite(Test_effectLabel_4);
              }
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);

        }
      }
    }//CauseEffectReview3State_4

    [State(404)]
    public void CauseEffectReviewCleanState_4()
    {
      _automation.EmptyAutomationState(base.CauseEffectReviewCleanState_4, StateManager.State, StateManager.Interaction);
    }//CauseEffectReviewCleanState_4

    /// <summary>
    /// Same plate-clicking loop as SignalSetupState_3, but over Test_soccerPlates_4 and with a
    /// shorter gap.
    /// </summary>
    [State(405)]
    public void SignalSetupState_4()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.SignalSetupState_4();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              _startTime = _dateTime.Now;
              break;
            case 5:
              if (_automation.Controller.IsMouseButtonPressed())
              {
                _automation.Controller.ReleaseMouseButton(0, true);
                _startTime = _dateTime.Now;
              }
              var count = Test_soccerPlates_4.Count();
              // The gap is at least 1000 ms here, against more than 2000 ms in grade 3; e.g. a
              // release at t=0 allows the next plate from t=1000.
              if (count != _soccerPlateCounter && Test_soccerPlates_4[_soccerPlateCounter].IsClickable
                && (_dateTime.Now - _startTime).TotalMilliseconds >= 1000)
              {
                _automation.Controller.ClickOnSprite(Test_soccerPlates_4[_soccerPlateCounter]);
                _soccerPlateCounter++;
              }
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }

    [State(406)]
    public void CleanSignalState_4()
    {
      _automation.EmptyAutomationState(base.CleanSignalState_4, StateManager.State, StateManager.Interaction);
    }//CleanSignalState_4

    [State(407)]
    public void ExplainMultiEffectState_4()
    {
      _automation.EmptyAutomationState(base.ExplainMultiEffectState_4, StateManager.State, StateManager.Interaction);
    }//ExplainMultiEffectState_4

    /// <summary>
    /// At interaction 5 it repeatedly chooses a sentence from Test_passageText_4, clicks it, and
    /// drags Test_draggable_4 into the first empty effect box, making one placement per pass
    /// through steps 1 to 4 of _grade4SwitchCount_1.
    /// </summary>
    [State(408)]
    public void QuestionEffectState_4()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.QuestionEffectState_4();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              _clickAttempts = 1;
              _tmpBool = false;
              _audioDone = true;
              _effectAttempts = 0;
              // WorstCase presses the listen button once before the first click and waits longer
              // before that click: 36000 ms for dataset 3's first question, 52000 ms for its other
              // questions and 23000 ms for other datasets, counted from here.
              if (_automation.TestMode == TestModes.WorstCase)
              {
                _runOnce = true;
                _audioDone = true;
                if (DataSet == 3)
                {
                  if (Test_questionNumber_4 == 0)
                  {
                    _walkToPointDelayTimer = 36000;
                  }
                  else
                  {
                    _walkToPointDelayTimer = 52000;
                  }
                }
                else
                {
                  _walkToPointDelayTimer = 23000;
                }
                _startTime = _dateTime.Now;
              }
              else
              {
                // BestCase skips the listen button and keeps the current _walkToPointDelayTimer.
                _runOnce = false;
              }
              break;
            case 5:
              if (_automation.TestMode == TestModes.BestCase)
              {
                if (!_tmpBool)
                {
                  // BestCase target: the texts already shown in effect boxes are removed from the
                  // question's expected effects, and the first remaining sentence is looked up in
                  // Test_selectablesPairs_4 by value; Single throws unless exactly one pair
                  // matches. E.g. expected [A, B] with A already placed leaves B, and _text
                  // becomes B's key. If nothing remains, First throws and the outer catch logs it.
                  var cBoxes = Test_effectBoxes_4.Where(x => !string.IsNullOrEmpty(x.GetText())).Select(x => x.GetText()).ToList();
                  var nCBoxes = Test_SELECTABLES_EFFECTS_4[Test_questionNumber_4].Except(cBoxes).ToList();
                  string frstSen = nCBoxes.First();
                  var causeChoice = Test_selectablesPairs_4.Single(x => x.Value == frstSen);
                  _text = causeChoice.Key;
                  _audioDone = true;
                }
              }
              if (_automation.TestMode == TestModes.WorstCase)
              {
                if (!_tmpBool)
                {
                  // WorstCase uses the BestCase lookup only on the third attempt of each cycle of
                  // three.
                  if (_clickAttempts == 3)
                  {
                    var cBoxes = Test_effectBoxes_4.Where(x => !string.IsNullOrEmpty(x.GetText())).Select(x => x.GetText()).ToList();
                    var nCBoxes = Test_SELECTABLES_EFFECTS_4[Test_questionNumber_4].Except(cBoxes).ToList();
                    string frstSen = nCBoxes.First();
                    var causeChoice = Test_selectablesPairs_4.Single(x => x.Value == frstSen);
                    _text = causeChoice.Key;
                  }
                  else
                  {
                    try
                    {
                      var causes = Test_SELECTABLES_EFFECTS_4[Test_questionNumber_4];
                      // On attempts 1 and 2 the candidates are the question's entries in
                      // Test_SELECTABLES_CORRECTED_4 that are not expected effects, kept only if
                      // they pair with one of the passage's current choices; the key of the first
                      // such sentence becomes _text.
                      var cCausesNchoice = Test_SELECTABLES_CORRECTED_4[Test_questionNumber_4].Except(causes).ToList();
                      var numChoices = Test_passageText_4.GetChoices().ToList();
                      var nChoices = numChoices.Select(x => Test_selectablesPairs_4.Single(y => y.Key == x).Value).ToList();
                      var possibleAnswers = cCausesNchoice.Intersect(nChoices).ToList();
                      string sentence = possibleAnswers.FirstOrDefault();
                      var causeChoice = Test_selectablesPairs_4.Single(x => x.Value == sentence);
                      _text = causeChoice.Key;
                      _audioDone = true;
                    }
                    catch(Exception e)
                    {
                      // Any failure in this lookup, such as Single finding no pair, clears
                      // _audioDone so the steps below are skipped. _tmpBool stays false, so the
                      // lookup runs again on the next call.
                      _audioDone = false;
                      _logger.Info($"   Audio still playing, [{_dateTime.Now}] *****************");
                    }
                  }
                }
              }
              if (_audioDone)
              {
                // The click point is computed once per placement; setting _tmpBool keeps it until
                // step 4 clears the flag.
                if (!_tmpBool)
                {
                  _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_4.TextObject, _text, 1) + Test_passageText_4.TextObject.ScreenLocation;
                  _tmpBool = true;
                  _grade4SwitchCount_1 = 0;
                }
                switch (_grade4SwitchCount_1)
                {
                  case 0:
                    if (_automation.Controller.IsMouseButtonPressed())
                    {
                      releaseMouse();
                    }
                    _grade4SwitchCount_1 = 1;
                    break;
                  case 1:
                    // While _runOnce is set, helpButton alternately presses and releases
                    // Test_listenButton_4 and clears _runOnce on the release, so the button is
                    // used once.
                    if (_runOnce)
                    {
                      helpButton();
                    }
                    // The sentence is clicked only after more than _walkToPointDelayTimer ms have
                    // passed since _startTime; the release in helpButton does not restart that
                    // time.
                    if ((_dateTime.Now - _startTime).TotalMilliseconds > _walkToPointDelayTimer)
                    {
                      _automation.Controller.ClickOnPoint(_wordInSentence);
                      _grade4SwitchCount_1 = 2;
                    }
                    break;
                  case 2:
                    if (_automation.Controller.IsMouseButtonPressed())
                    {
                      releaseMouse();
                    }
                    _grade4SwitchCount_1 = 3;
                    // Later placements wait 8000 ms, counted from the arrival recorded in step 3.
                    _walkToPointDelayTimer = 8000;
                    break;
                  case 3:
                    // Without GUI mode the walk slows to 3 and the drop point sits 44 below the
                    // box top instead of 80.
                    if (!_automationDetector.IsGUIMode)
                    {
                      _walkSpeed = 3;
                      _endPointDropLocationModifier = 44;
                    }
                    if (_automation.Controller.IsMouseButtonPressed())
                    {
                      if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, _walkSpeed, true))
                      {
                        _startTime = _dateTime.Now;
                        _grade4SwitchCount_1 = 4;
                      }
                    }
                    else
                    {
                      // The drop target is the first effect box with empty text, at its horizontal
                      // centre and _endPointDropLocationModifier below its top; e.g. a box at
                      // (200, 300) that is 120 wide gives (260, 380) with the default of 80.
                      var nextEffectBox = Test_effectBoxes_4.FirstOrDefault(x => string.IsNullOrEmpty(x.GetText()));
                      _beginPoint = _automation.Controller.ClickOnSprite(Test_draggable_4.ContainerSprite,
                          false,
                          0,
                          (float)(Test_draggable_4.Width * .5),
                          (float)(Test_draggable_4.Height * .9)
                        );
                      _endPoint = new Point(nextEffectBox.Location.X + nextEffectBox.Width / 2,
                        nextEffectBox.Location.Y + _endPointDropLocationModifier);
                    }
                    break;
                  case 4:
                    // Step 4 releases the drop, clears _tmpBool so the next call picks a new
                    // sentence, counts the placement, advances the attempt cycle 1→2→3→1, and
                    // returns to step 1 to wait for the next click.
                    releaseMouse();
                    _tmpBool = false;
                    _effectAttempts++;
                    // BestCase stops choosing new sentences once the placements equal the number
                    // of effect boxes, e.g. after 2 drops with 2 boxes.
                    if (_automation.TestMode == TestModes.BestCase)
                    {
                      if (_effectAttempts >= Test_effectBoxes_4.Count())
                      {
                        _tmpBool = true;
                      }
                    }
                    if (_clickAttempts < 3)
                    {
                      _clickAttempts++;
                    }
                    else
                    {
                      _clickAttempts = 1;
                    }
                    _grade4SwitchCount_1 = 1;
                    break;
                }
              }
              break;
          }
        }
        catch(Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }//QuestionEffectState_4

    /// <summary>
    /// Same placement loop as QuestionEffectState_4, but for causes: it uses Test_causeBoxes_4 and
    /// Test_SELECTABLES_CAUSES_4, is driven by _grade4SwitchCount_2, and never presses the listen
    /// button.
    /// </summary>
    [State(409)]
    public void QuestionState_4()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.QuestionState_4();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);

          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              if (_automation.TestMode == TestModes.WorstCase)
              {
                _runOnce = true;
              }
              _clickAttempts = 1;
              _tmpBool = false;
              _audioDone = true;
              _causeAttempts = 0;
              // Question 1 waits 10000 ms before its first click and other questions wait 8000 ms,
              // counted from here in both modes.
              if (Test_questionNumber_4 == 1)
              {
                _walkToPointDelayTimer = 10000;
              }
              else
              {
                _walkToPointDelayTimer = 8000;
              }
              _startTime = _dateTime.Now;
              break;
            case 3:
              if (_automation.TestMode == TestModes.BestCase)
              {
                if (!_tmpBool)
                {
                  var cBoxes = Test_causeBoxes_4.Where(x => !string.IsNullOrEmpty(x.GetText())).Select(x => x.GetText()).ToList();
                  var nCBoxes = Test_SELECTABLES_CAUSES_4[Test_questionNumber_4].Except(cBoxes).ToList();
                  string frstSen = nCBoxes.First();
                  var causeChoice = Test_selectablesPairs_4.Single(x => x.Value == frstSen);
                  _text = causeChoice.Key;
                  _audioDone = true;
                }
              }
              if (_automation.TestMode == TestModes.WorstCase)
              {
                if (!_tmpBool)
                {
                  if (_clickAttempts == 3)
                  {
                    var cBoxes = Test_causeBoxes_4.Where(x => !string.IsNullOrEmpty(x.GetText())).Select(x => x.GetText()).ToList();
                    var nCBoxes = Test_SELECTABLES_CAUSES_4[Test_questionNumber_4].Except(cBoxes).ToList();
                    string frstSen = nCBoxes.First();
                    var causeChoice = Test_selectablesPairs_4.Single(x => x.Value == frstSen);
                    _text = causeChoice.Key;
                  }
                  else
                  {
                    // Mirrors the WorstCase lookup of QuestionEffectState_4 with the expected
                    // causes removed from the corrected list; a failure clears _audioDone, and the
                    // lookup repeats on the next call.
                    try
                    {
                      var causes = Test_SELECTABLES_CAUSES_4[Test_questionNumber_4];
                      var cCausesNchoice = Test_SELECTABLES_CORRECTED_4[Test_questionNumber_4].Except(causes).ToList();
                      var numChoices = Test_passageText_4.GetChoices().ToList();
                      var nChoices = numChoices.Select(x => Test_selectablesPairs_4.Single(y => y.Key == x).Value).ToList();
                      var possibleAnswers = cCausesNchoice.Intersect(nChoices).ToList();
                      string sentence = possibleAnswers.FirstOrDefault();
                      var causeChoice = Test_selectablesPairs_4.Single(x => x.Value == sentence);
                      _text = causeChoice.Key;
                      _audioDone = true;
                    }
                    catch (Exception e)
                    {
                      _audioDone = false;
                      _logger.Info($"   Audio still playing, [{_dateTime.Now}] *****************");
                    }
                  }
                }
              }
              if (_audioDone)
              {
                if (!_tmpBool)
                {
                  _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_4.TextObject, _text, 1) + Test_passageText_4.TextObject.ScreenLocation;
                  _tmpBool = true;
                  _grade4SwitchCount_2 = 0;
                }
                switch (_grade4SwitchCount_2)
                {
                  case 0:
                    if (_automation.Controller.IsMouseButtonPressed())
                    {
                      releaseMouse();
                    }
                    _grade4SwitchCount_2 = 1;
                    break;
                  case 1:
                    if ((_dateTime.Now - _startTime).TotalMilliseconds > _walkToPointDelayTimer)
                    {
                      _automation.Controller.ClickOnPoint(_wordInSentence);
                      _grade4SwitchCount_2 = 2;
                    }
                    break;
                  case 2:
                    if (_automation.Controller.IsMouseButtonPressed())
                    {
                      releaseMouse();
                    }
                    _grade4SwitchCount_2 = 3;
                    _walkToPointDelayTimer = 8000;
                    break;
                  case 3:
                    // Without GUI mode only the walk speed changes; the cause drop height stays
                    // fixed.
                    if (!_automationDetector.IsGUIMode)
                    {
                      _walkSpeed = 3;
                    }
                    if (_automation.Controller.IsMouseButtonPressed())
                    {
                      if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint, _walkSpeed, true))
                      {
                        _startTime = _dateTime.Now;
                        _grade4SwitchCount_2 = 4;
                      }
                    }
                    else
                    {
                      var nextCauseBox = Test_causeBoxes_4.FirstOrDefault(x => string.IsNullOrEmpty(x.GetText()));
                      _beginPoint = _automation.Controller.ClickOnSprite(Test_draggable_4.ContainerSprite,
                          false,
                          0,
                          (float)(Test_draggable_4.Width * .5),
                          (float)(Test_draggable_4.Height * .9)
                        );
                      // Cause drops aim 6 below the top of the first empty cause box, at its
                      // horizontal centre.
                      _endPoint = new Point(nextCauseBox.Location.X + nextCauseBox.Width / 2,
                        nextCauseBox.Location.Y + 6);
                    }
                    break;
                  // Same wrap-up as in QuestionEffectState_4, with BestCase counting
                  // _causeAttempts against the number of cause boxes.
                  case 4:
                    releaseMouse();
                    _tmpBool = false;
                    _causeAttempts++;
                    if (_automation.TestMode == TestModes.BestCase)
                    {
                      if (_causeAttempts >= Test_causeBoxes_4.Count())
                      {
                        _tmpBool = true;
                      }
                    }
                    if (_clickAttempts < 3)
                    {
                      _clickAttempts++;
                    }
                    else
                    {
                      _clickAttempts = 1;
                    }
                    _grade4SwitchCount_2 = 1;
                    break;
                }
              }
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }//QuestionState_4

    /// <summary>
    /// At interaction 3 it clicks signal words in Test_passageText_4, choosing each new target
    /// through the grade-4 branch of findKeyWord.
    /// </summary>
    [State(410)]
    public void QuestionSignalState_4()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.QuestionSignalState_4();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              // Clearing _runOnce lets the first call run findKeyWord; findKeyWord sets it again,
              // so the target is kept until the click completes.
              _runOnce = false;
              _grade4SwitchCount_1 = 0;
              _wrongSelectableWords.Clear();
              _clickAttempts = 1;
              break;
            case 3:
              // On the third attempt the question's first correct signal is targeted directly and
              // _runOnce is set, so findKeyWord is skipped.
              if (_clickAttempts == 3)
              {
                corrSignal = Test_SELECTABLES_SIGNALS_CORRECT_4[Test_questionNumber_4][0];
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_4.TextObject, corrSignal, 1) + Test_passageText_4.TextObject.ScreenLocation;
                _runOnce = true;
              }
              if (!_runOnce)
              {
                findKeyWord();
              }
              switch (_grade4SwitchCount_1)
              {
                case 0:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                  }
                  _grade4SwitchCount_1 = 1;
                  break;
                case 1:
                  // Clicks only once more than 1000 ms have passed since _startTime, which step 2
                  // and the WorstCase branch of findKeyWord restart.
                  if ((_dateTime.Now - _startTime).TotalMilliseconds > 1000)
                  {
                    _automation.Controller.ClickOnPoint(_wordInSentence);
                    _grade4SwitchCount_1 = 2;
                  }
                  break;
                case 2:
                  if (_automation.Controller.IsMouseButtonPressed())
                  {
                    releaseMouse();
                    // When the press is seen, the button is released and the per-click state is
                    // cleared, including _runOnce so the next call chooses a new target; the wait
                    // restarts and the count grows.
                    _counter_grade4_2 = 1;
                    _counter_grade4 = 1;
                    _grade4SwitchCount_1 = 0;
                    _grade4SwitchCount_2 = 0;
                    word = "";
                    corrSignal = "";
                    _tmpBool = false;
                    _runOnce = false;
                    _startTime = _dateTime.Now;
                    _clickAttempts++;
                    // The step falls back to 0, which only releases and moves on to step 1, except
                    // in WorstCase with a count other than 3, which goes straight to step 1.
                    if (_automation.TestMode == TestModes.WorstCase && _clickAttempts != 3)
                    {
                      _grade4SwitchCount_1 = 1;
                    }
                  }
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
    }//QuestionSignalState_4

    /// <summary>
    /// Unlike OutroState_3, this state verifies, logs and posts in a single call at interaction 4;
    /// later calls return control with AutomationLetsGo.
    /// </summary>
    [State(411)]
    public void OutroState_4()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          _currentInteraction = StateManager.Interaction;
          try
          {
            base.OutroState_4();
          }
          catch (Exception e)
          {
            _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
          }
          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);
              break;
            case 4:
              if (!_posted)
              {
                _passed = _automation.VerifyFlowAtEnd(_passed);
                _posted = true;
                _logger.Info(string.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]", _passed, DataSet, _automation.TestMode.ToString()));
                _automation.PostFinalResult(_passed);
              }
              else
              {
                _automation.AutomationLetsGo(this);
              }
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }//OutroState_4


    /// <summary>
    /// Registered under state number -9999; at interaction 53 it calls AutomationLetsGo, and
    /// failures in the base method go to LogActivityError.
    /// </summary>
    [State(-9999)]
    public void RewardScreenState()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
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
    }//RewardScreenState

    /// <summary>
    /// Registers the expected states in _automation.Flow, each keyed as the state number followed
    /// by ".0" (e.g. "309.0") with the value false. DataSet 1 gets the twenty grade-3 states
    /// 301–320, and any other dataset gets the eleven grade-4 states 401–411; these keys match the
    /// state and interaction numbers the interaction-0 branches pass to VerifyFlow.
    /// </summary>
    private void setFlow()
    {

      _logger.Info(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow <<<<<<<<<<<<<<<<<<<<<<<<<<");
      if (DataSet == 1)
      {
        _automation.Flow.Add($"{301}.0", false);
        _automation.Flow.Add($"{302}.0", false);
        _automation.Flow.Add($"{303}.0", false);
        _automation.Flow.Add($"{304}.0", false);
        _automation.Flow.Add($"{305}.0", false);
        _automation.Flow.Add($"{306}.0", false);
        _automation.Flow.Add($"{307}.0", false);
        _automation.Flow.Add($"{308}.0", false);
        _automation.Flow.Add($"{309}.0", false);
        _automation.Flow.Add($"{310}.0", false);
        _automation.Flow.Add($"{311}.0", false);
        _automation.Flow.Add($"{312}.0", false);
        _automation.Flow.Add($"{313}.0", false);
        _automation.Flow.Add($"{314}.0", false);
        _automation.Flow.Add($"{315}.0", false);
        _automation.Flow.Add($"{316}.0", false);
        _automation.Flow.Add($"{317}.0", false);
        _automation.Flow.Add($"{318}.0", false);
        _automation.Flow.Add($"{319}.0", false);
        _automation.Flow.Add($"{320}.0", false);
      }
      else
      {
        _automation.Flow.Add($"{401}.0", false);
        _automation.Flow.Add($"{402}.0", false);
        _automation.Flow.Add($"{403}.0", false);
        _automation.Flow.Add($"{404}.0", false);
        _automation.Flow.Add($"{405}.0", false);
        _automation.Flow.Add($"{406}.0", false);
        _automation.Flow.Add($"{407}.0", false);
        _automation.Flow.Add($"{408}.0", false);
        _automation.Flow.Add($"{409}.0", false);
        _automation.Flow.Add($"{410}.0", false);
        _automation.Flow.Add($"{411}.0", false);
      }
    }//setFlow

    /// <summary>
    /// One call does half of a click: a held button is released and _startTime restarted; otherwise
    /// the sprite is clicked if it is clickable, and a sprite that is not clickable is tried again
    /// on later calls. Called repeatedly, it alternates between press and release, and timed states
    /// measure their waits from the release.
    /// </summary>
    private void clickOnASprite(ISprite btnToClick)
    {
      if (_automation.Controller.IsMouseButtonPressed())
      {
        _automation.Controller.ReleaseMouseButton(0, true);
        _startTime = _dateTime.Now;
      }
      else
      {
        if (btnToClick.IsClickable)
        {
          _automation.Controller.ClickOnSprite(btnToClick);
        }
      }
    }//clickOnASprite

    /// <summary>
    /// Releases only when the controller reports a click in progress, so a call with no pending
    /// press does nothing; unlike clickOnASprite, it leaves _startTime unchanged.
    /// </summary>
    private void releaseMouse()
    {
      if (_automation.Controller.IsProcessingClick)
      {
        _automation.Controller.ReleaseMouseButton();
      }
    }//releaseMouse

    /// <summary>
    /// Presses Test_listenButton_4 through clickOnASprite; the following call finds the button
    /// held, releases it and clears _runOnce, which ends the help press in QuestionEffectState_4.
    /// </summary>
    private void helpButton()
    {
      if (_automation.Controller.IsMouseButtonPressed())
      {
        _automation.Controller.ReleaseMouseButton(0, true);
        _runOnce = false;
      }
      else
      {
        clickOnASprite(Test_listenButton_4);
      }
    }//helpButton

    /// <summary>
    /// Chooses the next signal-word click point and stores it in _wordInSentence. Grade 3 (DataSet
    /// 1) uses a fixed correct word per text, selected by _secondWord and _thirdWord; grade 4
    /// (DataSet 2 or more) uses the current question's correct-signal list. BestCase targets the
    /// correct word, and WorstCase targets the first choice that is neither correct nor already in
    /// _wrongSelectableWords and records it, so repeated calls move through the wrong choices in
    /// order.
    /// </summary>
    private void findKeyWord()
    {
      int x;
      if (DataSet == 1)
      { //keywords and related variables for Grade 3
        // _secondWord takes precedence over _thirdWord when both are set; QuestionState_3 clears
        // it before setting _thirdWord.
        if (_secondWord)
        {
          word = "since";
          if (_automation.TestMode == TestModes.BestCase)
          {
            // Choices are compared as exact, case-sensitive strings; if none matches,
            // _wordInSentence keeps its previous value.
            for (x = 0; x < Test_selectSignalInSwapping_3.NumChoices; x++)
            {
              if (word == Test_selectSignalInSwapping_3.GetChoices().ElementAt(x).ToString())
              {
                _testVar = Test_selectSignalInSwapping_3.GetChoices().ElementAt(x).ToString();
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectSignalInSwapping_3.TextObject, _testVar, 1) + Test_selectSignalInSwapping_3.TextObject.ScreenLocation;
                break;
              }//if i found my word
            }//for-loop
          }//if for best case scenario
          if (_automation.TestMode == TestModes.WorstCase)
          {
            for (x = 0; x < Test_selectSignalInSwapping_3.NumChoices; x++)
            {
              // E.g. choices [a, since, b] give a on the first call and b on the second; once
              // every wrong choice has been recorded, no choice matches and the previous point
              // stays.
              if ((word != Test_selectSignalInSwapping_3.GetChoices().ElementAt(x).ToString()) && (!_wrongSelectableWords.Contains(Test_selectSignalInSwapping_3.GetChoices().ElementAt(x).ToString())))
              {
                _testVar = Test_selectSignalInSwapping_3.GetChoices().ElementAt(x).ToString();
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectSignalInSwapping_3.TextObject, _testVar, 1) + Test_selectSignalInSwapping_3.TextObject.ScreenLocation;
                _wrongSelectableWords.Add(_testVar);
                break;
              }//if i found my word
            }//for-loop
          }//if for worst-case scenario

        }
        else if (_thirdWord)
        {
          // Passage branch, used from QuestionState_3 onward.
          word = "Because";
          if (_automation.TestMode == TestModes.BestCase)
          {
            for (x = 0; x < Test_passageText_3.NumChoices; x++)
            {
              if (word == Test_passageText_3.GetChoices().ElementAt(x).ToString())
              {
                _testVar = Test_passageText_3.GetChoices().ElementAt(x).ToString();
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_3.TextObject, _testVar, 1) + Test_passageText_3.TextObject.ScreenLocation;
                break;
              }//if i found my word
            }//for-loop
          }//if for best case scenario
          if (_automation.TestMode == TestModes.WorstCase)
          {
            for (x = 0; x < Test_passageText_3.NumChoices; x++)
            {
              if ((word != Test_passageText_3.GetChoices().ElementAt(x).ToString()) && (!_wrongSelectableWords.Contains(Test_passageText_3.GetChoices().ElementAt(x).ToString())))
              {
                _testVar = Test_passageText_3.GetChoices().ElementAt(x).ToString();
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_3.TextObject, _testVar, 1) + Test_passageText_3.TextObject.ScreenLocation;
                _wrongSelectableWords.Add(_testVar);
                break;
              }//if i found my word
            }//for-loop
          }//if for worst-case scenario

        }
        else
        {
          // Default branch, used by Practice1SignalState_3 while neither flag is set.
          word = "so";
          if (_automation.TestMode == TestModes.BestCase)
          {
            for (x = 0; x < Test_selectCauseEffectText_3.NumChoices; x++)
            {
              if (word == Test_selectCauseEffectText_3.GetChoices().ElementAt(x).ToString())
              {
                _testVar = Test_selectCauseEffectText_3.GetChoices().ElementAt(x).ToString();
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectCauseEffectText_3.TextObject, _testVar, 1) + Test_selectCauseEffectText_3.TextObject.ScreenLocation;
                break;
              }//if i found my word
            }//for-loop
          }//if for best case scenario
          if (_automation.TestMode == TestModes.WorstCase)
          {
            for (x = 0; x < Test_selectCauseEffectText_3.NumChoices; x++)
            {
              if ((word != Test_selectCauseEffectText_3.GetChoices().ElementAt(x).ToString()) && (!_wrongSelectableWords.Contains(Test_selectCauseEffectText_3.GetChoices().ElementAt(x).ToString())))
              {
                _testVar = Test_selectCauseEffectText_3.GetChoices().ElementAt(x).ToString();
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_selectCauseEffectText_3.TextObject, _testVar, 1) + Test_selectCauseEffectText_3.TextObject.ScreenLocation;
                _wrongSelectableWords.Add(_testVar);
                break;
              }//if i found my word
            }//for-loop
          }//if for worst-case scenario

        }
      }//end if for grade 3


      // Grade 4 works on the current question's lists, indexed by Test_questionNumber_4.
      if (DataSet >= 2)
      { //keywords and related variables for Grade 4
        // _correctSignalWord is filled only on the first call after CauseEffectReview2State_4
        // clears _useOnce.
        if (!_useOnce)
        {
          foreach (var kw in Test_SELECTABLES_SIGNALS_CORRECT_4[Test_questionNumber_4])
          {
            _correctSignalWord.Add(kw, false);
          }
          _useOnce = true;
        }

        // BestCase targets the question's first correct signal on every call and sets _runOnce, so
        // QuestionSignalState_4 stops calling this method until its click completes.
        if (_automation.TestMode == TestModes.BestCase)
        {
          corrSignal = Test_SELECTABLES_SIGNALS_CORRECT_4[Test_questionNumber_4][0];
          _logger.Info($"\t\t================== Signal word = {word} \t");
            _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_4.TextObject, corrSignal, 1) + Test_passageText_4.TextObject.ScreenLocation;
          _runOnce = true;
        }
        if (_automation.TestMode == TestModes.WorstCase)
        {
          if (_clickAttempts == 3)
          {
            // Takes the first correct signal not yet marked as used and marks it; the loop breaks
            // right after the write, so the enumerator is never advanced after the dictionary has
            // changed.
            foreach (var item in _correctSignalWord)
            {
              if (item.Value != true)
              {
                _correctSignalWord[item.Key] = true;
                corrSignal = item.Key;
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_4.TextObject, corrSignal, 1) + Test_passageText_4.TextObject.ScreenLocation;
                break;
              }//if check
            }//for-loop
          }//if 3rd click attempt
          else
          {
            // Other WorstCase attempts pick the first signal for the question that is neither the
            // first correct one nor already tried, record it, and restart _startTime so the click
            // waits a second from here.
            corrSignal = Test_SELECTABLES_SIGNALS_CORRECT_4[Test_questionNumber_4][0];
            for (x = 0; x < Test_SELECTABLES_SIGNALS_4[Test_questionNumber_4].Count(); x++)
            {
              if ((corrSignal != Test_SELECTABLES_SIGNALS_4[Test_questionNumber_4].ElementAt(x).ToString()) && (!_wrongSelectableWords.Contains(Test_SELECTABLES_SIGNALS_4[Test_questionNumber_4].ElementAt(x).ToString())))
              {
                _testVar = Test_SELECTABLES_SIGNALS_4[Test_questionNumber_4].ElementAt(x).ToString();
                _wordInSentence = _automation.GetCenterOfFirstWordWithin(Test_passageText_4.TextObject, _testVar, 1) + Test_passageText_4.TextObject.ScreenLocation;
                _wrongSelectableWords.Add(_testVar);
                _runOnce = true;
                _startTime = _dateTime.Now;
                break;
              }//if this word does not equal correct word (choice)
            }//for-loop to find a key that is not the correct word
          }//else not third click attempt
        }//worst case scenario
      }//end if for grade 4
    }//findKeyWord

    /// <summary>
    /// Public timeout check: a flag set on one call makes the next call end the activity through
    /// LetsGo. The limit is _automation.ActivityTimeout minutes after _startTime, which the states
    /// restart often, so it measures time since the last restart. E.g. with a 10-minute limit and
    /// 10.7 minutes elapsed, the log reports 10 because the int cast truncates.
    /// </summary>
    public void CheckLetsGo()
    {
      if (_letsGo)
        LetsGo();

      if (_startTime.AddMinutes(_automation.ActivityTimeout) <= DateTime.Now)
      {
        var timestamp = (int)(DateTime.Now - _startTime).TotalMinutes;
        _logger.Error($"Activity has been running for {timestamp} minutes.  Timed Out.");
        _letsGo = true;
      }
    }
  }
}
