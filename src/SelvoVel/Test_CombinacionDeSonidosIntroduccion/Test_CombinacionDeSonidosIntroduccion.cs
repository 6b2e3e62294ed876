/*
 * Drives the sound-combination introduction activity automatically as a test, by subclassing it
 * and overriding each numbered state method. Every override first lets the automation end the
 * activity, then runs the product's own state logic, then performs the scripted input for the
 * current interaction. Product exceptions and script exceptions are logged separately, and both
 * mark the test failed and ended. SetFlow registers every state's interaction 0 as not yet seen,
 * and VerifyFlow checks it off as each state begins. DragCars is the shared two-step
 * press-and-walk drag that the introduction and practice states call on repeated passes, and the
 * end state posts the final result once.
 */
using ValneRex;
using SelvoVel.CombinacionDeSonidosIntroduccion;
using Lanvania.Automation.Interface;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Attributes;
using System.Collections.Generic;
using System;
using Lanvania.Automation;
using ValneRex.Framework;
using SelvoVel;

namespace SelvoVel.Test_CombinacionDeSonidosIntroduccion
{
	/// <summary>
	/// The English run uses the generic click-anywhere mode, while the Spanish run is marked as
	/// human-driven.
	/// </summary>
	[AutomationActivityTestAttribute]
	[AutomationModeAttribute(TestModes.Generic_click_anywhere, Language.English) ]
	[AutomationModeAttribute(TestModes.Human, Language.Spanish)]
	public class Test_CombinacionDeSonidosIntroduccion : CombinacionDeSonidosIntroduccion.CombinacionDeSonidosIntroduccion
	{
		readonly IAutomation _automation;
		/// <summary>
		/// Starts at -1 so that no interaction matches until a state method first copies
		/// StateManager.Interaction.
		/// </summary>
		int _currentInteraction = -1;
		readonly ILogger _logger;
		/// <summary>
		/// These hold the drag in progress between DragCars calls; _startingPoint is moved by ref
		/// as the pointer walks toward _endingPoint.
		/// </summary>
		Point _startingPoint, _endingPoint;
		readonly IAutomationDetector _automationDetector;

		/// <summary>
		/// Blue cars are taken from index 0 of test_engageCars and red cars from index 3;
		/// trainCarsPlaced starts at 1 and rises by one per correct placement, and that count alone
		/// chooses between the blue branch and the red branch.
		/// </summary>
		int currentBlueCar = 0, currentRedCar = 3, trainCarsPlaced = 1;
		
		/// <summary>
		/// _posted lets the final result be sent once; later passes through the end interaction
		/// only advance the activity.
		/// </summary>
		bool _posted = false;
		bool _passed = true;
		
		/// <summary>
		/// Each flag starts false, so the first car of each colour is dropped on the wrong train
		/// before any correct drop.
		/// </summary>
		bool placedWrongBlue = false;
		bool placedWrongRed = false;
		
		private Dictionary<String, Object> listScriptString = null; 

		public Test_CombinacionDeSonidosIntroduccion (ActivityDependencies dependencies, IAutomation auto, IAutomationDetector automationDetector)
			: base(dependencies)
		{
			_automation = auto;
			_logger = dependencies.Logger;

			// The automation is bound to this activity before SetFlow fills its Flow table,
			// because SetFlow writes into that table.
			_automation.SetupAutomation(this);
			_automationDetector = automationDetector;
			
			SetFlow();
		}
	
