/*
 * Runs an automated test of the affix activity by subclassing it. Each state method first runs the
 * activity's own state logic and logs any exception it throws, then, at chosen interactions,
 * verifies the expected flow or calls ProcessPage. ProcessPage is a step machine keyed on
 * _automation.State. It checks the column entries, clicks wrong and then correct word parts in the
 * prefix, base and suffix columns, presses the checkmark, cycles through actions, replays the
 * reward animation, and finally posts the result. A click sets the step to -1 or -2; those steps
 * release the mouse, stamp clicked and move on, so later steps wait MAXWAIT ms after each click.
 * Failures clear _passed, and setting _letsGo ends the test through the automation's EndTest flag.
 */
using System;
using System.Linq;
using SelvoVel.AffixAction;
using ValneRex.Attributes;
using ValneRex.Sprites;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Primitives;
using Lanvania.Automation.Interface;
using ValneRex;

namespace SelvoVel.Test_AffixAction {
	/// <summary>
	/// The Special mode is registered with 13, and step 0 of ProcessPage skips Special runs for any
	/// dataset other than 13.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.BugExposingTest, fullyImplemented: true)]
	[AutomationMode(TestModes.Special, 13, fullyImplemented: true)]
	[AutomationMode(TestModes.Production, fullyImplemented: true)]
	public class Test_AffixAction : Activities.AffixAction.AffixAction {
		/// <summary>
		/// Minimum milliseconds between a click and the next action in steps 1 to 4, 6 to 10 and
		/// 12; step 50 waits 1000 instead.
		/// </summary>
		const int MAXWAIT = 2000;
		readonly IAutomation _automation;
		readonly Interface.Framework.ILogger _logger;
		readonly IDateTime _dateTime;
		readonly IAutomationDetector _automationDetector;
		/// <summary>
		/// Copied from StateManager.Interaction before the base state runs, so each switch below
		/// acts on the interaction the state was entered with.
		/// </summary>
		int _currentInteraction = -1;
		/// <summary>
		/// Reads and writes the automation's EndTest flag; this class only ever sets it to true.
		/// </summary>
		bool _letsGo {
			set { _automation.EndTest = value; }
			get { return _automation.EndTest; }
		}

		/// <summary>
		/// Starts true and is only cleared, except at step 15, where VerifyFlowAtEnd's result
		/// replaces it.
		/// </summary>
		bool _passed = true;
		/// <summary>
		/// Offset from the end of Actions for the next action click in step 10; step 5 resets it to
		/// 0.
		/// </summary>
		int _action;
		/// <summary>
		/// Counts extra reward replays after the first play; step 14 fails the test when it exceeds
		/// 1.
		/// </summary>
		int _replayCount;
		/// <summary>
		/// Counts arrivals at step 4 past its wait; the third arrival leaves the column cycle for
		/// step 6.
		/// </summary>
		int _wordCount = 0;
		/// <summary>
		/// Lets step 10 send the first finished word back to step 6 once before it moves on to
		/// other branches.
		/// </summary>
		bool _firstWord = true;
		/// <summary>
		/// Cleared when steps 6 to 8 could not click a correct part, and checked at step 9.
		/// </summary>
		bool _clickCheck = true;
		bool _adjustedOnce = false;
		/// <summary>
		/// Starts as default(DateTime), so the first wait check passes at once.
		/// </summary>
		DateTime clicked;

		/// <summary>
		/// Registers this activity with the automation and sets step 0, so the first ProcessPage
		/// call starts with column validation.
		/// </summary>
		public Test_AffixAction(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector) : base(dependencies) {
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this, true);
			_automation.State = 0;
			_dateTime = datetime;
			_automationDetector = automationDetector;

