/*
 * Runs the timing test for a video-playing activity by subclassing ContractionAction and acting on
 * each interaction of state 1. The constructor registers the activity with the automation helper
 * and adds one flow entry. Interaction 0 verifies the flow, 1 stamps a start time and 3 compares
 * elapsed time with the video duration. Interaction 4 posts the result once. _passed is shared
 * across interactions, so any failed timing check carries through to the final post.
 */
using SelvoVel.ContractionAction;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using System;

namespace SelvoVel.Test_ContractionAction
{
  [AutomationActivityTest]
  [AutomationMode(TestModes.None, true)]
  public class Test_ContractionAction : SelvoVel.ContractionAction.ContractionAction
  {
    /// <summary>
    /// Tolerance in milliseconds on each side of the expected duration in GUI mode; for a 60000 ms
    /// video, elapsed times from 50000 to 70000 ms inclusive pass.
    /// </summary>
    const double BUFFER = 10000.0;
    IAutomation _automation;
    IAutomationDetector _automationDetector;
    readonly ILogger _logger;
    DateTime _startTime;
    readonly IDateTime _dateTime;
    bool _debug;

    // Set current interaction id
    int _currentInteraction;

    // Flags for Test Case Confirmation
    bool _posted;
    /// <summary>
    /// Starts true and only the timing checks set it false, so one failure sticks until
    /// VerifyFlowAtEnd folds it into the posted result.
    /// </summary>
    bool _passed;

    public Test_ContractionAction(ActivityDependencies dependencies, IAutomation automation, IAutomationDetector automationDetector, IDateTime dateTime)
      : base(dependencies)
    {
      _debug = true;
      _currentInteraction = -1;
      _posted = false;
      _passed = true;
      _automation = automation;
      _automation.SetupAutomation(this, true);
      _automationDetector = automationDetector;
      _logger = dependencies.Logger;
      _dateTime = dateTime;
      SetFlow();
    }

    [State(1)]
    public void State1()
    {
      // When automation says the activity should end, control passes on through LetsGo and no
      // interaction check runs on this call.
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }
      try
      {
        _currentInteraction = StateManager.Interaction;

        // Exceptions from PlayVid_State1 are caught here so the interaction switch still runs;
        // they mark the automation failed and request the test end instead of reaching the outer
        // catch.
        try
        {
          PlayVid_State1();
        }
        catch (Exception ex)
        {
          _logger.Error("Test FAILED in Intro_State1 due to Product exception: " + ex.Message);
          _logger.Error(ex.StackTrace);
          _automation.Passed = false;
          _automation.EndTest = true;
        }

        // Interaction 2 and any other value match no case, so nothing is checked for them.
        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 1:
            // Set the start time for the Video Playing
            _startTime = _dateTime.Now;

            if (_debug) {
              _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- StartTime = " + _startTime);
            }
            break;
          // Elapsed time is measured from the stamp taken at interaction 1; if that interaction
          // never ran, _startTime is still default(DateTime) and the gap is huge.
          case 3:
            // start - dateTime.Now is now, same as endTime
            double actualVideoPlayTime = (_dateTime.Now - _startTime).TotalMilliseconds;

            // expected play time in milliseconds
            double expectedVideoPlayTime = test_video.Duration.TotalMilliseconds;

            // GUI mode checks against the real duration plus or minus BUFFER; otherwise the
            // elapsed time must equal exactly 200 ms.
            if (_automationDetector.IsGUIMode)
            {
              if (_debug) {
                _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Actual video play time = " + actualVideoPlayTime / 1000 + " seconds.");
                _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Excpected video play time = " + expectedVideoPlayTime / 1000 + " seconds.");
                _logger.Info("@@@@ DEBUG @@@@ Dataset(" + DataSet + ") -- Buffer time plus or minus " + BUFFER / 1000 + " seconds.");
              }

              // Buffer of 10000ms or 10 seconds.... allows only a difference of video's playtime and the actual playback does now exceed 10 seconds
              if (actualVideoPlayTime < expectedVideoPlayTime - BUFFER || actualVideoPlayTime > expectedVideoPlayTime + BUFFER)
              {
                _logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + actualVideoPlayTime / 1000 + ") was not within the buffer of " + BUFFER / 1000 + " seconds. Either too Short or too long then expected play time of (" + test_video.Duration.TotalMilliseconds / 1000 + ").");
                _passed = false;
              }
            }
            else
            {
              // In Test Mode, video takes only 0.200 seconds to Play.  This is to decrease automation testing time as it is what is triggered to allow movement to the next state.
              if (actualVideoPlayTime != 200)
              {
                _logger.Error("**AUTOMATION TEST FAILED** - Video Play Time (" + actualVideoPlayTime + ") was either too Short or too long then expected play time of (" + 200 + ").");
                _passed = false;
              }
            }
            break;
          case 4:
            // The first arrival at interaction 4 verifies and posts; _posted makes later arrivals
            // only call AutomationLetsGo, so the result is posted at most once per instance.
            if (!_posted)
            {
              _passed = _automation.VerifyFlowAtEnd(_passed);
              _posted = true;

              _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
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
        // Failures in the checks or logging land here and are reported with the current state and
        // interaction.
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    void SetFlow()
    {
      // The format call yields the key "1.0", added with the value false.
      _automation.Flow.Add(string.Format("{0}.0", 1), false);
    }
  }
}
