/*
 * Runs an automated test of the word-video activity by subclassing it: in each numbered state it
 * first runs the activity's own step, then acts on the current interaction number. A shared
 * automation object holds the expected flow, which the constructor fills through SetFlow; it also
 * clicks sprites, logs errors and posts the result. Fields carry progress between states: the clip
 * counter advanced in state 2 picks the word checked in state 3, and the pass flag gathered there
 * is posted in state 4. Activity steps and test actions sit in separate try blocks, so an activity
 * error is logged apart from an automation error and the test actions still run.
 */
using System;
using SelvoVel.WordVideos;
using Lanvania.Automation;
using QuaviTix;
using Lanvania.Data;
using ValneRex.Attributes;
using ValneRex.Framework;

namespace SelvoVel.Test_WordVideos
{
  [AutomationActivityTest]
  public class Test_WordVideos : WordVideos.WordVideos
  {
    private readonly IAutomation _automation;
    private readonly ILogger _logger;
    /// <summary>
    /// Index of the next highlight sprite to click; it rises after each click, so the word for the
    /// clip just chosen is at _videoClipNum - 1.
    /// </summary>
    private int _videoClipNum;
    private bool _posted;
    private int _currentInteraction = -1;
    /// <summary>
    /// Alternates calls for interaction 3 between pressing and releasing, starting with a press.
    /// </summary>
    private bool _mouseButtonReleased = true;
    /// <summary>
    /// Starts true and is only ever set to false, when a highlight check fails.
    /// </summary>
    private bool _passed = true;

    public Test_WordVideos(ActivityDependencies dependencies, IAutomation auto) : base(dependencies)
    {
      _automation = auto;
      _logger = dependencies.Logger;
      _automation.SetupAutomation(this);
      // SetFlow writes into _automation.Flow, so it must run after _automation is assigned.
      SetFlow();
    }

    [State(1)]
    public void State1()
    {
      _automation.EmptyAutomationState(Introduction, StateManager.State, StateManager.Interaction);
    }

    [State(2)]
    public void State2()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
      }
      else
      {
        try
        {
          // The interaction is read before ChooseVid runs, so the switch below acts on the
          // interaction this step began with, even if ChooseVid moves it on.
          _currentInteraction = StateManager.Interaction;
          try
          {
            ChooseVid();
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
            // Two calls make one click: the first clicks sprite 0 and sets the counter to 1, the
            // second releases the button.
            case 3: //circled video parts
              if (_mouseButtonReleased)
              {
                _logger.Info("@@@@ DEBUG @@@@ - Clicking Video - " + DateTime.Now.Millisecond, false);
                _mouseButtonReleased = false;
                _automation.Controller.ClickOnSprite(test_clipSmallHighlightList[_videoClipNum++]);
              }
              else
              {
                _logger.Info("@@@@ DEBUG @@@@ - Releasing Mouse Button - " + DateTime.Now.Millisecond, false);
                _mouseButtonReleased = true;
                _automation.Controller.ReleaseMouseButton();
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

    [State(3)]
    public void State3()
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
            PlayVid();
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
            case 17: //interaction 5.12 - highlight on (black box text is highlighted) <<<will continue to narrate the text boxes
              string test = test_text.GetTextMeshText();
              // The expected markup for a colour with R=255, G=0, B=0, A=255 is
              // "<color=#ff0000ff>word</color>". This needs at least one click in state 2, since
              // the index is the counter minus one.
              if (!test.Contains("<color=" + ColorToHexString(test_textHighlightColor) + ">" + test_wordsList[_videoClipNum - 1].Word + "</color>"))
              {
                _logger.Error("**AUTOMATION TEST FAILED** - Word (" + test_wordsList[_videoClipNum - 1] + ") is NOT highlighted.  Full sentence (" + test + ")");
                _passed = false;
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

    [State(4)]
    public void State4()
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
            Reward();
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
            case 11: // Carousel Distractors  - 1st
            case 12: // Carousel Distractors  - 2nd
              // The first time interaction 11 or 12 is reached, the final result is posted; any
              // later call goes on through AutomationLetsGo instead.
              if (!_posted)
              {
                _passed = _automation.VerifyFlowAtEnd(_passed);
                _posted = true;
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
    }

    [State(5)]
    public void State5()
    {
      _automation.EmptyAutomationState(CueBooster, StateManager.State, StateManager.Interaction);
    }

    /// <summary>
    /// Writes two uppercase hex digits per channel in R, G, B, A order after "#", then lowercases
    /// everything, so (255, 0, 128, 255) becomes "#ff0080ff".
    /// </summary>
    private string ColorToHexString(Color color)
    {
      var hex = new System.Text.StringBuilder("#");
      return hex.Append(color.R.ToString("X2"))
                .Append(color.G.ToString("X2"))
                .Append(color.B.ToString("X2"))
                .Append(color.A.ToString("X2"))
                .ToString().ToLower();
    }

    /// <summary>
    /// Adds one expected flow key per state, "1.0", "2.0" and so on, each marked false. Data set
    /// 55, or a data set with no cue list, expects states 1 to 4; any other data set also expects
    /// state 5.
    /// </summary>
    private void SetFlow()
    {
      if (test_dynamicDataProvider.GetCueList(DataSet) != null)
      {
        if (DataSet == 55)
        {
          _automation.Flow.Add(string.Format("{0}.0", 1), false);
          _automation.Flow.Add(string.Format("{0}.0", 2), false);
          _automation.Flow.Add(string.Format("{0}.0", 3), false);
          _automation.Flow.Add(string.Format("{0}.0", 4), false);
        }
        else
        {
          _automation.Flow.Add(string.Format("{0}.0", 1), false);
          _automation.Flow.Add(string.Format("{0}.0", 2), false);
          _automation.Flow.Add(string.Format("{0}.0", 3), false);
          _automation.Flow.Add(string.Format("{0}.0", 4), false);
          _automation.Flow.Add(string.Format("{0}.0", 5), false);
        }
      }
      else
      {
        _automation.Flow.Add(string.Format("{0}.0", 1), false);
        _automation.Flow.Add(string.Format("{0}.0", 2), false);
        _automation.Flow.Add(string.Format("{0}.0", 3), false);
        _automation.Flow.Add(string.Format("{0}.0", 4), false);
      }
    }
  }
}