			// Keys read as "state.interaction" and mostly match the pairs where the states below
			// call VerifyFlow directly or through ProcessPage; Production mode expects two more
			// entries, and CheckAnswer_State may add "8.4" later.
			_automation.Flow.Add("1.0", false);
			_automation.Flow.Add("1.-1", true);
			_automation.Flow.Add("2.4", false);
			_automation.Flow.Add("4.0", false);
			if ( _automation.TestMode == TestModes.Production ) {
				_automation.Flow.Add("4.12", false);
			}
			_automation.Flow.Add("5.0", false);
			_automation.Flow.Add("6.0", false);
			_automation.Flow.Add("6.5", false);
			if ( _automation.TestMode == TestModes.Production ) {
				_automation.Flow.Add("7.0", false);
			}
			_automation.Flow.Add("9.9", false);
			_automation.Flow.Add("10.1", true);
			_automation.Flow.Add("11.4", true);
			_automation.Flow.Add("12.3", true);
			_automation.Flow.Add("13.0", true);
			_automation.Flow.Add("13.3", true);
		}

		#region States
		[State(1)]
		public void Intro_State() {
			// States 1, 5 and 7 pass the base method to EmptyAutomationState instead of using the
			// try and switch pattern the other states use.
			_automation.EmptyAutomationState(base.Intro_State, StateManager.State, StateManager.Interaction);
		}

		[State(2)]
		public void Practice_State() {
			// Every full state method checks CheckToEndActivity first and returns before running
			// activity code once the test is ending.
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				// The inner catch logs activity faults as activity errors and lets the automation
				// still run; the outer catch logs faults of the automation code itself.
				try {
					base.Practice_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 4:
					ProcessPage(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(3)]
		public void CheckAnswer_State() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.CheckAnswer_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 0:
					// Only spelling-change runs expect state 8 interaction 4; the ContainsKey
					// check keeps the entry from being added again when this state repeats.
					if ( test_SpellingChange && !_automation.Flow.ContainsKey("8.4") ) _automation.Flow.Add("8.4", false);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(4)]
		public void Correct_State() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.Correct_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 0:
					// Interaction 0 only records the flow point; the click steps run at
					// interaction 12.
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
				case 12:
					ProcessPage(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(5)]
		public void FirstIncorrect_State() {
			_automation.EmptyAutomationState(base.FirstIncorrect_State, StateManager.State, StateManager.Interaction);
		}

		[State(6)]
		public void SecondIncorrect_State() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.SecondIncorrect_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
				case 5:
					ProcessPage(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(7)]
		public void PickAction_State() {
			_automation.EmptyAutomationState(base.PickAction_State, StateManager.State, StateManager.Interaction);
		}

		[State(8)]
		public void SpellingChange_State() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.SpellingChange_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 3:
					// Interaction 3 jumps straight to the highlight-click step 50; interaction 4
					// passes state 8, which makes step 10 route to 50 as well.
					_automation.State = 50;
					break;
				case 4:
					ProcessPage(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(9)]
		public void Reward_State() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.Reward_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 9:
					// Passing state 9 makes ProcessPage switch to the reward replay steps.
					ProcessPage(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(10)]
		public void SecondIncorrectClickMore_State() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.SecondIncorrectClickMore_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 1:
					ProcessPage(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(11)]
		public void OnePartWrong_State() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.OnePartWrong_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 4:
					ProcessPage(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(12)]
		public void TwoPartsWrong_State() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.TwoPartsWrong_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 3:
					ProcessPage(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(13)]
		public void AllPartsWrong_State() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.AllPartsWrong_State();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 0:
					_automation.VerifyFlow(StateManager.State, _currentInteraction);
					break;
				case 3:
					ProcessPage(StateManager.State, _currentInteraction);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}

