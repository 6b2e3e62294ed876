/*
 * Drives the MisPrimerosLibritos book activity through an automated Listen-mode run. Each numbered
 * state method first runs the product's own step and then performs the test's action for the
 * current interaction. On pages where words are read or recorded, the test takes one screenshot
 * per page and compares it with a baseline through callbacks, then clicks every selectable word in
 * turn before pressing Record, Stop or Play, turning the page or finishing. Shared flags carry
 * state between calls: a failure sets _letsGo so the next state call ends the activity, and
 * ClickLetsGo posts the final result once.
 */
using System;
using System.Collections.Generic;
using SelvoVel.DecodableBooks;
using SelvoVel.MisPrimerosLibritos;
using Lanvania.Automation;
using ValneRex.Enum;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Sprites;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.UI;
using ValneRex.Factory;

namespace SelvoVel.Test_MisPrimerosLibritos__Listen
{
	/// <summary>
	/// Runs as an automation test in Normal mode with Spanish; it inherits the product activity and
	/// calls each base state method before adding automated input.
	/// </summary>
	[AutomationActivityTest]
    [AutomationModeAttribute(ValneRex.Attributes.TestModes.Normal, QuaviTix.Language.Spanish)]
	public class Test_MisPrimerosLibritos__Listen: MisPrimerosLibritos.MisPrimerosLibritos
	{
		readonly IAutomation _automation;
		readonly ILogger _logger;
        readonly IDateTime _dateTime;
        DateTime _startTime;
		/// <summary>
		/// Set on any failure; once true, CheckLetsGo calls LetsGo at the start of every state
		/// method and the method returns without doing anything else.
		/// </summary>
		bool _letsGo;
        /// <summary>
        /// Makes ClickLetsGo post the final result only once; later calls hand control to
        /// AutomationLetsGo instead.
        /// </summary>
        bool _posted;
        /// <summary>
        /// Word-click cursor for the current page: _wordIndex indexes _wordsAndInstances, and this
        /// flag becomes true only when a call finds the index already past the end.
        /// </summary>
        bool _allWordsOnPageClicked;
        int _wordIndex;
		/// <summary>
		/// Filled from the current page's SelectableWords at interaction 0 of ReadPage and
		/// EnableRecording; each entry gives the word and which occurrence of it to click.
		/// </summary>
		List<WordOccurrence> _wordsAndInstances;
		/// <summary>
		/// Holds what the last touch-screen PageTurn returned; while true, TurnPage issues no
		/// further swipe until ReadPage or PlayRecording resets it at interaction 0.
		/// </summary>
		bool _turnPageTouchScreen;
		/// <summary>
		/// Base name of the current screenshot, set in TakeImage and used to build both baseline
		/// and log names in ScreenshotDone.
		/// </summary>
		string _imageName;
        string _imageBeingCompared;
		/// <summary>
		/// Read before the base call, so the switch in each state acts on the interaction that was
		/// current on entry even if the base step changes StateManager.Interaction.
		/// </summary>
		int _currentInteraction = -1;
        /// <summary>
        /// Overall verdict; a failed or unrecognised image compare clears it, and VerifyFlowAtEnd
        /// combines it with the flow check before posting.
        /// </summary>
        bool _passed = true;
        /// <summary>
        /// Cleared when a screenshot arrives and set again when its comparison reports back; word
        /// clicks and navigation wait while it is false. It starts true so the first page is not
        /// blocked.
        /// </summary>
        bool _isImageCompareFinished = true;
        /// <summary>
        /// Limits TakeImage to one screenshot per page visit; reset at interaction 0 of ReadPage
        /// and EnableRecording.
        /// </summary>
        bool _hasTakenImage;
		
