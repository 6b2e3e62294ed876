/*
 * Runs the JazzChants activity as an automated test of its standalone state only. Setup, PlayChant
 * and AgainOrLetsGo hand their base code to EmptyAutomationState unchanged. StandAlone lets the
 * base state run and then acts on the interaction it read first: interaction 2 records a start
 * time, interaction 3 compares the elapsed time with the chant's duration, and interaction 6 posts
 * the result once and then leaves. Outside GUI mode the constructor also sets up a fixed list of
 * extra audio, graphics and a video before it declares the flow.
 */
using System;
using SelvoVel.JazzChants;
using ValneRex.Primitives;
using Lanvania.Automation;
using ValneRex.Attributes;
using Lanvania.Automation.Interface;

namespace SelvoVel.Test_JazzChants__Standalone
{
    [AutomationActivityTest]
    public partial class Test_JazzChants__Standalone : JazzChants.JazzChants
    {
        /// <summary>
        /// The interactions of the standalone state that this test acts on: its first, the start and
        /// the end of the chant, and the wait for Next.
        /// </summary>
        private static class Interaction
        {
            public const int Init = 0;
            public const int Get_Test_Time = 2;
            public const int Verify_Play_Time = 3;
            public const int Lets_Go = 6;
        }

        /// <summary>
        /// JazzChants' state numbers, by the names this test gives them.
        /// </summary>
        private static class State
        {
            public const int Setup = 1;
            public const int Play_Chant = 2;
            public const int Again_Or_LetsGo = 3;
            public const int Standalone = 10;
        }

        private readonly IAutomation _automation;
        private readonly ValneRex.Framework.ILogger _logger;
        private IDateTime _dateTime;
        private readonly IAutomationDetector _automationDetector;
        /// <summary>
        /// Set only at Get_Test_Time, so the play time is measured from interaction 2; before that
        /// it holds default(DateTime).
        /// </summary>
        private DateTime _startTime;
        private bool _letsGo
        {
            get { return _automation.EndTest; }
            set { _automation.EndTest = value; }
        }
        /// <summary>
        /// Makes the result go out once; later calls at Lets_Go leave through AutomationLetsGo.
        /// </summary>
        private bool _posted = false;
        private bool _passed = true;
        /// <summary>
        /// -1 matches no interaction case until StandAlone stores the current interaction.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Tolerance in milliseconds either side of the chant duration; a 30000 ms chant passes
        /// with 18000 to 42000 ms of measured time.
        /// </summary>
        private int TimeBuffer = 12000;

        public Test_JazzChants__Standalone(ActivityDependencies dependencies, IAutomation auto, IDateTime datetime, IAutomationDetector automationDetector) : base(dependencies)
        {
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            _automation.State = 0;
            _dateTime = datetime;
            _automationDetector = automationDetector;

            // The extra assets are set up only when not in GUI mode.
            if (!_automationDetector.IsGUIMode)
            {
                AccountForSpecialAudioFilesThatAreNotUsedYet();
            }
                
            // Only Setup and StandAlone are entered into the flow, as "1.0" and "10.0", both
            // starting false.
            _automation.Flow.Add(string.Format("{0}.0", State.Setup), false);
            _automation.Flow.Add(string.Format("{0}.0", State.Standalone), false);
        }

    	[State((int)State.Setup)]
        public void Setup()
        {
            // The base Setup is handed to EmptyAutomationState with the current state and
            // interaction; this test adds no step here, and likewise in PlayChant and
            // AgainOrLetsGo.
            _automation.EmptyAutomationState(base.Setup, StateManager.State, StateManager.Interaction);
        }

        [State((int)State.Play_Chant)]
        public void PlayChant()
        {
            _automation.EmptyAutomationState(base.PlayChant, StateManager.State, StateManager.Interaction);
        }

        [State((int)State.Again_Or_LetsGo)]
        public void AgainOrLetsGo()
        {
            _automation.EmptyAutomationState(base.AgainOrLetsGo, StateManager.State, StateManager.Interaction);
        }
        