		[State(-9999)]
		public void RewardScreenState() {
			if ( _automation.CheckToEndActivity() ) {
				LetsGo();
				return;
			}
			try {
				_currentInteraction = StateManager.Interaction;
				Exception ex;
				try {
					base.RewardScreenState();
				}
				catch ( Exception e ) {
					ex = e;
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch ( _currentInteraction ) {
				case 53:
					// Ends the test here without posting a result from this class.
					_automation.AutomationLetsGo(this);
					break;
				}
			}
			catch ( Exception e ) {
				_automation.LogAutomationError(e, StateManager.State, StateManager.Interaction);
			}
		}
		#endregion

		/// <summary>
		/// Clicks the correct entry of a column and returns true when it clicked or the correct
		/// entry was already chosen. An already chosen entry, a hidden column or a correct entry
		/// that is tried or grayed moves the step forward by one. A click sets step -1. A visible
		/// but empty column fails the test and returns without touching the step.
		/// </summary>
		private bool ClickOnCorrectWordInColumn(Column column, string colName) {
			bool ret = false;
			IText wordToClick = null;
			bool foundCorrectWord = false;

			if ( column.ChosenEntry == column.CorrectEntry ) {
				_logger.Info(string.Format("@@@@@ INFO @@@@@ Correct entry already selected {0} == {1}", column.ChosenEntry, column.CorrectEntry));
				// Advances even though the caller may have already rolled the step back by one, so
				// the net effect is moving to the next step.
				_automation.State += 1;
				return true;
			}

			if ( column.ColumnGraphic.Visible ) {
				if ( column.AffixList.Count == 0 ) {
					_logger.Error(string.Format("{0} is visible but has no elements.", colName));
					_passed = false;
					_letsGo = true;
					return false;
				}
				_logger.Info(string.Format("@@@@@ INFO @@@@@ Correct Word {0}", column.CorrectEntry));
				foreach ( var entry in column.AffixList ) {
					// Compared without case; when several entries match, the last clickable one is
					// clicked.
					if ( entry.Affix.GetText().ToLower() == column.CorrectEntry.ToLower() ) {
						foundCorrectWord = true;
						_logger.Info(string.Format("@@@@@ INFO @@@@@ Word: {0}, Already Tried: {1}, Is Grayed: {2}", entry.Affix.GetText(), entry.AlreadyTried, entry.Affix.IsGrayed));
						if ( !entry.AlreadyTried && !entry.Affix.IsGrayed ) {
							wordToClick = entry.Affix;
							ret = true;
						}
					}
				}
				// A missing correct word fails and ends the test, but the step still advances
				// below because wordToClick stays null.
				if ( !foundCorrectWord ) {
					_logger.Error(string.Format("Correct word NOT found in word list ({0})", column.CorrectEntry));
					_letsGo = true;
					_passed = false;
				}
				if ( wordToClick == null ) {
					_logger.Info(string.Format("Correct word already used {0}", colName));
					_automation.State += 1;
				}
				else {
					_logger.Info(string.Format("@@@@@ INFO @@@@@ Clicking on CORRECT word: {0}", wordToClick.GetText()));
					_automation.Controller.ClickOnSprite(wordToClick);
					_automation.State = -1;
				}
			}
			else {
				_logger.Info(string.Format("{0} column not visible", colName));
				_automation.State += 1;
			}
			return ret;
		}

		/// <summary>
		/// Clicks the last entry whose text differs, case-insensitively, from CorrectEntry and is
		/// neither tried nor grayed, and returns true only when it clicked. With nothing left to
		/// click, or a hidden column, it advances the step by one and returns false.
		/// </summary>
		private bool ClickOnWrongWordInColumn(Column column, string colName) {
			bool ret = false;
			IText wordToClick = null;

			if ( column.ColumnGraphic.Visible ) {
				if ( column.AffixList.Count == 0 ) {
					_logger.Error(string.Format("{0} is visible but has no elements.", colName));
					_letsGo = true;
					_passed = false;
					return ret;
				}

				foreach ( var entry in column.AffixList ) {
					if ( entry.Affix.GetText().ToLower() != column.CorrectEntry.ToLower() && !entry.AlreadyTried && !entry.Affix.IsGrayed ) {
						wordToClick = entry.Affix;
						ret = true;
					}
				}

				if ( wordToClick == null ) {
					_logger.Info(string.Format("No wrong {0} found", colName));
					_automation.State += 1;
				}
				else {
					_logger.Info(string.Format("@@@@@ INFO @@@@@ Clicking on WRONG word: {0}", wordToClick.GetText()));
					_automation.Controller.ClickOnSprite(wordToClick);
					_automation.State = -1;
				}
			}
			else {
				_logger.Info(string.Format("{0} column not visible", colName));
				_automation.State += 1;
			}

			return ret;
		}

		/// <summary>
		/// Flags entries whose text is blank after trimming. It keeps scanning, so every bad index
		/// is logged; an empty list counts as valid.
		/// </summary>
		private bool InvalidColumnEntry(Column col, string name) {
			bool invalid = false;
			int i = 0;
			foreach ( var item in col.AffixList ) {
				if ( item.Affix.GetText().Trim() == string.Empty ) {
					invalid = true;
					_logger.Error(string.Format("Invalid Column entry in {2} at index {0} ({1})", i, item.Affix.GetText(), name));
				}
				++i;
			}
			return invalid;
		}

		private void ProcessPage(int state, int interaction) {
			// Every call records the flow point first, even on calls that only wait.
			_automation.VerifyFlow(state, interaction);

			// On the reward state, any click step from 1 to 10 is cut over to 11. Steps of 0 or
			// less, such as a pending mouse release, and steps from 11 up are left alone.
			if ( state == 9 && _automation.State < 11 && _automation.State > 0 ) {	// Ending the reward state
				_automation.State = 11;
			}
			switch ( _automation.State ) {
			// Steps -2 and -1 differ only in ReleaseMouseButton's second argument; -2 follows the
			// point click of step 50. Both do nothing until the controller reports a click in
			// progress.
			case -2:
				if ( _automation.Controller.IsProcessingClick ) {
					_automation.Controller.ReleaseMouseButton(0, true);
					clicked = _dateTime.Now;
					_automation.PreviousState();
					_automation.State += 1;
				}
				break;
			case -1:
				if ( _automation.Controller.IsProcessingClick ) {
					_automation.Controller.ReleaseMouseButton(0, false);
					clicked = _dateTime.Now;
					_automation.PreviousState();
					_automation.State += 1;
				}
				break;
			case 0:	// Validate all the columns, we should have some words in them
				// Special runs of other datasets go straight to the end verification at step 15.
				if ( _automation.TestMode == TestModes.Special && DataSet != 13 ) {
					_logger.Info(string.Format("Skipping 'Special' test for dataset {0}", DataSet));
					_automation.State = 15;
					break;
				}
				if ( InvalidColumnEntry(PrefixColumn, "Prefix") ) {
					_passed = false;
				}
				if ( InvalidColumnEntry(BaseColumn, "Base") ) {
					_passed = false;
				}
				if ( InvalidColumnEntry(SufixColumn, "Sufix") ) {
					_passed = false;
				}
				// One bad column is enough to skip all clicking and go to the end verification.
				if ( !_passed ) {
					_automation.State = 15;
				}
				else {
					_automation.State += 1;
				}
				break;
			case 1:
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;
				// Example: with no wrong prefix left, ClickOnWrongWordInColumn moves 1 to 2, the
				// decrement returns to 1, and ClickOnCorrectWordInColumn then either clicks and
				// sets -1, or adds one again to reach 2.
				if ( !ClickOnWrongWordInColumn(PrefixColumn, "prefix") ) {
					_automation.State -= 1;	// stay in this state, clicked on the right word
					ClickOnCorrectWordInColumn(PrefixColumn, "prefix");
				}
				break;
			case 2:
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;
				if ( !ClickOnWrongWordInColumn(BaseColumn, "base") ) {
					_automation.State -= 1;	// stay in this state, clicked on the right word
					ClickOnCorrectWordInColumn(BaseColumn, "base");
				}
				break;
			case 3:
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;
				if ( !ClickOnWrongWordInColumn(SufixColumn, "sufix") ) {
					_automation.State -= 1;	// stay in this state, clicked on the right word
					ClickOnCorrectWordInColumn(SufixColumn, "sufix");
				}
				break;
			case 4:
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;	// wait a bit for the dictionary stuff to pop up
				++_wordCount;
				// Example: the first and second arrivals press the checkmark, and step 5 then
				// restarts the cycle at 1; the third arrival jumps to 6.
				if ( _wordCount >= 3 ) {						// Force a flop to force an incorrect path
					_automation.State = 6;
				}
				else {
					// An unclickable checkmark fails and ends the test, but the click below is
					// still sent.
					if ( !CheckMark.IsClickable ) {
						_passed = false;
						_logger.Error("Unable to click on checkmark to check word when it should be ready.");
						_letsGo = true;
					}
					_logger.Info(string.Format("@@@@@ INFO @@@@@ Press checkmark for word: {0}", CreatedWord.GetText()));
					_automation.Controller.ClickOnSprite(CheckMark);
					_automation.State = -1;
				}
				break;
			case 5:
				_action = 0;
				_automation.State = 1;
				break;
			case 6:
				// Cleared before the wait check, so step 10 cannot send a word back to 6 a second
				// time.
				_firstWord = false;
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;
				_logger.Info("@@@@@ INFO @@@@@ Selecting Prefix part");
				// BugExposingTest and Special try a wrong prefix before the correct one;
				// Production clicks only the correct part.
				if ( _automation.TestMode == TestModes.BugExposingTest || _automation.TestMode == TestModes.Special ) {
					if ( !ClickOnWrongWordInColumn(PrefixColumn, "prefix") ) {
						_automation.State -= 1;	// stay in this state, clicked on the right word
						if ( !ClickOnCorrectWordInColumn(PrefixColumn, "prefix") ) {
							_clickCheck = false;
						}
					}
				}
				else {
					if ( !ClickOnCorrectWordInColumn(PrefixColumn, "prefix") ) {
						_clickCheck = false;
					}
				}
				break;
			case 7:
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;		//wait to get feedback for the last click on prefix
				_logger.Info("@@@@@ INFO @@@@@ Selecting Base part");
				if ( _automation.TestMode == TestModes.BugExposingTest || _automation.TestMode == TestModes.Special ) {
					if ( !ClickOnWrongWordInColumn(BaseColumn, "base") ) {
						_automation.State -= 1;	// stay in this state, clicked on the right word
						if ( !ClickOnCorrectWordInColumn(BaseColumn, "base") ) {
							_logger.Warning(string.Format("Unable to find base word part ({0})", BaseColumn.CorrectEntry));
							_clickCheck = false;
						}
					}
				}
				else {
					if ( !ClickOnCorrectWordInColumn(BaseColumn, "base") ) {
						_clickCheck = false;
					}
				}
				break;
			case 8:
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;		//wait to get feedback for the last click on base
				_logger.Info("@@@@@ INFO @@@@@ Selecting Sufix part");
				// Unlike steps 6 and 7, Special mode does not try a wrong suffix; only
				// BugExposingTest does.
				if ( _automation.TestMode == TestModes.BugExposingTest ) {
					if ( !ClickOnWrongWordInColumn(SufixColumn, "sufix") ) {
						_automation.State -= 1;	// stay in this state, clicked on the right word
						if ( !ClickOnCorrectWordInColumn(SufixColumn, "sufix") ) {
							_clickCheck = false;
						}
					}
				}
				else {
					if ( !ClickOnCorrectWordInColumn(SufixColumn, "sufix") ) {
						_clickCheck = false;
					}
				}
				break;
			case 9:
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;		// wait to get feedback for the last click on sufix
				// A failed part click ends the test, but the checkmark is still pressed for the
				// word as it stands.
				if ( !_clickCheck ) {
					_letsGo = true;
					_passed = false;
					_logger.Error("Unable to click on a new word part");
				}
				_logger.Info(string.Format("@@@@@ INFO @@@@@ Press checkmark for word: {0}", CreatedWord.GetText()));
				_automation.Controller.ClickOnSprite(CheckMark);
				_automation.State = -1;
				break;
			case 10:		// check # of words from dataset, or go back and flop for V3
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;
				// The order of checks matters: the first word always goes back to 6, then
				// spelling-change pages go to 50, and interaction 7 idles at this step without
				// advancing.
				if ( _firstWord ) {
					_automation.State = 6;
					_firstWord = false;
				}
				else if ( state == 8 )         // work around of 2 feedback screens in manipularies 4+
					_automation.State = 50;
				else if ( interaction == 7 ) // verify it before going into reward screen
					break;
				else {
					// Actions are clicked from the end. Example with 3 actions: _action 0, 1 and 2
					// pick indexes 2, 1 and 0, and _action then wraps back to 0.
					int i = Actions.Count - _action - 1;
					_logger.Info(string.Format("Clicking on Action {0} entry {1}", Actions[i].MediaName, i));
					_automation.Controller.ClickOnSprite(Actions[i]);
					_automation.State = -1;
					if ( _action >= Actions.Count - 1 )
						_action = 0;
					else
						_action++;
				}
				break;
			case 11:
				// Outside the reward page, step 11 starts another word at step 6.
				if ( state == 9 ) {	// On reward page, replay the video
					_automation.State = 12;
					_replayCount = 0;
				}
				else {
					_automation.State = 6;
				}
				break;
			case 12:
				if ( (_dateTime.Now - clicked).TotalMilliseconds < MAXWAIT ) break;
				// Stays on this step until the replay button becomes clickable.
				if ( ReplyButton.IsClickable ) {
					_automation.Controller.ClickOnSprite(ReplyButton);
					_automation.State = -1;
				}
				break;
			case 13:
				// A clickable button after a replay counts one more replay and goes back to 12;
				// the log adds 1 so the first play is included.
				if ( ReplyButton.IsClickable ) {
					++_replayCount;
					_automation.State = 12;
				}
				else {
					_logger.Info(string.Format("Replayed Reward Animation {0} times", _replayCount + 1));
					_automation.State += 1;
				}
				break;
			case 14:
				// Example: the button staying clickable after two replays leaves _replayCount at
				// 2, which fails the test.
				if ( _replayCount > 1 ) {
					_logger.Error("Able to reply video more then 2 times");
					_passed = false;
				}
				_automation.State += 1;
				break;
			case 15:
				_passed = _automation.VerifyFlowAtEnd(_passed);
				// Steps 15, 20 and 21 run in order: merge the flow check into the result, post it,
				// then end the test on every later call.
				_automation.State = 20; // Now tell the _automation it's done
				break;
			case 20:
				string pass = _passed ? "Passed" : "Failed";
				_logger.Info(string.Format("Final result: {0} TestMode: {1} Dataset: {2}", pass, _automation.TestMode, DataSet));
				_automation.PostFinalResult(_passed);
				_automation.State += 1;
				break;
			case 21:
				_automation.AutomationLetsGo(this);
				break;
			case 50:        // Workaround for manipulary 4
				// Waits 1000 ms instead of MAXWAIT before looking for the highlight.
				if ( (_dateTime.Now - clicked).TotalMilliseconds < 1000 ) break;
				if ( CreatedWord.IsHighlighted ) {
					_logger.Info(string.Format("{0} has a highlight.. find it and click on it {1}", CreatedWord.GetText(), SpellingChanges));
					// The index of '|' in SpellingChanges is the character position to click; the
					// loop scans the sprite's x pixels for the first one that maps to that
					// position.
					int mouse = SpellingChanges.IndexOf('|');
					for ( int i = 0; i < CreatedWord.Width; i++ ) {
						var mid = CreatedWord.Height / 2.0;
						// Uses Height in GUI mode and NaturalHeight otherwise to find the vertical
						// middle of the word.
						if ( !_automationDetector.IsGUIMode) {
							mid = CreatedWord.NaturalHeight / 2.0;
						}

						Point loc = new Point(i, mid);	// Mid point of the height of the sprite, should work for SD
						int position = CreatedWord.ConvertLocationToCharacterPosition(loc);
						if ( position == mouse ) {
							Point l = new Point(i, mid);
							_logger.Info(string.Format("Adding dot at index {1} point {0}", l, position));
							// Adds the sprite's Location to the local point before it is passed to
							// ClickOnPoint.
							l += CreatedWord.Location;
							_automation.Controller.ClickOnPoint(l);
							_automation.State = -2;
							// Leaves only the pixel scan; when no pixel matches, the step is
							// unchanged and the scan repeats on the next call.
							break;
						}
					}
				}
				else {
					// With no highlight left, step 51 returns to step 10.
					_automation.State += 1;
				}
				break;
			case 51:
				_automation.State = 10;
				break;
			}
		}
	}
}
