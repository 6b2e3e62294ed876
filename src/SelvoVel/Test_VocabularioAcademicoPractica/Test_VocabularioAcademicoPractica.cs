/*
 * Drives the activity automatically during a test by subclassing it and overriding each state it
 * passes through. Each method tagged [State] first asks the automation whether the activity should
 * end, and if so calls LetsGo and returns. Otherwise it records the current interaction, runs the
 * matching base activity step, then sends scripted input or runs checks for particular
 * interactions. The constructor registers this activity with the automation and builds the
 * expected "state.interaction" flow keys in SetFlow. PlayGame_State chooses a target lane per test
 * mode and records whether a correct answer is expected; WordFeedback_State checks the star
 * against that expectation, and End checks the final game level and posts the result over several
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.VocabularioAcademicoPractica;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix.Enums;
using ValneRex.Enum;
using Lanvania.Espanol.Espanol_Activity.VocabularioAcademicoPractica;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using UnityEngine;

namespace SelvoVel.Test_VocabularioAcademicoPractica
{
	/// <summary>
	/// The test modes listed here are the same ones that PlayGame_State, SetFlow and End branch on
	/// to choose lanes, expected flow keys and the expected final game level.
	/// </summary>
	[AutomationModeAttribute(ValneRex.Attributes.TestModes.allCorrectNoAttribute, Common.Language.Espanol3D)]
	[AutomationModeAttribute(ValneRex.Attributes.TestModes.specialCase3NoAttribute, false)]
	[AutomationModeAttribute(ValneRex.Attributes.TestModes.allCorrectBonusRound, Common.Language.Espanol3D)]
	[AutomationActivityTestAttribute()]
	[AutomationModeAttribute(ValneRex.Attributes.TestModes.allIncorrectNoAttribute, Common.Language.Espanol3D)]
	[AutomationModeAttribute(ValneRex.Attributes.TestModes.specialCase1NoAttribute, Common.Language.Espanol3D)]
	[AutomationModeAttribute(ValneRex.Attributes.TestModes.specialCase2NoAttribute, Common.Language.Espanol3D)]
	public class Test_VocabularioAcademicoPractica : SelvoVel.VocabularioAcademicoPractica.VocabularioAcademicoPractica
	{
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		private readonly IAutomationDetector _automationDetector;
        protected override int CurrentSpeed
        {
            get
            {
                // Outside GUI mode the override returns -10 in place of the base speed; in GUI
                // mode the base speed is kept unchanged.
                return (_automationDetector.IsGUIMode) ? base.CurrentSpeed : -10;
            }
        }

		/// <summary>
		/// Starts at -1 and is overwritten with StateManager.Interaction as each state method is
		/// entered.
		/// </summary>
		private int _currentInteraction = -1;
		private int _expectedState = States.Zero;
		/// <summary>
		/// Becomes true only after End has gone through all four posting steps at interaction Five;
		/// from then on End calls AutomationLetsGo.
		/// </summary>
		private bool _posted = false;
		/// <summary>
		/// Starts true and is set false only by the star and game-level checks; End replaces it
		/// with the value returned by VerifyFlowAtEnd.
		/// </summary>
		private bool _passed = true;

		// variables used for controlling flow of automation script
        private bool _tutorialKeyPressed = false;
        /// <summary>
        /// Set in PlayGame_State at interaction Two and read in WordFeedback_State to decide
        /// whether the last star should be full or dimmed.
        /// </summary>
        private bool _correctAnswerExpected = true;
        /// <summary>
        /// Index of the lane that holds the correct flying object, or -1 when GetCorrectItemsLane
        /// finds none.
        /// </summary>
        private int _correctItemsLane = 0;
        /// <summary>
        /// Target lane for the blob; in the wrong-answer branches it keeps its previous value when
        /// the correct lane is -1.
        /// </summary>
        private int _moveBlobToThisLane = 0;
        Dictionary<string, object> listScriptString = null;

		/// <summary>
		/// The base constructor runs before this body, and SetFlow runs last, so the TestMode and
		/// DataSet it branches on are read only after SetupAutomation has been called with this
		/// activity.
		/// </summary>
		public Test_VocabularioAcademicoPractica(ActivityDependencies dependencies, IAutomation automation, IAutomationDetector automationDetector, ITime time, IAudioSyncHighlighterFactory audioSyncFactory, IGameKeyboardComponentFactory keyboardFactory = null)
			: base(dependencies, time, audioSyncFactory, keyboardFactory)
		{
			_automation = automation;
			_logger = dependencies.Logger;
			_automationDetector = automationDetector;

			_automation.SetupAutomation(this);
			// The automation's own State is separate from StateManager.State; End steps it from
			// Zero through Three to post the result, so it must start at Zero.
			_automation.State = States.Zero;

            _automation.Controller.CreateMouseIndicator(this);
            _automation.Controller.CreateGrid(this);

            SetFlow();
		}


		/// <summary>
		/// Every state method has the same shape. The base step runs inside its own try, so an
		/// exception from the activity is logged as a product error, while an exception from the
		/// script code goes to the outer catch. Both paths mark the test failed and end it.
		/// </summary>
		[State(States.One)]
		public void Setup_State()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				// The interaction is copied before the base step runs, so the switch below acts on
				// the interaction the state was entered with, even if the base step changes
				// StateManager.Interaction.
				_currentInteraction = StateManager.Interaction;

				try
				{
					base.Setup();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:			
						// Interaction Zero reports the state and interaction to VerifyFlow; these
						// pairs match the "state.interaction" keys registered in SetFlow.
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

						// The bitwise test skips the script whenever the Visual flag is set,
						// including when it is combined with other test types.
						if (_automation.Script != null && (_automation.TestType & TestTypes.Visual) != TestTypes.Visual)
						{
							_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
							listScriptString = _automation.Script;
						}
						else
							_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");

						break;
					case Interactions.One:
						// At interaction One, assets are initialized ahead of use, but only
						// outside GUI mode (see ForceDownloadRarelyUsedIGraphics).
						ForceDownloadRarelyUsedIGraphics();
						break;
				}
            }
			catch (Exception e)
			{
				LogAutomationError(e);
			}
		}

		/// <summary>
		/// Same shape as Setup_State; the only script work is the flow check at interaction Zero.
		/// </summary>
		[State(States.Two)]
		public void Intro_State()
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
					base.Intro();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				LogAutomationError(e);
			}
		}

        /// <summary>
        /// Tutorial input is sent for interactions Two, Five, Seven and Eight; interaction Three
        /// only resets the key guard.
        /// </summary>
        [State(States.Three)]
        public void Tutorial_State()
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
                    base.Tutorial();
                }
                catch (Exception e)
                {
                    LogActivityError(e);
                }
                

                switch (_currentInteraction)
                {
                    case Interactions.Zero:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                    case Interactions.Two:
                        // On touch screens a tap takes two calls: while a click is in progress the
                        // button is released, otherwise lane 0's center is clicked. With a
                        // keyboard, _tutorialKeyPressed makes the up arrow fire only once however
                        // many times this interaction repeats.
                        if (Application.IsTouchScreen)
                        {
                            if (_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            else
                                _automation.Controller.ClickOnPoint(test_laneRects[0].Center, null, 0);
                        }
                        else
                        {
                            if (!_tutorialKeyPressed)
                            {
                                _automation.AutomationInfo("     @@@@@@@@@@  Pressing Up Arrow to move Blob Up!");
                                FakeKeyboardUp();
                                _tutorialKeyPressed = true;
                            }
                        }
                        break;
                    case Interactions.Three:
                        // Clearing the guard here lets the down-arrow press at interaction Five go
                        // through.
                        _tutorialKeyPressed = false;
                        break;
                    case Interactions.Five:
                        // Mirrors interaction Two, using lane 1 and the down arrow.
                        if (Application.IsTouchScreen)
                        {
                            if (_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            else
                                _automation.Controller.ClickOnPoint(test_laneRects[1].Center, null, 0);
                        }
                        else
                        {
                            if (!_tutorialKeyPressed)
                            {
                                _automation.AutomationInfo("     @@@@@@@@@@  Pressing Down Arrow to move Blob Down!");
                                FakeKeyboardDown();
                                _tutorialKeyPressed = true;
                            }
                        }
                        break;
                    case Interactions.Seven:
                        // Holding and releasing the right arrow happens only with a keyboard;
                        // touch screens send nothing at interactions Seven and Eight.
                        if (!Application.IsTouchScreen)
                        {
                            _automation.AutomationInfo("     @@@@@@@@@@  Pressing Right Arrow and holding down!");
                            FakeKeyboardRightPress();
                        }
                        break;
                    case Interactions.Eight:
                        if (!Application.IsTouchScreen)
                        {
                            _automation.AutomationInfo("     @@@@@@@@@@  Releasing Right Arrow!");
                            FakeKeyboardRightRelease();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                LogAutomationError(e);
            }
        }

        /// <summary>
        /// Same shape as Setup_State; DataSet values above 1 expect this state in place of the
        /// tutorial.
        /// </summary>
        [State(States.Four)]
        public void Reminder_State()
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
                    base.Reminder();
                }
                catch (Exception e)
                {
                    LogActivityError(e);
                }
                

                switch (_currentInteraction)
                {
                    case Interactions.Zero:
                        _automation.VerifyFlow(StateManager.State, _currentInteraction);
                        break;
                }
            }
            catch (Exception e)
            {
                LogAutomationError(e);
            }
        }

		/// <summary>
		/// Interaction Two can run many times while items fly in. Each time, it recomputes the
		/// correct lane, picks a target by test mode, and moves the blob at most one step.
		/// </summary>
		[State(States.Five)]
		public void PlayGame_State()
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
					base.PlayGame();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;

                    case Interactions.Two:

                        _correctItemsLane = GetCorrectItemsLane();

                        // All-correct mode always aims at the correct lane, including -1 when none
                        // was found, which blocks any move below.
                        if (_automation.TestMode == TestModes.allCorrectNoAttribute)
                        {
                            _moveBlobToThisLane = _correctItemsLane;
                            _correctAnswerExpected = true;
                        }
                        else if (_automation.TestMode == TestModes.specialCase1NoAttribute) // special case 1
                        {
                            // Special case 1 answers wrong only for the first item: the first in
                            // the set when there are no review words, or the first review word
                            // when review words exist. All later items are answered correctly.
                            if ((test_currInSet == 0 && test_reviewWords.Count == 0) || 
                                (test_reviewWords.Count != 0 && test_currReviewWord == 0))
                            {
                                _correctAnswerExpected = false;
                                if (_correctItemsLane != -1)
                                {
                                    // A wrong lane is the next lane down, wrapping at 2: correct
                                    // lane 0 gives 1, 1 gives 2, and 2 gives 0.
                                    if (_correctItemsLane < 2)
                                        _moveBlobToThisLane = _correctItemsLane + 1;
                                    else
                                        _moveBlobToThisLane = 0;
                                }
                            }
                            else
                            {
                                _moveBlobToThisLane = _correctItemsLane;
                                _correctAnswerExpected = true;
                            }
                        }
                        else if (_automation.TestMode == TestModes.specialCase2NoAttribute) // special case 2
                        {
                            // Special case 2 answers every item of the first set wrong while there
                            // are no review words, and every other item correctly.
                            if ((test_currSet == 0 && test_reviewWords.Count == 0))
                            {
                                _correctAnswerExpected = false;
                                if (_correctItemsLane != -1)
                                {
                                    if (_correctItemsLane < 2)
                                        _moveBlobToThisLane = _correctItemsLane + 1;
                                    else
                                        _moveBlobToThisLane = 0;
                                }
                            }
                            else
                            {
                                _moveBlobToThisLane = _correctItemsLane;
                                _correctAnswerExpected = true;
                            }
                            
                        }
                        else if (_automation.TestMode == TestModes.allCorrectBonusRound)
                        {
                            // The bonus-round mode inverts special case 1: only the first item is
                            // answered correctly, and every later one is answered wrong using the
                            // same wrap-around rule.
                            if ((test_currInSet == 0 && test_reviewWords.Count == 0) ||
                                (test_reviewWords.Count != 0 && test_currReviewWord == 0))
                            {
                                _moveBlobToThisLane = _correctItemsLane;
                                _correctAnswerExpected = true;
                            }
                            else
                            {
                                _correctAnswerExpected = false;
                                if (_correctItemsLane != -1)
                                {
                                    if (_correctItemsLane < 2)
                                        _moveBlobToThisLane = _correctItemsLane + 1;
                                    else
                                        _moveBlobToThisLane = 0;
                                }
                            }
                        }
                        else
                        {
                            // All other modes, including allIncorrect and specialCase3, always
                            // pick the wrapped wrong lane.
                            _correctAnswerExpected = false;
                            if (_correctItemsLane != -1)
                            {
                                if (_correctItemsLane < 2)
                                    _moveBlobToThisLane = _correctItemsLane + 1;
                                else
                                    _moveBlobToThisLane = 0;
                            }
                        }

                        // A move happens only when the blob is not yet in the target and the
                        // target is not -1. On touch screens the target lane's center is clicked
                        // directly, using the same two-call click and release. With a keyboard
                        // each call moves one lane, and down raises the lane index: going from
                        // lane 0 to lane 2 takes two down presses over two calls.
                        if (test_currLane != _moveBlobToThisLane && _moveBlobToThisLane != -1)
                        {
                            if (Application.IsTouchScreen)
                            {
                                if (_automation.Controller.IsProcessingClick)
                                    _automation.Controller.ReleaseMouseButton(0, true);
                                else
                                    _automation.Controller.ClickOnPoint(test_laneRects[_moveBlobToThisLane].Center, null, 0);
                            }
                            else
                            {
                                if (test_currLane < _moveBlobToThisLane)
                                {
                                    _automation.AutomationInfo(string.Format("     @@@@@@@@@@  Moving Blob Down from lane ({0}) to lane - ({1})!", test_currLane, _moveBlobToThisLane));
                                    FakeKeyboardDown();
                                }
                                else
                                {
                                    _automation.AutomationInfo(string.Format("     @@@@@@@@@@  Moving Blob Up from lane ({0}) to lane - ({1})!", test_currLane, _moveBlobToThisLane));
                                    FakeKeyboardUp();
                                }
                            }
                        }
                        else
                        {
                            // Once the blob is in the target lane, the right arrow is pressed, but
                            // only in GUI mode.
                            if (_moveBlobToThisLane != -1)
                            {
                                if (_automationDetector.IsGUIMode)
                                    FakeKeyboardRightPress();
                            }
                        }
                        break;

				}
			}
			catch (Exception e)
			{
				LogAutomationError(e);
			}
		}

		/// <summary>
		/// The base step here is AttemptFinished; the star check relies on _correctAnswerExpected
		/// as PlayGame_State last set it.
		/// </summary>
		[State(States.Six)]
		public void WordFeedback_State()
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
					base.AttemptFinished();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:
						// The star at test_currStar - 1 is the one just marked. A correct
						// expectation fails on opacity 0.4, and an incorrect one fails on 1. The
						// comparisons use exact equality, so any other opacity passes both checks.
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // verify stars
                        if (_correctAnswerExpected && test_starMarks[test_currStar - 1].Opacity == 0.4)
                        {
                            _logger.Error(string.Format("AUTOMATION ERROR - Correct Answer expected, but last Star Opacity was ({0}), and should be (1d).  TestMode = ({1})", test_starMarks[test_currStar - 1].Opacity, _automation.TestMode.ToString())); 
                            _passed = false;
                        }
                        if (!_correctAnswerExpected && test_starMarks[test_currStar - 1].Opacity == 1d)
                        {
                            _logger.Error(string.Format("AUTOMATION ERROR - Incorrect Answer expected, but last Star Opacity was ({0}), and should be (0.4d).  TestMode = ({1})", test_starMarks[test_currStar - 1].Opacity, _automation.TestMode.ToString())); 
                            _passed = false;
                        }
						break;
				}
			}
			catch (Exception e)
			{
				LogAutomationError(e);
			}
		}

		/// <summary>
		/// Runs WordSetFinished; only the flow check is scripted.
		/// </summary>
		[State(States.Seven)]
		public void HearAndSeeSent_State()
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
					base.WordSetFinished();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				LogAutomationError(e);
			}
		}

		/// <summary>
		/// Runs ReviewStart; SetFlow expects this state only in the review-ending modes and the
		/// bonus-round mode.
		/// </summary>
		[State(8)]
		public void FindQuestionMark_State()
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
					base.ReviewStart();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				LogAutomationError(e);
			}
		}

		/// <summary>
		/// Runs ReviewWord; expected in the same modes as FindQuestionMark_State.
		/// </summary>
		[State(9)]
		public void SetupToRecordWord_State()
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
					base.ReviewWord();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				LogAutomationError(e);
			}
		}

		/// <summary>
		/// Runs ReviewWordFinished; SetFlow expects this state in every mode.
		/// </summary>
		[State(10)]
		public void RecordWord_State()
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
					base.ReviewWordFinished();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				LogAutomationError(e);
			}
		}

		/// <summary>
		/// Runs StartBonusRound; SetFlow expects this state only for allCorrect and specialCase1.
		/// </summary>
		[State(11)]
		public void ThinkAboutQuestion_State()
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
					base.StartBonusRound();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
				}
			}
			catch (Exception e)
			{
				LogAutomationError(e);
			}
		}

		/// <summary>
		/// Interaction Zero checks the final game level, and interaction Five posts the result one
		/// step per call.
		/// </summary>
		[State(12)]
		public void End()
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
					base.Outro();
				}
				catch (Exception e)
				{
					LogActivityError(e);
				}
				

				switch (_currentInteraction)
				{
					case Interactions.Zero:
						_automation.VerifyFlow(StateManager.State, _currentInteraction);

                        // verify Game Level State
                        if (test_currLevel == GameLevel.Normal)
                        {
                            _logger.Error(string.Format("AUTOMATION ERROR - Current Game Mode is: ({0}), and should never be (Normal).", test_currLevel.ToString()));
                            _passed = false;
                        }
                        // These two modes must finish in Bonus, which matches SetFlow registering
                        // state Eleven for them.
                        if ((_automation.TestMode == TestModes.allCorrectNoAttribute || _automation.TestMode == TestModes.specialCase1NoAttribute) && test_currLevel != GameLevel.Bonus)
                        {
                            _logger.Error(string.Format("AUTOMATION ERROR - Current Game Mode is: ({0}), and should be (Bonus), for AllCorrect and SpecialCase1 TestModes.", test_currLevel.ToString()));
                            _passed = false;
                        }
                        // These three modes must finish in Review, which matches SetFlow
                        // registering states Eight and Nine. allCorrectBonusRound is checked only
                        // against Normal.
                        if ((_automation.TestMode == TestModes.allIncorrectNoAttribute || _automation.TestMode == TestModes.specialCase2NoAttribute || _automation.TestMode == TestModes.specialCase3NoAttribute) && test_currLevel != GameLevel.Review)
                        {
                            _logger.Error(string.Format("AUTOMATION ERROR - Current Game Mode is: ({0}), and should be (Review), for AllIncorrect, SpecialCase2 and SpecialCase3 TestModes.", test_currLevel.ToString()));
                            _passed = false;
                        }
						break;
					case Interactions.Five:
						// Each call at interaction Five advances _automation.State by one step:
						// Zero verifies the flow, One logs the result, Two posts it, and Three
						// sets _posted. The fifth and later calls hand control back through
						// AutomationLetsGo.
						if (!_posted)
						{
							switch (_automation.State)
							{
								case States.Zero:

									// VerifyFlowAtEnd receives the result gathered so far, and its
									// return value replaces _passed.
									_passed = _automation.VerifyFlowAtEnd(_passed);

									_automation.State = States.One;
									break;

								case States.One:
									_logger.Info("Final result: " + _passed + ", TestMode: " + _automation.TestMode.ToString() + ", Dataset: " + DataSet);
									_automation.State = States.Two;
									break;

								case States.Two:

									_automation.PostFinalResult(_passed);
									_automation.State = States.Three;
									break;

								case States.Three:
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
				LogAutomationError(e);
			}
		}

        /// <summary>
        /// Scans enabled flying objects in order and returns the index of the first lane rectangle
        /// that contains the first correct object found in any lane. Correct objects outside every
        /// lane are skipped, and -1 means none was found. Count() and ElementAt(n) are LINQ calls
        /// on the sequence, evaluated on every loop pass.
        /// </summary>
        private int GetCorrectItemsLane()
        {
            int correctLane = -1;
            for (int n = 0; n < test_flyingObjectManager.EnabledFlyingObjects.Count(); n++)
            {
                if (test_flyingObjectManager.EnabledFlyingObjects.ElementAt(n).Correct)
                {
                    for (int i = 0; i < test_laneRects.Length; i++)
                    {
                        if (test_laneRects[i].Contains(test_flyingObjectManager.EnabledFlyingObjects.ElementAt(n).Location))
                            return i;
                    }
                }
            }
            return correctLane;
        }


		#region Helper Methods
		/// <summary>
		/// Each key has the form "state.interaction", and every key is added with the value false.
		/// States Three and Four depend on DataSet: 1 expects the tutorial, and values above 1
		/// expect the reminder. A DataSet of 0 or less registers neither.
		/// </summary>
		private void SetFlow()
		{
			_automation.Flow.Add(String.Format("{0}.{1}", States.One, Interactions.Zero), false); // Setup() Interaction 0
			_automation.Flow.Add(String.Format("{0}.{1}", States.Two, Interactions.Zero), false); // Intro() Interaction 0
            if (DataSet == 1)
                _automation.Flow.Add(String.Format("{0}.{1}", States.Three, Interactions.Zero), false); // Tutorial() Interaction 0
            if (DataSet > 1)
                _automation.Flow.Add(String.Format("{0}.{1}", States.Four, Interactions.Zero), false); // Remind() Interaction 0
			_automation.Flow.Add(String.Format("{0}.{1}", States.Five, Interactions.Zero), false); // PlayGame()
			_automation.Flow.Add(String.Format("{0}.{1}", States.Six, Interactions.Zero), false); // Attempt Finished, States Feedback
			_automation.Flow.Add(String.Format("{0}.{1}", States.Seven, Interactions.Zero), false); // WordSetFinished()
			_automation.Flow.Add(String.Format("{0}.{1}", States.Ten, Interactions.Zero), false); // RecordWord()
			_automation.Flow.Add(String.Format("{0}.{1}", States.Twelve, Interactions.Zero), false); // Outro()

			// The mode groups choose the ending path: allCorrect and specialCase1 expect the
			// bonus-round state, while the other four modes expect the review states. This matches
			// the level checks in End.
			if (_automation.TestMode == ValneRex.Attributes.TestModes.allCorrectNoAttribute || 
                _automation.TestMode == ValneRex.Attributes.TestModes.specialCase1NoAttribute)
			{
				_automation.Flow.Add(String.Format("{0}.{1}", States.Eleven, Interactions.Zero), false); // StartBonusRound()
			}

			if (_automation.TestMode == ValneRex.Attributes.TestModes.allIncorrectNoAttribute || 
                _automation.TestMode == ValneRex.Attributes.TestModes.specialCase2NoAttribute ||
                _automation.TestMode == ValneRex.Attributes.TestModes.specialCase3NoAttribute ||
                _automation.TestMode == ValneRex.Attributes.TestModes.allCorrectBonusRound)
			{
                _automation.Flow.Add(String.Format("{0}.{1}", States.Eight, Interactions.Zero), false); // FindQuestionMark()
                _automation.Flow.Add(String.Format("{0}.{1}", States.Nine, Interactions.Zero), false); // SetupToRecordWord()
			}
		}

		/// <summary>
		/// Initializes these graphics, audio clips and animations only outside GUI mode; in GUI
		/// mode nothing is done here.
		/// </summary>
		private void ForceDownloadRarelyUsedIGraphics()
		{
            if (!_automationDetector.IsGUIMode)
            {
                InitializeGraphic("tabletTap");
                InitializeAudio("instruct6");
				InitializeAudio("instruct13");

                InitializeAnimation("blobPatterned_1_blink");
                InitializeAnimation("blobPatterned_2_blink");
                InitializeAnimation("blobPatterned_3_blink");
                InitializeAnimation("blobPatterned_4_blink");
                InitializeAnimation("blobPatterned_5_blink");

                InitializeAnimation("blobPatterned_1_correct");
                InitializeAnimation("blobPatterned_2_correct");
                InitializeAnimation("blobPatterned_3_correct");
                InitializeAnimation("blobPatterned_4_correct");
                InitializeAnimation("blobPatterned_5_correct");

                InitializeAnimation("blobPatterned_1_hop");
                InitializeAnimation("blobPatterned_2_hop");
                InitializeAnimation("blobPatterned_3_hop");
                InitializeAnimation("blobPatterned_4_hop");
                InitializeAnimation("blobPatterned_5_hop");

                InitializeAnimation("blobPatterned_1_incorrect");
                InitializeAnimation("blobPatterned_2_incorrect");
                InitializeAnimation("blobPatterned_3_incorrect");
                InitializeAnimation("blobPatterned_4_incorrect");
                InitializeAnimation("blobPatterned_5_incorrect");

                InitializeAnimation("blobPatterned_1_review");
                InitializeAnimation("blobPatterned_2_review");
                InitializeAnimation("blobPatterned_3_review");
                InitializeAnimation("blobPatterned_4_review");
                InitializeAnimation("blobPatterned_5_review");

                InitializeAnimation("blob_5_blink");
                InitializeAnimation("blob_3_blink");
                InitializeAnimation("blob_4_blink");
                InitializeAnimation("blob_2_blink");

                InitializeAnimation("blob_5_hop");
                InitializeAnimation("blob_4_hop");
                InitializeAnimation("blob_3_hop");
                InitializeAnimation("blob_2_hop");

                InitializeAnimation("blob_5_review");
                InitializeAnimation("blob_3_review");
                InitializeAnimation("blob_4_review");
                InitializeAnimation("blob_2_review");

                InitializeAnimation("blob_5_correct");
                InitializeAnimation("blob_3_correct");
                InitializeAnimation("blob_4_correct");
                InitializeAnimation("blob_2_correct");

                InitializeAnimation("blob_5_incorrect");
                InitializeAnimation("blob_3_incorrect");
                InitializeAnimation("blob_4_incorrect");
                InitializeAnimation("blob_2_incorrect");

                InitializeGraphic("starBg_1");
                InitializeGraphic("starBg_2");
                InitializeGraphic("starBg_3");
            }
        }
		
		/// <summary>
		/// Used for exceptions thrown by base activity steps. It logs the state, interaction,
		/// message and stack trace, then marks the test failed and ends it.
		/// </summary>
		private void LogActivityError(Exception e)
		{
			_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
				StateManager.State, StateManager.Interaction, e.Message));
            _logger.Error(e.StackTrace);
			_automation.Passed = false;
			_automation.EndTest = true;
		}

		/// <summary>
		/// Used for exceptions in the script's own code. It marks the test failed and ends it, the
		/// same way as LogActivityError.
		/// </summary>
		private void LogAutomationError(Exception e)
		{
			// The placeholders are out of order on purpose so that the automation state ({3}) is
			// printed before the message ({2}), even though it is passed last.
			_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
				StateManager.State, StateManager.Interaction, e.Message, _automation.State));
            _logger.Error(e.StackTrace);
			_automation.Passed = false;
			_automation.EndTest = true;
		}
		#endregion
	}
}
