/*
 * Runs an automated test of the LightItUp activity by subclassing it and overriding its state
 * handlers. Each handler first asks the automation engine whether to end the activity, then runs
 * the base state inside its own try, then acts on the current interaction number. The constructor
 * registers the activity with the engine and fills the Flow dictionary with the "state.0" stops
 * the chosen test mode must reach; VerifyFlow is called as those states run, and Fin_State5 checks
 * the list once more before posting the pass flag. Drag moves are spread across repeated Play
 * calls through shared step fields, and _choiceIndex and _firstTimeIncorrect carry the choice and
 * outcome from Play to the Correct and Incorrect states.
 */
using SelvoVel.LightItUp;
using Lanvania.Automation;
using ValneRex.Factory;
using System.Collections.Generic;
using System;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;
using QuaviTix;

namespace SelvoVel.Test_LightItUp {
  [AutomationModeAttribute(TestModes.NoErrors, true)]	// comment out if no NoErrors automation mode is defined
  [AutomationModeAttribute(TestModes.Extra_Credit, true)]	// comment out if no Extra_Credit automation mode is defined
  [AutomationActivityTestAttribute]
  public class Test_LightItUp : LightItUp.LightItUp {
    /// <summary>
    /// LightItUp's state numbers, by the names this test gives them; RewardScreen is the
    /// framework's reward screen state.
    /// </summary>
    private static class Interaction
    {
        public const int State1 = IntroState;
        public const int Play = PlayState;
        public const int Correct = CorrectState;
        public const int Incorrect = IncorrectState;
        public const int Finished = FinState;
        /// <summary>
        /// No base constant is used here; this value is only the state key for RewardScreenState's
        /// State attribute.
        /// </summary>
        public const int RewardScreen = -9999;
    }

    #region Private fields.
    // Automation Engine
    private readonly IAutomation _automation;
    private readonly ILogger _logger;

    /// <summary>
    /// Stays -1 until a state handler copies StateManager.Interaction into it, and each handler's
    /// switch reads that copy.
    /// </summary>
    private int _currentInteraction = -1;
    /// <summary>
    /// Makes Fin_State5 post the final result only once; later passes through its interaction 4
    /// call AutomationLetsGo instead.
    /// </summary>
    private bool _posted = false;
    /// <summary>
    /// Starts true, and the failure checks in Correct_State3 and Incorrect_State4 set it to false;
    /// no state handler sets it back to true, but VerifyFlowAtEnd receives it and its return value
    /// becomes the posted result.
    /// </summary>
    private bool _passed = true;

    /// <summary>
    /// No code here assigns this, so the grid, the mouse indicator and the guarded debug logs
    /// appear only when it is changed to true.
    /// </summary>
    private bool _debug = false;

    /// <summary>
    /// Named numbers used as interaction cases and as starting values for the choice index and step
    /// index.
    /// </summary>
    private const int ZERO = 0;
    private const int ONE = 1;
    private const int TWO = 2;
    private const int FOUR = 4;

    /// <summary>
    /// Together with _mouseWalkDone this picks which part of a drag step runs: both false presses
    /// the mouse, pressed and not done walks the cursor.
    /// </summary>
    private bool _mousePressed = false;
    private bool _mouseWalkDone = false;
    /// <summary>
    /// Passed by ref to WalkToPoint, so it carries the cursor position from one call to the next
    /// while a drag moves toward endPoint.
    /// </summary>
    private Point beginPoint;
    private Point endPoint;
    /// <summary>
    /// Set by Incorrect_State4 in Extra_Credit mode and checked by Correct_State3; Play_State2
    /// clears it at interaction 1 of each question.
    /// </summary>
    private bool _firstTimeIncorrect = false;
    /// <summary>
    /// Step index of the drag: moveChoiceRight uses steps 0 and 1, moveChoiceLeft uses 0, 1 and 2;
    /// both return it to 0 after the button is released.
    /// </summary>
    private int _switchMoveChoice = ZERO;
    /// <summary>
    /// Index into test_thePointCards of the card to drag next; each finished drag lowers it by one
    /// until it reaches 0.
    /// </summary>
    private int _choiceIndex = ZERO;
    #endregion
    

