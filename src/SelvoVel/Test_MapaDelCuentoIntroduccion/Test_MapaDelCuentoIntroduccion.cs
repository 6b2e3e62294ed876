/*
 * Runs the story-map introduction activity under automation by overriding its eight states. Each
 * override calls the matching base state and logs any product exception, then does the automation
 * step for the current interaction. The expected flow holds only the introduction unless DataSet
 * is 1, in which case all eight states are expected. In the play state the test clicks one zoomed
 * map box per frame, and base field test_clickCount chooses which of the five. The final result is
 * posted once, at introduction interaction 7 or end interaction 3, guarded by _posted; later
 * frames hand control back through AutomationLetsGo.
 */
using System;
using SelvoVel;
using ValneRex.Factory;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using System.Collections.Generic;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Test_MapaDelCuentoIntroduccion
{
	
    [AutomationMode(TestModes.CDCapture, true)]
	[AutomationActivityTest()]
    [AutomationMode(TestModes.Testing, Language.English, true)]

    public class Test_MapaDelCuentoIntroduccion : MapaDelCuentoIntroduccion.MapaDelCuentoIntroduccion
	{
		#region Private Attributes
		private readonly IAutomation _automation;
		private readonly ILogger _logger;
		/// <summary>
		/// Stored from the constructor but not read anywhere in this class.
		/// </summary>
		private readonly IAutomationDetector _automationDetector;
		private DateTime _startTime;
		private readonly IDateTime _dateTime;
		private int _currentInteraction = -1;
		private bool _posted = false;
		private bool _passed = true;
		/// <summary>
		/// Filled in Intro_State from the automation script, only when a script exists and the test
		/// type lacks the Automated flag.
		/// </summary>
		Dictionary<string, object> listScriptString=null;

		#endregion


        public Test_MapaDelCuentoIntroduccion(ActivityDependencies dependencies,
                IAutomation auto,
                IAutomationDetector automationDetector,
                IDateTime dateTime)
            : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
			// Automation is set up before SetFlow runs, since SetFlow adds its entries to
			// _automation.Flow.
			_automation.SetupAutomation(this, true);
            _automationDetector = automationDetector;
            _dateTime = dateTime;
            _startTime = _dateTime.Now;

			
			SetFlow();

        }
         
        #region State Machine Methods ////////////////////////////////////////////////////////////

        #region Intro_State //////////////////////////////////////////////////////////
        [State(1)]
		public void Intro_State()
        {
			// When the activity is being ended, LetsGo is called and the base state and all
			// automation steps are skipped for this frame.
			if (_automation.CheckToEndActivity ()) {
				LetsGo ();
				return;
			}

			// The inner catch records product exceptions from the base state and the outer catch
			// records errors in the automation steps; either one fails the test and ends it.
			try {
				_currentInteraction = StateManager.Interaction;

				try{
					base.Intro_State ();
				}
				catch (Exception e){
					_logger.Error (string.Format ("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
						StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error (e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction) {
				case 0:
					_automation.VerifyFlow (StateManager.State, _currentInteraction);
					
					// The bitwise test is true when the Automated flag is not fully set in
					// TestType, so automated runs never read the script even when one exists.
					if (_automation.Script != null && (_automation.TestType & TestTypes.Automated) != TestTypes.Automated) {
						_logger.Info ("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
						listScriptString = (Dictionary<string, object>)_automation.Script;
					} else {
						_logger.Info ("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
					}

					break;

				// Posts the final result from the introduction: the first frame at interaction 7
				// checks the flow at the end, sets _posted, logs and posts. Every later frame at
				// this interaction calls AutomationLetsGo instead.
				case 7:
					if(!_posted)
					{
                        _passed = _automation.VerifyFlowAtEnd(_passed);
                        _posted = true;
						_logger.Info("Final result: (" + _passed + "),  TestMode: (" + _automation.TestMode.ToString() + "),  Dataset: (" + DataSet + ")");
                     
						_automation.PostFinalResult(_passed);
					}
					else
						_automation.AutomationLetsGo( this);
					break;

				default:
					break;
				}
			} catch (Exception e) {
				_logger.Error (string.Format ("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
					StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error (e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
        }
        #endregion Intro_State


        #region Play_State ///////////////////////////////////////////////////////////
        [State(2)]
        public void Play_State()
        {
			if (_automation.CheckToEndActivity ()) {
				LetsGo ();
				return;
			}
			
			try{
				_currentInteraction = StateManager.Interaction;

				try{
					base.Play_State ();
				}
				catch (Exception e){
					_logger.Error (string.Format ("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
						StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error (e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction) {
				case 0:
					_automation.VerifyFlow (StateManager.State, _currentInteraction);	 
					break;

				case 1:
					// test_clickCount comes from the base activity: values 0 to 4 pick map boxes 1
					// to 5, and any other value clicks nothing this frame.
					switch(test_clickCount)
					{
						case 0:
							// ClickSprite either releases a button still held from the last frame
							// or clicks, so one press and release takes two frames for the same
							// box.
							ClickSprite(test_mapBox1Zoom);
							break;

						case 1:
							ClickSprite(test_mapBox2Zoom);
							break;

						case 2:
							ClickSprite(test_mapBox3Zoom);
							break;

						case 3:
							ClickSprite(test_mapBox4Zoom);
							break;

						case 4:
							ClickSprite(test_mapBox5Zoom);
							break;
					}
					
					break;

				default:
					break;
				}
			}
			catch (Exception e) {
				_logger.Error (string.Format ("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
					StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error (e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
        }
        #endregion Play_State


        #region ViewPersonajes_State /////////////////////////////////////////////////
        /// <summary>
        /// Wraps the base characters view; its only automation step is the flow check at
        /// interaction 0.
        /// </summary>
        [State(3)]
        public void ViewPersonajes_State()
        {
			if (_automation.CheckToEndActivity ()) {
				LetsGo ();
				return;
			}

			try{
				_currentInteraction = StateManager.Interaction;

				try{
					base.ViewPersonajes_State ();
				}
				catch (Exception e){
					_logger.Error (string.Format ("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
						StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error (e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction) {
				case 0:
					_automation.VerifyFlow (StateManager.State, _currentInteraction);	// Signal to Automation we are now doing the business of the state
					break;

				default:
					break;
				}
			} catch (Exception e) {
				_logger.Error (string.Format ("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",
					StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error (e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
        }
        #endregion ViewPersonajes_State


        #region ViewEscenario_State //////////////////////////////////////////////////
        /// <summary>
        /// Wraps the base setting view; its only automation step is the flow check at interaction
        /// 0.
        /// </summary>
        [State(4)]
        public void ViewEscenario_State()
        {
			if (_automation.CheckToEndActivity ()) {
				LetsGo ();
				return;
			}

			try{
				_currentInteraction = StateManager.Interaction;

				try{
					base.ViewEscenario_State ();
				}
				catch (Exception e){
					_logger.Error (string.Format ("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
						StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error (e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction) {
				case 0:
					_automation.VerifyFlow (StateManager.State, _currentInteraction);	// Signal to Automation we are now doing the business of the state
					break;

				default:
					break;
				}
			} catch (Exception e){
				_logger.Error (string.Format ("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
					StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error (e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
        }
        #endregion ViewEscenario_State


        #region ViewProblema_State ///////////////////////////////////////////////////
        /// <summary>
        /// Wraps the base problem view; its only automation step is the flow check at interaction
        /// 0.
        /// </summary>
        [State(5)]
        public void ViewProblema_State()
        {
			if (_automation.CheckToEndActivity ()) {
				LetsGo ();
				return;
			}

			try{
				_currentInteraction = StateManager.Interaction;

				try{
					base.ViewProblema_State ();
				}
				catch (Exception e){
					_logger.Error (string.Format ("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
						StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error (e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction) {
				case 0:
					_automation.VerifyFlow (StateManager.State, _currentInteraction);	// Signal to Automation we are now doing the business of the state
					break;

				default:
					break;
				}
			}
			catch (Exception e) {
				_logger.Error (string.Format ("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
					StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error (e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
        }
        #endregion ViewProblema_State


        #region ViewTrama_State //////////////////////////////////////////////////////
        /// <summary>
        /// Wraps the base plot view; its only automation step is the flow check at interaction 0.
        /// </summary>
        [State(6)]
        public void ViewTrama_State()
        {
			if (_automation.CheckToEndActivity ()) {
				LetsGo ();
				return;
			}

			try{
				_currentInteraction = StateManager.Interaction;

				try{
					base.ViewTrama_State ();
				}
				catch (Exception e){
					_logger.Error (string.Format ("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
						StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error (e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction) {
				case 0:
					_automation.VerifyFlow (StateManager.State, _currentInteraction);	// Signal to Automation we are now doing the business of the state
					break;

				default:
					break;
				}
			}
			catch (Exception e) {
				_logger.Error (string.Format ("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
					StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error (e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
        }
        #endregion ViewTrama_State


        #region ViewSolucion_State ///////////////////////////////////////////////////
        /// <summary>
        /// Wraps the base solution view; its only automation step is the flow check at interaction
        /// 0.
        /// </summary>
        [State(7)]
        public void ViewSolucion_State()
        {
			if (_automation.CheckToEndActivity ()) {
				LetsGo ();
				return;
			}

			try {
				_currentInteraction = StateManager.Interaction;

				try{
					base.ViewSolucion_State ();
				}
				catch (Exception e){
					_logger.Error (string.Format ("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
						StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error (e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}

				switch (_currentInteraction) {
				case 0:
					_automation.VerifyFlow (StateManager.State, _currentInteraction);	// Signal to Automation we are now doing the business of the state
					break;

				default:
					break;
				}
			} catch (Exception e) {
				_logger.Error (string.Format ("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
					StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error (e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
        }
        #endregion ViewSolucion_State

        #region End_State ////////////////////////////////////////////////////////////
        /// <summary>
        /// Last state of the full flow; at interaction 3 it posts the result the same way as the
        /// introduction does at interaction 7. Both places share _posted, so once one has posted,
        /// the other only calls AutomationLetsGo.
        /// </summary>
        [State(8)]
        public void End_State()
        {
			if (_automation.CheckToEndActivity ()) {
				LetsGo ();
				return;
			}

			try{
				_currentInteraction = StateManager.Interaction;

				try{
					base.End_State ();
				}
				catch (Exception e){
					_logger.Error (string.Format ("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",
						StateManager.State, StateManager.Interaction, e.Message));
					_logger.Error (e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}


				switch (_currentInteraction) {
				case 0:
					_automation.VerifyFlow (StateManager.State, _currentInteraction);	// Signal to Automation we are now doing the business of the state
					break;

				case 3:
					if(!_posted)
					{
						_passed = _automation.VerifyFlowAtEnd(_passed);
						_posted = true;

						_logger.Info("Final result: (" + _passed + "),  TestMode: (" + _automation.TestMode.ToString () + "),  Dataset: (" + DataSet + ")");

						_automation.PostFinalResult(_passed);
					}
					else
						_automation.AutomationLetsGo( this);
					break;

				default:
					break;
				}
			} catch (Exception e) {
				_logger.Error (string.Format ("Script error in State: {0} Interaction: {1} Automation State {3} : {2}", 
					StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error (e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
       	}

		#endregion End_State     
        #endregion State Machine Methods    


        /// <summary>
        /// Returns true when it only released a held mouse button 0 and false when it issued a
        /// click with zero offsets; callers in this class ignore the value.
        /// </summary>
        private bool ClickSprite(ISprite spriteToClick)
		{
			if (_automation.Controller.IsMouseButtonPressed(0))
			{
				_automation.Controller.ReleaseMouseButton(0);
				return true;
			}

			_automation.Controller.ClickOnSprite(spriteToClick, true, 0, 0.0f, 0.0f );
			return false;
		}

        #region Helper Methods        ////////////////////////////////////////////////////////
        /// <summary>
        /// Keys are the state number followed by ".0", matching the VerifyFlow(State, 0) calls. For
        /// DataSet 1 the flow covers states 1 to 8; for any other DataSet only "1.0" is expected,
        /// so VerifyFlowAtEnd judges the run against the introduction alone.
        /// </summary>
        private void SetFlow()
        {
			_automation.Flow.Add(string.Format("{0}.0", 1), false);	// INTRODUCTION
			// DataSet is read here during construction, so its value must already be set when the
			// base constructor returns.
			if (DataSet == 1) {
				_automation.Flow.Add (string.Format ("{0}.0", 2), false);	// PLAY
				_automation.Flow.Add (string.Format ("{0}.0", 3), false);	// VIEWING PERSONAJES
				_automation.Flow.Add (string.Format ("{0}.0", 4), false);	// VIEWING ESCENARIO
				_automation.Flow.Add (string.Format ("{0}.0", 5), false);	// VIEWING PROBLEMA
				_automation.Flow.Add (string.Format ("{0}.0", 6), false);	// VIEWING TRAMA
				_automation.Flow.Add (string.Format ("{0}.0", 7), false);	// VIEWING SOLUTION
				_automation.Flow.Add (string.Format ("{0}.0", 8), false);	// END OF DATASET
			}
        }
        #endregion Helper Methods


    }
}