        [State((int)State.Standalone)]
        public void StandAlone()
        {
            // When the automation asks to end the activity, LetsGo runs in place of both the base
            // state and the test step.
            if (_automation.CheckToEndActivity())
            {
                LetsGo();
            }
            else
            {
                try
                {
                    // Read before base.StandAlone, so the switch acts on the step this call began
                    // in even if the base code moves StateManager on.
                    _currentInteraction = StateManager.Interaction;

                    try
                    {
                        base.StandAlone();
                    }
                    catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case (int)Interaction.Init:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;
                        case (int)Interaction.Get_Test_Time:
                            // Marks the start of the timed chant; Verify_Play_Time subtracts this
                            // from the current time.
                            _startTime = _dateTime.Now;
                            break;
                        case (int)Interaction.Verify_Play_Time:
                            VideoPlayTimeVerification();
                            break;
                        case (int)Interaction.Lets_Go:
                        {
                            // The first call folds the flow check into _passed and posts it; every
                            // later call at this interaction leaves through AutomationLetsGo.
                            if (!_posted)
                            {
                                _passed = _automation.VerifyFlowAtEnd(_passed);
                                _logger.Info("*** === DEBUG === *** - Final result posted" + _passed, false);
                                _posted = true;
                                _automation.PostFinalResult(_passed);
                            }
                            else
                                _automation.AutomationLetsGo(this);
                            break;
                        }
                    }
                }
                catch (Exception e) { _automation.LogAutomationError(e, StateManager.State, StateManager.Interaction); }
            }
        }
        private void VideoPlayTimeVerification()
        {
            _logger.Info("                              @@@@@@@@@@@ Verify Video Play Time @@@@@@@@@@@@", false);
            // The window is the chant duration ± TimeBuffer; a duration under 12000 ms gives a
            // negative minimum, so only the too-long check can fail then.
            double minTime = test_chant.Duration.TotalMilliseconds - TimeBuffer;
            double maxTime = test_chant.Duration.TotalMilliseconds + TimeBuffer;
            double actualTime = (_dateTime.Now - _startTime).TotalMilliseconds;
            _logger.Info("@@@@@@@@@@@ - Min Expected Time = " + minTime + " < Actual = " + actualTime + " < Max Expected Time = " + maxTime + " @@@@@@@@@@@@", false);

            //only check GUI as the TestFrameWork assumes playback is instanteous
            if (actualTime < minTime && _automationDetector.IsGUIMode)
            {
                _passed = false;
                _logger.Error("**AUTOMATION TEST FAILED** - Video playback was too short (tested in gui mode only) - VideoTime = (" + actualTime + "), expectedTime = (" + minTime + ")");
            }

            if (actualTime > maxTime && _automationDetector.IsGUIMode)
            {
                _passed = false;
                _logger.Error("**AUTOMATION TEST FAILED** - Video playback was too long (tested in gui mode only) - VideoTime = (" + actualTime + "), expectedTime = (" + maxTime + ")");
            }
        }
        /// <summary>
        /// Registers three narration clips as AudioRequirement.Optional, eight graphics and one
        /// video; the video is disposed as soon as it is created since its using block is empty.
        /// </summary>
        private void AccountForSpecialAudioFilesThatAreNotUsedYet()
        {
			InitializeAudio("JC_1",ValneRex.Enum.AudioType.Narration,ValneRex.Enum.AudioRequirement.Optional,true);
			InitializeAudio("JC_2",ValneRex.Enum.AudioType.Narration,ValneRex.Enum.AudioRequirement.Optional,true);
			InitializeAudio("JC_3",ValneRex.Enum.AudioType.Narration,ValneRex.Enum.AudioRequirement.Optional,true);

            InitializeGraphic("listenagain_dim", null, false, true);                
            InitializeGraphic("playbutton", null, false, true);           
            InitializeGraphic("playbutton_hi", null, false, true);          
            InitializeGraphic("playdepressed", null, false, true);         
            InitializeGraphic("recordbutton_dim", null, false, true);       
            InitializeGraphic("slider_dim", null, false, true);       
            InitializeGraphic("background", null, false, true);                
            InitializeGraphic("TitleScreen", null, false, true);               

            using (InitializeVideo("Overview", null, true))
            {
            }            
        }
    }
}
