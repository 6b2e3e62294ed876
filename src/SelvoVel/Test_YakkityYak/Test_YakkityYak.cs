using System;
using SelvoVel.YakkityYak;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_YakkityYak
{
   /// <summary>
   /// This runs in the Mixed, AllCorrect and AllWrong automation modes.
   /// </summary>
   [AutomationModeAttribute(TestModes.Mixed, true)]
   [AutomationActivityTestAttribute]
   [AutomationModeAttribute(TestModes.AllCorrect, true)]
   [AutomationModeAttribute(TestModes.AllWrong, true)]
   // ReSharper disable once InconsistentNaming
   public class Test_YakkityYak : YakkityYak.YakkityYak
   {
      #region Variables

      private readonly Lanvania.Automation.IAutomation _automation;
      private readonly ValneRex.Framework.ILogger _logger;

      // For click and drag
      private Common.Point walkingPoint;
      private Common.Point dropSpot;

      // keep track of the current interaction to know what data we need
      private int _currentInteraction = -1;

      // simple variables
      private int zigZag = 1;
      private int treasureSelection = 0;
      private int previousTreasureSelection = -1;

      // Mixed Attributes
      private int expectedRight = -1;
      private int currentNumRightForMixed = 0;

      // mouse attributes
      private bool _mouseWalkDone = true;
      private bool _mouseReleased = true;

      // tutorial attributes
      private bool ReplayedWordAudio = false;
      private bool ClickedTreasure = false;

      // misc attributes
      private bool playedAgain = false;
      private bool _passed = true;
      bool posted = false;

      #endregion

      #region Constructors

      public Test_YakkityYak(ActivityDependencies dependencies, IAccelerometerController accelerometerController, Lanvania.Automation.IAutomation auto)
         : base(dependencies, accelerometerController)
      {
	 _automation = auto;
	 _logger = dependencies.Logger;

	 // First thing is to setup my own automation project.
	 _automation.SetupAutomation(this, true);

	 _automation.Controller.EnableAutomation();

	 _automation.Flow.Add(String.Format("{0}.{1}", 1, 0), false); //State 1 Setup
	 _automation.Flow.Add(String.Format("{0}.{1}", 2, 0), false); //State 2 Intro
	 // The tutorial states are only expected when the game is played for the very first time.
	 if (IsFirstTimeEver)
	 {
	    _automation.Flow.Add(String.Format("{0}.{1}", 3, 0), false); //State 3 Tutorial	
	    _automation.Flow.Add(String.Format("{0}.{1}", 4, 0), false); //State 4 TutorialPart2
	 }

	 _automation.Flow.Add(String.Format("{0}.{1}", 5, 0), false); //State 5 Begin Game
	 _automation.Flow.Add(String.Format("{0}.{1}", 6, 0), false); //State 6 New Question
	 _automation.Flow.Add(String.Format("{0}.{1}", 14, 0), false); //State 14 End State

	 _automation.Flow.Add(String.Format("{0}.{1}", 11, 0), false); //State 11 Parachute

	 // Each mode adds the states its answers should reach. VerifyFlow and VerifyFlowAtEnd check
	 // these states against the ones visited.
	 if (_automation.TestMode == TestModes.AllWrong)
	 {
	    _automation.Flow.Add(String.Format("{0}.{1}", 9, 0), false); //State 9 First Incorrect
	    _automation.Flow.Add(String.Format("{0}.{1}", 10, 0), false); //State 10 Second Incorrect
	 }
	 if (_automation.TestMode == TestModes.AllCorrect ||
	     _automation.TestMode == TestModes.Mixed)
	 {
	    _automation.Flow.Add(String.Format("{0}.{1}", 7, 0), false); //State 7 Correct
	    _automation.Flow.Add(String.Format("{0}.{1}", 12, 0), false); //State 12 Parachuting
	    _automation.Flow.Add(String.Format("{0}.{1}", 8, 0), false); //State 8 Climb
	    _automation.Flow.Add(String.Format("{0}.{1}", 13, 0), false); //State 13 Land
	 }

	 // With DataSet 5, Mixed mode answers every question right, so no first incorrect state is
	 // expected. Every other dataset gets at least one wrong answer.
	 if (_automation.TestMode == TestModes.Mixed &&
	     DataSet != 5)
	 {
	    _automation.Flow.Add(String.Format("{0}.{1}", 9, 0), false); //State 9 First Incorrect
	 }

	 /* testing on computer; targetted run. */
	 if (_automation.TestMode == TestModes.Targeted)
	 {
	    // In Targeted mode these states are added with true rather than false.
	    _automation.Flow.Add(String.Format("{0}.{1}", 7, 0), true); //State 7 Correct
	    _automation.Flow.Add(String.Format("{0}.{1}", 9, 0), true); //State 9 First Incorrect
	    _automation.Flow.Add(String.Format("{0}.{1}", 10, 0), true); //State 10 Second Incorrect
	    _automation.Flow.Add(String.Format("{0}.{1}", 12, 0), true); //State 12 Parachuting
	 }
      }

      #endregion

      #region States

      #region STATE 1 - INIT

      /// <summary>
      /// What to do if, for some reason, an automation state is not containing any data for 
      /// this activity.  
      /// </summary>
      [StateAttribute(1)]
      // ReSharper disable once InconsistentNaming
      public void State1()
      {
	 _automation.EmptyAutomationState(Intro, StateManager.State, StateManager.Interaction);
      }

      #endregion

      #region STATE 2 - INTRO

      /// <summary>
      /// In this state, we could be just beginning this activity, or we could be actively involved in the                 
      /// activity.  It depends if it is the first time the user has ever been to this state in thie current 
      /// running of the test, or if what we are viewing is an interaction to the game. 
      ///
      /// To do this, we check the interaction number, and either do a normal automation state, since
      /// this is the first to enter it, or we just respond as normal.  
      /// </summary>
      [StateAttribute(2)]
      // ReSharper disable once InconsistentNaming
      public void State2()
      {
	 // Each state handler first lets the automation end the activity early. Otherwise it runs the
	 // base game step, and only then does the test action for the current interaction. Errors from
	 // the game and errors from the test are logged separately.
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
	       Setup();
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
	       case 1:
		  // DataSet is used as the number of right answers Mixed mode should give. It is read at
		  // interaction 1 of the intro, so it must be set before the first ClickingTreasure call
		  // in Mixed mode.
		  expectedRight = DataSet;
		  break;
	    }
	 }
	 catch (Exception e)
	 {
	    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
	 }
      }

      #endregion

      #region STATE 3 - TUTORIAL

      /// <summary>
      /// This state is the tutorial state. 
      /// </summary>
      [StateAttribute(3)]
      // ReSharper disable once InconsistentNaming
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
	       Tutorial();
	    }
	    catch (Exception e)
	    {
	       _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
	    }
	    switch (_currentInteraction)
	    {
	       case 0:
		  _automation.VerifyFlow(StateManager.State, _currentInteraction);

		  // The tutorial is expected only on the first run ever, and that run should be dataset 1.
		  if (DataSet != 1)
		  {
		     _logger.Error("**AUTOMATION TEST FAILED** - Tutorial is only for Dataset 1.  Current Dataset: (" + DataSet + ")");
		     _passed = false;
		  }
		  break;
	       case 15:
		  // The tutorial always clicks the target box, so the outcome does not depend on the test
		  // mode.
		  if (!ReplayedWordAudio) ReplayedWordAudio = ClickItem(test_icon);
		  else
		  {
		     if (!ClickedTreasure)
		     {
			// test_targetSoundNum is 1-based, while test_boxes is indexed from 0.
			ClickedTreasure = ClickItem(test_boxes[test_targetSoundNum - 1]);
			if (ClickedTreasure)
			{
			   ReplayedWordAudio = false;
			   ClickedTreasure = false;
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

      #endregion

      #region STATE 4 - TUTORIAL PART 2

      /// <summary>
      /// This state is the second part of the tutorial state.
      /// </summary>
      [StateAttribute(4)]
      // ReSharper disable once InconsistentNaming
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
	       TutorialPart2();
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
	       case 12:
		  if (DataSet != 1)
		  {
		     _logger.Error("**AUTOMATION TEST FAILED** - Tutorial Part 2 is only for Dataset 1.  Current Dataset: (" + DataSet + ")");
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

      #endregion

      #region STATE 5 - BEGIN GAME

      /// <summary>
      /// This state is where the game truly begins.  everything prior is just loading.  
      /// </summary>
      [StateAttribute(5)]
      // ReSharper disable once InconsistentNaming
      public void State5()
      {
	 _automation.EmptyAutomationState(BeginGame, StateManager.State, StateManager.Interaction);
      }

      #endregion

      #region STATE 6 - NEW QUESTION

      /// <summary>
      /// This state is where a new question is created.  a new word, new picture, etc.  
      ///
      /// Here we also ***GUESS*** what the correct answer for the question would be.  That guess
      /// may or may not be correct, but this state is only to play the word audio for a quesiton, and
      /// that is the only thing that is needed to be done.  
      /// </summary>
      [StateAttribute(6)]
      // ReSharper disable once InconsistentNaming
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
	       NewQuestion();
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
		  // The word icon is clicked, which means a press and then a release, before any treasure
		  // is chosen.
		  if (!ReplayedWordAudio)
		  {
		     _logger.Info("@@@@ DEBUG @@@@ - Clicking Word to Replay Sound. - " + System.DateTime.Now.Millisecond, false);
		     ReplayedWordAudio = ClickItem(test_icon);
		  }
		  else ClickingTreasure();

		  break;
	    }
	 }
	 catch (Exception e)
	 {
	    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
	 }
      }

      #endregion

      #region STATE 7 - CORRECT

      /// <summary>
      /// this state will be the state where the ***GUESS*** for what the correct answer will be is true.
      /// This state is all the updates, animations, and audio that is associated with a correct answer.
      /// </summary>
      [StateAttribute(7)]
      // ReSharper disable once InconsistentNaming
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
	       CorrectAnswer();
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
	       case 1:
		  // After a correct answer, the wrong-choice history is cleared for the next question.
		  previousTreasureSelection = -1;
		  break;
	    }
	 }
	 catch (Exception e)
	 {
	    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
	 }
      }

      #endregion

      #region STATE 8 - YAKCLIMBS

      /// <summary>
      /// this state is the state that, if you do not win, the yak approaches the user while flying.  
      /// </summary>
      [StateAttribute(8)]
      // ReSharper disable once InconsistentNaming
      public void State8()
      {
	 _automation.EmptyAutomationState(YakClimbs, StateManager.State, StateManager.Interaction);
      }

      #endregion

      #region STATE 9 - FIRST INCORRECT

      /// <summary>
      /// This state is the state that handles the first incorrect response by the user.
      /// </summary>
      [StateAttribute(9)]
      // ReSharper disable once InconsistentNaming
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
	       FirstIncorrect();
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
		  ClickingTreasure();
		  break;
	    }
	 }
	 catch (Exception e)
	 {
	    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
	 }
      }

      #endregion

      #region STATE 10 - SECOND INCORRECT

      /// <summary>
      /// This state handles the second incorrect response by the user.
      /// </summary>
      [StateAttribute(10)]
      // ReSharper disable once InconsistentNaming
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
	       SecondIncorrect();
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
		  ClickingTreasure();
		  break;
	       // This clears any press still held from the click sequence, so the next question starts
	       // with the mouse up and a fresh wrong-choice history.
	       case 7:
		  previousTreasureSelection = -1;
		  _mouseReleased = true;
		  _automation.Controller.ReleaseMouseButton();
		  break;
	    }
	 }
	 catch (Exception e)
	 {
	    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
	 }
      }

      #endregion

      #region STATE 11 - PARACHUTE

      /// <summary>
      /// This state handles the parachute, where the final yak level and score are checked.
      /// </summary>
      [StateAttribute(11)]
      // ReSharper disable once InconsistentNaming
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
	       Parachute();
	    }
	    catch (Exception err)
	    {
	       _automation.LogActivityError(err, StateManager.State, StateManager.Interaction);
	    }
	    switch (_currentInteraction)
	    {
	       case 0:
		  _automation.VerifyFlow(StateManager.State, _currentInteraction);
		  _logger.Info("@@@@ DEBUG @@@@ - in 11.0 BEGIN - " + System.DateTime.Now.Millisecond);
		  // ---- Verify the final yak level and score for the current test mode ----
		  if (_automation.TestMode == TestModes.AllCorrect)
		  {
		     _logger.Info("@@@@ DEBUG @@@@ - in 11.0 allcorrect - " + System.DateTime.Now.Millisecond);
		     // All correct means 5 levels at 5 points each, which gives 25.
		     if (test_currentYakLevel != 5)
		     {
			_logger.Error("**AUTOMATION TEST FAILED** - _currentYakLevel is not 5 and should be when running 'AllCorrect' mode - _currentYakLevel(" + test_currentYakLevel + ")");
			_passed = false;
		     }
		     if (test_cornerScoreCounter.Number != 25)
		     {
			_logger.Error("**AUTOMATION TEST FAILED** - _cornerScoreCounter is not 25 and should be when running 'AllCorrect' mode - _cornerScoreCounter(" + test_cornerScoreCounter.Number + ")");
			_passed = false;
		     }
		  }
		  else if (_automation.TestMode == TestModes.Mixed)
		  {
		     if (test_currentYakLevel != expectedRight)
		     {
			_logger.Error("**AUTOMATION TEST FAILED** - _currentYakLevel (" + test_currentYakLevel + ") is not equal to expectedRight (" + expectedRight + ") and should be in 'Mixed' mode!");
			_passed = false;
		     }
		     // Mixed mode expects a right answer to score 5 and a wrong one 3, over 5 questions.
		     // For example, expectedRight = 3 gives 5*3 + 2*3 = 21, and the yak level should then
		     // equal 3.
		     var expectedHighScore = 5 * expectedRight + (5 - expectedRight) * 3;
		     if (test_cornerScoreCounter.Number != expectedHighScore)
		     {
			_logger.Error("**AUTOMATION TEST FAILED** - _cornerScoreCounter (" + test_cornerScoreCounter.Number + ") is not equal to (" + expectedHighScore + ")");
			_passed = false;
		     }
		  }
		  _logger.Info("@@@@ DEBUG @@@@ - in 11.0 END - " + System.DateTime.Now.Millisecond);
		  break;
	    }
	 }
	 catch (Exception e)
	 {
	    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
	 }
      }

      #endregion

      #region STATE 12 - PARACHUTING

      [StateAttribute(12)]
      // ReSharper disable once InconsistentNaming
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
	       Parachuting();
	    }
	    catch (Exception e)
	    {
	       _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
	    }
	    switch (_currentInteraction)
	    {
	       case 0:
		  _automation.VerifyFlow(StateManager.State, _currentInteraction);
		  // These set the start and first target points for the drag before the parachuting
		  // interactions begin.
		  walkingPoint.X = 400;
		  walkingPoint.Y = 100;

		  dropSpot.X = 600;
		  dropSpot.Y = 100;
		  break;
	       case 1:
	       case 2:
		  // The yak sprite is pressed once, and then the held mouse is dragged. The drag is
		  // released in state 13 at interaction 1, which also sets _mouseWalkDone again.
		  if (_mouseWalkDone)
		  {
		     _mouseWalkDone = false;
		     _automation.Controller.ClickOnSprite(test_parachutingYak);
		  }
		  else
		  {
		     // The yak is steered left and right by alternating the drop target X between 125 and
		     // 675. WalkToPoint moves walkingPoint in steps of 3 and returns true once it arrives.
		     if (zigZag % 2 != 0)
		     {
			if (_automation.Controller.WalkToPoint(ref walkingPoint, dropSpot, 3.0f))
			{
			   zigZag++;
			   dropSpot.X = 125;
			}
		     }
		     else
		     {
			if (_automation.Controller.WalkToPoint(ref walkingPoint, dropSpot, 3.0f))
			{
			   zigZag++;
			   dropSpot.X = 675;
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

      #endregion

      #region STATE 13 - LANDING

      [StateAttribute(13)]
      // ReSharper disable once InconsistentNaming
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
	       Land();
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
	       case 1:
		  _mouseWalkDone = true;
		  _automation.Controller.ReleaseMouseButton();
		  break;
	    }
	 }
	 catch (Exception e)
	 {
	    _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
	 }
      }

      #endregion

      #region STATE 14 - ENDSTATE

      [StateAttribute(14)]
      // ReSharper disable once InconsistentNaming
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
	       EndState();
	    }
	    catch (Exception e)
	    {
	       _automation.LogActivityError(e, StateManager.State, StateManager.Interaction);
	    }
	    switch (_currentInteraction)
	    {
	       case 0:
		  _automation.VerifyFlow(StateManager.State, _currentInteraction);
		  // This resets the step counter used by the end sequence in interactions 3 and 4.
		  _automation.State = 0;
		  break;

	       case 3:
		  // In AllWrong mode the final level and score are checked here rather than in state 11.
		  // That state's checks cover only AllCorrect and Mixed.
		  if (_automation.TestMode == TestModes.AllWrong)
		  {
		     if (test_currentYakLevel != 0)
		     {
			_logger.Error("**AUTOMATION TEST FAILED** - _currentYakLevel is not 0 and should be when running 'AllWrong' mode - _currentYakLevel(" + test_currentYakLevel + ")");
			_passed = false;
		     }
		     if (test_cornerScoreCounter.Number != 0)
		     {
			_logger.Error("**AUTOMATION TEST FAILED** - _cornerScoreCounter is not 0 and should be when running 'AllWrong' mode - _highScoreCounter(" + test_cornerScoreCounter.Number + ")");
			_passed = false;
		     }
		  }

		  if (_automation.TestMode == TestModes.AllCorrect && !playedAgain)
		  {
		     // AllCorrect plays the whole game a second time. All per-run tracking is reset here,
		     // and playedAgain makes sure the replay happens only once.
		     _currentInteraction = -1;
		     zigZag = 1;
		     treasureSelection = 0;
		     previousTreasureSelection = -1;

		     expectedRight = -1;
		     currentNumRightForMixed = 0;

		     _mouseWalkDone = true;
		     _mouseReleased = true;

		     ReplayedWordAudio = false;
		     ClickedTreasure = false;

		     playedAgain = true;
		     OnPlayAgainButton();
		  }
		  else if (!posted)
		  {
		     // Each frame does one step of the end sequence in order: verify the flow, log the
		     // result, post the result, then mark it as posted. _automation.State was set to 0 at
		     // interaction 0 of this state.
		     switch (_automation.State)
		     {
			case 0:
			   _passed = _automation.VerifyFlowAtEnd(_passed);
			   _automation.State += 1;
			   break;
			case 1:
			   _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);
			   _automation.State += 1;
			   break;
			case 2:
			   _automation.PostFinalResult(_passed);
			   _automation.State += 1;
			   break;
			case 3:
			   posted = true;
			   break;
		     }
		  }
		  else
		     _automation.AutomationLetsGo(this);
		  break;
	       // Interaction 4 continues from step 1, so flow verification is not repeated here.
	       case 4:
		  if (!posted)
		  {
		     switch (_automation.State)
		     {
			case 1:
			   _logger.Info("Final result: " + _passed + " TestMode: " + _automation.TestMode.ToString() + " Dataset: " + DataSet);
			   _automation.State += 1;
			   break;
			case 2:
			   _automation.PostFinalResult(_passed);
			   _automation.State += 1;
			   break;
			case 3:
			   posted = true;
			   break;
		     }
		  }
		  else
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

      #region STATE -9999 - REWARD SCREEN STATE

      /// <summary>
      /// This state handles the special screens after 'virtual levels' and 'actual levels'.  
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

      #endregion

      #endregion

      #region OTHER METHODS

      /// <summary>
      /// This method encapsulates all actions relavant to clicking a target treasure box.
      /// </summary>
      public void ClickingTreasure()
      {
	 _logger.Info("@@@@ DEBUG @@@@ - testMode = (" + _automation.TestMode + "), StateManager.State = (" + StateManager.State + ")");
	 // A new selection is only computed while the mouse is up. That keeps the box fixed between
	 // the press call and the release call of ClickItem.
	 if (_mouseReleased)
	 {
	    // State 10 always picks the target, whatever the mode, so the second incorrect state never
	    // chains into a third miss.
	    if (_automation.TestMode == TestModes.AllCorrect ||
	        StateManager.State == 10)
	    {
	       treasureSelection = test_targetSoundNum - 1;
	    }
	    else if (_automation.TestMode == TestModes.AllWrong)
	    {
	       // This picks a wrong box that differs from the one chosen on the previous try, given
	       // three boxes at indexes 0 to 2. A value of -1 means no wrong choice has been made yet
	       // for this question. Combinations not listed here leave treasureSelection as it was.
	       if ((test_targetSoundNum - 1 == 0 && previousTreasureSelection == -1) ||
	           (test_targetSoundNum - 1 == 2 && previousTreasureSelection == -1))
		  treasureSelection = 1;
	       else if ((test_targetSoundNum - 1 == 0 && previousTreasureSelection == 1) ||
	                (test_targetSoundNum - 1 == 1 && previousTreasureSelection == 0))
		  treasureSelection = 2;
	       else if ((test_targetSoundNum - 1 == 1 && previousTreasureSelection == -1) ||
	                (test_targetSoundNum - 1 == 2 && previousTreasureSelection == 1))
		  treasureSelection = 0;

	       previousTreasureSelection = treasureSelection;
	    }
	    else if (_automation.TestMode == TestModes.Mixed)
	    {
	       _logger.Info("@@@@ DEBUG @@@@ - currentNumRightForMixed = (" + currentNumRightForMixed + "), expectedRight = (" + expectedRight + "), previousTreasureSelection = (" + previousTreasureSelection + ")");
	       // While fewer than expectedRight answers have been given right, the target box is
	       // picked. After that, the first try picks a box next to the target, and the retry picks
	       // the target itself.
	       if (currentNumRightForMixed != expectedRight)
	       {
		  currentNumRightForMixed++;
		  treasureSelection = test_targetSoundNum - 1;
	       }
	       else
	       {
		  if (test_targetSoundNum - 1 == 0 && previousTreasureSelection == -1) treasureSelection = 1;
		  else if (test_targetSoundNum - 1 == 1 && previousTreasureSelection == -1) treasureSelection = 2;
		  else if (test_targetSoundNum - 1 == 2 && previousTreasureSelection == -1) treasureSelection = 0;

		  else if (previousTreasureSelection != -1)
		  {
		     treasureSelection = test_targetSoundNum - 1;
		  }

		  previousTreasureSelection = treasureSelection;
	       }
	    }
	 }

	 if (!ClickedTreasure)
	 {
	    _logger.Info("@@@@ DEBUG @@@@ - Clicking target sound (" + treasureSelection + ") - " + System.DateTime.Now.Millisecond, false);

	    // ClickItem needs two calls: the first presses the mouse and the second releases it. Both
	    // flags are reset after the release so the next question starts by replaying the word
	    // audio again.
	    ClickedTreasure = ClickItem(test_boxes[treasureSelection]);

	    if (ClickedTreasure)
	    {
	       ReplayedWordAudio = false;
	       ClickedTreasure = false;
	    }
	 }
      }

      /// <summary>
      /// This method handles clicking and releasing of a graphical sprite object on the screen.
      /// </summary>
      /// <param name="currentSprite">ISprite object on screen to click and release.</param>
      /// <returns>True once the mouse button has been released.</returns>
      public bool ClickItem(ISprite currentSprite)
      {
	 // This is a two-phase toggle across frames. It returns false on the press and true on the
	 // release, so callers must keep calling it until it returns true.
	 if (_mouseReleased)
	 {
	    _mouseReleased = false;
	    _automation.Controller.ClickOnSprite(currentSprite);
	    return false;
	 }
	 else
	 {
	    _mouseReleased = true;
	    _automation.Controller.ReleaseMouseButton();
	    return true;
	 }
      }

      #endregion
   }
}
