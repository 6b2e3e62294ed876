/*
 * Runs automated test input through the activity it extends: each [State(n)] handler calls the
 * matching base state, then acts on the interaction number read at the start of the call, feeding
 * simulated clicks to the automation controller and checking that the activity entered the result
 * state its own answer calls for. The constructor builds the expected flow from DataSet and the
 * test mode, and Router decides at its interaction 0 whether answers are given correctly
 * (Integration) or wrong first (Full). Answer handlers set _correctAnswerExpected; the Correct and
 * Incorrect handlers compare it on entry and clear _passed on a mismatch, and a LetsGo state posts
 * the verdict once at its interaction 4. Clicks go through ClickPic, which needs two calls per
 * click, so _pressedSelection and _pieceToClickIndex carry progress from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Linq.Expressions;
using UnityEngine;

using Lanvania.Automation;

using QuaviTix;
using QuaviTix.Extensions;

using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.UI;
using ValneRex.Primitives;
using ValneRex.Sprites;

using QuaviTix.Attributes;

using SelvoVel;
using SelvoVel.MapItOut;


namespace SelvoVel.Test_MapItOut {
	/// <summary>
	/// The two AutomationMode attributes name the Full and Integration modes, the two values of
	/// _automation.TestMode that the constructor and Router branch on. Every handler below carries
	/// a State attribute whose number also appears, with a ".0" suffix, as a key in the flow list.
	/// </summary>
	[AutomationMode(TestModes.Full, true)]
	[AutomationActivityTest]
	[AutomationMode(TestModes.Integration, true)]
	public class Test_MapItOut : MapItOut.MapItOut {

		#region Fields

		/// <summary>
		/// Interaction number read at the start of each handler, before the base state runs; -1
		/// means no handler has run yet. Each handler's switch dispatches on this copy, and
		/// Router's check against 0 uses it too.
		/// </summary>
		Int32 _currentInteraction = -1;
		/// <summary>
		/// Index into base.test_smallPieces of the next piece to click. It advances only after
		/// ClickPic reports a finished click, and the ChoosePieceToAnswer handlers set it back to 0
		/// at interaction 1. Once it equals the array length, the click-a-piece cases do nothing.
		/// </summary>
		Int32 _pieceToClickIndex = 0;

        private readonly IDateTime _dateTime;

        /// <summary>
        /// Automation service passed to the constructor; every non-pass-through handler uses it for
        /// the end-of-activity check, flow verification, the click controller, error logging and
        /// the final result post.
        /// </summary>
        private readonly IAutomation _automation;

        /// <summary>
        /// Taken from ActivityDependencies.Logger rather than passed separately; used for the
        /// piece-click progress lines, the final-result line and the FAILED messages.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Overall verdict. Starts true and is set to false by any result-state check that finds
        /// the activity in the wrong branch; no handler sets it back to true, and only the value
        /// returned by VerifyFlowAtEnd replaces it before posting.
        /// </summary>
        Boolean _passed = true;

        /// <summary>
        /// Guards the final post: the first interaction-4 call in a LetsGo state posts the result
        /// and sets this, and later calls go to AutomationLetsGo instead.
        /// </summary>
        Boolean _posted = false;

        /// <summary>
        /// What the last answer given by automation should lead to: true means the activity must
        /// enter a Correct state, false an Incorrect one. Written when an answer is chosen or
        /// forced, and read at interaction 0 of the Correct and Incorrect states.
        /// </summary>
        Boolean _correctAnswerExpected = true;

        /// <summary>
        /// Whether automation answers questions correctly. Router sets it at interaction 0 from the
        /// test mode; while it is false, the WaitForAnswer handlers and TTCIntro click a wrong
        /// option first.
        /// </summary>
        Boolean _answerCorrect = false;

        /// <summary>
        /// Progress of a two-part answer: false means the option still has to be clicked, true
        /// means the option click has finished and the decision button comes next. It returns to
        /// false once the decision-button click finishes.
        /// </summary>
        Boolean _pressedSelection = false;

		#endregion

        #region Constructor

		/// <summary>
		/// Builds the expected sequence of states for this run. Which keys are added depends on
		/// DataSet and TestMode. Example: DataSet 1 in Integration mode adds "1.0", "1600.0" and
		/// twelve states from 100 to 1100, giving 14 entries; Full mode adds 600, 700 and 1000 for
		/// 17. DataSets 3, 5 and 7 also come to 14 and 17, and each even DataSet comes to 4 or 6.
		/// </summary>
		public Test_MapItOut( ActivityDependencies dependencies, 
            IAutomation auto,
            IDateTime dateTime )
            : base(dependencies) {  // reference our service as we do the base obj

            this._automation = auto;

            this._logger = dependencies.Logger;

            this._dateTime = dateTime;

            ///////////////////////////
            // SETUP AUTOMATION FLOW //
            ///////////////////////////
			this._automation.SetupAutomation(this, true);

			// Router's entry is added first in every configuration, whatever DataSet is.
			_automation.Flow.Add( "1.0", false );			// Router

			// Exactly one LetsGo state is added per run. DataSets 7, 5 and 3 each get their own;
			// every other value, including 1, the even sets and any unlisted number, falls to
			// 1600.
			switch ( this.DataSet )
			{
				// DataSet 7 finishes in LetsGoState4 (5600), which has the same once-only posting
				// as the other LetsGo states.
				case 7 : {
					_automation.Flow.Add( "5600.0", false );	// LetsGoState4
					break;
				}
				// DataSet 5 finishes in LetsGoState3 (5500).
				case 5 : {
					_automation.Flow.Add( "5500.0", false );	// LetsGoState3
					break;
				}
				// DataSet 3 finishes in LetsGoState2 (2800).
				case 3 : {
					_automation.Flow.Add( "2800.0", false );	// LetsGoState2
					break;
				}
				// DataSets 1, 2, 4, 6 and 8 and any other value finish in LetsGoState (1600). A
				// value that none of the blocks below matches, such as 9, ends up with only "1.0"
				// and "1600.0".
				default : {
					_automation.Flow.Add( "1600.0", false );	// LetsGoState1
					break;
				}
			}


			// DataSet 1 runs the states numbered 100 to 1100: piece exploration, the story, the
			// main question and the second question type.
			if ( this.DataSet == 1 )
			{
				// These twelve entries are the path when every answer is correct, which is the
				// path Integration mode takes.
				_automation.Flow.Add( "100.0", false );			//  State1
				_automation.Flow.Add( "200.0", false ); 		//  ClickAPiece
				_automation.Flow.Add( "210.0", false );			//  ExplainPiece
				_automation.Flow.Add( "220.0", false );			//  ExploreMore
				_automation.Flow.Add( "230.0", false ); 		//  ExplanationRecap
				_automation.Flow.Add( "300.0", false ); 		//  ReadStory
				_automation.Flow.Add( "400.0", false );			//  ChoosePieceToAnswer
				_automation.Flow.Add( "500.0", false );			//  WaitForAnswerPiece
				_automation.Flow.Add( "800.0", false );			//  CorrectPiece
				_automation.Flow.Add( "900.0", false ); 		//  AnotherTypeOfQuestion
				_automation.Flow.Add( "930.0", false );			//  WaitForAnswerAnother
				_automation.Flow.Add( "1100.0", false );		//  CorrectAnother

				// In Full mode Router sets _answerCorrect to false, so wrong answers are given
				// first and the Incorrect and ForceCorrect states are expected as well.
				if ( this._automation.TestMode == TestModes.Full ) {
					_automation.Flow.Add( "600.0", false );			//  IncorrectPiece
					_automation.Flow.Add( "700.0", false );			//  ForceCorrectPiece
					_automation.Flow.Add( "1000.0", false );		//  IncorrectAnother
				}
			}

			// The even DataSets use only the TTC question states 1200 to 1500 between Router and
			// LetsGoState.
			if ( (this.DataSet == 2) ||
				 (this.DataSet == 4) ||
				 (this.DataSet == 6) ||
				 (this.DataSet == 8) ) {
				// Integration path: intro and then straight to the correct state, 4 entries in
				// total with Router and 1600.
				_automation.Flow.Add( "1200.0", false);			//  TTCIntro
				_automation.Flow.Add( "1500.0", false);			//  TTCCorrect

				// Full mode clicks two wrong bubbles in turn before the right one, so both
				// incorrect states are expected, 6 entries in total.
				if ( this._automation.TestMode == TestModes.Full ) {
					_automation.Flow.Add( "1300.0", false);		//  TTCFirstIncorrect
					_automation.Flow.Add( "1400.0", false);		//  TTCSecondIncorrect
				}
			}

			// DataSet 3 follows the DataSet 1 layout with states 1700 to 2700 and handlers whose
			// names end in 2.
			if ( this.DataSet == 3 )
			{
				_automation.Flow.Add( "1700.0", false );			//  State1_2

				_automation.Flow.Add( "1800.0", false ); 		//  ClickAPiece2
				_automation.Flow.Add( "1810.0", false );			//  ExplainPiece2
				_automation.Flow.Add( "1820.0", false );			//  ExploreMore2
				_automation.Flow.Add( "1830.0", false ); 		//  ExplanationRecap2
				_automation.Flow.Add( "1900.0", false ); 		//  ReadStory2
				_automation.Flow.Add( "2000.0", false );			//  ChoosePieceToAnswer2
				_automation.Flow.Add( "2100.0", false );			//  WaitForAnswerPiece2
				_automation.Flow.Add( "2400.0", false );			//  CorrectPiece2
				_automation.Flow.Add( "2500.0", false ); 		//  AnotherTypeOfQuestion2
				_automation.Flow.Add( "2530.0", false );			//  WaitForAnswerAnother2
				_automation.Flow.Add( "2700.0", false );			//  CorrectAnother2

				// Incorrect states 2200, 2300 and 2600 are expected only when Full mode answers
				// wrong first.
				if ( this._automation.TestMode == TestModes.Full ) {
					_automation.Flow.Add( "2200.0", false );			//  IncorrectPiece2
					_automation.Flow.Add( "2300.0", false );			//  ForceCorrectPiece2
					_automation.Flow.Add( "2600.0", false );			//  IncorrectAnother2
				}
			}

			// DataSet 5 follows the same layout with states 3300 to 4300 and handlers whose names
			// end in 3.
			if ( this.DataSet == 5 )
			{
				_automation.Flow.Add( "3300.0", false );			//  State1_3

				_automation.Flow.Add( "3400.0", false ); 		//  ClickAPiece3
				_automation.Flow.Add( "3410.0", false );			//  ExplainPiece3
				_automation.Flow.Add( "3420.0", false );			//  ExploreMore3
				_automation.Flow.Add( "3430.0", false ); 		//  ExplanationRecap3
				_automation.Flow.Add( "3500.0", false ); 		// ReadStory3
				_automation.Flow.Add( "3600.0", false );			//  ChoosePieceToAnswer3
				_automation.Flow.Add( "3700.0", false );			//  WaitForAnswerPiece3
				_automation.Flow.Add( "4000.0", false );			//  CorrectPiece3
				_automation.Flow.Add( "4100.0", false ); 		//  AnotherTypeOfQuestion3
				_automation.Flow.Add( "4130.0", false );			//  WaitForAnswerAnother3
				_automation.Flow.Add( "4300.0", false );			//  CorrectAnother3

				// Full-mode incorrect branch for DataSet 5, as in the other sections.
				if ( this._automation.TestMode == TestModes.Full ) {
					_automation.Flow.Add( "3800.0", false );			//  IncorrectPiece3
					_automation.Flow.Add( "3900.0", false );			//  ForceCorrectPiece3
					_automation.Flow.Add( "4200.0", false );			//  IncorrectAnother3
				}
			}

			// DataSet 7 follows the same layout with states 4400 to 5400 and handlers whose names
			// end in 4.
			if ( this.DataSet == 7 )
			{
				_automation.Flow.Add( "4400.0", false );			//  State1_4

				_automation.Flow.Add( "4500.0", false ); 		//  ClickAPiece4
				_automation.Flow.Add( "4510.0", false );			//  ExplainPiece4
				_automation.Flow.Add( "4520.0", false );			//  ExploreMore4
				_automation.Flow.Add( "4530.0", false ); 		//  ExplanationRecap4
				_automation.Flow.Add( "4600.0", false ); 		//  ReadStory4
				_automation.Flow.Add( "4700.0", false );			//  ChoosePieceToAnswer4
				_automation.Flow.Add( "4800.0", false );			//  WaitForAnswerPiece4
				_automation.Flow.Add( "5100.0", false );			//  CorrectPiece4
				_automation.Flow.Add( "5200.0", false ); 		//  AnotherTypeOfQuestion4
				_automation.Flow.Add( "5230.0", false );			//  WaitForAnswerAnother4
				_automation.Flow.Add( "5400.0", false );			//  CorrectAnother4

				// Full-mode incorrect branch for DataSet 7.
				if ( this._automation.TestMode == TestModes.Full ) {
					_automation.Flow.Add( "4900.0", false );			//  IncorrectPiece4
					_automation.Flow.Add( "5000.0", false );			//  ForceCorrectPiece4
					_automation.Flow.Add( "5300.0", false );			//  IncorrectAnother4
				}
			}

		}
        
        #endregion



        #region Automation States


		/*
         *Automation Comments:*
        ----------------
        Whether automation chooses a correct answer is controlled by the `_answerCorrect` field:
        `true` (Integration test) chooses correct answers, `false` (Full test) chooses 
        an incorrect answer first to verify the incorrect flow.
         */

        [State(1)]
        public new void Router () {
            // Entry state 1, key "1.0". As in the other non-pass-through handlers, when
            // CheckToEndActivity returns true the handler calls LetsGo and returns at once, so
            // neither the base state nor any automation input runs on that call.
            if (this._automation.CheckToEndActivity()) { this.LetsGo(); return; }

			// Declared outside the try so it can hold the state read before base.Router runs.
			Int32 currentState;
            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;
				// Read before base.Router, so VerifyFlow below receives the state this call
				// started in, even if base.Router changes StateManager.State.
				currentState = base.StateManager.State;

                // Errors from the activity itself are logged as activity errors and do not stop
                // the automation steps that follow; anything thrown by the automation code reaches
                // the outer catch and is logged as an automation error.
                try { base.Router(); }
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}

				// Verify Flows
				if ( _currentInteraction == 0 ) {
					// Interaction 0 is where handlers report their state to VerifyFlow together
					// with the interaction number.
					this._automation.VerifyFlow( currentState, _currentInteraction );
                    Boolean? __shwStatus = base.UtilBar.IsShowing;
                    // IsShowing is nullable; the bar is disabled only when it reports true, and a
                    // null or false value leaves it alone.
                    if(__shwStatus.GetValueOrDefault() && __shwStatus.HasValue) { 
                        this._logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                        base.UtilBar.Disable();
                    }

					// Integration answers correctly, Full answers incorrectly first
					if ( this._automation.TestMode == TestModes.Integration ) _answerCorrect = true;
					else if ( this._automation.TestMode == TestModes.Full ) _answerCorrect = false;
				} 
            }
            catch ( Exception ex ) { this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); }
        }
		/// <summary>
		/// State 100 has no automation input of its own: the base handler is passed to
		/// EmptyAutomationState together with the current state and interaction numbers.
		/// </summary>
		[State(100)]								// FindMatch_01
        public new void State1 () {

			this._automation.EmptyAutomationState( base.State1, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// At interaction 2, clicks each small piece in turn, one ClickPic press-and-release pair
        /// per piece.
        /// </summary>
        [State(200)]								// FindMatch_01
        public void ClickAPiece () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            // The interaction is read before the base state runs, so the switch acts on the
            // interaction this call started in, not on one the base call may have moved to.
            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ClickAPiece();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                // Interactions not listed in a switch get no automation input.
                switch (_currentInteraction) {
                    case 0: { 		// FLASHES  -- NON INTERACTION
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 2:	{		// CLICK A PIECE
						// Bounds check: once every piece has been clicked, later calls in
						// interaction 2 do nothing here.
						if ( _pieceToClickIndex < base.test_smallPieces.Length ) {
							this._logger.Info( "           200.1  ##############  CLICKING STORY PIECE - (" + _pieceToClickIndex + ")  ##############" );
							// Worked trace with three pieces: call 1 presses on piece 0 and
							// returns false; call 2 releases and returns true, so the index
							// becomes 1. Pieces 1 and 2 go the same way, and after six calls the
							// index is 3, equal to the length.
							Boolean clickFinished = ClickPic( base.test_smallPieces[_pieceToClickIndex], true );
							if ( clickFinished ) {
								_pieceToClickIndex ++;
							}
						}
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }        
        }
		/// <summary>
		/// Pass-through state 210, handled the same way as State1.
		/// </summary>
		[State(210)]								// FindMatch_01
        public new void ExplainPiece () {

			this._automation.EmptyAutomationState( base.ExplainPiece, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// At interaction 2 this calls OnMoveOnButton directly instead of clicking a sprite through
        /// ClickPic.
        /// </summary>
        [State(220)]								// FindMatch_01
        public void ExploreMore () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ExploreMore();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					// With no ClickPic there is no press-and-release pairing; OnMoveOnButton is
					// called on each call of this handler while the interaction is 2.
					case 2:	{		// MOVE ON BUTTON
						this.OnMoveOnButton();
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }        
        }
		/// <summary>
		/// Pass-through state 230.
		/// </summary>
		[State(230)]								// FindMatch_01
        public new void ExplanationRecap () {

			this._automation.EmptyAutomationState( base.ExplanationRecap, base.StateManager.State, base.StateManager.Interaction );
        }
		/// <summary>
		/// Story state 300; its only automation input is the story map icon click at interaction 9.
		/// </summary>
		[State(300)]								// FindMatch_01
        public void ReadStory () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ReadStory();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 9:	{		// CLICK STORY ICON
						// The return value is not used: each call while the interaction stays 9
						// either presses or releases, depending on whether the controller is
						// already processing a click.
						ClickPic( base.test_storyMapIcon, true );
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }        
        }
		/// <summary>
		/// Second pass over the pieces, this time to fill in answers; it shares _pieceToClickIndex
		/// with ClickAPiece, so the counter is reset first.
		/// </summary>
		[State(400)]								// FindMatch_01
        public void ChoosePieceToAnswer () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ChoosePieceToAnswer();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}


                switch (_currentInteraction) {
                    case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
                        break;
					}

					case 1:	{		// SHOW STORY MAP ICON
						// ClickAPiece may have left the index at the array length; without this
						// reset the bounds check at interaction 2 would skip every piece.
						_pieceToClickIndex = 0;
						break;
					}

					case 2:	{		// CLICK A PIECE
						// Same two-call press and release per piece as in ClickAPiece, starting
						// again from piece 0.
						if ( _pieceToClickIndex < base.test_smallPieces.Length ) {
							this._logger.Info( "             400.10 ##############  CLICKING STORY PIECE to Fill In - (" + _pieceToClickIndex + ")  ##############" );
							Boolean clickFinished = ClickPic( base.test_smallPieces[_pieceToClickIndex], true );
							if ( clickFinished ) {
								_pieceToClickIndex ++;
							}
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// Main question for DataSet 1: at interaction 2 it picks an illustration, clicks it, then
		/// clicks the decision button, and records which result state should follow.
		/// </summary>
		[State(500)]								// FindMatch_01
        public void WaitForAnswerPiece () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.WaitForAnswerPiece();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
					case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}
					case 2:	{		// CHOOSE AN ANSWER (MAIN)
						
						// Starts from test_selectedIndex, the index ForceCorrectPiece also clicks
						// to produce the correct result.
						Int32 __selectedIndex = base.test_selectedIndex;
						// Reset on each call, so the expectation always matches the option picked
						// on this call.
						_correctAnswerExpected = true;
						if ( !_answerCorrect  ) {
							// Wrong-answer search: takes the first enabled illustration whose
							// index differs from test_selectedIndex. Example: with
							// test_selectedIndex 0 and illustrations 1 and 2 enabled, index 1 is
							// picked; with test_selectedIndex 1 and illustration 0 disabled, index
							// 2 is picked.
							for( Int32 i = 0; i < base.test_testIllustrations.Length; i ++ ) {
								if ( (i !=  base.test_selectedIndex) && base.test_testIllustrations[i].IsEnabled ) {
									__selectedIndex = i;
									break;
								}
							}
							_correctAnswerExpected = false;
							// If no other illustration is enabled, the loop leaves the index
							// unchanged, the right option is clicked after all, and the
							// expectation goes back to true so CorrectPiece does not flag a
							// failure.
							if ( __selectedIndex == base.test_selectedIndex ) _correctAnswerExpected = true;
						}

						// Two-part answer over four calls: press on the option (false), release it
						// (true, _pressedSelection becomes true), press the decision button
						// (false), release it (true, _pressedSelection back to false).
						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_testIllustrations[__selectedIndex], true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }


        /// <summary>
        /// Reached after a wrong answer, which Full mode gives; this handler only checks that
        /// outcome at interaction 0.
        /// </summary>
        [State(600)]								// FindMatch_01
        public void IncorrectPiece () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.IncorrectPiece();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						// A true expectation here means the activity took the incorrect branch
						// although the option treated as correct was clicked, so the run is marked
						// failed.
						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// After a wrong answer the automation gives the right one: interaction 3 prepares, and
		/// interaction 4 clicks the test_selectedIndex illustration and then the decision button.
		/// </summary>
		[State(700)]								// FindMatch_01
        public void ForceCorrectPiece () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ForceCorrectPiece();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
                        break;
					}

					case 3:	{		// SET Check and Answer

						// Cleared so the first click at interaction 4 goes to the illustration
						// rather than the decision button, even if an earlier two-part answer was
						// left half done.
						_pressedSelection = false;

						// The forced answer is the right one, so CorrectPiece must come next and
						// its check must pass.
						_correctAnswerExpected = true;

						break;
					}

					case 4:	{		// CHOOSE ANSWER/CORRECT ANSWER
						
						if ( !_pressedSelection ) {
							// Uses test_selectedIndex directly, the same index WaitForAnswerPiece
							// steps around when answering wrong.
							if ( ClickPic( base.test_testIllustrations[base.test_selectedIndex], true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }
        }
		/// <summary>
		/// Checks at interaction 0 that a correct outcome was expected; reached after the first
		/// answer in Integration mode, or after ForceCorrectPiece in Full mode.
		/// </summary>
		[State(800)]								// FindMatch_01
        public void CorrectPiece () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.CorrectPiece();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						// A false expectation means a wrong option was clicked and yet the
						// activity judged it correct.
						if ( !_correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In CorrectAnswer State when Incorrect answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break; 
                }                
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }           
        }
		/// <summary>
		/// Pass-through state 900 before the second question type.
		/// </summary>
		[State(900)]								// FindMatch_01
        public new void AnotherTypeOfQuestion () {

			this._automation.EmptyAutomationState( base.AnotherTypeOfQuestion, base.StateManager.State, base.StateManager.Interaction );
        }
		/// <summary>
		/// Second question type for DataSet 1, answered with answer-bubble sprites instead of
		/// illustrations.
		/// </summary>
		[State(930)]
		public new void WaitForAnswerAnother () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.WaitForAnswerAnother();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
						
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						// Cleared on entry because this state starts a fresh two-part answer; a
						// leftover true value would send the first click to the decision button.
						_pressedSelection = false;

						break;
					}
					case 2:	{		// CHOOSE AN ANSWER (ANOTHER)
						
						// For this state bubble 1 is treated as correct and bubble 2 as the wrong
						// pick; IncorrectAnother later clicks bubble 1 to recover.
						IGraphic __selectedAnotherAnswer = base.test_answerBubble1;
						_correctAnswerExpected = true;
						if ( !_answerCorrect  ) {
							__selectedAnotherAnswer = base.test_answerBubble2;
							_correctAnswerExpected = false;
						}

						if ( !_pressedSelection ) {
							if ( ClickPic( __selectedAnotherAnswer, true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}
					
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }


        /// <summary>
        /// Full-mode branch after the wrong bubble: checks the outcome at interaction 0 and gives
        /// the right bubble at interaction 7.
        /// </summary>
        [State(1000)]								// FindMatch_01
        public void IncorrectAnother () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.IncorrectAnother();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}

						break;
					}
					// The bubble clicked here is the one WaitForAnswerAnother treats as correct,
					// so the expectation is set back to true and CorrectAnother should follow.
					case 7:	{		// CHECK

						_correctAnswerExpected = true;

						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_answerBubble1, true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// Last result check on the DataSet 1 question path before the LetsGo state.
		/// </summary>
		[State(1100)]								// FindMatch_01
        public void CorrectAnother () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.CorrectAnother();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
                    case 0: { 		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( !_correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In CorrectAnswer State when incorrect answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break; 
                }                
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }           
        }


        // PolishItUp_00

		[State(1600)]								// PolishItUp_00
        public void LetsGoState () { 
            // Closing state 1600 for DataSet 1, the even DataSets and any other unlisted value. At
            // interaction 4 it verifies and posts the overall result once, then passes control to
            // AutomationLetsGo on later calls.
            if(this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.LetsGoState();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}
                
                switch (_currentInteraction) {
                    case 0:

						// Only the entry report is made here; the result is not posted until
						// interaction 4.
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

                        break;

					case 4:	{ 		// PointsEarned

						// First call at interaction 4: VerifyFlowAtEnd receives the current
						// verdict, and its result becomes the posted value. Because _posted is set
						// before PostFinalResult, an exception there goes to the outer catch and
						// the post is not attempted again.
						if ( !_posted ) {
                            _passed = this._automation.VerifyFlowAtEnd( _passed );
							_posted = true;

							this._logger.Info( "Automation PostFinalResult - _passed = (" + _passed + ")" );
							this._automation.PostFinalResult( _passed );
						}
						else {
							// Each call after the post goes to AutomationLetsGo with this
							// instance.
							this._automation.AutomationLetsGo( this );
						}

						break;
					}
                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }        
        }


        // PolishItUp_02

		[State(1700)]								// PolishItUp_02
        public new void State1_2 () {

			// Pass-through state 1700, the first DataSet 3 state.
			this._automation.EmptyAutomationState( base.State1_2, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// DataSet 3 version of ClickAPiece, with the same two-call click per piece and the same
        /// bounds check at interaction 2.
        /// </summary>
        [State(1800)]								// PolishItUp_02
        public void ClickAPiece2 () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ClickAPiece2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES  -- NON INTERACTION
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 2:	{		// CLICK A PIECE
						// Stops once _pieceToClickIndex reaches the piece count; the index
						// advances only on a finished click.
						if ( _pieceToClickIndex < base.test_smallPieces.Length ) {
							this._logger.Info( "           1800.1  ##############  CLICKING STORY PIECE - (" + _pieceToClickIndex + ")  ##############" );
							Boolean clickFinished = ClickPic( base.test_smallPieces[_pieceToClickIndex], true );
							if ( clickFinished ) {
								_pieceToClickIndex ++;
							}
						}
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }        
        }
		/// <summary>
		/// Pass-through state 1810.
		/// </summary>
		[State(1810)]								// PolishItUp_02
        public new void ExplainPiece2 () {

			this._automation.EmptyAutomationState( base.ExplainPiece2, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// DataSet 3 version of ExploreMore; interaction 2 calls OnMoveOnButton.
        /// </summary>
        [State(1820)]								// PolishItUp_02
        public void ExploreMore2 () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ExploreMore2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 2:	{		// MOVE ON BUTTON
						this.OnMoveOnButton();
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }        
        }
		/// <summary>
		/// Pass-through state 1830.
		/// </summary>
		[State(1830)]								// PolishItUp_02
        public new void ExplanationRecap2 () {

			this._automation.EmptyAutomationState( base.ExplanationRecap2, base.StateManager.State, base.StateManager.Interaction );
        }
		/// <summary>
		/// DataSet 3 story state; the story map icon is clicked at interaction 9, as in ReadStory.
		/// </summary>
		[State(1900)]								// PolishItUp_02
        public void ReadStory2 () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ReadStory2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 9:	{		// CLICK STORY ICON
						// Return value not used; successive calls alternate press and release
						// while the interaction stays 9.
						ClickPic( base.test_storyMapIcon, true );
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }        
        }
		/// <summary>
		/// DataSet 3 fill-in pass over the pieces; the counter is reset at interaction 1, as in
		/// ChoosePieceToAnswer.
		/// </summary>
		[State(2000)]								// PolishItUp_02
        public void ChoosePieceToAnswer2 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ChoosePieceToAnswer2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}


                switch (_currentInteraction) {
                    case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
                        break;
					}

					case 1:	{		// SHOW STORY MAP ICON
						// Restarts the pass at piece 0 after ClickAPiece2 may have advanced the
						// index to the end.
						_pieceToClickIndex = 0;
						break;
					}

					case 2:	{		// CLICK A PIECE
						if ( _pieceToClickIndex < base.test_smallPieces.Length ) {
							this._logger.Info( "             400.10 ##############  CLICKING STORY PIECE to Fill In - (" + _pieceToClickIndex + ")  ##############" );
							Boolean clickFinished = ClickPic( base.test_smallPieces[_pieceToClickIndex], true );
							if ( clickFinished ) {
								_pieceToClickIndex ++;
							}
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// DataSet 3 main question; options are the test_testText sprites instead of illustrations,
		/// with the same selection rule as WaitForAnswerPiece.
		/// </summary>
		[State(2100)]								// PolishItUp_02
        public void WaitForAnswerPiece2 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.WaitForAnswerPiece2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {

					case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}
					case 2:	{		// CHOOSE AN ANSWER (MAIN)

						Int32 __selectedIndex = base.test_selectedIndex;
						_correctAnswerExpected = true;
						if ( !_answerCorrect  ) {
							// First enabled text option whose index differs from
							// test_selectedIndex. Example: test_selectedIndex 2 with options 0 and
							// 1 enabled picks 0.
							for( Int32 i = 0; i < base.test_testText.Length; i ++ ) {
								if ( (i !=  base.test_selectedIndex) && base.test_testText[i].IsEnabled ) {
									__selectedIndex = i;
									break;
								}
							}
							_correctAnswerExpected = false;
							// No other option enabled means the right one is clicked after all, so
							// a correct result is expected.
							if ( __selectedIndex == base.test_selectedIndex ) _correctAnswerExpected = true;
						}

						// Same four-call option-then-decision sequence as in WaitForAnswerPiece.
						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_testText[__selectedIndex], true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }


        /// <summary>
        /// DataSet 3 check after a wrong main answer.
        /// </summary>
        [State(2200)]								// PolishItUp_02
        public void IncorrectPiece2 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.IncorrectPiece2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						// Fails the run if the activity went to the incorrect branch while a
						// correct answer was expected.
						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// DataSet 3 recovery: interaction 3 prepares, and interaction 4 clicks the text option at
		/// test_selectedIndex and then the decision button.
		/// </summary>
		[State(2300)]								// PolishItUp_02
        public void ForceCorrectPiece2 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ForceCorrectPiece2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
                        break;
					}

					case 3:	{		// SET Check and Answer

						// Cleared so the option is clicked before the decision button at
						// interaction 4.
						_pressedSelection = false;

						_correctAnswerExpected = true;

						break;
					}

					case 4:	{		// CHOOSE ANSWER/CORRECT ANSWER
						
						if ( !_pressedSelection ) {
							// test_selectedIndex is the option treated as correct, so
							// CorrectPiece2 must follow.
							if ( ClickPic( base.test_testText[base.test_selectedIndex], true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }
        }
		/// <summary>
		/// DataSet 3 check after a main answer expected to be correct.
		/// </summary>
		[State(2400)]								// PolishItUp_02
        public void CorrectPiece2 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.CorrectPiece2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( !_correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In CorrectAnswer State when Incorrect answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break; 
                }                
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }           
        }
		/// <summary>
		/// Pass-through state 2500.
		/// </summary>
		[State(2500)]								// PolishItUp_02
        public new void AnotherTypeOfQuestion2 () {

			this._automation.EmptyAutomationState( base.AnotherTypeOfQuestion2, base.StateManager.State, base.StateManager.Interaction );
        }
		/// <summary>
		/// DataSet 3 second question type, answered with answer bubbles.
		/// </summary>
		[State(2530)]
		public new void WaitForAnswerAnother2 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.WaitForAnswerAnother2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
						
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						// Fresh two-part answer, so the option click has to come first.
						_pressedSelection = false;

						break;
					}
					case 2:	{		// CHOOSE AN ANSWER (ANOTHER)
						
						// For DataSet 3 bubble 2 is treated as correct and bubble 3 as the wrong
						// pick; IncorrectAnother2 clicks bubble 2 to recover.
						IGraphic __selectedAnotherAnswer = base.test_answerBubble2;
						_correctAnswerExpected = true;
						if ( !_answerCorrect  ) {
							__selectedAnotherAnswer = base.test_answerBubble3;
							_correctAnswerExpected = false;
						}

						if ( !_pressedSelection ) {
							if ( ClickPic( __selectedAnotherAnswer, true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}
					
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }


        /// <summary>
        /// DataSet 3 check after the wrong bubble, with the retry at interaction 6 rather than 7 as
        /// in IncorrectAnother.
        /// </summary>
        [State(2600)]								// PolishItUp_02
        public void IncorrectAnother2 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.IncorrectAnother2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						// A correct expectation on reaching an incorrect state marks the run as
						// failed.
						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}

						break;
					}
					// Gives bubble 2, the one WaitForAnswerAnother2 treats as correct, then the
					// decision button.
					case 6:	{		// CHECK

						_correctAnswerExpected = true;

						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_answerBubble2, true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// Last DataSet 3 result check before LetsGoState2.
		/// </summary>
		[State(2700)]								// PolishItUp_02
        public void CorrectAnother2 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.CorrectAnother2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
                    case 0: { 		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( !_correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In CorrectAnswer State when incorrect answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break; 
                }                
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }           
        }


        // PolishItUp_01

		[State(2800)]								// PolishItUp_01
        public void LetsGoState2 () { 
            // Closing state 2800 for DataSet 3, with the same once-only verify-and-post at
            // interaction 4 as LetsGoState.
            if(this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.LetsGoState2();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}
                
                switch (_currentInteraction) {
                    case 0:

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

                        break;

					case 4:	{ 		// PointsEarned

						// The first call at interaction 4 posts; later calls hand control to
						// AutomationLetsGo.
						if ( !_posted ) {
                            _passed = this._automation.VerifyFlowAtEnd( _passed );
							_posted = true;

							this._logger.Info( "Automation PostFinalResult - _passed = (" + _passed + ")" );
							this._automation.PostFinalResult( _passed );
						}
						else {
							this._automation.AutomationLetsGo( this );
						}

						break;
					}
                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }        
        }


        // PuzzleIt_02

		[State(3300)]								// PuzzleIt_02
        public new void State1_3 () {

			// Pass-through state 3300, the first DataSet 5 state.
			this._automation.EmptyAutomationState( base.State1_3, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// DataSet 5 version of ClickAPiece, with the same two-call click per piece.
        /// </summary>
        [State(3400)]								// PuzzleIt_02
        public void ClickAPiece3 () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ClickAPiece3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES  -- NON INTERACTION
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 2:	{		// CLICK A PIECE
						// Skips once every piece has been clicked.
						if ( _pieceToClickIndex < base.test_smallPieces.Length ) {
							this._logger.Info( "           3400.1  ##############  CLICKING STORY PIECE - (" + _pieceToClickIndex + ")  ##############" );
							Boolean clickFinished = ClickPic( base.test_smallPieces[_pieceToClickIndex], true );
							if ( clickFinished ) {
								_pieceToClickIndex ++;
							}
						}
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }        
        }
		/// <summary>
		/// Pass-through state 3410.
		/// </summary>
		[State(3410)]								// PuzzleIt_02
        public new void ExplainPiece3 () {

			this._automation.EmptyAutomationState( base.ExplainPiece3, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// DataSet 5 version of ExploreMore; interaction 2 calls OnMoveOnButton.
        /// </summary>
        [State(3420)]								// PuzzleIt_02
        public void ExploreMore3 () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ExploreMore3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 2:	{		// MOVE ON BUTTON
						this.OnMoveOnButton();
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }        
        }
		/// <summary>
		/// Pass-through state 3430.
		/// </summary>
		[State(3430)]								// PuzzleIt_02
        public new void ExplanationRecap3 () {

			this._automation.EmptyAutomationState( base.ExplanationRecap3, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// DataSet 5 story state; the story map icon click comes at interaction 18 here, not 9.
        /// </summary>
        [State(3500)]								// PuzzleIt_02
        public void ReadStory3 () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ReadStory3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 18:	{	// CLICK STORY ICON
						// Return value not used; each call at interaction 18 presses or releases
						// depending on the controller.
						ClickPic( base.test_storyMapIcon, true );
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }        
        }
		/// <summary>
		/// DataSet 5 fill-in pass; the counter is reset at interaction 1 before the pieces are
		/// clicked at interaction 2.
		/// </summary>
		[State(3600)]								// PuzzleIt_02
        public void ChoosePieceToAnswer3 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ChoosePieceToAnswer3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}


                switch (_currentInteraction) {
                    case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
                        break;
					}

					case 1:	{		// SHOW STORY MAP ICON
						// Restarts at piece 0 so the fill-in pass covers every piece again.
						_pieceToClickIndex = 0;
						break;
					}

					case 2:	{		// CLICK A PIECE
						if ( _pieceToClickIndex < base.test_smallPieces.Length ) {
							this._logger.Info( "             3600.10 ##############  CLICKING STORY PIECE to Fill In - (" + _pieceToClickIndex + ")  ##############" );
							Boolean clickFinished = ClickPic( base.test_smallPieces[_pieceToClickIndex], true );
							if ( clickFinished ) {
								_pieceToClickIndex ++;
							}
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// DataSet 5 main question on the test_testText options, with the same wrong-first rule as
		/// WaitForAnswerPiece2.
		/// </summary>
		[State(3700)]								// PuzzleIt_02
        public void WaitForAnswerPiece3 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.WaitForAnswerPiece3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {

					case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}
					case 2:	{		// CHOOSE AN ANSWER (MAIN)
						
						Int32 __selectedIndex = base.test_selectedIndex;
						_correctAnswerExpected = true;
						if ( !_answerCorrect  ) {
							// Picks the first enabled option other than test_selectedIndex when
							// answering wrong.
							for( Int32 i = 0; i < base.test_testText.Length; i ++ ) {
								if ( (i !=  base.test_selectedIndex) && base.test_testText[i].IsEnabled ) {
									__selectedIndex = i;
									break;
								}
							}
							_correctAnswerExpected = false;
							// No alternative enabled means the right option is clicked and a
							// correct result is expected.
							if ( __selectedIndex == base.test_selectedIndex ) _correctAnswerExpected = true;
						}

						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_testText[__selectedIndex], true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }


        /// <summary>
        /// DataSet 5 check after a wrong main answer.
        /// </summary>
        [State(3800)]								// PuzzleIt_02
        public void IncorrectPiece3 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.IncorrectPiece3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// DataSet 5 recovery with the option at test_selectedIndex at interaction 4.
		/// </summary>
		[State(3900)]								// PuzzleIt_02
        public void ForceCorrectPiece3 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ForceCorrectPiece3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
                        break;
					}

					case 3:	{		// SET Check and Answer

						// Interaction 3 prepares: option click first, correct result expected.
						_pressedSelection = false;

						_correctAnswerExpected = true;

						break;
					}

					case 4:	{		// CHOOSE ANSWER/CORRECT ANSWER
						
						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_testText[base.test_selectedIndex], true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }
        }
		/// <summary>
		/// DataSet 5 check after a main answer expected to be correct.
		/// </summary>
		[State(4000)]								// PuzzleIt_02
        public void CorrectPiece3 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.CorrectPiece3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( !_correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In CorrectAnswer State when Incorrect answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break; 
                }                
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }           
        }
		/// <summary>
		/// Pass-through state 4100.
		/// </summary>
		[State(4100)]								// PuzzleIt_02
        public new void AnotherTypeOfQuestion3 () {

			this._automation.EmptyAutomationState( base.AnotherTypeOfQuestion3, base.StateManager.State, base.StateManager.Interaction );
        }
		/// <summary>
		/// DataSet 5 second question type with answer bubbles.
		/// </summary>
		[State(4130)]
		public new void WaitForAnswerAnother3 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.WaitForAnswerAnother3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
						
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						// Fresh two-part answer, so the option click has to come first.
						_pressedSelection = false;

						break;
					}
					case 2:	{		// CHOOSE AN ANSWER (ANOTHER)
						
						// For DataSet 5 bubble 1 is treated as correct and bubble 3 as the wrong
						// pick; IncorrectAnother3 clicks bubble 1 to recover.
						IGraphic __selectedAnotherAnswer = base.test_answerBubble1;
						_correctAnswerExpected = true;
						if ( !_answerCorrect  ) {
							__selectedAnotherAnswer = base.test_answerBubble3;
							_correctAnswerExpected = false;
						}

						if ( !_pressedSelection ) {
							if ( ClickPic( __selectedAnotherAnswer, true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}
					
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }


        /// <summary>
        /// DataSet 5 check after the wrong bubble; the retry comes at interaction 8.
        /// </summary>
        [State(4200)]								// PuzzleIt_02
        public void IncorrectAnother3 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.IncorrectAnother3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}

						break;
					}
					case 8:	{		// CHECK

						// Bubble 1 is the one WaitForAnswerAnother3 treats as correct, so
						// CorrectAnother3 is expected next.
						_correctAnswerExpected = true;

						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_answerBubble1, true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// Last DataSet 5 result check before LetsGoState3.
		/// </summary>
		[State(4300)]								// PuzzleIt_02
        public void CorrectAnother3 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.CorrectAnother3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
                    case 0: { 		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( !_correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In CorrectAnswer State when incorrect answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break; 
                }                
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }           
        }


        // PuzzleIt_01

		[State(5500)]								// PuzzleIt_01
        public void LetsGoState3 () { 
            // Closing state 5500 for DataSet 5, with the same once-only verify-and-post at
            // interaction 4.
            if(this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.LetsGoState3();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}
                
                switch (_currentInteraction) {
                    case 0:

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

                        break;

					case 4:	{ 		// PointsEarned

						// _posted keeps the post to the first interaction-4 call; later calls go
						// to AutomationLetsGo.
						if ( !_posted ) {
                            _passed = this._automation.VerifyFlowAtEnd( _passed );
							_posted = true;

							this._logger.Info( "Automation PostFinalResult - _passed = (" + _passed + ")" );
							this._automation.PostFinalResult( _passed );
						}
						else {
							this._automation.AutomationLetsGo( this );
						}

						break;
					}
                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }        
        }


        // ReadItMatch_02

		[State(4400)]								// ReadItMatch_02
        public new void State1_4 () {

			// Pass-through state 4400, the first DataSet 7 state.
			this._automation.EmptyAutomationState( base.State1_4, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// DataSet 7 version of ClickAPiece, with the same two-call click per piece.
        /// </summary>
        [State(4500)]								// ReadItMatch_02
        public void ClickAPiece4 () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ClickAPiece4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES  -- NON INTERACTION
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 2:	{		// CLICK A PIECE
						// Skips once every piece has been clicked.
						if ( _pieceToClickIndex < base.test_smallPieces.Length ) {
							this._logger.Info( "           4500.1  ##############  CLICKING STORY PIECE - (" + _pieceToClickIndex + ")  ##############" );
							Boolean clickFinished = ClickPic( base.test_smallPieces[_pieceToClickIndex], true );
							if ( clickFinished ) {
								_pieceToClickIndex ++;
							}
						}
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }        
        }
		/// <summary>
		/// Pass-through state 4510.
		/// </summary>
		[State(4510)]								// ReadItMatch_02
        public new void ExplainPiece4 () {

			this._automation.EmptyAutomationState( base.ExplainPiece4, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// DataSet 7 version of ExploreMore; interaction 2 calls OnMoveOnButton.
        /// </summary>
        [State(4520)]								// ReadItMatch_02
        public void ExploreMore4 () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ExploreMore4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 2:	{		// MOVE ON BUTTON
						this.OnMoveOnButton();
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }        
        }
		/// <summary>
		/// Pass-through state 4530.
		/// </summary>
		[State(4530)]								// ReadItMatch_02
        public new void ExplanationRecap4 () {

			this._automation.EmptyAutomationState( base.ExplanationRecap4, base.StateManager.State, base.StateManager.Interaction );
        }


        /// <summary>
        /// DataSet 7 story state; the story map icon click comes at interaction 17.
        /// </summary>
        [State(4600)]								// ReadItMatch_02
        public void ReadStory4 () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ReadStory4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}

					case 17:	{	// CLICK STORY ICON
						// Return value not used; each call at interaction 17 presses or releases
						// depending on the controller.
						ClickPic( base.test_storyMapIcon, true );
						break;
					}

                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }        
        }
		/// <summary>
		/// DataSet 7 fill-in pass; the counter is reset at interaction 1.
		/// </summary>
		[State(4700)]								// ReadItMatch_02
        public void ChoosePieceToAnswer4 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ChoosePieceToAnswer4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}


                switch (_currentInteraction) {
                    case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
                        break;
					}

					case 1:	{		// SHOW STORY MAP ICON
						// Restarts at piece 0 after ClickAPiece4 may have advanced the index to
						// the end.
						_pieceToClickIndex = 0;
						break;
					}

					case 2:	{		// CLICK A PIECE
						if ( _pieceToClickIndex < base.test_smallPieces.Length ) {
							this._logger.Info( "             4700.10 ##############  CLICKING STORY PIECE to Fill In - (" + _pieceToClickIndex + ")  ##############" );
							Boolean clickFinished = ClickPic( base.test_smallPieces[_pieceToClickIndex], true );
							if ( clickFinished ) {
								_pieceToClickIndex ++;
							}
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// DataSet 7 main question on the test_testText options, with the same wrong-first rule.
		/// </summary>
		[State(4800)]								// ReadItMatch_02
        public void WaitForAnswerPiece4 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.WaitForAnswerPiece4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {

					case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
						break;
					}
					case 2:	{		// CHOOSE AN ANSWER (MAIN)
						
						Int32 __selectedIndex = base.test_selectedIndex;
						_correctAnswerExpected = true;
						if ( !_answerCorrect  ) {
							// Picks the first enabled option other than test_selectedIndex when
							// answering wrong.
							for( Int32 i = 0; i < base.test_testText.Length; i ++ ) {
								if ( (i !=  base.test_selectedIndex) && base.test_testText[i].IsEnabled ) {
									__selectedIndex = i;
									break;
								}
							}
							_correctAnswerExpected = false;
							// No alternative enabled means the right option is clicked and a
							// correct result is expected.
							if ( __selectedIndex == base.test_selectedIndex ) _correctAnswerExpected = true;
						}

						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_testText[__selectedIndex], true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }


        /// <summary>
        /// DataSet 7 check after a wrong main answer.
        /// </summary>
        [State(4900)]								// ReadItMatch_02
        public void IncorrectPiece4 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.IncorrectPiece4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// DataSet 7 recovery with the option at test_selectedIndex at interaction 4.
		/// </summary>
		[State(5000)]								// ReadItMatch_02
        public void ForceCorrectPiece4 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.ForceCorrectPiece4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
                    case 0: {		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );
                        break;
					}

					case 3:	{		// SET Check and Answer

						// Interaction 3 prepares: option click first, correct result expected.
						_pressedSelection = false;

						_correctAnswerExpected = true;

						break;
					}

					case 4:	{		// CHOOSE ANSWER/CORRECT ANSWER
						
						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_testText[base.test_selectedIndex], true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}
						break;
					}

                    default:  break;
                }
            }
			catch ( Exception ex ) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }
        }
		/// <summary>
		/// DataSet 7 check after a main answer expected to be correct.
		/// </summary>
		[State(5100)]								// ReadItMatch_02
        public void CorrectPiece4 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.CorrectPiece4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
                    case 0: { 		// FLASHES
						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( !_correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In CorrectAnswer State when Incorrect answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break; 
                }                
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }           
        }
		/// <summary>
		/// Pass-through state 5200.
		/// </summary>
		[State(5200)]								// ReadItMatch_02
        public new void AnotherTypeOfQuestion4 () {

			this._automation.EmptyAutomationState( base.AnotherTypeOfQuestion4, base.StateManager.State, base.StateManager.Interaction );
        }


		/// <summary>
		/// DataSet 7 second question type with answer bubbles.
		/// </summary>
		[State(5230)]
		public new void WaitForAnswerAnother4 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.WaitForAnswerAnother4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}


                switch (_currentInteraction) {
						
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						// Fresh two-part answer, so the option click has to come first.
						_pressedSelection = false;

						break;
					}
					case 2:	{		// CHOOSE AN ANSWER (ANOTHER)
						
						// For DataSet 7 bubble 3 is treated as correct and bubble 1 as the wrong
						// pick; IncorrectAnother4 clicks bubble 3 to recover.
						IGraphic __selectedAnotherAnswer = base.test_answerBubble3;
						_correctAnswerExpected = true;
						if ( !_answerCorrect  ) {
							__selectedAnotherAnswer = base.test_answerBubble1;
							_correctAnswerExpected = false;
						}

						if ( !_pressedSelection ) {
							if ( ClickPic( __selectedAnotherAnswer, true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}
					
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }


        /// <summary>
        /// DataSet 7 check after the wrong bubble; the retry comes at interaction 8.
        /// </summary>
        [State(5300)]								// ReadItMatch_02
        public void IncorrectAnother4 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.IncorrectAnother4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}

						break;
					}
					case 8:	{		// CHECK

						// Bubble 3 is the one WaitForAnswerAnother4 treats as correct, so
						// CorrectAnother4 is expected next.
						_correctAnswerExpected = true;

						if ( !_pressedSelection ) {
							if ( ClickPic( base.test_answerBubble3, true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}
                    default:  break;
                }
            }
			catch ( Exception ex ) { 
				this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
			}
        }
		/// <summary>
		/// Last DataSet 7 result check before LetsGoState4.
		/// </summary>
		[State(5400)]								// ReadItMatch_02
        public void CorrectAnother4 () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.CorrectAnother4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
                    case 0: { 		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( !_correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In CorrectAnswer State when incorrect answer was given!" );
							_passed = false;
						}
						break;
					}
                    default:  break; 
                }                
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }           
        }


        // ReadItMatch_01

		[State(5600)]								// ReadItMatch_01
        public void LetsGoState4 () { 
            // Closing state 5600 for DataSet 7, with the same once-only verify-and-post at
            // interaction 4.
            if(this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.LetsGoState4();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}
                
                switch (_currentInteraction) {
                    case 0:

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

                        break;

					case 4:	{ 		// PointsEarned

						// _posted keeps the post to the first interaction-4 call; later calls go
						// to AutomationLetsGo.
						if ( !_posted ) {
                            _passed = this._automation.VerifyFlowAtEnd( _passed );
							_posted = true;

							this._logger.Info( "Automation PostFinalResult - _passed = (" + _passed + ")" );
							this._automation.PostFinalResult( _passed );
						}
						else {
							this._automation.AutomationLetsGo( this );
						}

						break;
					}
                    default:  break;
                }
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }        
        }


        // FindMatch_02
        [State(1200)]								// FindMatch_02
        public void TTCIntro () {
            // Opening TTC state for the even DataSets: interaction 19 records the expectation, and
            // interaction 20 clicks a bubble chosen by DataSet and then the decision button.
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.TTCIntro();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}


                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						break;
					}
					// The expectation follows _answerCorrect, because the bubble clicked at
					// interaction 20 is the correct one only when _answerCorrect is true.
					case 19: {		// player interaction - default to correct

						_correctAnswerExpected = true;
						if ( !_answerCorrect ) _correctAnswerExpected = false;

						break;
					}

					// Example for DataSet 4 in Full mode: GetTTCIncorrect1 returns bubble 1, which
					// is pressed and released, then the decision button is pressed and released,
					// four calls in all.
					case 20: {		// CLICK CORRECT NEXT QUESTION BUTTON OR NOT

						if ( !_pressedSelection ) {
							if ( _answerCorrect ) {
								if ( ClickPic( GetTTCCorrect(), true) ) _pressedSelection = true;
							}
							else {
								if ( ClickPic( GetTTCIncorrect1(), true) ) _pressedSelection = true;
							}
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}

                    default: break;
                }
            }
            catch ( Exception ex ) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }     
        }
        /// <summary>
        /// Full mode only: checks the first wrong answer at interaction 0, then at interaction 4
        /// gives a second wrong bubble from GetTTCIncorrect2.
        /// </summary>
        [State(1300)]								// FindMatch_02
        public void TTCFirstIncorrect () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.TTCFirstIncorrect();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}


                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						// In Full mode TTCIntro left the expectation false, and nothing here
						// changes it, so it is still false when TTCSecondIncorrect checks.
						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}
						break;
					}
					case 4: {		// CLICK CORRECT NEXT QUESTION BUTTON OR NOT

						if ( !_pressedSelection ) {
							// GetTTCIncorrect2 always returns a bubble different from
							// GetTTCIncorrect1's for the same DataSet, so the second try is a new
							// wrong answer.
							if ( ClickPic( GetTTCIncorrect2(), true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}

                    default: break;
                }
            }
            catch ( Exception ex ) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }     
        }
        /// <summary>
        /// Checks the second wrong answer, then gives the correct bubble at interaction 8.
        /// </summary>
        [State(1400)]								// FindMatch_02
        public void TTCSecondIncorrect () {
            if (this._automation.CheckToEndActivity()) { 
                this.LetsGo(); 
                return; 
            }

            try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.TTCSecondIncorrect();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError (ex, base.StateManager.State, base.StateManager.Interaction);
				}


                switch (_currentInteraction) {
					case 0: {		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( _correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In Second InCorrectAnswer State when correct answer was given!" );
							_passed = false;
						}

						// Set right after the check because the only click left, at interaction 8,
						// is GetTTCCorrect, so TTCCorrect must follow.
						_correctAnswerExpected = true;

						break;
					}
					case 8: {		// CLICK CORRECT NEXT QUESTION BUTTON OR NOT

						if ( !_pressedSelection ) {
							if ( ClickPic( GetTTCCorrect(), true) ) _pressedSelection = true;
						}
						else {
							if ( ClickPic( base.test_decisionButton, true) ) _pressedSelection = false;
						}		
						break;
					}

                    default: break;
                }
            }
            catch ( Exception ex ) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction ); 
            }     
        }
		/// <summary>
		/// Final TTC check: fails the run if a wrong bubble led here.
		/// </summary>
		[State(1500)]								// FindMatch_02
        public void TTCCorrect () {
			if ( this._automation.CheckToEndActivity() ) { 
                this.LetsGo(); 
                return; 
            }

			try {
                //----------------------------------
                // INIT TRACKING STATE INTERACTIONS
                //----------------------------------
                _currentInteraction = base.StateManager.Interaction;

                try {
                    base.TTCCorrect();
				}
				catch ( Exception ex ) { 
					this._automation.LogActivityError( ex, base.StateManager.State, base.StateManager.Interaction );
				}
                

                switch (_currentInteraction) {
                    case 0: { 		// FLASHES

						this._automation.VerifyFlow( base.StateManager.State, _currentInteraction );

						if ( !_correctAnswerExpected ) {
							this._logger.Error( "**AUTOMATION TEST FAILED** - In CorrectAnswer State when Incorrect answer was given!" );
							_passed = false;
						}
                        break;
					}
                    default:  break; 
                }                
            }
            catch (Exception ex) { 
                this._automation.LogAutomationError( ex, base.StateManager.State, base.StateManager.Interaction );
            }           
        }


		#endregion


		#region Helper Methods


		// Returns whether or not we actually clicked the sprite
		private Boolean ClickPic( ISprite IGraphic, Boolean centered = true ) {

			// Two calls per click: when no click is in progress this call starts a click on the
			// sprite and returns false; the next call finds the controller processing it, releases
			// mouse button 0 and returns true. Callers advance their own progress only on true.
			if ( !_automation.Controller.IsProcessingClick ) {

				this._automation.Controller.ClickOnSprite( IGraphic, centered, 0, 0.0f, 0.0f, 10 );
				return false;
			}
			else {
				// The release does not check which sprite was pressed; whichever click the
				// controller is processing is finished and reported as done.
				this._automation.Controller.ReleaseMouseButton( 0, true );
				return true;
			}
		}


		/// <summary>
		/// Bubble treated as correct for each even DataSet: 2 gives bubble 1, 4 gives bubble 3, 6
		/// gives bubble 2, and 8 or any other value gives bubble 1. For each listed DataSet, this
		/// helper and the two GetTTCIncorrect helpers return three different bubbles.
		/// </summary>
		private IGraphic GetTTCCorrect() {
			switch ( this.DataSet ) {
				case 2 : {
					return base.test_answerBubble1;
				}
				case 4 : {
					return base.test_answerBubble3;
				}
				case 6 : {
					return base.test_answerBubble2;
				}
				case 8 : {
					return base.test_answerBubble1;
				}
				default : {
					return base.test_answerBubble1;
				}
			}
		}
		/// <summary>
		/// First wrong bubble, clicked by TTCIntro in Full mode: 2 gives bubble 2, 4 gives bubble
		/// 1, 6 gives bubble 3, and 8 or any other value gives bubble 2.
		/// </summary>
		private IGraphic GetTTCIncorrect1() {
			switch ( this.DataSet ) {
				case 2 : {
					return base.test_answerBubble2;
				}
				case 4 : {
					return base.test_answerBubble1;
				}
				case 6 : {
					return base.test_answerBubble3;
				}
				case 8 : {
					return base.test_answerBubble2;
				}
				default : {
					return base.test_answerBubble2;
				}
			}
		}
		/// <summary>
		/// Second wrong bubble, clicked by TTCFirstIncorrect: 2 gives bubble 3, 4 gives bubble 2, 6
		/// gives bubble 1, and 8 or any other value gives bubble 3.
		/// </summary>
		private IGraphic GetTTCIncorrect2() {
			switch ( this.DataSet ) {
				case 2 : {
					return base.test_answerBubble3;
				}
				case 4 : {
					return base.test_answerBubble2;
				}
				case 6 : {
					return base.test_answerBubble1;
				}
				case 8 : {
					return base.test_answerBubble3;
				}
				default : {
					return base.test_answerBubble3;
				}
			}
		}
		#endregion
	}
}
