/*
 * Drives the TypesOfEvidence activity through an automated run by hiding each of its state
 * handlers with one that calls the activity's own handler and then, at chosen interaction numbers,
 * clicks or releases sprites through the automation controller. Every handler except the three
 * that delegate to EmptyAutomationState first asks the automation whether to end the activity.
 * Otherwise it wraps the base call and its own steps in separate catches, so activity errors and
 * automation errors are logged apart. A click takes two calls: one call clicks while no click is
 * in progress, and a later call to the same handler releases mouse button 0. Fields such as
 * _releaseMouse, _helpButtonCount, _helpButtonClick and _answerYES carry progress between those
 * calls and across rounds; the constructor builds the expected flow and the outro posts the result
 * once.
 */
using System;
using System.Collections.Generic;

using SelvoVel.TypesOfEvidence;
using Lanvania.Automation;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.Test_TypesOfEvidence
{
  /// <summary>
  /// Runs in Detect and Automation test modes. Automation answers correctly and fails the run if an
  /// incorrect-yes state is entered. Detect presses the speaker help buttons, picks the option
  /// opposite the correct one, and its flow also expects CorrectNo, IncorrectYes and IncorrectNo.
  /// </summary>
  [AutomationActivityTest]
  [AutomationMode(TestModes.Detect, true)]
  [AutomationMode(TestModes.Automation, true)]
  public class Test_TypesOfEvidence : TypesOfEvidence.TypesOfEvidence
  {
      /// <summary>
      /// TypesOfEvidence's state numbers, by the names this test gives them.
      /// </summary>
      private static class TestStates
      {
          public const int Check = CHECK_STATE;
          public const int CorrectNo = CORRECT_NO_STATE;
          public const int CorrectYes = CORRECT_YES_STATE;
          public const int ExplainStatType = EXPLAIN_STAT_TYPE_STATE;
          public const int ExplainType = EXPLAIN_TYPE_STATE;
          public const int IncorrectNo = INCORRECT_NO_STATE;
          public const int IncorrectYes = INCORRECT_YES_STATE;
          public const int Intro = INTRO_STATE;
          public const int Outro = OUTRO_STATE;
          public const int PickType = PICK_TYPE_STATE;
          public const int Question = QUESTION_STATE;
          public const int Splash = SPLASH_STATE;
          /// <summary>
          /// Unlike the other entries, this value is not taken from a base constant;
          /// RewardScreenState is bound to it through its State attribute.
          /// </summary>
          public const int RewardScreen = -9999;
      }

    /// <summary>
    /// Supporting-statement sprite chosen by pickTheFactPhrase and clicked by clickOnTheFactPhrase;
    /// QuestionState's _releaseMouse sequence makes sure it is chosen before it is clicked.
    /// </summary>
    private IText _optionAnswerToUse;
    /// <summary>
    /// Automation service that holds the test mode, the flow list, the State counter, the end flag
    /// and the controller that every click and release goes through.
    /// </summary>
    protected readonly IAutomation _automation;

    /// <summary>
    /// Reads and writes the automation's EndTest flag directly, so it keeps no value of its own.
    /// </summary>
    private bool _letsGo
    {
      get
      {
        return _automation.EndTest;
      }
      set
      {
        _automation.EndTest = value;
      }
    }

    /// <summary>
    /// Set once the final result has been posted in OutroState, so a later interaction-2 call moves
    /// on with AutomationLetsGo instead of posting again.
    /// </summary>
    private bool posted = false;
    /// <summary>
    /// Starts true and turns false only when an IncorrectYes state is entered in Automation mode;
    /// OutroState passes it through VerifyFlowAtEnd before posting.
    /// </summary>
    private bool _passed = true;
    /// <summary>
    /// False means QuestionState must still choose the option through pickTheFactPhrase; true means
    /// the next calls click and then release that option, after which clickOnTheFactPhrase sets it
    /// back to false.
    /// </summary>
    private bool _releaseMouse = false;
    /// <summary>
    /// Set true when CorrectNo releases its click and false when IncorrectYes releases its click;
    /// clickYesorNo reads it in Detect mode to choose Yes or No.
    /// </summary>
    private bool _answerYES = true;      // Use for Detect mode
    /// <summary>
    /// True while the speaker help buttons still need pressing in Detect mode.
    /// clickHelpSpeakerButton clears it after the second speaker, and clickOnTheFactPhrase sets it
    /// again after releasing the option.
    /// </summary>
    private bool _helpButtonClick = true;
    /// <summary>
    /// Speaker button that clickHelpSpeakerButton is working on: 0 for the first, 1 for the second.
    /// </summary>
    private int _helpButtonCount = 0;
    /// <summary>
    /// StateManager interaction read at the start of a handler, before the base handler runs.
    /// </summary>
    private int _currentInteraction = -1;
    private ILogger _logger;

    /// <summary>
    /// When true, the splash state turns on verbose mode, the grid and the mouse indicator, and the
    /// extra log lines throughout are written.
    /// </summary>
    private bool printDebug = false;

    /// <summary>
    /// Copy of the automation script taken in the splash state; stays null when the script is null
    /// or the test type includes the Sequence flag.
    /// </summary>
    private Dictionary<string, Object> listScriptString = null;

    /// <summary>
    /// Registers this activity with the automation, resets the State counter used by
    /// clickOnTypeOfEvidence, and builds the flow. setFlow reads TestMode, so it has to run after
    /// _automation is assigned.
    /// </summary>
    public Test_TypesOfEvidence(ActivityDependencies dependencies, IAutomation auto)
      : base(dependencies)
    {
      _automation = auto;
      _logger = dependencies.Logger;
      _automation.SetupAutomation(this, true);

      _automation.State = 0;

      setFlow();
    }

    /// <summary>
    /// When the automation says the activity should end, calls LetsGo and skips everything else;
    /// the other handlers below follow the same outline.
    /// </summary>
    [State((int)TestStates.Splash)]
    public new void SplashState()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          // Read before the base call, so the switch acts on the interaction this call began with,
          // even if the base handler changes StateManager.Interaction.
          _currentInteraction = StateManager.Interaction;

          // A failure in the activity's own handler is logged as an activity error and the
          // automation steps below still run; failures in those steps reach the outer catch and
          // are logged as automation errors.
          try
          {
            base.SplashState();
          }
          catch (Exception e)
          {
            _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
          }

          switch (_currentInteraction)
          {
            case 0:
              // At interaction 0 each handler calls VerifyFlow with its state and interaction 0,
              // the pair that setFlow's "state.0" entries describe.
              _automation.VerifyFlow(StateManager.State, _currentInteraction);

              if (printDebug)
              {
                _automation.Verbose = true;
                _automation.Controller.CreateGrid(this);
                _automation.Controller.CreateMouseIndicator(this);
              }

              // Copies the script only when one exists and the Sequence bit is clear in TestType;
              // a TestType that includes Sequence leaves listScriptString null even with a script
              // present.
              if (_automation.Script != null && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
              {
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script NOT NULL");
                listScriptString = _automation.Script;
              }
              else
                _logger.Info("@@@@ DEBUG @@@@ - Automation.Atuomation.Script IS NULL");

              // Script mode only adds debug logging here, and only for a list of more than one
              // entry.
              if (_automation.TestMode == TestModes.Script)
              {
                if (listScriptString.Count > 1)
                {
                  if (printDebug)
                  {
                    _logger.Warning("@@@@ DEBUG @@@@ - listScriptString.Count = (" + listScriptString.Count + ")");
                    _logger.Info("@@@@ DEBUG @@@@ - testMode = (" + _automation.TestMode + ")");
                  }
                }
              }
              else
              {
                if (printDebug)
                  _logger.Warning("**** DEBUG **** listScriptString = null");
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
    }

    /// <summary>
    /// No clicks are needed here; the base handler goes to EmptyAutomationState with the current
    /// state and interaction.
    /// </summary>
    [State((int)TestStates.Intro)]
    public new void IntroState()
    {
      _automation.EmptyAutomationState(base.IntroState, StateManager.State, StateManager.Interaction);
    }

    /// <summary>
    /// At interaction 3 each call advances the banner sequence by one click or one release through
    /// clickOnTypeOfEvidence.
    /// </summary>
    [State((int)TestStates.PickType)]
    public new void PickTypeState()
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
            base.PickTypeState();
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
              if (printDebug)
              {
                _logger.Warning(String.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%",
                                                 StateManager.State, StateManager.Interaction));

                _logger.Warning(String.Format("   ------------------ Click on the evidence ------------------"));

                _logger.Warning(String.Format("\t\t-----########----- Automation state: ({0}) -----########----- ",
                                                 _automation.State));
              }

              clickOnTypeOfEvidence();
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
    }

    /// <summary>
    /// No clicks are needed here; the base handler goes to EmptyAutomationState with the current
    /// state and interaction.
    /// </summary>
    [State((int)TestStates.ExplainType)]
    public new void ExplainTypeState()
    {
      _automation.EmptyAutomationState(base.ExplainTypeState, StateManager.State, StateManager.Interaction);
    }

    /// <summary>
    /// No clicks are needed here; the base handler goes to EmptyAutomationState with the current
    /// state and interaction.
    /// </summary>
    [State((int)TestStates.ExplainStatType)]
    public new void ExplainStatTypeState()
    {
      _automation.EmptyAutomationState(base.ExplainStatTypeState, StateManager.State, StateManager.Interaction);
    }

    /// <summary>
    /// At interaction 3, Detect mode first presses both speaker help buttons and Automation mode
    /// goes straight to the option. The first pass chooses the option with pickTheFactPhrase. Later
    /// passes click it and then release it through clickOnTheFactPhrase, which resets both flags
    /// for the next question.
    /// </summary>
    [State((int)TestStates.Question)]
    public new void QuestionState()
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
            base.QuestionState();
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

            // Interaction 1 only logs the two option texts and the correct option number, and only
            // when printDebug is on.
            case 1:
              if (printDebug)
              {
                _logger.Info(String.Format("   ------------------ Pick supporting statement ------------------"), false);
                _logger.Info(String.Format("   ------------------ Option 1: ({0}) ------------------", Test_optionText1.GetText()), false);
                _logger.Info(String.Format("   ------------------ Option 2: ({0}) ------------------", Test_optionText2.GetText()), false);
                _logger.Info(String.Format("   ------------------ Correct option: ({0}) ------------------", Test_correctOption), false);
              }
              break;

            case 3:
              if (printDebug)
              {
                _logger.Warning(String.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%",
                                                 StateManager.State, StateManager.Interaction));
                _logger.Info(String.Format("   ------------------ Call pickTheFactPhrase method  ------------------"), false);
              }

              if (_automation.TestMode == TestModes.Detect)
              {
                if (printDebug)
                {
                  _logger.Info(String.Format("   ------------------ Call clickHelpSpeakerButton method  ------------------"), false);
                }

                if (_helpButtonClick)
                {  // doing the following will allow the test to continue without clicking on the help button
                  clickHelpSpeakerButton();
                }
              }

              // Reached on every call in Automation mode, and in Detect mode once the help buttons
              // are done. A Detect call that releases the second speaker clears _helpButtonClick
              // and falls straight into pickTheFactPhrase in the same call.
              if (_helpButtonClick == false || _automation.TestMode == TestModes.Automation)
              {
                if (_releaseMouse == false)
                {
                  pickTheFactPhrase();
                  _releaseMouse = true;
                }
                else
                {
                  if (printDebug)
                  {
                    _logger.Info(String.Format("   ------------------ Call clickOnTheFactPhrase method  ------------------"), false);
                  }
                  clickOnTheFactPhrase();
                }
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
    }

    /// <summary>
    /// At interaction 3 answers the Yes/No check through clickYesorNo, with one click or one
    /// release per call.
    /// </summary>
    [State((int)TestStates.Check)]
    public new void CheckState()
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
            base.CheckState();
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
              if (printDebug)
              {
                _logger.Warning(String.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%",
                                                 StateManager.State, StateManager.Interaction));
              }
              clickYesorNo();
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
    }

    /// <summary>
    /// Only reports the state to VerifyFlow at interaction 0; no click is made here.
    /// </summary>
    [State((int)TestStates.CorrectYes)]
    public new void CorrectYesState()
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
            base.CorrectYesState();
          }
          catch (Exception e)
          {
            _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
          }

          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);

              if (printDebug)
              {
                _logger.Warning(String.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%",
                                                 StateManager.State, StateManager.Interaction));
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
    }

    /// <summary>
    /// At interaction 3 clicks Yes, and on the release sets _answerYES true so the next Detect
    /// check answers Yes.
    /// </summary>
    [State((int)TestStates.CorrectNo)]
    public new void CorrectNoState()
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
            base.CorrectNoState();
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
              if (_automation.Controller.IsProcessingClick)
              { // release
                if (printDebug)
                {
                  _logger.Warning(String.Format("   ------------------ Release the mouse ------------------"));
                }
                _automation.Controller.ReleaseMouseButton(0);
                _answerYES = true;
              }
              else
              {
                if (printDebug)
                {
                  _logger.Warning(String.Format("   ------------------ Click on the Yes/No button ------------------"));
                }
                _automation.Controller.ClickOnSprite(Test_yesButton);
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
    }

    /// <summary>
    /// At interaction 0 in Automation mode, marks the run failed and logs an error. At interaction
    /// 3 it clicks No, and on the release sets _answerYES false so the next Detect check answers
    /// No.
    /// </summary>
    [State((int)TestStates.IncorrectYes)]
    public new void IncorrectYesState()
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
            base.IncorrectYesState();
          }
          catch (Exception e)
          {
            _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
          }

          switch (_currentInteraction)
          {
            case 0:
              _automation.VerifyFlow(StateManager.State, _currentInteraction);

              if (_automation.TestMode == TestModes.Automation)
              { // Not valid interaction in this mode
                _passed = false;
                _logger.Error(String.Format(
                    "Test FAILED.  Test mode is ({0}).  State ({1}.{2}) should not be used while in the ({0}) test mode.",
                    _automation.TestMode, StateManager.State, StateManager.Interaction));
              }

              break;

            case 3:
              if (printDebug)
              {
                _logger.Warning(String.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%",
                                                 StateManager.State, StateManager.Interaction));
              }

              if (_automation.Controller.IsProcessingClick)
              { // release
                if (printDebug)
                {
                  _logger.Warning(String.Format("   ------------------ Release the mouse ------------------"));
                }
                _automation.Controller.ReleaseMouseButton(0);
                _answerYES = false;
              }
              else
              {
                if (printDebug)
                {
                  _logger.Warning(String.Format("   ------------------ Click on the No button ------------------"));
                }
                _automation.Controller.ClickOnSprite(Test_noButton);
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
    }

    /// <summary>
    /// At interaction 3 clicks a supporting-statement option, and the next call releases it.
    /// </summary>
    [State((int)TestStates.IncorrectNo)]
    public new void IncorrectNoState()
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
            base.IncorrectNoState();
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
              if (printDebug)
              {
                _logger.Warning(String.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%",
                                                 StateManager.State, StateManager.Interaction));
              }
              if (printDebug)
              {
                _logger.Warning(String.Format("   ------------------ Click on the fact phrase ------------------"));
              }

              if (_automation.Controller.IsProcessingClick)
              {
                _automation.Controller.ReleaseMouseButton(0);
                if (printDebug)
                {
                  _logger.Warning(String.Format("   ------------------ Release the mouse ------------------"));
                }
              }
              else
              {
                // Clicks the second option unless it is grayed; in that case it clicks the first.
                if (Test_optionText2.IsGrayed)
                {
                  _automation.Controller.ClickOnSprite(Test_optionText1);
                }
                else
                {
                  _automation.Controller.ClickOnSprite(Test_optionText2);
                }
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
    }

    /// <summary>
    /// At interaction 2 the first call posts the final result and later calls move on with
    /// AutomationLetsGo; interaction 4 also moves on.
    /// </summary>
    [State((int)TestStates.Outro)]
    public new void OutroState()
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
            base.OutroState();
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
              if (printDebug)
              {
                _logger.Warning(String.Format("   %%%%%%%%%%%%%%%%%%%% State ({0}.{1}) %%%%%%%%%%%%%%%%%%%%",                                                                                            StateManager.State, StateManager.Interaction));
              }

              if (posted == false)
              {
                // VerifyFlowAtEnd receives the current pass state, and its return value becomes
                // _passed, which is then logged with the dataset and mode and posted.
                _passed = _automation.VerifyFlowAtEnd(_passed);
                posted = true;
                if (printDebug)
                  _logger.Info(String.Format("<><><><><><><><><><> Final state, exiting program - State: ({0}) Interaction: ({1})",
                                                StateManager.State, StateManager.Interaction), false);
                _logger.Info(String.Format(" [*][*][*][*][*][*]  Final Result = ({0}), Dataset = ({1}), Test mode: ({2}) [*][*][*][*][*][*]",
                                              _passed, DataSet, _automation.TestMode.ToString()), false);
                _automation.PostFinalResult(_passed);
              }
              else
              {
                _automation.AutomationLetsGo(this);
              }
              break;

            case 4:
              _automation.AutomationLetsGo(this);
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
    }

    /// <summary>
    /// Only interaction 53 acts, moving on with AutomationLetsGo; other interactions just run the
    /// base handler.
    /// </summary>
    [State((int)TestStates.RewardScreen)]
    public new void RewardScreenState()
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

            default:
              break;
          }
        }
        catch (Exception e)
        {
          _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
        }
      }
    }

    /// <summary>
    /// Registers each expected state as a key of the form "state.0" with the value false; a state
    /// numbered 4 would give "4.0". Splash through CorrectYes and Outro are added in every mode,
    /// and Detect mode adds CorrectNo, IncorrectYes and IncorrectNo.
    /// </summary>
    private void setFlow()
    {
      _logger.Info(String.Format(">>>>>>>>>>>>>>>>>>>>>>>> Set Flow, Dataset: ({0}), Mode: ({1}) <<<<<<<<<<<<<<<<<<<<<<<<<<",
                                    DataSet, _automation.TestMode.ToString()), false);

      _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.Splash), false);
      _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.Intro), false);
      _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.PickType), false);
      _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.ExplainType), false);
      _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.ExplainStatType), false);
      _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.Question), false);
      _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.Check), false);
      _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.CorrectYes), false);

      _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.Outro), false);

      if (_automation.TestMode == TestModes.Detect)
      {
        _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.CorrectNo), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.IncorrectYes), false);
        _automation.Flow.Add(String.Format("{0}.0", (int)TestStates.IncorrectNo), false);
      }
    }

    /// <summary>
    /// Uses _automation.State as a step counter over three banners: 0 clicks the fact banner, 1 the
    /// quote banner and 2 the stat banner. A click on the fact banner plus its release leaves State
    /// at 1, so the next call clicks the quote banner. Once State reaches 3, a call that is not
    /// releasing clicks nothing.
    /// </summary>
    private void clickOnTypeOfEvidence()
    {
      if (_automation.Controller.IsProcessingClick)
      { // release
        _automation.Controller.ReleaseMouseButton(0);
        if (printDebug)
        {
          _logger.Warning(String.Format("   ------------------ Release the mouse ------------------"));
        }
        // The counter advances only on release, so a banner is not skipped between its click and
        // its release.
        _automation.State++;
      }
      else
      {
        if (printDebug)
        {
          _logger.Warning(String.Format("   ------------------ Click on the banner ------------------"));
        }
        // click on type
        if (_automation.State == 0)
        {
          _automation.Controller.ClickOnSprite(Test_pickTypeBannerFact);
        }
        if (_automation.State == 1)
        {
          _automation.Controller.ClickOnSprite(Test_pickTypeBannerQuote);
        }
        if (_automation.State == 2)
        {
          _automation.Controller.ClickOnSprite(Test_pickTypeBannerStat);
        }
      }
    }

    /// <summary>
    /// In Automation mode, a Test_correctOption of 1 picks Test_optionText1 and any other value
    /// picks Test_optionText2. Detect mode takes the reverse, so a correct option of 1 gives
    /// Test_optionText2. In any other mode _optionAnswerToUse is left as it was.
    /// </summary>
    private void pickTheFactPhrase()
    {
      if (_automation.TestMode == TestModes.Automation)
      {
        if (Test_correctOption == 1)
        {
          _optionAnswerToUse = Test_optionText1;
        }
        else
        {
          _optionAnswerToUse = Test_optionText2;
        }
      }

      if (_automation.TestMode == TestModes.Detect)
      {
        if (Test_correctOption == 1)
        { // using opposite because Automation test mode options are switched
          _optionAnswerToUse = Test_optionText2;
        }
        else
        {
          _optionAnswerToUse = Test_optionText1;
        }
      }
    }

    /// <summary>
    /// Two-step cycle driven by _helpButtonCount. Count 0 clicks the first speaker, and its release
    /// sets the count to 1. Count 1 clicks the second speaker, and its release resets the count to
    /// 0 and clears _helpButtonClick. A speaker that is not clickable gets no click: the first
    /// moves straight to count 1, and the second clears _helpButtonClick while leaving the count at
    /// 1.
    /// </summary>
    private void clickHelpSpeakerButton()
    { // Use for Detect mode
      switch (_helpButtonCount)
      {
        case 0:
          if (_automation.Controller.IsProcessingClick)
          { // release
            if (printDebug)
            {
              _logger.Warning(String.Format("   ------------------ Release the mouse ------------------"));
            }
            _automation.Controller.ReleaseMouseButton(0);
            _helpButtonCount = 1;
          }
          else
          {
            if (printDebug)
            {
              _logger.Warning(String.Format("   ------------------ Option help speaker 1 ------------------"));
            }
            if (Test_optionSpeak1.IsClickable)
            {
              _automation.Controller.ClickOnSprite(Test_optionSpeak1);
            }
            else
            {
              _helpButtonCount = 1;
            }
          }
          break;

        case 1:
          if (_automation.Controller.IsProcessingClick)
          { // release
            if (printDebug)
            {
              _logger.Warning(String.Format("   ------------------ Release the mouse ------------------"));
            }
            _automation.Controller.ReleaseMouseButton(0);
            _helpButtonCount = 0;
            _helpButtonClick = false;
          }
          else
          {
            if (printDebug)
            {
              _logger.Warning(String.Format("   ------------------ Option help speaker 2 ------------------"));
            }
            if (Test_optionSpeak2.IsClickable)
            {
              _automation.Controller.ClickOnSprite(Test_optionSpeak2);
            }
            else
            {
              _helpButtonClick = false;
            }
          }
          break;

        default:
          break;
      }
    }

    /// <summary>
    /// Clicks _optionAnswerToUse, and on a later call releases it. It then resets _releaseMouse to
    /// false and _helpButtonClick to true, so the next question starts again from choosing and, in
    /// Detect mode, from the speaker buttons.
    /// </summary>
    private void clickOnTheFactPhrase()
    {
      if (printDebug)
      {
        _logger.Warning(String.Format("   ------------------ Click on the fact phrase ------------------"));
      }

      if (_automation.Controller.IsProcessingClick)
      {
        _automation.Controller.ReleaseMouseButton(0);
        _releaseMouse = false;
        _helpButtonClick = true;
        if (printDebug)
        {
          _logger.Warning(String.Format("   ------------------ Release the mouse ------------------"));
        }
      }
      else
      {
        _automation.Controller.ClickOnSprite(_optionAnswerToUse);
      }
    }

    /// <summary>
    /// Automation mode always clicks Yes. Detect mode clicks Yes or No by _answerYES, which starts
    /// true and is updated by the CorrectNo and IncorrectYes handlers. In both modes, a call made
    /// while a click is in progress only releases mouse button 0.
    /// </summary>
    private void clickYesorNo()
    {
      if (_automation.TestMode == TestModes.Automation)
      {
        if (_automation.Controller.IsProcessingClick)
        { // release
          if (printDebug)
          {
            _logger.Warning(String.Format("   ------------------ Release the mouse ------------------"));
          }
          _automation.Controller.ReleaseMouseButton(0);
        }
        else
        {
          if (printDebug)
          {
            _logger.Warning(String.Format("   ------------------ Click on the yes button ------------------"));
          }
          _automation.Controller.ClickOnSprite(Test_yesButton);
        }
      }

      if (_automation.TestMode == TestModes.Detect)
      {
        if (_automation.Controller.IsProcessingClick)
        { // release
          if (printDebug)
          {
            _logger.Warning(String.Format("   ------------------ Release the mouse ------------------"));
          }
          _automation.Controller.ReleaseMouseButton(0);
        }
        else
        {
          if (printDebug)
          {
            _logger.Warning(String.Format("   ------------------ Click on the Yes/No button ------------------"));
          }
          if (_answerYES)
          {
            _automation.Controller.ClickOnSprite(Test_yesButton);
          }
          else
          {
            _automation.Controller.ClickOnSprite(Test_noButton);
          }
        }
      }
    }
  }
}