		// STATE: 1 : SplashScreen
		[State(1)]
		public void SplashScreen_State ()
		{	

			// Once the automation asks for the activity to end, the state is skipped and the
			// activity advances, so neither product logic nor scripted input runs.
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try
			{
				_currentInteraction = StateManager.Interaction;
				// Exceptions thrown by the product's state logic are caught here and recorded as
				// product failures; the scripted input below still runs on the same pass.
				try
				{
					base.SplashScreen_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State,StateManager.Interaction, e.Message));
			    	_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
				// Interaction 0 marks this state's flow entry as reached; no other interaction of
				// this state has scripted input.
				switch (_currentInteraction){
					case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch (Exception e)
			{
				// Catches errors in the test's own input code; the format places the automation
				// state as argument 3 even though it is printed before the message.
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}
	
		// STATE: 2 : Introduction
		[State(2)]
		public void Introduction_State ()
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
					base.Introduction_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State,StateManager.Interaction, e.Message));
			    	_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
				switch (_currentInteraction){				
					case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					// The script is stored only when one exists and the test type does not include
					// the Sequence bit.
					if (_automation.Script != null && ((_automation.TestType & TestTypes.Sequence) != TestTypes.Sequence))
					{
						_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script NOT NULL");
						// The script dictionary is only kept in this field; no other code here
						// reads it.
						listScriptString = _automation.Script;
					}
					else
					{
						_logger.Info("@@@@ DEBUG @@@@ - Automation.Automation.Script IS NULL");
					}
					break;
					// INTERACTION: 12 : engageToTrain, the interaction where the introduction takes
					// the learner's drags after its demo (as in Test_CombinacionDeSilabasIntroduccion)
					case 12:
					
					Point autoEndingPoint;
					
					// With NumBlueEngageCars at 3, for example, the blue branch runs while
					// trainCarsPlaced is 1 or 2, giving one wrong drop and then two correct drops
					// before the red branch takes over.
					if (trainCarsPlaced < NumBlueEngageCars)
					{
						// The correct drop point is the centre of the blue target slot whose index
						// is the count of blue cars already in the right place.
						autoEndingPoint = test_engageBlueTargets[test_blueEngageCarsInRightLocation].Location;
						autoEndingPoint.X += (test_engageBlueTargets[test_blueEngageCarsInRightLocation].Width * 0.5);
						autoEndingPoint.Y += (test_engageBlueTargets[test_blueEngageCarsInRightLocation].Height * 0.5);
						
						if (!placedWrongBlue)
						{
							// The wrong drop point is replaced by the next free slot behind the
							// red train; for example, with the red engine at X 100 and width 80,
							// cars 60 wide and one red car in place, X is 100 + 80 + 60 = 240, at
							// the engine's mid-height.
							autoEndingPoint = test_redEngine.Location;
							autoEndingPoint.X += test_redEngine.Width + (test_engageCars[currentRedCar].Width * test_redEngageCarsInRightLocation);
							autoEndingPoint.Y += test_redEngine.Height / 2;
						}
						
						// DragCars returns true only on the pass that releases the mouse, so the
						// counters below change once per finished drag, not once per call.
						if (DragCars(test_engageCars[currentBlueCar], autoEndingPoint))
						{						
							_logger.Info(string.Format(	"########## currentBlueCar  ({0}), NumBlueEngageCars ({1})  ##########", 
														currentBlueCar, NumBlueEngageCars));
							
							_logger.Info(string.Format(	"########## DropLocation - ({0}), test_engageCars[currentBlueCar].Location - ({1})  ##########", 
														autoEndingPoint, test_engageCars[currentBlueCar].Location));
							
							// The first finished blue drag only records that the wrong drop
							// happened; later finished drags move on to the next blue car.
							if (!placedWrongBlue)
								placedWrongBlue = true;
							else
							{
								trainCarsPlaced++;
								currentBlueCar++;
							}						
						} // END OF: if (DragCars(test_engageCars[currentBlueCar], autoEndingPoint))
					}
					else if (trainCarsPlaced < (NumBlueEngageCars + NumRedEngageCars))
					{
						// The red branch mirrors the blue one, with the red target slot indexed by
						// the count of red cars already in the right place.
						autoEndingPoint = test_engageRedTargets[test_redEngageCarsInRightLocation].Location;
						autoEndingPoint.X += (test_engageRedTargets[test_redEngageCarsInRightLocation].Width * 0.5);
						autoEndingPoint.Y += (test_engageRedTargets[test_redEngageCarsInRightLocation].Height * 0.5);
						
						if (!placedWrongRed)
						{
							// Spacing uses the width of the car at currentBlueCar, which by now
							// has been advanced past the blue cars that were placed.
							autoEndingPoint = test_blueEngine.Location;
							autoEndingPoint.X += test_blueEngine.Width + (test_engageCars[currentBlueCar].Width * test_blueEngageCarsInRightLocation);
							autoEndingPoint.Y += test_blueEngine.Height / 2;
						}
						
						if (DragCars(test_engageCars[currentRedCar], autoEndingPoint))
						{
							_logger.Info(string.Format(	"########## currentRedCar  ({0}), NumRedEngageCars ({1})  ##########", 
														currentRedCar, NumRedEngageCars));
							
							_logger.Info(string.Format(	"########## DropLocation - ({0}), test_engageCars[currentRedCar].Location - ({1})  ##########", 
														autoEndingPoint, test_engageCars[currentRedCar].Location));
							
							if (!placedWrongRed)
							{
								placedWrongRed = true;
							}
							else
							{
								trainCarsPlaced++;
								currentRedCar++;
							}							
						} // END OF: if (DragCars(test_engageCars[currentRedCar], autoEndingPoint))
					} // END OF: else if (trainCarsPlaced < NumBlueEngageCars + NumRedEngageCars)
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}
	