        /// <summary>
        /// Binds the automation to this activity and turns off verbose controller logging, which
        /// also silences the screenshot and compare info lines. It then hides the UtilBar and
        /// registers the expected flow entries, formatted as "1.0", "2.0" and so on.
        /// </summary>
        public Test_MisPrimerosLibritos__Listen(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IBookFactory bookFactory)
            : base(dependencies, bookFactory)
		{
            _dateTime = dateTime;
			_automation = auto;
			_logger = dependencies.Logger;
			_automation.SetupAutomation(this);
			_automation.Controller.Verbose=false;
            UtilBar.Disable();
			//Create book
			_automation.Flow.Add(string.Format("{0}.0",1),false);				
			
			//Read Page
			_automation.Flow.Add(string.Format("{0}.0",2),false);
			
			// Entries "3.0" through "8.0" exist only in Listen mode; in any other mode only states
			// 1 and 2 are expected.
			if(BookMode==BookMode.Listen)
			{
				//Record mode instruction
				_automation.Flow.Add(string.Format("{0}.0",3),false);
				//Enable recording
				_automation.Flow.Add(string.Format("{0}.0",4),false);
				//Recording started
				_automation.Flow.Add(string.Format("{0}.0",5),false);
				//Recording finished
				_automation.Flow.Add(string.Format("{0}.0",6),false);
				//Play recording
				_automation.Flow.Add(string.Format("{0}.0",7),false);
				//Record instruction
				_automation.Flow.Add(string.Format("{0}.0",8),false);		
			}
		}
		
		/// <summary>
		/// State 1 builds the book through the base class; at interaction 0 it verifies the flow
		/// and disables the UtilBar again if it is showing.
		/// </summary>
		[State(1)]
		public void CreateBook()
		{
			CheckLetsGo();if(_letsGo){return;}
            try
            {
                _currentInteraction=StateManager.Interaction;
                // A product exception posts a false result and sets _letsGo, but execution still
                // falls through to the switch below; the next state call then ends the activity.
                try
                {
			        base.CreateBook();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
				switch(_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State,_currentInteraction);
                        if (UtilBar.IsShowing == true)
                        {
                            _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
                            UtilBar.Disable();
                        }
					break;
				}
			}
			catch(Exception ex)
			{
				// Exceptions from the test's own steps, such as indexing in ClickOnWord, are
				// logged with state, interaction and automation state, post a false result and set
				// _letsGo.
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, ex.Message,_automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}
		
		/// <summary>
		/// State 2 resets the per-page word cursor, screenshot flag and touch page-turn flag at
		/// interaction 0. At interaction 3, called repeatedly, it screenshots the page, clicks one
		/// word per call, and then finishes or turns the page.
		/// </summary>
		[State(2)]//The first Touch occurs during the Read Page State
		public void ReadPage()
		{
			CheckLetsGo();if(_letsGo){return;}
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.ReadPage();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
				
				switch(_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State,_currentInteraction);
					_allWordsOnPageClicked = false;
                    _wordIndex = 0;
                    // Reads the list for Book.CurrentPage, so it reflects whichever page is
                    // current at this interaction; later clicks index into this list.
                    _wordsAndInstances = Book.Pages[Book.CurrentPage].SelectableWords;
					_turnPageTouchScreen = false;
                    _hasTakenImage = false;
					break;
				case 3:
                    TakeImage();
                    // While a comparison is outstanding this interaction does nothing and simply
                    // tries again on the next call.
                    if (_isImageCompareFinished)
                    {
                        if (_allWordsOnPageClicked == false)
                            ProcessWordClicks();
                        else
                        {
                            // Example: with HighestAvailablePage 5, pages 0 to 4 are turned and
                            // page 5 ends the run through ClickLetsGo.
                            if (Book.CurrentPage == Book.HighestAvailablePage)
                                ClickLetsGo();
                            else
                                TurnPage();
                        }
                    }
				break;
				}
			}
			catch(Exception ex)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, ex.Message,_automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}
		
