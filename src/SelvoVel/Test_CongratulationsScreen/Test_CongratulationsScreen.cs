#pragma warning disable 108 // new keyword hiding

using Lanvania.Automation.Interface;
using ValneRex.Attributes;
using SelvoVel.CongratulationsScreen;
using ValneRex.Framework;
using System;
using ValneRex.Primitives;

namespace SelvoVel.Test_CongratulationsScreen {	
	/// <summary>
	/// Test_CongratulationsScreen:CongratulationsScreen
	/// </summary>
	[AutomationActivityTest]
    public class Test_CongratulationsScreen : CongratulationsScreen.CongratulationsScreen
    {
		private readonly Lanvania.Automation.IAutomation _automation;
		private readonly ILogger _logger;
        private DateTime _startTime;
        private readonly IDateTime _autoDateTime;
        private bool posted = false;
		private bool _passed = true;
		private int _currentInteraction = -1;
    	private bool imageCompareDone = false;
	    private string ImageName = string.Empty;
        private string ImageBeingCompared = string.Empty;

		public Test_CongratulationsScreen(ActivityDependencies dependencies, Lanvania.Automation.IAutomation auto, IAutomationDetector automationDetector, IDateTime dateTime) : base(dependencies)
        {
            _autoDateTime = dateTime;
            _automation = auto;
            _logger = dependencies.Logger;

			_automation.SetupAutomation(this, true);

            // Only outside GUI mode.
            if (!automationDetector.IsGUIMode)
                AccountForSpecialAudioFilesThatAreNotUsedYet();

            _autoDateTime = dateTime;
            // Registers the expected step sequence: interaction 0 of Initial, then interaction 0
            // of AudioEnded. VerifyFlow in each case 0 checks against these entries.
            _automation.Flow.Add(string.Format("{0}.0", (int)CongratulationsScreenState.Initial), false);
            _automation.Flow.Add(string.Format("{0}.0", (int)CongratulationsScreenState.AudioEnded), false);
        }

        public override bool IsPrintingEnabled
        {
            // Always true, so the printer path used by the test can be reached.
            get { return true; }
        }

        [State((int)CongratulationsScreenState.Initial)]
		public void State1()
		{
			// When automation asks to end, the activity skips its normal state work and leaves.
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}
			
			try {
				_currentInteraction = StateManager.Interaction;
				// The inner try keeps activity errors apart from automation errors, so the
				// interaction switch still runs after the activity step throws.
				try {
					Certificate_State();
				} catch(Exception ex) {
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch(_currentInteraction)
				{
					case 0: 
						_automation.VerifyFlow(StateManager.State, _currentInteraction);
						break;
					
					// At interaction 5 the test presses print, which moves on to the finish step.
					case 5: 
						OnPrinterButton(); 
						break;
				}
			} catch(Exception ex) {
				_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
			}
		}

        [State((int)CongratulationsScreenState.AudioEnded)]
        public void State2()
		{
			if (_automation.CheckToEndActivity())
			{
				LetsGo();
				return;
			}

			try {
				_currentInteraction = StateManager.Interaction;
				try {
					Finish_State();
				} catch(Exception ex) {
					_automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
				}
				switch(_currentInteraction)
				{
					case 0: 
						_automation.VerifyFlow(StateManager.State, _currentInteraction); 
						break;
					
					case 2: 
                        // Selects the subdirectory and the file name that the comparison uses.
                        ImageName = "CertificateScreen";
						_automation.TakeScreenshot(FirstScreenshotDone);
					    _startTime = _autoDateTime.Now;
					    break;
					
					case 3: 
	                    // Waits more than 2000 ms after the screenshot request, and also waits for
	                    // the comparison callback, before the run is finished. The final result is
	                    // posted only once, and later ticks only call AutomationLetsGo.
	                    if ((_autoDateTime.Now - _startTime).TotalMilliseconds > 2000)
	                    {
	                    	if (imageCompareDone)
	                    	{
	                            if (!posted)
	                            {
	                                // The flow check at the end is combined with the image result,
	                                // so either one can fail the run.
	                                _passed = _automation.VerifyFlowAtEnd(_passed);
	                                posted = true;
	                                _logger.Info("    #########  Automation PostFinalResult - _passed = (" + _passed + ")");
	                                _automation.PostFinalResult(_passed);
	                            }
	                            else
	                                _automation.AutomationLetsGo(this);						
							}
						}
					    break;
				}
			} catch(Exception ex) {
				_automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
			}
		}

        public override void OnPrinterButton()
        {
            // Goes straight to AudioEnded, so State2 runs the finish step and the screenshot
            // sequence.
            StateManager.GoToState((int) CongratulationsScreenState.AudioEnded);
        }

		private void FirstScreenshotDone(byte[] image)
		{
			// Cleared here so that interaction 3 cannot finish before this comparison reports
			// back.
			imageCompareDone = false;
			if (_automation.Verbose)
				_logger.Info("Screenshot Done");

			var ImageSubDirectories = new System.Collections.Generic.List<string>();
			ImageSubDirectories.Add("Test_CS_" + ImageName);

			// Used only for log messages. For example, DataSet "A" gives
			// "A-CertificateScreen.png".
			ImageBeingCompared = DataSet + "-" + ImageName + ".png";
			_automation.CompareImage(image, ImageSubDirectories, "CongratulationsScreen", DataSet, ImageCompareDone);
		}

		private void ImageCompareDone(string result)
		{
			if (_automation.Verbose)
				_logger.Info("Compare Image Done: " + result);

			// Lowercased so that the match ignores the case the server uses.
			switch (result.ToLower())
			{
				case "pass":
					_logger.Info("Image compare passed for (" + ImageBeingCompared + ")!");
					break;
				case "fail":
					_logger.Error("Image compare failed for (" + ImageBeingCompared + ")!");
					// Only "fail" and unknown results clear _passed. Disabled comparison and no
					// server connection leave the outcome unchanged.
					_passed = false;
					break;
				case "pass - new image saved":
					_logger.Warning("New baseline image saved.");
					break;
				case "disabled": case "screenshots disabled":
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
			// Set after every branch, including unknown results, so the finish step is never
			// blocked by an odd result string.
			imageCompareDone = true;
		}

	    /// <summary>
	    /// These audio files are defined in the activity but not triggered until later.
	    /// This is an odd result of what the UX team asked for. Until the animations are done,
	    /// the audio should not play because in this case the instruction is there, and they 
	    /// didn't want that verbal command there too. They want to wait until the first animations
	    /// are done. Those particular animations haven't been completed yet so this activity is
	    /// in a holding pattern. Therefore, we add the audio text files here so that the tests
	    /// can pass for now and we can fix those methods to add the audio text files when they
	    /// are called. 
	    /// 
	    /// We are not compiling the activity into the automation exe; hence this call.
	    /// If we are compiling into the Automation exe, we 
	    /// don't need this call.
	    /// </summary>
	    private void AccountForSpecialAudioFilesThatAreNotUsedYet()
	    {
            InitializeAudio("Instruct1");
        }
    }
}
