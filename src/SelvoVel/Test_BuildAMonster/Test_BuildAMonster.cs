/*
 * Drives the BuildAMonster activity through a scripted run by overriding its numbered states. Each
 * override first checks whether automation should end, then records the current interaction and
 * runs the base state. It then acts on chosen interactions with simulated clicks, drags and
 * checks. A click takes two calls, driven by the automation State: the ClickSprite branch clicks
 * and advances, and the ReleaseMouseButton branch releases. _questionNumber goes up only when
 * state 5 drops a part, and it decides whether states 2 and 3 click the correct letter or a
 * distractor. Any failed check clears _passed, which state 8 combines with the final flow check
 * and posts as the result.
 */
using System;
using QuaviTix;
using ValneRex.Attributes;
using Lanvania.Automation;
using Automation = Lanvania.Automation;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.Test_BuildAMonster
{
  [AutomationActivityTest]
  public class Test_BuildAMonster : BuildAMonster.BuildAMonster
  {
    /// <summary>
    /// Passed to WalkToPoint in state 5 as the speed of the simulated drag.
    /// </summary>
    private const float Speed = 8;

    #region Private Members

    readonly IAutomation _automation;
    readonly ILogger _logger;

    /// <summary>
    /// Holds -1 until the first state override copies StateManager.Interaction into it.
    /// </summary>
    int _currentInteraction = -1;
    /// <summary>
    /// Set to the clicked part's location in state 5, then moved by WalkToPoint through its ref
    /// parameter on each call until the drag arrives.
    /// </summary>
    Point _startingIconPoint;
    /// <summary>
    /// Starts true and is only ever set to false, so a single failed check fails the whole run.
    /// </summary>
    bool _passed = true;
    /// <summary>
    /// Starts at 1. Questions 1 and 4 click the correct letter in state 2, question 2 clicks it in
    /// state 3, and the other questions click a distractor there instead.
    /// </summary>
    int _questionNumber = 1;
    /// <summary>
    /// Once set, the distractors are chosen again only if either one has been disposed.
    /// </summary>
    bool _distractorSet = false;
    IText _distractor1;
    IText _distractor2;

    Point _dropPoint = new Point(0, 0);

    #endregion

    #region Constructor

    public Test_BuildAMonster(ActivityDependencies dependencies, IAutomation auto)
      : base(dependencies)
    {
      _automation = auto;
      _logger = dependencies.Logger;

      // Each Flow key "N.0" is state N at interaction 0, which matches the VerifyFlow call in each
      // override. States 6 and 7 get no entry and have no override in this class.
      _automation.SetupAutomation(this, true);
      _automation.Flow.Add(String.Format("{0}.0", 1), false);
      _automation.Flow.Add(String.Format("{0}.0", 2), false);
      _automation.Flow.Add(String.Format("{0}.0", 3), false);
      _automation.Flow.Add(String.Format("{0}.0", 4), false);
      _automation.Flow.Add(String.Format("{0}.0", 5), false);
      _automation.Flow.Add(String.Format("{0}.0", 8), false);
    }

    #endregion

    #region States

    /// <summary>
    /// Select Character
    /// </summary>
    [StateAttribute(1)]
    public void State1()
    {
      // When this returns true, the state only calls LetsGo and skips both the base logic and the
      // automation.
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        // A fault in the base state is logged as an activity error, and the automation below still
        // runs for this interaction.
        try
        {
          base.State1();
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
          case 6:
            switch (_automation.State)
            {
              case (int)Automation.Automation.InteractionState.ClickSprite:
                // DataSet parity picks the character: an even DataSet such as 4 clicks Monster,
                // and an odd one such as 7 clicks Robot.
                IButtonSprite identifiedItem = DataSet % 2 == 0 ? Monster : Robot;
                _automation.Controller.ClickOnSprite(identifiedItem);
                // Advancing State makes the next call of this interaction take the release branch.
                _automation.State++;
                break;
              case (int)Automation.Automation.InteractionState.ReleaseMouseButton:
                _automation.Controller.ReleaseMouseButton(0, false);
                break;
            }
            break;
        }
      }
      catch (Exception e)
      {
        // Faults in the automation itself are logged separately from base activity faults, so a
        // single interaction failing does not stop later calls.
        _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Select letter 
    /// </summary>
    [StateAttribute(2)]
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
          base.State2();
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
          case 4:
            // Resets the click cycle so that interaction 5 starts with a fresh click.
            _automation.State = (int)Automation.Automation.InteractionState.ClickSprite;
            break;
          case 5:
            // _distractorSet is checked first, so the IsDisposed checks only run once both fields
            // have been filled.
            if (!_distractorSet ||
              _distractor1.IsDisposed ||
              _distractor2.IsDisposed)
            {
              // _distractor1 takes the first wrong-letter holder that is not _distractor2.
              // _distractor2 is overwritten by every wrong-letter holder other than _distractor1,
              // so it ends as the last one. With holders A, B, C and correct letter B, A becomes
              // _distractor1 and C becomes _distractor2.
              for (int i = 0; i < LetterHolders.Length; i++)
              {
                IText letterHolder = LetterHolders[i];
                if ((_distractor1 == null || _distractor1.IsDisposed) &&
                  letterHolder.GetText() != CorrectLetter &&
                  letterHolder != _distractor2)
                  _distractor1 = letterHolder;
                if (letterHolder.GetText() != CorrectLetter &&
                  letterHolder != _distractor1)
                  _distractor2 = letterHolder;
              }

              _distractorSet = true;
            }

            // A click happens only when the loop reaches a holder showing the correct letter, even
            // if the click goes to a distractor. If no holder matches, nothing is clicked.
            for (int i = 0; i < LetterHolders.Length; i++)
            {
              IText letterHolder = LetterHolders[i];
              if (letterHolder.GetText() == CorrectLetter)
              {
                if (_questionNumber == 1 || _questionNumber == 4)
                  switch (_automation.State)
                  {
                    case (int)Automation.Automation.InteractionState.ClickSprite:
                      _automation.Controller.ClickOnSprite(letterHolder);
                      _automation.State++;
                      break;
                    case (int)Automation.Automation.InteractionState.ReleaseMouseButton:
                      _automation.Controller.ReleaseMouseButton(0, false);
                      break;
                  }
                else
                  switch (_automation.State)
                  {
                    case (int)Automation.Automation.InteractionState.ClickSprite:
                      _automation.Controller.ClickOnSprite(_distractor1);
                      _automation.State++;
                      break;
                    case (int)Automation.Automation.InteractionState.ReleaseMouseButton:
                      _automation.Controller.ReleaseMouseButton(0, false);
                      break;
                  }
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

    /// <summary>
    /// Select letter 
    /// </summary>
    [StateAttribute(3)]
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
          base.State3();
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
            // Waits on Delay(4000, true) before resetting State to ClickSprite for interaction 3.
            StateManager.WaitFor(Delay(4000, true));

            _automation.State = (int)Automation.Automation.InteractionState.ClickSprite;
            break;
          case 3:
            // This runs for every question, and any IsGrayed value other than true logs the
            // distractor's text and fails the run.
            if (_distractor1.IsGrayed != true)
            {
              _logger.Error(String.Format("Distractor letter {0} is not grayed out", _distractor1.GetText()));
              _passed = false;
            }

            for (int i = 0; i < LetterHolders.Length; i++)
            {
              IText letterHolder = LetterHolders[i];
              if (letterHolder.GetText() == CorrectLetter)
              {
                // Question 2 clicks the correct letter here; every other question clicks
                // _distractor2.
                if (_questionNumber == 2)
                  switch (_automation.State)
                  {
                    case (int)Automation.Automation.InteractionState.ClickSprite:
                      _automation.Controller.ClickOnSprite(letterHolder);
                      _automation.State++;
                      break;
                    case (int)Automation.Automation.InteractionState.ReleaseMouseButton:
                      _automation.Controller.ReleaseMouseButton(0, false);
                      break;
                  }
                else
                  switch (_automation.State)
                  {
                    case (int)Automation.Automation.InteractionState.ClickSprite:
                      _automation.Controller.ClickOnSprite(_distractor2);
                      _automation.State++;
                      break;
                    case (int)Automation.Automation.InteractionState.ReleaseMouseButton:
                      _automation.Controller.ReleaseMouseButton(0, false);
                      break;
                  }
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

    /// <summary>
    /// Select letter 
    /// </summary>
    [StateAttribute(4)]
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
          base.State4();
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
          case 5:
            // Resets the click cycle so that interaction 6 starts with a fresh click.
            _automation.State = (int)Automation.Automation.InteractionState.ClickSprite;
            break;
          case 6:
            // Every wrong-letter holder must be grayed and the correct one must not be. Each
            // mismatch logs and clears _passed, but the correct letter is still clicked
            // afterwards.
            for (int i = 0; i < LetterHolders.Length; i++)
            {
              IText letterHolder = LetterHolders[i];
              if (letterHolder.GetText() != CorrectLetter)
              {
                if (letterHolder.IsGrayed == false)
                {
                  _logger.Error(String.Format("Distractor letter {0} is not grayed out", letterHolder.GetText()));
                  _passed = false;
                }

              }
              else
              {
                if (letterHolder.IsGrayed == true)
                {
                  _logger.Error(String.Format("Target letter {0} is grayed out", letterHolder.GetText()));
                  _passed = false;
                }
              }

            }

            for (int i = 0; i < LetterHolders.Length; i++)
            {
              IText letterHolder = LetterHolders[i];
              if (letterHolder.GetText() == CorrectLetter)
              {
                switch (_automation.State)
                {
                  case (int)Automation.Automation.InteractionState.ClickSprite:
                    _automation.Controller.ClickOnSprite(letterHolder);
                    _automation.State++;
                    break;
                  case (int)Automation.Automation.InteractionState.ReleaseMouseButton:
                    _automation.Controller.ReleaseMouseButton(0, false);
                    break;
                }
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

    /// <summary>
    /// Select letter 
    /// </summary>
    [StateAttribute(5)]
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
          base.State5();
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
            // Waits on Delay(6000, true) before resetting State for the drag in interaction 3.
            StateManager.WaitFor(Delay(6000, true));

            _automation.State = (int)Automation.Automation.InteractionState.ClickSprite;
            break;
          case 3:
            // The last digit of DataSet maps in pairs to a part: 1 and 2 give 0, 3 and 4 give 1, 5
            // and 6 give 2, 7 and 8 give 3, 9 and 0 give 4. DataSet 23 gives 3, which gives part
            // 1. A negative DataSet gives a negative remainder, matches no case and keeps 0.
            int dataSetByTen = DataSet % 10;

            int partIndex = 0;
            switch (dataSetByTen)
            {
              case 1:
              case 2:
                partIndex = 0;
                break;
              case 3:
              case 4:
                partIndex = 1;
                break;
              case 5:
              case 6:
                partIndex = 2;
                break;
              case 7:
              case 8:
                partIndex = 3;
                break;
              case 0:
              case 9:
                partIndex = 4;
                break;
            }

            switch (_automation.State)
            {
              case (int)Automation.Automation.InteractionState.ClickSprite:
                _automation.Controller.ClickOnSprite(PartHolders[partIndex]);
                // The part's location is saved as the drag's start before advancing to the release
                // branch.
                _startingIconPoint = PartHolders[partIndex].Location;
                _automation.State++;
                break;
              case (int)Automation.Automation.InteractionState.ReleaseMouseButton:
                // The hotspot for the clicked part must be visible by the first release call, or
                // the run fails.
                if (PartHolderHotSpots[partIndex].Visible != true)
                {
                  _logger.Error("Hotspot not visible after clicking body part");
                  _passed = false;
                }
                // The drop target is the hotspot's centre. For example, X 100 with Width 50 gives
                // 125.
                _dropPoint = new Point(PartHolderHotSpots[partIndex].X + PartHolderHotSpots[partIndex].Width / 2.0,
                  PartHolderHotSpots[partIndex].Y + PartHolderHotSpots[partIndex].Height / 2.0);
                // The button is released and the question counted only when WalkToPoint returns
                // true. Otherwise State stays on the release branch, so later calls keep walking
                // the start point toward the drop point.
                if (_automation.Controller.WalkToPoint(ref _startingIconPoint, _dropPoint, Speed))
                {
                  _automation.Controller.ReleaseMouseButton(0, false);
                  // Moves on to the next question, which changes which letters states 2 and 3
                  // click.
                  _questionNumber++;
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

    /// <summary>
    /// FINALIZE
    /// </summary>
    [StateAttribute(8)]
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
          base.State8();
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
            // Starts the final cycle at ClickSprite for interaction 3.
            _automation.State = (int)Automation.Automation.InteractionState.ClickSprite;

            break;
          case 3:

            switch (_automation.State)
            {
              // Nothing is clicked here. This branch only advances State, so the result is posted
              // on the next call.
              case (int)Automation.Automation.InteractionState.ClickSprite:

                _automation.State++;

                break;
              case (int)Automation.Automation.InteractionState.ReleaseMouseButton:

                _logger.Info("Automation LetsGo");
                _passed = _automation.VerifyFlowAtEnd(_passed); //flow should be complete at this point
                // Posts the combined result. Advancing State afterwards keeps it from being posted
                // again on later calls.
                _automation.PostFinalResult(_passed);
                _automation.State++;
                break;
              case (int)Automation.Automation.InteractionState.Extra1:

                // Every call that reaches this branch hands the activity back through
                // AutomationLetsGo.
                _automation.AutomationLetsGo(this);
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
    #endregion
  }
}