		/// <summary>
		/// State 3 only runs the base step and verifies the flow at interaction 0.
		/// </summary>
		[State(3)]
		public void RecordModeInstructions()
		{
			CheckLetsGo();if(_letsGo){return;}
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.RecordModeInstructions();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
				switch(_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State,_currentInteraction);
					break;
				}
			}
			catch(Exception ex)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, ex.Message,_automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}
		
		/// <summary>
		/// State 4 mirrors ReadPage: interaction 0 resets the word cursor, and interaction 2
		/// screenshots the page and clicks every word. Once all words are clicked, it presses the
		/// Record button.
		/// </summary>
		[State(4)]
		public void EnableRecording()
		{
			CheckLetsGo();if(_letsGo){return;}
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.EnableRecording();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
				
				switch(_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State,_currentInteraction);
					_allWordsOnPageClicked = false;
					_wordIndex = 0;
                    _wordsAndInstances = Book.Pages[Book.CurrentPage].SelectableWords;
                    _hasTakenImage = false;
					break;
				case 2:
                    TakeImage();
                    if (_isImageCompareFinished)
                    {
                        if (_allWordsOnPageClicked == false)
                            ProcessWordClicks();
                        else
                        {
                            // A click still in progress is released first (button 0), so Record is
                            // pressed on a later call.
                            if (_automation.Controller.IsProcessingClick)
                                _automation.Controller.ReleaseMouseButton(0, true);
                            else
                                _automation.Controller.ClickOnSprite(ButtonPanel.Record.Button);
                        }
                    }
				break;
				}
			}
			catch(Exception ex)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, ex.Message,_automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}
		
		/// <summary>
		/// State 5 notes the start time from the injected clock at interaction 2. At interaction 3
		/// it returns early until at least 1000 ms have passed, then presses Stop, releasing any
		/// click in progress first. Example: calls at 400 and 900 ms return, while a call at 1000
		/// ms or later acts.
		/// </summary>
		[State(5)]
		public void RecordingStarted()
		{
			CheckLetsGo();if(_letsGo){return;}
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.RecordingStarted();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
				switch(_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State,_currentInteraction);
					break;
				case 2:
                    _startTime = _dateTime.Now;
					break;
				case 3:
                    if (((_dateTime.Now - _startTime).TotalMilliseconds) < 1000)
                        return;
					else
                    {
                        if (_automation.Controller.IsProcessingClick)
                            _automation.Controller.ReleaseMouseButton();
                        else
						    _automation.Controller.ClickOnSprite(ButtonPanel.Stop.Button);
                    }
				break;
			}
			}
			catch(Exception ex)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, ex.Message,_automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}
		
		/// <summary>
		/// State 6 presses Play at interaction 1, or releases the mouse if a click is still being
		/// processed, so the press lands on a later call.
		/// </summary>
		[State(6)]
		public void RecordingFinished()
		{
			CheckLetsGo();if(_letsGo){return;}
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
				    base.RecordingFinished();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
				switch(_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State,_currentInteraction);
					break;
				case 1:
                    if (_automation.Controller.IsProcessingClick)
                        _automation.Controller.ReleaseMouseButton();
                    else
                        _automation.Controller.ClickOnSprite(ButtonPanel.Play.Button);
					break;
				}
			}
			catch(Exception ex)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, ex.Message,_automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}
		
		/// <summary>
		/// State 7 clears the touch page-turn flag at interaction 0 so a new swipe can be issued;
		/// interaction 5 ends the run on the highest available page and turns the page otherwise.
		/// </summary>
		[State(7)]
		public void PlayRecording()
		{
			CheckLetsGo();if(_letsGo){return;}
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.PlayRecording();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
				
				switch(_currentInteraction)
				{
				case 0:
					_automation.VerifyFlow(StateManager.State,_currentInteraction);
					_turnPageTouchScreen = false;
					break;
				case 5:
					if(Book.CurrentPage == Book.HighestAvailablePage)
						ClickLetsGo();
					else
						TurnPage();
				break;
				}
			}
			catch(Exception ex)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, ex.Message,_automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}
		
		/// <summary>
		/// State 8 presses Play at interaction 3 when no click is in progress and otherwise
		/// releases the current one.
		/// </summary>
		[State(8)]
		public void RecordInstruction()
		{
			CheckLetsGo();if(_letsGo){return;}
            try
            {
                _currentInteraction = StateManager.Interaction;
                try
                {
                    base.RecordInstruction();
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Test FAILED in State:Interaction {0}:{1} due to Product exception : {2}",StateManager.State, StateManager.Interaction, ex.Message));
                    _logger.Error(ex.StackTrace);
                    _automation.PostFinalResult(false);
                    _letsGo = true;
                }
                switch (_currentInteraction)
                {
				case 0:
					_automation.VerifyFlow(StateManager.State,_currentInteraction);
					break;
				case 3:
                    if (!_automation.Controller.IsProcessingClick)
                        _automation.Controller.ClickOnSprite(ButtonPanel.Play.Button);
                    else
                        _automation.Controller.ReleaseMouseButton();
					break;
				}
			}
			catch(Exception ex)
			{
				_logger.Error(string.Format("Script error in State: {0} Interaction: {1} Automation State {3} : {2}",StateManager.State, StateManager.Interaction, ex.Message,_automation.State));
				_logger.Error(ex.StackTrace);
				_automation.PostFinalResult(false);
				_letsGo = true;
			}
		}

        /// <summary>
        /// Starts at most one screenshot per page visit, with page 0 named "CoverPage" and page 3
        /// named "Page-3"; ScreenshotDone then receives the bytes.
        /// </summary>
        void TakeImage()
        {
            if (_hasTakenImage == false)
            {
                _hasTakenImage = true;                
                _imageName = Book.CurrentPage==0?"CoverPage":"Page-"+Book.CurrentPage;
                _automation.TakeScreenshot(ScreenshotDone);
            }
        }

        /// <summary>
        /// Two-step finish that acts only while the LetsGo button is enabled. The first call
        /// combines the flow check with _passed and posts the final result, and any later call
        /// leaves through AutomationLetsGo.
        /// </summary>
        void ClickLetsGo()
        {
            if (NavBar.IsButtonEnabled(NavBarButton.LetsGo))
            {
                if (_posted == false)
                {
                    _passed = _automation.VerifyFlowAtEnd(_passed);
                    _logger.Info("***DEBUG*** - Final result posted");
                    _posted = true;
                    _automation.PostFinalResult(_passed);
                }
                else
                {
                    _automation.AutomationLetsGo(this);
                }
            }
        }

		/// <summary>
		/// Advances one step per call: if mouse button 0 is still down it only releases it,
		/// otherwise it clicks the next word. Example: with 2 words and the button released between
		/// calls, the calls click word 0, click word 1, then set _allWordsOnPageClicked; an empty
		/// list sets it on the first unpressed call.
		/// </summary>
		void ProcessWordClicks()
		{
			_automation.Controller.CreateMouseIndicator(this);		

			if(!_allWordsOnPageClicked)
			{
				if(_automation.Controller.IsMouseButtonPressed(0))
				{
					_automation.Controller.ReleaseMouseButton();
				}
				else
				{
					if(_wordIndex<_wordsAndInstances.Count)
					{
                        ClickOnWord(_wordsAndInstances[_wordIndex].Word, _wordsAndInstances[_wordIndex].Occurrence);
						_wordIndex ++;
					}
					else
					{	
						_allWordsOnPageClicked = true;
					}
				}	
			}
		}
		
		/// <summary>
		/// Clicks the centre of the first rectangle returned for that occurrence of the word on the
		/// current page; a rectangle centred at (120, 40) gives a click at (120, 40). If no
		/// rectangle comes back, r[0] throws and the calling state's outer catch fails the test.
		/// </summary>
		public void ClickOnWord(string word, int occurrence=1)
		{
            QuaviTix.Rect[] r = Book.Pages[Book.CurrentPage].GetWordRects(word, occurrence);
            double x = r[0].Center.X;
            double y = r[0].Center.Y;
            QuaviTix.Point p = new QuaviTix.Point(x, y);
			_automation.Controller.ClickOnPoint(p);
		}
		
		/// <summary>
		/// On a touch screen, issues one PageTurn over the page background and stores its result,
		/// using offsets 160 and 15 in Listen mode and 0 and 0 otherwise. Without touch, it
		/// alternates between clicking the forward page-turn indicator, when clickable, and
		/// releasing the held click on the next call.
		/// </summary>
		public void TurnPage()
		{
			//Turn Page
				if(IsTouchScreen)
				{
					if(_turnPageTouchScreen == false)
					{
						int x = 0;
						int y = 0;
						if(BookMode == BookMode.Listen)
						{
							x = 160;
							y = 15;
						}						
						_turnPageTouchScreen = _automation.Controller.PageTurn(Book.Pages[Book.CurrentPage].BackgroundImage,this,_automation, -1, x, y);
					}
				}
				else
				{
					if(_automation.Controller.IsProcessingClick == false)
					{
						if(Book.ForwardPageTurnIndicatorGraphic.IsClickable)
							_automation.Controller.ClickOnSprite(Book.ForwardPageTurnIndicatorGraphic, false);
					}
					else
					{
						_automation.Controller.ReleaseMouseButton(0, true);
					}
				}
		}
		
		/// <summary>
		/// Logs a page-turn failure, posts a false result and sets _letsGo so the next state call
		/// ends the activity.
		/// </summary>
		void TurnPageError()
		{
			_logger.Error("Unable to turn page");
			_automation.PostFinalResult(false);
			_letsGo = true;
		}

		/// <summary>
		/// Called first in every state method; each caller then checks _letsGo itself and returns,
		/// so no test action runs after a failure.
		/// </summary>
		public void CheckLetsGo()
		{
			if(_letsGo)
				LetsGo();
		}

        /// <summary>
        /// Screenshot callback: marks the comparison as pending and sends the bytes to CompareImage
        /// with the baseline name list, the activity name and DataSet, using ImageCompareDone as
        /// the result callback.
        /// </summary>
        private void ScreenshotDone(byte[] image)
        {
            _isImageCompareFinished = false;
            if (_automation.Controller.Verbose)
                _logger.Info("Screenshot Done");
            // Image Name: Test_MisPrimerosLibritos__Listen_CoverPage
            //             or Test_MisPrimerosLibritos__Listen_Page-#
            //             # is the page number
            string sTestType = BookMode == BookMode.Record ? "Record" : "Listen";
            // sTestType is "Record" when the mode is Record and "Listen" otherwise, so a Listen
            // run compares against a name like "Test_MisPrimerosLibritos__Listen_Page-3".
            List<string> listImageNamesOldStyle = new List<string>() { "Test_MisPrimerosLibritos__" + sTestType + "_" + _imageName };
            // Used only in the pass and fail log lines; for example, DataSet "A" on page 2 gives
            // "A-Page-2.png".
            _imageBeingCompared = DataSet + "-" + _imageName + ".png";
            _automation.CompareImage(image, listImageNamesOldStyle, "MisPrimerosLibritos", DataSet, ImageCompareDone);
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. Only "fail" and unrecognised strings clear
        /// _passed, while a new baseline, a disabled compare or no server connection leave the
        /// verdict unchanged. The flag set at the end releases the waiting state interactions.
        /// </summary>
        private void ImageCompareDone(string result)
        {
            if (_automation.Controller.Verbose)
                _logger.Info("Compare Image Done: " + result);
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed for (" + _imageBeingCompared + ")!");
                    break;
                case "fail":
                    _logger.Error("Image compare failed for (" + _imageBeingCompared + ")!");
                    _passed = false;
                    break;
                case "pass - new image saved":
                    _logger.Warning("New baseline image saved.");
                    break;
                case "disabled":
                case "screenshots disabled":
                    _logger.Info("Image compare disabled.");
                    break;
                case "not connected to automation server":
                    _logger.Info("Not Connected to Automation Server.");
                    break;
                default:
                    _logger.Error("Unknown result returned from ImageCompare: " + result);
                    _passed = false;
                    break;
            }
            _isImageCompareFinished = true;
        }
	}
}