		// STATE: 3 : Transition
		[State(3)]
		public void Transition_State ()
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
					base.Transition_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State,StateManager.Interaction, e.Message));
			    	_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
				switch (_currentInteraction){
					case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}
	
		// STATE: 4 : PracticeTutorial
		[State(4)]
		public void PracticeTutorial_State ()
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
					base.PracticeTutorial_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State,StateManager.Interaction, e.Message));
			    	_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
				switch (_currentInteraction){
					case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}
	
		// STATE: 5 : Practice
		[State(5)]
		public void Practice_State ()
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
					base.Practice_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State,StateManager.Interaction, e.Message));
			    	_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
				switch (_currentInteraction){
					case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
					// Interaction 7 repeats while the practice takes the drags, once 6 has enabled
					// the input (as in Test_CombinacionDeSilabasIntroduccion).
					case 7:
					// No counter is advanced here; the same car is dragged again until
					// test_numPracticeCarsPlaced changes, and dragging stops once it reaches the
					// number of practice cars.
					if (test_numPracticeCarsPlaced < test_practiceCars.Count)
					{
						// The drop point sits 20 units right of and below the target's location
						// rather than at its centre.
						var point = new Point(test_practiceTargets[test_numPracticeCarsPlaced].Location.X + 20, test_practiceTargets[test_numPracticeCarsPlaced].Location.Y + 20);
						if (DragCars(test_practiceCars[test_numPracticeCarsPlaced], point))
						{
							_logger.Info(string.Format(	"########## test_numPracticeCarsPlaced  ({0})  ##########", 
														test_numPracticeCarsPlaced));
						
						}
					}
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}
	
		// STATE: 6 : PracticeTransition
		[State(6)]
		public void PracticeTransition_State ()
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
					base.PracticeTransition_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State,StateManager.Interaction, e.Message));
			    	_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
				switch (_currentInteraction){
					case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}
	
		// STATE: 7 : EndOfActivity
		[State(7)]
		public void EndOfActivity_State ()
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
					base.EndOfActivity_State();
				}
				catch (Exception e)
				{
					_logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State,StateManager.Interaction, e.Message));
			    	_logger.Error(e.StackTrace);
					_automation.Passed = false;
					_automation.EndTest = true;
				}
				switch (_currentInteraction){
					case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
					case 4:
					// The first pass posts the result from VerifyFlowAtEnd, which is given the
					// starting pass value; every later pass only advances the activity.
					if (!_posted) {
						_passed = _automation.VerifyFlowAtEnd (_passed);
						_posted = true;
						_logger.Info ("Final result: " + _passed + " TestMode: " + _automation.TestMode + " Dataset: " + DataSet);
						_automation.PostFinalResult (_passed);
					} else {
						// Last click/touch!
						_automation.AutomationLetsGo(this);
					}
					break;
				}
			}
			catch (Exception e)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, e.Message, _automation.State));
				_logger.Error(e.StackTrace);
				_automation.Passed = false;
				_automation.EndTest = true;
			}
		}
		
		/// <summary>
		/// Performs one drag over several calls using _automation.State: step 0 presses on the car
		/// and records the start and end points, and step 1 walks the pointer at speed 5 while the
		/// press is held. Returns true only on the call that releases the button, after resetting
		/// the step to 0 so the next drag can start.
		/// </summary>
		bool DragCars (IButtonSprite carToDrag, Point EndPoint)
		{
			switch (_automation.State)
			{
				case 0:
				_endingPoint = EndPoint;
				_startingPoint = _automation.Controller.ClickOnSprite(carToDrag, true);
					_automation.State++;
					break;
					
				case 1:
					var speed = 5f;
					// While the click is not yet being processed, the call returns false and
					// leaves the step unchanged, so the walk waits for the press to register.
					if (_automation.Controller.IsProcessingClick)
					{
						if (_automation.Controller.WalkToPoint(ref _startingPoint, _endingPoint, speed))
						{
							_automation.Controller.ReleaseMouseButton();
							_automation.State = 0;
							return true;
						}
					}
					break;
			}
			
			return false;
		}
		
		/// <summary>
		/// Each key is a state name and interaction 0 joined by a dot, starting as false;
		/// VerifyFlow marks it as each state is entered, and VerifyFlowAtEnd checks the table at
		/// the end.
		/// </summary>
		void SetFlow ()
		{
			_automation.Flow.Add (String.Format("{0}.{1}",SplashScreen,0 ), false);
			_automation.Flow.Add (String.Format("{0}.{1}",Introduction,0 ), false);
			_automation.Flow.Add (String.Format("{0}.{1}",Transition,0 ), false);
			_automation.Flow.Add (String.Format("{0}.{1}",PracticeTutorial,0 ), false);
			_automation.Flow.Add (String.Format("{0}.{1}",Practice,0 ), false);
			_automation.Flow.Add (String.Format("{0}.{1}",PracticeTransition,0 ), false);
			_automation.Flow.Add (String.Format("{0}.{1}",EndOfActivity,0 ), false);
		}
	}
}