    #region Private vars.
    /// <summary>
    /// Filled in Intro_State1 from the engine's Script when one exists and the test type lacks the
    /// Sequence flag.
    /// </summary>
    Dictionary<string, Object> listScriptString = null;
    #endregion
    #region Constructor
    /// <summary>
    /// Keeps the engine and the logger, registers this activity with the engine, and finally builds
    /// the expected-stop list for the current test mode.
    /// </summary>
    public Test_LightItUp(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory, IAutomation auto)
      : base(dependencies, progressDotsFactory) {

      _automation = auto;
      _logger = dependencies.Logger;

      _automation.SetupAutomation(this, true);

      if (_debug) {
        // Create a grid.
        _automation.Controller.CreateGrid(this);

        // Creates the mouse indicator
        _automation.Controller.CreateMouseIndicator(this);
      }

      // SetFlow reads _automation.TestMode and _automation.Flow, so it has to run after
      // _automation is assigned above.
      SetFlow();
    }
    #endregion
    #region States

    /// <summary>
    /// Each state handler follows the same pattern, so a change to the error handling or the end
    /// check should be made in all six.
    /// </summary>
    [State((int)Interaction.State1)]
    public void Intro_State1() {

      // When the engine says the run should end, LetsGo is called and the base state is skipped
      // for this call.
      if (_automation.CheckToEndActivity()) {
        LetsGo();
        return;
      }

      // The inner catch logs failures in the activity's own state code as activity errors and lets
      // the test logic below still run; the outer catch logs failures in that test logic as
      // automation errors.
      try {
        _currentInteraction = StateManager.Interaction;
        try {
          base.Intro_State1();
        }
        catch (Exception e) {
          _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
        }

        switch (_currentInteraction) {
          case ZERO:
            // add items to the _automation.Flow list that the user is required to stop at
            _automation.VerifyFlow(StateManager.State, _currentInteraction);

            // print out the current question number and dataset name 
            if (_debug) {
              _logger.Info(string.Format("@@@@ DEBUG @@@@ question number (test_timesThru) = {0} >> Dataset = {1} ", test_timesThru, DataSet), false);
            }

            // Bitmask test on the TestType flags: the script is copied only when the Sequence flag
            // is clear, so a TestType that includes Sequence together with other flags also skips
            // the copy.
            if (_automation.Script != null && (_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence) {
              _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL", false);
              listScriptString = _automation.Script;
            } else {
              _logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL", false);
            }
            break;
        }
      }
      catch (Exception e) {
        _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
      }
    }


    #region State 2
    [State((int)Interaction.Play)]
    public void Play_State2() {

      if (_automation.CheckToEndActivity()) {
        LetsGo();
        return;
      }

      try {
        _currentInteraction = StateManager.Interaction;
        try {
          base.Play_State2();
        }
        catch (Exception e) {
          _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
        }

        switch (_currentInteraction) {
          case ZERO: // Play game timer  [UserStop]
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;

          // Each question passes through interaction 1 before the drag at interaction 4, so the
          // step index and the incorrect flag are reset here for the new question.
          case ONE: // sets up for TestModes
            // first time through need to re-sit the _firstTimeIncorrect for TestModes: FAIL and NoErrors
            _switchMoveChoice = ZERO;
            _firstTimeIncorrect = false;
            
            // NoErrors starts at card 0, and Incorrect_State4 fails NoErrors runs, so card 0 is
            // the one the test expects to be correct; Extra_Credit starts at card 2 and works down
            // through 1 to 0 on later drags.
            if (_automation.TestMode == TestModes.NoErrors) {
              _choiceIndex = ZERO;
            }
            if (_automation.TestMode == TestModes.Extra_Credit) {
              _choiceIndex = TWO;
            }
            if (_automation.TestMode == TestModes.Random) {   // tests using blanket random selection
              // The question number is the key passed to GetAnswer; true keeps card 0, false
              // starts at card 2.
              if (_automation.GetAnswer(test_timesThru.ToString())) {  // GetAnswer will return either true or false, randomly
                _choiceIndex = ZERO;
              } else {
                _choiceIndex = TWO;

                // add a new item to the flow list
                if (!_automation.Flow.ContainsKey(String.Format("{0}.0", (int)(Interaction.Incorrect)))) {
                  _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Incorrect)), false);
                }
              }
            }
            break;
            
          // Play_State2 runs this case again on each call at interaction 4, and each call advances
          // the drag by one step; for example, questions 1 and 2 use moveChoiceRight, and question
          // 3 onward uses moveChoiceLeft.
          case FOUR: //GreenCards: moving choices and card onto target
            if (test_timesThru <= 2) {
              moveChoiceRight();
            } else {
              
              moveChoiceLeft();
            }
            break;
        }
      }
      catch (Exception e) {
        _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
      }
    }
    #endregion
    #region State 3
    [State((int)Interaction.Correct)]
    public void Correct_State3() {

      if (_automation.CheckToEndActivity()) {
        LetsGo();
        return;
      }

      try {
        _currentInteraction = StateManager.Interaction;
        try {
          base.Correct_State3();
        }
        catch (Exception e) {
          _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
        }

        switch (_currentInteraction) {
          // Interaction 0 of Correct_State3 is where an Extra_Credit run is checked for having
          // passed through the Incorrect state before reaching Correct.
          case ZERO:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);

            // check for TestMode that should have incorrect answer selected and this is the first time
            if (_automation.TestMode == TestModes.Extra_Credit && !_firstTimeIncorrect) {
              _logger.Error(string.Format("Test FAILED in TestMode = {0}. All answers selected were correct and there should have been at least one incorrect answer selected. State = {1} -- QuestionNum = {2} -- Dataset = {3} -- ",
                _automation.TestMode, StateManager.State, test_timesThru, DataSet));
              _passed = false;
            } 
            break;
        }
      }
      catch (Exception e) {
        _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
      }
    }
    #endregion
    #region State 4
    [State((int)Interaction.Incorrect)]
    public void Incorrect_State4() {

      if (_automation.CheckToEndActivity()) {
        LetsGo();
        return;
      }

      try {
        _currentInteraction = StateManager.Interaction;
        try {
          base.Incorrect_State4();
        }
        catch (Exception e) {
          _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
        }

        switch (_currentInteraction) {
          case ZERO:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);

            //check for failing TestMode
            if (_automation.TestMode == TestModes.NoErrors) {
              _logger.Error(string.Format("Test FAILED in TestMode = {0}. Incorrect answer selected. State = {1} -- QuestionNum = {2} -- Dataset = {3} -- ",
                _automation.TestMode, StateManager.State, test_timesThru, DataSet));
              _passed = false;
            }

            // Records the incorrect visit that Correct_State3 requires in Extra_Credit mode.
            if (_automation.TestMode == TestModes.Extra_Credit) {
              _firstTimeIncorrect = true;
            }
            break;
        }
      }
      catch (Exception e) {
        _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
      }
    }
    #endregion
    #region State 5
    [State((int)Interaction.Finished)]
    public void Fin_State5() {

      if (_automation.CheckToEndActivity()) {
        LetsGo();
        return;
      }

      try {
        _currentInteraction = StateManager.Interaction;
        try {
          base.Fin_State5();
        }
        catch (Exception e) {
          _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
        }

        switch (_currentInteraction) {
          case ZERO:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;

          // The first pass through interaction 4 checks the expected stops, logs and posts the
          // result; any later pass only asks the engine to continue.
          case FOUR:
            if (!_posted) {
              // verify that every required stop in the _automation.Flow list was reached
              _passed = _automation.VerifyFlowAtEnd(_passed);

              _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet, false);
              _posted = true;

              _automation.PostFinalResult(_passed);
              if (_debug) {
                _logger.Info("<>><><><><><><><><><> Ending Question Number " + test_timesThru + " in Dataset " + DataSet + " <>><><><><><><><><><>", false);
              }
            } else {
              _automation.AutomationLetsGo(this);
            }
            break;
        }
      }
      catch (Exception e) {
        _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
      }
    }
    #endregion
    #region State 6
    [State((int)Interaction.RewardScreen)]
    public void RewardScreenState() {

      if (_automation.CheckToEndActivity()) {
        LetsGo();
        return;
      }

      try {
        _currentInteraction = StateManager.Interaction;
        try {
          base.RewardScreenState();
        }
        catch (Exception e) {
          _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
        }

        // Only interaction 53 triggers AutomationLetsGo here; any other interaction only runs the
        // base reward screen code.
        switch (_currentInteraction) {
          case 53:
            _automation.AutomationLetsGo(this);
            break;
        }
      }
      catch (Exception e) {
        _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
      }
    }
    #endregion

    #endregion
    #region Helper methods

    /// <summary>
    /// One call does one step of a drag from the chosen point card to the reason card. Step 0 fixes
    /// the end point and logs; step 1 presses on the card on its first call, then walks on later
    /// calls until WalkToPoint returns true, releases, lowers the choice index and returns to step
    /// 0. A full drag therefore takes at least three calls.
    /// </summary>
    private void moveChoiceRight() {
      switch (_switchMoveChoice) {
        case 0:
          // The drop point is the reason card's X and Y, read at the moment this step runs.
          endPoint = new Point(test_reasonCard.TheCard.X, test_reasonCard.TheCard.Y);
          _logger.Info("@@@@ DEBUG @@@@ CASE 0 of moveChoiceRight()", false);
          _logger.Info(string.Format("@@@@ DEBUG @@@@ question number (test_timesThru) = {0} >> Dataset = {1} ", test_timesThru, DataSet), false);
          _logger.Info("@@@@ DEBUG @@@@ Choice index: " + _choiceIndex, false);
          
          // This block reads point cards 0, 1 and 2, so with _debug on it needs at least three
          // point cards.
          if (_debug) {
            // vv DEBUG vv ---- print out the current target sprite T ----- vv DEBUG vv
            _logger.Info("@@@@ DEBUG @@@@ ===================== Target ===============================", false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Target Location = {0}", test_reasonCard.TheCard.Location), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Target Width = {0}", test_reasonCard.TheCard.Width), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Target Height = {0}", test_reasonCard.TheCard.Height), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Target RegPoint = {0}", test_reasonCard.TheCard.RegPoint), false);
            _logger.Info("@@@@ DEBUG @@@@ ====================================================", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            // ^^ DEBUG ^^ ---- print out the current target sprite ----- ^^ DEBUG ^^
            // vv DEBUG vv ---- print out the choice 0 sprite ----- vv DEBUG vv
            _logger.Info("@@@@ DEBUG @@@@ ===================== Choice 0  ===============================", false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 0 Location = {0}", test_thePointCards[0].TheCard.Location), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 0 Width = {0}", test_thePointCards[0].TheCard.Width), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 0 Height = {0}", test_thePointCards[0].TheCard.Height), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 0 RegPoint = {0}", test_thePointCards[0].TheCard.RegPoint), false);
            _logger.Info("@@@@ DEBUG @@@@ ====================================================", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            // ^^ DEBUG ^^ ---- print out the choice 0 sprite ----- ^^ DEBUG ^^
            // vv DEBUG vv ---- print out the choice 1 sprite ----- vv DEBUG vv
            _logger.Info("@@@@ DEBUG @@@@ ===================== Choice 1  ===============================", false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 1 Location = {0}", test_thePointCards[1].TheCard.Location), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 1 Width = {0}", test_thePointCards[1].TheCard.Width), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 1 Height = {0}", test_thePointCards[1].TheCard.Height), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 1 RegPoint = {0}", test_thePointCards[1].TheCard.RegPoint), false);
            _logger.Info("@@@@ DEBUG @@@@ ====================================================", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            // ^^ DEBUG ^^ ---- print out the choice 1 sprite ----- ^^ DEBUG ^^
            // vv DEBUG vv ---- print out the choice 2 sprite ----- vv DEBUG vv
            _logger.Info("@@@@ DEBUG @@@@ ===================== Choice 2  ===============================", false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 2 Location = {0}", test_thePointCards[2].TheCard.Location), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 2 Width = {0}", test_thePointCards[2].TheCard.Width), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 2 Height = {0}", test_thePointCards[2].TheCard.Height), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 2 RegPoint = {0}", test_thePointCards[2].TheCard.RegPoint), false);
            _logger.Info("@@@@ DEBUG @@@@ ====================================================", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            // ^^ DEBUG ^^ ---- print out the choice 2 sprite ----- ^^ DEBUG ^^
          }
          
          _switchMoveChoice = 1;
          break;

        case 1:
          if (_mousePressed == false && _mouseWalkDone == false) {
            // ClickOnSprite's returned point becomes the drag's starting position for the walk
            // below.
            beginPoint = _automation.Controller.ClickOnSprite(test_thePointCards[_choiceIndex].TheCard);
            _mousePressed = true;
            _mouseWalkDone = false;
            if (_debug) {
              _logger.Info("@@@@ DEBUG @@@@ CASE 1 of moveChoiceRight()", false);
              _logger.Info("@@@@ DEBUG @@@@ beginPoint = " + beginPoint, false);
            }

          } else if (_mousePressed == true && _mouseWalkDone == false) {

            // WalkToPoint moves beginPoint by ref; only when it returns true is the button
            // released and the drag counted as done.
            if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint)) {
              _mouseWalkDone = false;
              _mousePressed = false;
              _automation.Controller.ReleaseMouseButton();

              if (_debug) {
                _logger.Info("@@@@ DEBUG @@@@ CASE 1 of moveChoiceRight()", false);
                _logger.Info("@@@@ DEBUG @@@@ Choice index: " + _choiceIndex, false);
              }

              /// switch is based on the TestModes
              if (_choiceIndex != ZERO) { //to desplay all choice
                _choiceIndex--;
              }
              _switchMoveChoice = ZERO;
            }
          }
          break;
      }
    }
    /// <summary>
    /// Moves in three steps across repeated calls: step 0 sets the first target, step 1 presses on
    /// the reason card and walks straight up or down to the chosen card's row, and step 2 walks
    /// sideways to the card's middle and releases. For example, with the reason card at (100, 50)
    /// and the chosen card at (300, 200) with width 80, the cursor goes from (100, 50) to (100,
    /// 200) and then to (340, 200).
    /// </summary>
    private void moveChoiceLeft() {
      switch (_switchMoveChoice) {
        case 0:
          // Same X as the reason card but the chosen card's Y, so the first leg of the walk is
          // vertical only.
          endPoint = new Point(test_reasonCard.TheCard.X, test_thePointCards[_choiceIndex].TheCard.Y);
          _logger.Info("@@@@ DEBUG @@@@ CASE 0 of moveChoice()", false);
          _logger.Info(string.Format("@@@@ DEBUG @@@@ question number (test_timesThru) = {0} >> Dataset = {1} ", test_timesThru, DataSet), false);
          _logger.Info("@@@@ DEBUG @@@@ Choice index: " + _choiceIndex, false);
          _logger.Info("@@@@ DEBUG @@@@ 1st move endPoint: " + endPoint, false);
          if (_debug) {
            // vv DEBUG vv ---- print out the current target sprite T----- vv DEBUG vv
            _logger.Info("@@@@ DEBUG @@@@ ===================== Target ===============================", false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Target Location = {0}", test_reasonCard.TheCard.Location), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Target Width = {0}", test_reasonCard.TheCard.Width), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Target Height = {0}", test_reasonCard.TheCard.Height), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Target RegPoint = {0}", test_reasonCard.TheCard.RegPoint), false);
            _logger.Info("@@@@ DEBUG @@@@ ====================================================", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            // ^^ DEBUG ^^ ---- print out the current target sprite ----- ^^ DEBUG ^^

            // vv DEBUG vv ---- print out the choice 0 sprite ----- vv DEBUG vv
            _logger.Info("@@@@ DEBUG @@@@ ===================== Choice 0  ===============================", false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 0 Location = {0}", test_thePointCards[0].TheCard.Location), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 0 Width = {0}", test_thePointCards[0].TheCard.Width), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 0 Height = {0}", test_thePointCards[0].TheCard.Height), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 0 RegPoint = {0}", test_thePointCards[0].TheCard.RegPoint), false);
            _logger.Info("@@@@ DEBUG @@@@ ====================================================", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            // ^^ DEBUG ^^ ---- print out the choice 0 sprite ----- ^^ DEBUG ^^

            // vv DEBUG vv ---- print out the choice 1 sprite ----- vv DEBUG vv
            _logger.Info("@@@@ DEBUG @@@@ ===================== Choice 1  ===============================", false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 1 Location = {0}", test_thePointCards[1].TheCard.Location), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 1 Width = {0}", test_thePointCards[1].TheCard.Width), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 1 Height = {0}", test_thePointCards[1].TheCard.Height), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 1 RegPoint = {0}", test_thePointCards[1].TheCard.RegPoint), false);
            _logger.Info("@@@@ DEBUG @@@@ ====================================================", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            // ^^ DEBUG ^^ ---- print out the choice 1 sprite ----- ^^ DEBUG ^^

            // vv DEBUG vv ---- print out the choice 2 sprite ----- vv DEBUG vv
            _logger.Info("@@@@ DEBUG @@@@ ===================== Choice 2  ===============================", false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 2 Location = {0}", test_thePointCards[2].TheCard.Location), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 2 Width = {0}", test_thePointCards[2].TheCard.Width), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 2 Height = {0}", test_thePointCards[2].TheCard.Height), false);
            _logger.Info(string.Format("@@@@ DEBUG @@@@ Choice 2 RegPoint = {0}", test_thePointCards[2].TheCard.RegPoint), false);
            _logger.Info("@@@@ DEBUG @@@@ ====================================================", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            _logger.Info("@@@@ DEBUG @@@@ ", false);
            // ^^ DEBUG ^^ ---- print out the choice 2 sprite ----- ^^ DEBUG ^^
          }
          
          _switchMoveChoice = 1;
          break;

        case 1:
          if (_mousePressed == false && _mouseWalkDone == false) {
            // The press starts at the reason card's X and Y, not on the chosen point card.
            beginPoint = new Point(test_reasonCard.TheCard.X, test_reasonCard.TheCard.Y);
            _automation.Controller.ClickOnPoint(beginPoint);
            _mousePressed = true;
            _mouseWalkDone = false;
            if (_debug) {
              _logger.Info("@@@@ DEBUG @@@@ CASE 1 of moveChoiceLeft()", false);
              _logger.Info("@@@@ DEBUG @@@@ beginPoint = " + beginPoint, false);
            }

          } else if (_mousePressed == true && _mouseWalkDone == false) {

            if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint)) {

              if (_debug) {
                _logger.Info("@@@@ DEBUG @@@@ CASE 1 of moveChoiceLeft()", false);
                _logger.Info("@@@@ DEBUG @@@@ Choice index: " + _choiceIndex, false);
                _logger.Info("@@@@ DEBUG @@@@ Setting new coordinates for second part of the walkToPoint", false);
              }
              // Second target is the horizontal middle of the chosen card on its row; the 2d
              // literal forces floating-point division, so an odd width such as 81 gives 40.5
              // rather than being cut to 40.
              endPoint = new Point((test_thePointCards[_choiceIndex].TheCard.X + (test_thePointCards[_choiceIndex].TheCard.Width / 2d)), test_thePointCards[_choiceIndex].TheCard.Y);
              // The mouse stays pressed between step 1 and step 2, so the two legs form a single
              // drag.
              _switchMoveChoice = 2;
            }
          }
          break;

        case 2:
          if (_mousePressed == true && _mouseWalkDone == false) {
            if (_automation.Controller.WalkToPoint(ref beginPoint, endPoint)) {
              _mouseWalkDone = false;
              _mousePressed = false;
              _automation.Controller.ReleaseMouseButton();
              if (_debug) {
                _logger.Info("@@@@ DEBUG @@@@ CASE 2 of moveChoiceLeft()", false);
                _logger.Info("@@@@ DEBUG @@@@ Choice index: " + _choiceIndex, false);
              }
              // switch is based on the TestModes
              if (_choiceIndex != ZERO) { //to desplay all choice
                _choiceIndex--;
              }
              _switchMoveChoice = ZERO;
            }
          }
          break;
      }
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Builds the list of "state.0" keys, each a state number followed by ".0", the interaction
    /// zero at which the state handlers call VerifyFlow. Extra_Credit is the only mode whose list
    /// includes the Incorrect stop; Random adds it later in Play_State2 only when a wrong choice is
    /// picked, and test modes other than these three add no stops here.
    /// </summary>
    private void SetFlow() {
      if (_automation.TestMode == TestModes.NoErrors) {
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.State1)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Play)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Correct)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Finished)), false);
      }
      if (_automation.TestMode == TestModes.Extra_Credit) {
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.State1)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Play)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Correct)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Incorrect)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Finished)), false);
      }
      if (_automation.TestMode == TestModes.Random) {
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.State1)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Play)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Correct)), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)(Interaction.Finished)), false);
      }
    }
    #endregion
  }
}
