/*
 * Drives the GalacticGoal activity automatically as a test, layered over the base activity's state
 * methods. The constructor registers the "state.interaction" flow entries the run is expected to
 * hit; which entries are added depends on the test mode, the touchscreen setting and
 * IsFirstTimeEver. Each state override runs the base state, logs any exception from it, and
 * verifies flow at interaction 0. At chosen interactions it hands control to ProcessPage.
 * ProcessPage is a step machine keyed on _automation.State: each call performs at most one step,
 * sending keys or clicks, and uses the shared _started timestamp and the current activity state to
 * decide when to move on.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using SelvoVel.GalacticGoal;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Enum.Automation;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex;

#endregion Using Directives

namespace
SelvoVel.Test_GalacticGoal
{

//Automation modes are "All" unless noted otherwise
	[AutomationMode(TestModes.Sanity, false)]
	[AutomationMode(TestModes.Smoke)]
	[AutomationMode(TestModes.DesktopMonkey)]
	[AutomationMode(TestModes.TabletMonkey, false)]
    [AutomationActivityTest]
	public class Test_GalacticGoal : GalacticGoal.GalacticGoal
	{
	    // ***********************************************************************
        // class properties
        //
        bool _letsGo
        {
           // Reads and writes pass straight through to the automation object's EndTest flag, so
           // this property keeps no value of its own.
           get
           {
                return _automation.EndTest;
           }
           set
           {
                _automation.EndTest = value;
           }
        }

        // ***********************************************************************
        // class variables
        //
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        /// <summary>
        /// Time of the last scripted action. Most ProcessPage steps return early until enough
        /// milliseconds have passed since this time, so every step that sends input resets it. It
        /// starts from DateTime.Now rather than _dateTime.
        /// </summary>
        private DateTime _started = DateTime.Now;
        /// <summary>
        /// Copy of StateManager.Interaction, taken before the base state runs, so each handler's
        /// switch sees the interaction it was entered with. It stays -1 until the first handler
        /// runs.
        /// </summary>
        private int _currentInteraction = -1;
        private readonly IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Starts true. Step 100 passes it to VerifyFlowAtEnd and keeps the result, and step 102
        /// posts that result.
        /// </summary>
        private bool _passed = true;
        /// <summary>
        /// Filled from CorrectWord in step 10. Step 14 types it one character per call, using
        /// _letterIndex as the cursor.
        /// </summary>
        private string _correctWord;
        private int _letterIndex;
        /// <summary>
        /// Last goal clicked while defending in tablet game mode. A goal is clicked again only
        /// after the ball's vertical band selects a different goal.
        /// </summary>
        private IGraphic _previousClick;
        /// <summary>
        /// Desktop row that step 21 steers toward; _targetWord is the tablet equivalent. Steps 20,
        /// 22 and 23 set them in turn to distractor 1, distractor 2 and the correct goal.
        /// </summary>
        private int _targetPosistion;
        private IGraphic _targetWord;
        /// <summary>
        /// Stays true only in the monkey modes. When false, step 14 sends the word's first
        /// character for every position instead of spelling the word.
        /// </summary>
        private bool _spellCorrect = true;
        private readonly bool _isTouchScreen;
        /// <summary>
        /// Three slots indexed by row 0..2 as returned by SetPosistion. Step 10 fills them and then
        /// counts slots until one lines up with the player. When no slot matches, _playerPosistion
        /// ends at 3, and steps 12 and 20 treat that as "not found".
        /// </summary>
        private readonly List<IGraphic> _gamePosistions = new List<IGraphic> { null, null, null };
        /// <summary>
        /// The row defaults 0, 1 and 2 here are replaced in step 10 before any of them is used for
        /// steering.
        /// </summary>
        private int _correctPosistion = 0;
        private int _distractor1Posistion = 1;
        private int _distractor2Posistion = 2;
        private int _playerPosistion = 0;

		/// <summary>
		/// Returns the value fixed in the constructor, so the forced touchscreen choice for
		/// TabletMonkey and Sanity holds for the whole run.
		/// </summary>
		public override bool IsTouchScreen { get { return _isTouchScreen; }}

		// ***********************************************************************
        // class constructor
        //
        public Test_GalacticGoal(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime,
                                 IProgressDotsFactory progressDotsFactory, IAutomationDetector automationDetector)
			: base(dependencies, progressDotsFactory)
		{

            _automation = auto;
            _logger		= dependencies.Logger;


            // The automation is set up against this activity before State is set to 0, so the
            // first ProcessPage call starts at step 0.
            _automation.SetupAutomation(this);
            _automation.State = 0;
            // TabletMonkey and Sanity always take the touch path. Every other mode keeps whatever
            // the base activity reports.
            if (_automation.TestMode == TestModes.TabletMonkey || _automation.TestMode == TestModes.Sanity)
            {
                _isTouchScreen = true;
            }
            else
            {
                _isTouchScreen = base.IsTouchScreen;
            }



            _dateTime                 = dateTime;
            _automationDetector       = automationDetector;


            // Keys take the form "state.interaction". For example, Format("{0}.0", 1) gives "1.0",
            // interaction 0 of state 1. Every entry here is added with false except "16.0".
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 7), false);
            _automation.Flow.Add(string.Format("{0}.0", 8), false);
            _automation.Flow.Add(string.Format("{0}.0", 9), false);
            _automation.Flow.Add(string.Format("{0}.0", 10), false);
            _automation.Flow.Add(string.Format("{0}.0", 16), true);


            // Modes other than the two monkey modes expect states 5, 6, 12 and 14 (the
            // IncorrectWord, ForceCorrect, IncorrectSpelling and SecondIncorrectWord handlers).
            // They pair this with _spellCorrect = false. The monkey modes instead expect states 3,
            // 4 and 11.
            if (_automation.TestMode != TestModes.DesktopMonkey && _automation.TestMode != TestModes.TabletMonkey )
            {
                _automation.Flow.Add(string.Format("{0}.0", 5), false);
                _automation.Flow.Add(string.Format("{0}.10", 5), false);

                _automation.Flow.Add(string.Format("{0}.0", 6), false);
                _automation.Flow.Add(string.Format("{0}.0", 12), false);
                _automation.Flow.Add(string.Format("{0}.0", 14), false);
                _automation.Flow.Add(string.Format("{0}.5", 14), false);
                _spellCorrect = false;
            }
            else
            {
                _automation.Flow.Add(string.Format("{0}.0", 3), false);
                _automation.Flow.Add(string.Format("{0}.0", 4), false);
                _automation.Flow.Add(string.Format("{0}.0", 11), false);
            }
            // The desktop tutorial, state 13, is expected only on a first run without touchscreen.
            // Interactions 5, 8 and 11 listed here are the ones its handler routes to ProcessPage.
            if ((this.IsFirstTimeEver && IsTouchScreen == false) )
            {
                _automation.Flow.Add(string.Format("{0}.0", 13), false);
                _automation.Flow.Add(string.Format("{0}.5", 13), false);
                _automation.Flow.Add(string.Format("{0}.8", 13), false);
                _automation.Flow.Add(string.Format("{0}.11", 13), false);

            }
            // The tablet tutorial, state 15, is expected only on a first touchscreen run. Its
            // handler calls ProcessPage at interactions 4 and 7.
            if ((this.IsFirstTimeEver && IsTouchScreen))
            {
                _automation.Flow.Add(string.Format("{0}.0", 15), false);
                _automation.Flow.Add(string.Format("{0}.4", 15), false);
                _automation.Flow.Add(string.Format("{0}.7", 15), false);
            }


            // These are the interactions at which the Sentence, Spelling, CheckSpelling, Game and
            // Finale handlers call ProcessPage.
            _automation.Flow.Add(string.Format("{0}.6", 2), false);
            _automation.Flow.Add(string.Format("{0}.5", 7), false);
            _automation.Flow.Add(string.Format("{0}.4", 8), false);
            _automation.Flow.Add(string.Format("{0}.7", 9), false);
            _automation.Flow.Add(string.Format("{0}.7", 10), false);
            _logger.Info(string.Format("TestMode: {0}", _automation.TestMode));

        }

        // ***********************************************************************
        // Activity overridden state methods
        #region Activity overridden state methods
		[State(1)]
		public new void Introduction_State()
		{

			// CheckToEndActivity is checked first; when it is true the state body is skipped and
			// LetsGo runs instead. The inner try keeps a failing base state from stopping the
			// automation step, and logs it as an activity error. The outer try logs failures of
			// the automation code itself as automation errors.
			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.Introduction_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}

                    if(_currentInteraction == 0)
                    {
                        _automation.VerifyFlow(this.StateManager.State, _currentInteraction);
                        // Preloading happens only outside GUI mode and only for DataSet 1, once,
                        // at interaction 0.
                        if(!_automationDetector.IsGUIMode && this.DataSet == 1)
                        {
                            this.InitializeAudio("crowdSigh", AudioType.Name); // preload great crowd noise on intro, do this to avoid error in automation
                            this.InitializeAudio("GG_17_mel");//preload
                            this.InitializeGraphic("youTie", null, false);
                            this.InitializeGraphic("youLose", null, false);
                            this.InitializeAudio("GG_11_mel");//preload
                            this.InitializeGraphic("youWin", null, false);
                            this.InitializeAudio("GG_10_mel");//preload
                        }
                    }

				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		/// <summary>
		/// Interaction 6 hands over to ProcessPage. Steps 6, 9 and 16 there check for state 2 to
		/// start or restart aiming at the goals.
		/// </summary>
		[State(2)]
		public new void Sentence_State()
		{

			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.Sentence_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}


					switch(_currentInteraction)
					{

						case 0: // INTERACTION 0
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;

						case 6: // INTERACTION 6
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;
					}
				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		/// <summary>
		/// No script step runs here. EmptyAutomationState is given the base method together with
		/// the current state and interaction.
		/// </summary>
		[State(3)]
		public new void AddTime_State()
		{
            _automation.EmptyAutomationState(base.AddTime_State, this.StateManager.State, this.StateManager.Interaction);
		}
		[State(4)]
		public void CorrectWord_State()
		{
            _automation.EmptyAutomationState(base.CorrectWord_State, this.StateManager.State, this.StateManager.Interaction);
		}
		/// <summary>
		/// Interaction 10 reaches ProcessPage. When step 22 sees state 5, it retargets the second
		/// distractor and goes back to step 21.
		/// </summary>
		[State(5)]
		public new void IncorrectWord_State()
		{

			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.IncorrectWord_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}

					switch(_currentInteraction)
					{

						case 0: // INTERACTION 0
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;

						case 10: // INTERACTION 10
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;
					}
				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		[State(6)]
		public new void ForceCorrect_State()
		{
            _automation.EmptyAutomationState(base.ForceCorrect_State, this.StateManager.State, this.StateManager.Interaction);
		}
		/// <summary>
		/// Interaction 5 reaches ProcessPage. Steps 13, 21 and 22 wait for state 7 before starting
		/// to type letters.
		/// </summary>
		[State(7)]
		public new void Spelling_State()
		{

			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.Spelling_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}


					switch(_currentInteraction)
					{

						case 0: // INTERACTION 0
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;

						case 5: // INTERACTION 5
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;
					}
				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		/// <summary>
		/// Interaction 4 reaches ProcessPage. In step 22, state 8 sends the script back to step 14.
		/// </summary>
		[State(8)]
		public new void CheckSpelling_State()
		{

			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.CheckSpelling_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}

					switch(_currentInteraction)
					{

						case 0: // INTERACTION 0
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;

						case 4: // INTERACTION 4
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;
					}

				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		/// <summary>
		/// Like the other handlers, except interactions 4 to 6 jump the script straight to game
		/// play.
		/// </summary>
		[State(9)]
		public new void Game_State()
		{

			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.Game_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}

					switch(_currentInteraction)
					{

						case 0: // INTERACTION 0
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;

						case 4:
						case 5:
						case 6: // INTERACTIONS 4-6

						    // A value of -1 means a click is still waiting for step -1 to release
						    // it, so the jump is skipped and that release is not lost.
						    if (_automation.State == -1)
                            {
                                break;
                            }
                            // Step 50 starts the play loop, and UnwireTimeOutEvent is called on
                            // this activity as the script moves to that loop.
                            _automation.State = 50;
						    _automation.UnwireTimeOutEvent(this);
						    break;

						case 7: // INTERACTION 7
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;
					}
				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		[State(10)]
		public new void Finale_State()
		{

			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.Finale_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}


					switch(_currentInteraction)
					{

						case 0: // INTERACTION 0
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;

						case 6: // INTERACTION 6
							// Jumping to step 100 means the ProcessPage call at interaction 7
							// starts the result steps 100 to 103.
							_automation.State = 100;
							break;

						case 7: // INTERACTION 7
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;
					}
				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		[State(11)]
		public void CorrectSpelling_State()
		{
            _automation.EmptyAutomationState(base.CorrectSpelling_State, this.StateManager.State, this.StateManager.Interaction);
		}
		[State(12)]
		public void IncorrectSpelling_State()
		{
		    _automation.EmptyAutomationState(base.IncorrectSpelling_State, this.StateManager.State, this.StateManager.Interaction);
		}
		/// <summary>
		/// Interactions 7 and 10 set the step directly, which scripts the tutorial keys. Step 0
		/// leads to 1 (UpArrow) and then 2, which does nothing. Interaction 7 sets 3, so
		/// interaction 8 sends DownArrow and moves to 4. Interaction 10 sets 5, so interaction 11
		/// sends Space and moves to 6.
		/// </summary>
		[State(13)]
		public new void TutorialDesktop_State()
		{

			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.TutorialDesktop_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}


					switch(_currentInteraction)
					{

						case 0: // INTERACTION 0
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;

						case 5: // INTERACTION 5
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;
						case 7: // INTERACTION 7
							_automation.State = 3;
							break;
						case 8: // INTERACTION 8
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;
						case 10: // INTERACTION 10
							_automation.State = 5;
							break;
						case 11: // INTERACTION 11
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;

                        // Interactions 6 and 9 are listed but deliberately take no action.
                        case 6:
                            break; // INTERACTION 6
						case 9: // INTERACTION 9
							break;

					}
				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		/// <summary>
		/// Interaction 5 reaches ProcessPage. When step 22 sees state 14, it restarts the timer and
		/// moves on to step 23, which aims at the correct goal.
		/// </summary>
		[State(14)]
		public new void SecondIncorrectWord_State()
		{

			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.SecondIncorrectWord_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}

					switch(_currentInteraction)
					{

						case 0: // INTERACTION 0
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;

						case 5: // INTERACTION 5
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;
					}
				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		/// <summary>
		/// Interactions 4 and 7 both reach ProcessPage. Step 16 sends the script to step 30 when it
		/// sees state 15, and steps 31 and 33 check for state 15.
		/// </summary>
		[State(15)]
		public new void TutorialTablet_State()
		{

			if(_automation.CheckToEndActivity())
				LetsGo();
			else
			{

				try
				{
					_currentInteraction = this.StateManager.Interaction;

					try
					{
						base.TutorialTablet_State();
					}
					catch (Exception e)
					{
						_automation.LogActivityError(e, this.StateManager.State, this.StateManager.Interaction);
					}

					switch(_currentInteraction)
					{

						case 0: // INTERACTION 0
							_automation.VerifyFlow(this.StateManager.State, _currentInteraction);
							break;

						case 4: // INTERACTION 4
							ProcessPage(this.StateManager.State, _currentInteraction);
							break;

                        case 7: // INTERACTION 7
                            ProcessPage(this.StateManager.State, _currentInteraction);
                            break;
					}
				}
				catch (Exception e)
				{
					_automation.LogAutomationError(e, this.StateManager.State, this.StateManager.Interaction);
				}
			}
		}
		[State(16)]
		public void GameScoredGoal_State()
		{
            _automation.EmptyAutomationState(base.GameScoredGoal_State, this.StateManager.State, this.StateManager.Interaction);
		}
		#endregion Activity overridden state methods

		/// <summary>
		/// Each call verifies flow for the given state and interaction, then performs at most one
		/// step chosen by _automation.State. Steps that click a sprite set the step to -1. The next
		/// call then releases mouse button 0, calls PreviousState and adds one to the resulting
		/// value.
		/// </summary>
		private void ProcessPage(int state, int interaction)
		{
		    _automation.VerifyFlow(state, interaction);

            // Scratch values shared by the random-throw and ball-tracking steps 30, 32 and 51.
            int i;
            IGraphic g;
            double y;
            double itemY;

			switch (_automation.State)
		    {
                case -1:
                    _automation.Controller.ReleaseMouseButton(0);
                    _automation.PreviousState();
                    _automation.State += 1;
		            break;
                case 0:  // Tutorial/Introduction
                    // The first wait is one second from construction. After it, touchscreen runs
                    // go to step 10, repeat runs go to step 9, and first desktop runs go to step 1
                    // for the tutorial keys.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        return;

                    _automation.State += 1; //Go to Next Interaction

                    _started = _dateTime.Now;
                    if (IsTouchScreen)
                    {
                        _automation.State = 10;
                    } else if (!IsFirstTimeEver)
                        _automation.State = 9;
                    break;

                case 1:  // Desktop Tutorial Interaction 1
                    _logger.Info("Desktop Tutorial: UP");
                    _automation.Controller.SendKey(QuaviTix.KeyCode.UpArrow, KeyboardEvent.Changed);
                    _automation.State += 1;
                    break;
                case 3:  // Desktop Tutorial Interaction 3
                    _logger.Info("Desktop Tutorial: DOWN");
                    _automation.Controller.SendKey(QuaviTix.KeyCode.DownArrow, KeyboardEvent.Changed);
                    _automation.State += 1;
                    break;
                case 5:  // Desktop Tutorial Interaction 5
                    _logger.Info("Desktop Tutorial: THROW");
                    _automation.Controller.SendKey(QuaviTix.KeyCode.Space, KeyboardEvent.Changed);
                    _automation.State += 1;
                    break;
                // Waits in step 6 until the sentence state (2) arrives, then goes to goal
                // detection.
                case 6: // Desktop Tutorial Interaction 6
                    if(state == 2)
                        _automation.State = 10;
                    break;

                case 9:  // Introduction Interaction 1
                    // Returns only when both the state differs from 2 and the interaction differs
                    // from 6. So state 9 at interaction 7 waits, while state 2 at any interaction
                    // goes ahead.
                    if (state != 2 && interaction != 6)
                        return;

                    _automation.Controller.SendKey(QuaviTix.KeyCode.UpArrow, KeyboardEvent.Changed);
                    _started = _dateTime.Now;
                    _automation.State += 1;
                    break;

                case 10: // Introduction Interaction 7
                    // One second after the last action, maps each goal's Y to a row, fills the
                    // slots and resets the spelling and player cursors.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        return;

                    _correctPosistion = SetPosistion(CorrectGoal);
                    _distractor1Posistion = SetPosistion(Distractor1Goal);
                    _distractor2Posistion = SetPosistion(Distractor2Goal);

                    _gamePosistions[_distractor1Posistion] = Distractor1Goal;
                    _gamePosistions[_distractor2Posistion] = Distractor2Goal;
                    _gamePosistions[_correctPosistion] = CorrectGoal;

                    _correctWord = CorrectWord;
                    _letterIndex = 0;
                    _playerPosistion = 0;
                    foreach (var gamePosistion in _gamePosistions)
                    {
                        // The player counts as being on a row when its Y is within 1 of that
                        // slot's Y plus 40. For example, a slot at Y 278 matches a player at Y
                        // 318.
                        if (Math.Abs((gamePosistion.Location.Y + 40) - GamePlayer.Location.Y) < 1)
                        {
                            break;
                        }
                        ++_playerPosistion;
                    }
                    _logger.Info(string.Format("Goals Identified: Correct ({0}-{3})  Distractor1 ({1}-{4}) Distractor2({2}-{5})", _correctPosistion, _distractor1Posistion, _distractor2Posistion, CorrectGoal.Location, Distractor1Goal.Location, Distractor2Goal.Location));
                    _logger.Info(string.Format("Player identifed at posistion {0} {1}", _playerPosistion, GamePlayer.Location));
				    _automation.State += 1;

                    _started = _dateTime.Now;
                    break;

                case 11: // Introduction Interaction 8
                    // Waits five seconds. Smoke and Sanity then go to step 20, which aims at the
                    // first distractor before the correct goal. Other modes aim straight at the
                    // correct goal in step 12.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 5000)
                    {
                        break;
                    }
                    if (_automation.TestMode == TestModes.Smoke || _automation.TestMode == TestModes.Sanity)
                        _automation.State = 20;
                        else
                    {
                        _automation.State += 1;
                    }
                    break;

                case 12: // Introduction Interaction 8
                    // On desktop, moves one row per call toward _correctPosistion, and only once
                    // IsMoveDone reports the player aligned. For example, player 0 with correct 2
                    // gives Down, Down, Space. When the player row was not found (3), UpArrow is
                    // sent and the step returns to 10.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 500)
                        return;

                    if (IsTouchScreen == false)
                    {
                        if (_playerPosistion > 2)
                        {
                            _automation.Controller.SendKey(QuaviTix.KeyCode.UpArrow, KeyboardEvent.Changed);
			                _automation.State = 10;
                        }
                        if (IsMoveDone() == false)
                            return;

                        if (_playerPosistion < _correctPosistion)
                        {
                            _playerPosistion++;
                            _logger.Info(string.Format("Moving Down {0}", GamePlayer.Location));
                            _automation.Controller.SendKey(QuaviTix.KeyCode.DownArrow, KeyboardEvent.Changed);

                            _started = _dateTime.Now;
                        } else if (_playerPosistion > _correctPosistion)
                        {
                            _playerPosistion--;
                            _logger.Info(string.Format("Moving Up {0}", GamePlayer.Location));
                            _automation.Controller.SendKey(QuaviTix.KeyCode.UpArrow, KeyboardEvent.Changed);

                            _started = _dateTime.Now;
                        } else
                        {
                            _logger.Info(string.Format("Throw Ball {0}", GamePlayer.Location));
                            _automation.Controller.SendKey(QuaviTix.KeyCode.Space, KeyboardEvent.Changed);

                            _automation.State += 1;

                            _started = _dateTime.Now;
                        }

                    }
                    else
                    {
                        // Touchscreen runs skip steering and click the correct goal directly. The
                        // -1 step then releases the button.
                        _logger.Info(string.Format("Clicking on {0}", CorrectGoal.MediaName));
                        _automation.Controller.ClickOnSprite(CorrectGoal, true, 0, 0);
                        _automation.State = -1;


                    }
                    break;

                case 13: // Introduction Interaction 11 // Wait for user to enter into the spelling state
                    if (state == 7)
                    {
                        _started = _dateTime.Now;
                        _automation.State += 1;
                    }
                    break;

                case 14: // Introduction Interaction 12
                    // Sends one character every 250 ms. Desktop for "cat" with _spellCorrect sends
                    // c, a, t; without it, it sends c, c, c. Once _letterIndex reaches the length,
                    // the script moves to step 15.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 250)
                        return;

                    if (!IsTouchScreen)
                    {
                        if (_letterIndex < _correctWord.Length)
                        {
                            if (_spellCorrect)
                            {
                                _logger.Info(string.Format("Press Letter: '{0}' {1} {2}", _correctWord, _letterIndex,
                                    _correctWord[_letterIndex]));
                                _automation.Controller.SendKey(_correctWord[_letterIndex], KeyboardEvent.Changed);
                            }
                            else
                            {
                                _logger.Info(string.Format("Press Letter: '{0}' {1} {2}", _correctWord, _letterIndex,
                                    _correctWord[0]));
                                _automation.Controller.SendKey(_correctWord[0], KeyboardEvent.Changed);
                            }

                            _started = _dateTime.Now;
                            _letterIndex++;
                        }
                        else
                        {
                            _automation.State += 1;
                        }
                    }
                    else //Tablet playback
                    {
                        // On tablet each character is a click on the keyboard's key button. That
                        // sets -1 so the release step runs between letters.
                        if (_letterIndex < _correctWord.Length)
                        {
                            if (_spellCorrect)
                            {
                                _logger.Info(string.Format("Press Letter: {0} {1} {2}", _correctWord, _letterIndex,
                                    _correctWord[_letterIndex]));
                                _automation.Controller.ClickOnSprite(
                                    Keyboard.GetKeyButton(_correctWord[_letterIndex].ToLanvaniaKeyCode()), true, 0, 0);
                            }
                            else
                            {
                                _logger.Info(string.Format("Press Letter: {0} {1} {2}", _correctWord, _letterIndex,
                                    _correctWord[_correctWord.Length - _letterIndex - 1]));
                                _automation.Controller.ClickOnSprite(
                                    Keyboard.GetKeyButton(_correctWord[0].ToLanvaniaKeyCode()), true, 0, 0);
                            }

                            _started = _dateTime.Now;
                            _letterIndex++;
                            _automation.State = -1;
                        }
                        else
                        {
                            _automation.State += 1;
                        }
                    }

			        break;
                case 15: // Introduction Interaction 12
                    // Desktop moves straight on. Tablet returns to step 14 while letters remain,
                    // which gives one letter per click-and-release cycle.
                    if (IsTouchScreen == false)
                    {
			            _automation.State += 1;
                    }
                    else {
                        if (_letterIndex >= _correctWord.Length)
                        {
                            _automation.State += 1;
                        } else
                            _automation.State = 14;
			        }
			        break;

			    case 16: // Introduction Interaction 13
					// Waits for the next activity state: sentence (2) aims again at step 10, game
					// (9) starts play at step 50, and the tablet tutorial (15) goes to step 30.
					if(state == 2)
                        _automation.State = 10;
                    if (state == 9)
                        _automation.State = 50;
                    if (state == 15)
                        _automation.State = 30;
                    break;

			    case 20: // Introduction Interaction 13
                    // Same "player row not found" recovery as step 12. Otherwise the first target
                    // is distractor 1, and step 21 then moves toward it.
                    if (IsTouchScreen == false)
                    {
                        if (_playerPosistion > 2)
                        {
                            _automation.Controller.SendKey(QuaviTix.KeyCode.UpArrow, KeyboardEvent.Changed);
                            _automation.State = 10;
                            break;
                        }
			        }
                    if(IsTouchScreen == false)
                        _targetPosistion = _distractor1Posistion;
                        else
                            _targetWord = Distractor1Goal;
			        _automation.State += 1;

                    break;

                case 21: // Introduction Interaction 13
                    // Every second, either notices that spelling (state 7) has started and moves
                    // to step 22, or steers one row toward the target and throws. Desktop uses
                    // _targetPosistion; tablet clicks _targetWord.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 1000)
                        return;

                    if (state == 7)
                    {
                        _automation.State += 1;
                    } else if (IsTouchScreen == false)
                    {
                        if (IsMoveDone() == false)
                            return;

                        if (_playerPosistion < _targetPosistion)
                        {
                            _playerPosistion++;
                            _logger.Info(string.Format("Moving Down {0}", GamePlayer.Location));
                            _automation.Controller.SendKey(QuaviTix.KeyCode.DownArrow, KeyboardEvent.Changed);

                            _started = _dateTime.Now;
                        }
                        else if (_playerPosistion > _targetPosistion)
                        {
                            _playerPosistion--;
                            _logger.Info(string.Format("Moving Up {0}", GamePlayer.Location));
                            _automation.Controller.SendKey(QuaviTix.KeyCode.UpArrow, KeyboardEvent.Changed);

                            _started = _dateTime.Now;
                        }
                        else
                        {
                            _logger.Info(string.Format("Throw Ball {0}", GamePlayer.Location));
                            _automation.Controller.SendKey(QuaviTix.KeyCode.Space, KeyboardEvent.Changed);

                            _automation.State += 1;

                            _started = _dateTime.Now;
                        }

                    }
                    else
                    {
                        _logger.Info(string.Format("Clicking on {0}", _targetWord));
                        _automation.Controller.ClickOnSprite(_targetWord, true, 0, 0);
                        _automation.State = -1;

                    }

                    break;

                case 22: // Introduction Interaction 13
                    // Routes by the state the throw led to. States 7 and 8 go to typing at step
                    // 14, state 14 goes on to step 23, and state 5 retargets distractor 2 and goes
                    // back to step 21.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 500)
                        return;

		            if (state == 8 || state == 7)
		            {
		                _automation.State = 14;
		            } else if (state == 14)
                    {
                        _started = _dateTime.Now;
                        _automation.State += 1;
			        } else if (state == 5)
			        {
                        if(IsTouchScreen == false)
                            _targetPosistion = _distractor2Posistion;
                        else
                            _targetWord = Distractor2Goal;

                        _automation.State -= 1;
    		        }

		            break;

                case 23:  // Introduction Interaction 13
                    // The last target is the correct goal. Step 21 steers and throws again.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 500)
                        return;

                    if (IsTouchScreen == false)
                        _targetPosistion = _correctPosistion;
                        else
                            _targetWord = CorrectGoal;
                    _started = _dateTime.Now;
                    _automation.State = 21;
			        break;

                case 30:    // Introduction Interaction 15
                    if ((_dateTime.Now - _started).TotalMilliseconds < 500)
                        return;

                    // A value of 1 picks OGoal1, a value of 2 picks OGoal2, and any other value
                    // keeps OGoal0.
                    i = RandomFactory.Next(3);
                    g = OGoal0;
			        if(i==1)
                        g = OGoal1;
			        else if(i==2)
                        g = OGoal2;

                    _logger.Info(string.Format("Throw Ball. Goal-{1} ({0})", g.MediaName, i));
                    _automation.Controller.ClickOnSprite(g, true, 0, 0);
                    _automation.State = -1;
                    _started = _dateTime.Now;

                    break;

                case 31:    // Introduction Interaction 15
                    // Waits for the tablet tutorial state (15) before moving to defending.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 500)
                        return;

                    if (state == 15)
                    {
                        _automation.State += 1;
                    }
                    break;

                case 32:
                    // With the ball in hand, the script goes back to throwing at step 30.
                    // Otherwise it clicks a goal chosen by the ball's Y.
                    if (HaveBall)
                    {
                        _automation.State = 30;
                    } else
                    {
                        y = Ball.Location.Y;

                        // The choice is Goal0 when the ball lies between Goal0's and Goal1's tops,
                        // Goal2 when the ball lies within Goal2's height, and Goal1 otherwise.
                        if (y > Goal0.Location.Y && y < Goal1.Location.Y)
			            {
                            g = Goal0;
	    	            } else if (y > Goal2.Location.Y && y < Goal2.Location.Y + Goal2.Height)
			            {
                            g = Goal2;
                        }
			            else
			            {
                            g = Goal1;
			            }
                        _logger.Info(string.Format("Defend Goal {0}", g.MediaName));
                        _automation.Controller.ClickOnSprite(g, true, 0, 0);
                        _automation.State = -1;
			        }

                    break;

		        case 33:
                    // While still in state 15, goes back to step 32 to keep defending. Any other
                    // state starts play at step 50.
                    if (state == 15)
                        _automation.State -=1;
                    else
                    {
                        _automation.State = 50;
    		        }
			        break;

                case 50:    // Game Action // Game mode starts here
                    // Desktop sends one UpArrow and starts the timer. Tablet goes straight into
                    // the loop formed by steps 51 and 52.
                    _logger.Info("Playing Game");
                    if (!IsTouchScreen)
			        {
                        _logger.Info("Desktop Mode");
                        _automation.Controller.SendKey(QuaviTix.KeyCode.UpArrow, KeyboardEvent.Changed);
                        _started = _dateTime.Now;
			        }
			        else
                        _logger.Info("Tablet Mode");

                    _automation.State += 1;

			        break;

                case 51:
                    // Every 100 ms, and on desktop only when the player sits on a Goal0-2 row,
                    // throws if holding the ball or otherwise moves toward it.
                    if ((_dateTime.Now - _started).TotalMilliseconds < 100)
                        return;

		            if(!IsTouchScreen)
			        {
                        if (IsMoveDone(true) == false)
                            return;

		                if(HaveBall)
				        {
                            _logger.Info(string.Format("Throw"));
				            _automation.Controller.SendKey(QuaviTix.KeyCode.Space, KeyboardEvent.Changed);
                            _started = _dateTime.Now;
                            break;
                        }
				        y = Ball.Location.Y;
				        // The ball's parent Y is added when it has a parent sprite, so it can be
				        // compared with the player's Y. For example, a player at Y 200 with height
				        // 80 moves up for a ball at 150, down for 300, and not at all for 240.
				        if(Ball.ParentSprite != null)
                            y += Ball.ParentSprite.Location.Y;
				        if(y < GamePlayer.Location.Y)
				        {
                            _logger.Info(string.Format("UP"));
                            _automation.Controller.SendKey(QuaviTix.KeyCode.UpArrow, KeyboardEvent.Changed);
                            _started = _dateTime.Now;
                            break;
				        }
				        if(y > GamePlayer.Location.Y + GamePlayer.Height)
				        {
                            _logger.Info(string.Format("Down"));
                            _automation.Controller.SendKey(QuaviTix.KeyCode.DownArrow, KeyboardEvent.Changed);
                            _started = _dateTime.Now;
				        }
			        }
			        else //Tablet Mode
			        {
		                // On tablet, holding the ball means a click on a random OGoal. Otherwise
		                // the goal for the ball's band is clicked, but only if it differs from the
		                // last defended goal.
		                if(HaveBall)
		                {
		                    i = RandomFactory.Next(3);
		                    g = OGoal0;
			                if(i==1)
		                        g = OGoal1;
			                else if(i==2)
                                g = OGoal2;

		                    _logger.Info("Throw Ball.");
                            _automation.Controller.ClickOnSprite(g, true, 0, 0);
                            _automation.State = -1;
                            _started = _dateTime.Now;
		                    break;
		                }
                        itemY = Ball.Location.Y;

                        if (itemY > Goal0.Location.Y && itemY < Goal1.Location.Y)
			            {
                            g = Goal0;
	    	            }
			            else if (itemY > Goal1.Location.Y && itemY < Goal2.Location.Y)
			            {
                            g = Goal1;
                        }
			            else
			            {
                            g = Goal2;
			            }
			            if (g != _previousClick)
			            {
			                _logger.Info(string.Format("Defend Goal {0}",g.MediaName));
                            _automation.Controller.ClickOnSprite(g, true, 0, 0);
                            _started = _dateTime.Now;
                            _automation.State = -1;
                            _previousClick = g;
			            }
			        }


                    break;

                case 52:    // Game Activity
                    // Steps back to 51 so the next call repeats play. Together, steps 51 and 52
                    // loop until Game_State or Finale_State sets a new step.
                    _automation.State -= 1;
                    break;



                case 100:   //Post Final Result
                    // VerifyFlowAtEnd is given the current _passed and its return value replaces
                    // it, so step 102 posts that result.
                    _passed = _automation.VerifyFlowAtEnd(_passed);
                    _automation.State += 1;
                   break;



                case 101:  // Post Final Result STATE
                    _logger.Info("PostFinalResult");
                    _automation.State += 1;
		            break;
                case 102: // Interaction Post Final Result
                    _automation.PostFinalResult(_passed);
                    _automation.State += 1;
                    break;
			    case 103:
                    // The step is not advanced, so every later call repeats AutomationLetsGo.
                    _automation.AutomationLetsGo(this);
                    break;

				#region Monkey
				// These steps and any unlisted value do nothing. Steps 2 and 4 wait here until
				// TutorialDesktop interactions 7 and 10 set the step directly.
				case 2:
					break;
				case 4:
					break;
				case 7:
					break;
				case 8:
					break;
				case 17:
					break;
				case 18:
					break;
				case 19:
					break;
				case 24:
					break;
				case 25:
					break;
				case 26:
					break;
				case 27:
					break;
				case 28:
					break;
				case 29:
					break;
				#endregion Monkey
			}
		}
		// ***********************************************************************
        // class private methods
        //
        #region class private methods

		bool IsMoveDone(bool gameMode = false)
		{
			// The player counts as settled when its Y is within 1 of some goal's Y plus 40. The
			// tutorial goals are used by default; Goal0 to Goal2 are used in game mode. Callers
			// send no new move key until this returns true.
			if (!gameMode) {
				if ((Math.Abs((CorrectGoal.Location.Y + 40) - GamePlayer.Location.Y) < 1)) {
					return true;
				} else if (Math.Abs((Distractor1Goal.Location.Y + 40) - GamePlayer.Location.Y) < 1) {
					return true;
				}
				return Math.Abs((Distractor2Goal.Location.Y + 40) - GamePlayer.Location.Y) < 1;
			}
			if (Math.Abs((Goal0.Location.Y + 40) - GamePlayer.Location.Y) < 1)
			{
				return true;
			}
		    if (Math.Abs((Goal1.Location.Y + 40) - GamePlayer.Location.Y) < 1)
		    {
		        return true;
		    }
		    return Math.Abs((Goal2.Location.Y + 40) - GamePlayer.Location.Y) < 1;

		}

		int SetPosistion(IGraphic goal)
		{
			// Maps a goal's Y to a row index. Within 1 of 111 gives 0, within 1 of 278 gives 1,
			// and any other Y gives 2. For example, 278.4 gives 1 and 445 gives 2.
			if (Math.Abs((goal.Location.Y) - 111) < 1)
			{
				return 0;
			}
			if (Math.Abs((goal.Location.Y) - 278) < 1)
			{
				return 1;
			}
		    return 2;
		}

		#endregion
	}
}
