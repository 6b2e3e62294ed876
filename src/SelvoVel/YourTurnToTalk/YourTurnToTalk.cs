/*
 * Runs a record-and-listen activity as a six-state machine: a splash screen and intro video, then
 * a loop in which the child hears a phrase, records it with on-screen record and stop buttons, and
 * hears it played back. Each state method switches on StateManager.Interaction to run one step at
 * a time, and steps that call WaitFor wait on audio, video or an animation before the next step.
 * DataSet picks a row of segment names, and _currentPhrase walks through that row. Each recording
 * is made under its segment name, and LetsGo gathers them all. The recorder UI is built in
 * SetupRecorder and disposed in Outro on every pass, so its button handlers are attached again to
 * fresh objects on each loop.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.YourTurnToTalk
{
    [ProductFeature(ValneRex.Enum.Product.BeyondFirstWords)]
    [ActivityVisibility(ReleaseLevel.Alpha)]
    public class YourTurnToTalk : Activity
    {
        #region Constants

        /// <summary>
        /// Frame the record button is held on while recording; Playback seeks it back to frame 1
        /// once recording ends.
        /// </summary>
        private const int DEPRESSEDFRAME = 2;
        /// <summary>
        /// State ids used by the State attributes and by GoToState; the normal path runs 1 through
        /// 6, and Outro leads back to 2 for a retry or the next phrase.
        /// </summary>
        protected const int Intro_State = 1;
        protected const int SetupRecorder_State = 2;
        protected const int WaitForRecord_State = 3;
        protected const int Record_State = 4;
        protected const int Playback_State = 5;
        protected const int Outro_State = 6;
        #endregion Constants

        #region Variables

        private IGraphic _background;
        private IGraphic _recorder;
        private IGraphic _recorderBackground;
        private IGraphic _stillShot;
        private IGraphic _screen;
        private IGraphic _recordHighlight;
        private IGraphic _stopHighlight;

        private IGraphic _introGraphic;

		// Phrases
		private AudioSequence _instruct1;
        /// <summary>
        /// Built in Outro and played there only when a retry is still allowed and more phrases
        /// remain.
        /// </summary>
        private AudioSequence _repeatInstruct;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
		private AudioSequence _instruct6;
		private IAudio _instruct7;
        private IAudio _instruct9;
        private AudioSequence _instruct10;
        private IAudio _instruct11;
        private IAudio _introMusic;
        private AudioSequence _instruct12;


		private IAnimation _recordButton;
        private IAnimation _stopButton;
        private IAnimation _reels;
        private IAnimation _mikeStop;

		private IGraphic _wavFormGraphic; 
		private IMicVisualizer _micVisualizer;

        private IVideo _video;

        // Data
		private string[][] _videoSegments;
        /// <summary>
        /// Segment name of the phrase being recorded; the same string names the recording for Start
        /// and PlayRecording, and LetsGo reads raw audio by it.
        /// </summary>
        private string _currentRecordingName;
        /// <summary>
        /// 1-based position in the current data set's row; also builds the phrase audio name, e.g.
        /// 2 gives "phrase2".
        /// </summary>
        private int _currentPhrase;
        /// <summary>
        /// Length of the DataSet row, set during Intro; once _currentPhrase reaches it, Outro
        /// offers LetsGo instead of MoveOn.
        /// </summary>
        private int _numphrases;
        /// <summary>
        /// Finished recordings of the current phrase; Outro allows another try only while this is
        /// below 2, and OnMoveOnButton resets it.
        /// </summary>
        private int _numRecordingsCurrentPhrase;
        private bool _recordBool = false;

        /// <summary>
        /// Cleared after the first pass, so the flashing walkthrough with instruct4 and instruct5
        /// plays once per activity.
        /// </summary>
        private bool _firstTimeInState2;

		/// <summary>
		/// Limits a recording's length; created anew in Record on each pass, and stopped either in
		/// RecordTimer_Fired or by the stop button.
		/// </summary>
		private IActivityTimer _recordTimer;

		#endregion Variables

		#region Properties

        /// <summary>
        /// Protected accessors exposing the recorder graphic and both buttons to derived classes.
        /// </summary>
        protected IGraphic test_recorder
        {
            get
            {
                return _recorder;
            }
        }

		protected IAnimation test_recordButton
		{
			get
			{
				return _recordButton;
			}
		}

		protected IAnimation test_stopButton
		{
			get
			{
				return _stopButton;
			}
		}

		#endregion Properties

		#region Instantiation

		public YourTurnToTalk(ActivityDependencies dependencies)
            : base(dependencies)
        {
		}

		protected override void Init()
		{
			// One row per data set, picked by DataSet - 1, so DataSet must be 1 to 15; each row
			// lists the segments recorded in order, e.g. DataSet 4 gives please, thankYou,
			// youreWelcome.
			_videoSegments = new string[][]
			{
			    new[] {"hello", "goodbye"},
			    new[] {"comeHere"},
			    new[] {"whatIsThis"},
			    new[] {"please", "thankYou", "youreWelcome"},
			    new[] {"whatsYourName"},
			    new[] {"whereIsIt", "hereItIs"},
			    new[] {"iLikeIt", "iDontLikeIt"},
			    new[] {"iDontUnderstand"},
			    new[] {"itsYourTurn"},
			    new[] {"excuseMe", "imSorry"},
			    new[] {"whatDoYouWantToDo"},
			    new[] {"howsTheWeather"},
			    new[] {"whereAreYouGoing"},
			    new[] {"howAreYou"},
                new[] {"whatHappensNext"}
			};
            // Starts at 1 because the value serves both as a 1-based index and inside audio names.
            _currentPhrase = 1;
            _numphrases = 0;
            _numRecordingsCurrentPhrase = 0;

            _firstTimeInState2 = true;
		}

		#endregion Instantiation

        #region StateMachine

        [State(Intro_State)]
        public void Introduction()
        {
			// Shows the splash with music, plays the intro video, then lays out the background and
			// recorder, plays the opening instructions and enables the recorder as the way into
			// SetupRecorder.
			switch (StateManager.Interaction)
			{

				case 0:

					_introGraphic = InitializeGraphic("YTTSplashScreen");
					_introMusic = InitializeAudio("IntroAudio", AudioType.Resources);

					break;

				case 1:

					_introGraphic.Location = new Point(0, 0);

					StateManager.WaitFor(AudioManager.PlayInstruction(_introMusic));

					break;

				case 2:

					// Input is disabled here and enabled again only in step 7, after all intro
					// audio has played.
					_introGraphic.Dispose();
					DisableUserInput(true);

                    _video = InitializeVideo("introVideo");

                    _background = InitializeGraphic("background");
                    _recorder = InitializeGraphic("recorder");

                    _instruct1 = InitializeAudioSequence(
						InitializeAudio("instruct1", AudioType.Level1InstructPhrase, AudioRequirement.Mandatory),
						InitializeAudio("phrase1", AudioType.Resources),
						InitializeAudio("phrase2", AudioType.Resources, AudioRequirement.OnlyOneMandatory),
						InitializeAudio("phrase3", AudioType.Resources, AudioRequirement.OnlyOneMandatory),
						InitializeAudio("instruct1b", AudioType.Level1InstructPhrase, AudioRequirement.Mandatory));
					_instruct2 = InitializeAudio("instruct2", AudioType.Level1InstructPhrase);
					_instruct3 = InitializeAudio("instruct3", AudioType.Level1InstructPhrase);

					// Fixes the phrase count for the whole activity, e.g. DataSet 1 holds hello
					// and goodbye, so _numphrases is 2.
					_numphrases = _videoSegments[DataSet - 1].Length;

                    break;

				case 3:

                    _video.Location = new Point(0, 0);
					StateManager.WaitFor(_video.Play());

					break;

				case 4:

                    _video.Dispose();

					_background.Location = new Point(0, 0);
					_recorder.Location = new Point(611, 355);
					_recorder.RegPoint = new Point(118, 95);
					_recorder.HighlightEffect = new TintEffect() { TintColor = new Color(255, 255, 0) };
					// Attached once and kept for the whole activity because the recorder is reused
					// after every playback; the state check makes presses act only in Intro or
					// Outro.
					_recorder.Pressed += (s, ev) => 
					{
						if (StateManager.State == Intro_State)
						{
							StateManager.GoToState(SetupRecorder_State);
						}
						else if (StateManager.State == Outro_State)
						{
							// From Outro, input and LetsGo are disabled and the nav bar hidden
							// before another recording of the same phrase; _currentPhrase is not
							// advanced on this path.
							UserInput.Disable();
							NavBar.LegacyHide(false);
							NavBar.DisableButton(NavBarButton.LetsGo, true);

							StateManager.GoToState(SetupRecorder_State);
						}
					};
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));

					break;

				case 5:

                    // instruct2 plays only for data sets 1 to 3; for other data sets this step
                    // passes without waiting.
                    if(DataSet < 4)
					    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));

					break;

				case 6:

					// The recorder becomes pressable just before instruct3, whose AudioStarted
					// handler makes it flash.
					_recorder.Enable();
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));

					break;

				case 7:

					EnableUserInput(15000);

					break;

				default:

					StateManager.RepeatInteraction();

					break;
			}
        }

		[State(SetupRecorder_State)]
		public void SetupRecorder()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					{
					    // In this state ResetState only disables MoveOn and input, since on the
					    // first entry _recordButton and _stopButton have not been created yet.
					    ResetState();

					    _background.Visible = false;
					    _recorder.Visible = false;

					    // All recorder UI is created again on every entry because Outro disposes
					    // it; the two highlights are separate instances of the same graphic.
					    _recorderBackground = InitializeGraphic("recorderBG");
					    _stillShot = InitializeGraphic("stillShot");
					    _recordHighlight = InitializeGraphic("purplehighlight");
					    _stopHighlight = InitializeGraphic("purplehighlight");
					    _recordButton = InitializeAnimation("rec");
					    _stopButton = InitializeAnimation("stop");
					    _reels = InitializeAnimation("reels");
					    _screen = InitializeGraphic("screen");

					    _instruct4 = InitializeAudio("instruct4", AudioType.Level1InstructPhrase);
					    _instruct5 = InitializeAudio("instruct5", AudioType.Level1InstructPhrase);

					    _wavFormGraphic = InitializeGraphic("waveForm");

					    break;
					}

				case 1:
					{
					    _recorderBackground.Location = new Point(0, 0);
					    _screen.Location = new Point(63, 7);
					    _stillShot.Location = new Point(173, 77);
					    _stillShot.Resize(453, 300);

					    _recordHighlight.Location = new Point(352, 524);
					    _recordHighlight.RegPoint = new Point(58, 40);
					    _recordHighlight.ElementVisible = false;

					    _stopHighlight.Location = new Point(466, 524);
					    _stopHighlight.RegPoint = new Point(58, 40);
					    _stopHighlight.ElementVisible = false;

					    _recordButton.Location = new Point(315, 494);
					    _recordButton.HighlightSprite = _recordHighlight;
					    // Handlers are attached to the newly created buttons on each pass; the
					    // state check ignores presses made in any other state.
					    _recordButton.Pressed += (s, ev) =>
					    {
					        if (StateManager.State == WaitForRecord_State)
					        {
					            // Input is disabled before the change of state so no further press
					            // is taken while Record sets up; Record enables it again in step
					            // 5.
					            UserInput.Disable();
					            _recordButton.Seek(DEPRESSEDFRAME);
					            StateManager.GoToState(Record_State);
					        }
					    };

					    _stopButton.Location = new Point(428, 494);
					    _stopButton.HighlightSprite = _stopHighlight;
					    _stopButton.Pressed += (s, ev) =>
					    {
					        if (StateManager.State == Record_State)
					        {
					            // Ends the recording by hand, stopping the timer and the recorder,
					            // then moves to Playback just as the timer path does.
					            UserInput.Disable();
					            _stopButton.Disable();
					            _recordTimer.Stop();
					            RecordingManager.Stop();

					            // Shows a frame two thirds of the way through the stop animation,
					            // e.g. 30 frames gives (int)20.1 = 20.
					            _stopButton.Seek((int)(_stopButton.TotalFrames * 0.67));

					            StateManager.GoToState(Playback_State);
					        }
					    };

					    _reels.Location = new Point(116, 482);


					    // The visualizer stays hidden and stopped until Record starts it.
					    _micVisualizer = InitializeMicVisualizer(_wavFormGraphic, this.MediaSet, "waveForm");
					    _micVisualizer.Location = new Point(618, 522);

					    _micVisualizer.Visible = false;
					    _micVisualizer.Stop();


					    break;
					}

				case 2:
					// After the first pass, steps 2 and 3 do nothing and the state goes straight
					// on to WaitForRecord.
					if (_firstTimeInState2)
					{
					    _recordButton.StartFlashing();
					    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
					}

					break;

				case 3:

					if (_firstTimeInState2)
					{
						// Cleared at the last guarded step, so both instruct4 and instruct5 play
						// on the first pass.
						_firstTimeInState2 = false;

					    _recordButton.StopFlashing();
                        _stopButton.StartFlashing();

						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));
					}

					break;

				case 4:
					
					StateManager.GoToState(WaitForRecord_State);

					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

        private void RecordButtonPressed(object o, PressEventArgs args)
        {
            _recordBool = true;
            _recordButton.Disable();
            UserInput.Disable();
            StateManager.GoToState(WaitForRecord_State);
            _recordButton.Pressed -= RecordButtonPressed;
        }

		[State(WaitForRecord_State)]
		public void WaitForRecord()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					if (!_recordBool)
					{
						_recordButton.Pressed -= RecordButtonPressed;
						_recordBool = true;
					}

					ResetState();

					// The prompt names the current phrase, e.g. _currentPhrase 3 loads "phrase3"
					// between instruct6 and instruct6b; it is rebuilt on every pass.
					_instruct6 = InitializeAudioSequence(
						InitializeAudio("instruct6", AudioType.Level1InstructPhrase, AudioRequirement.Mandatory),
						InitializeAudio("phrase" + _currentPhrase, AudioType.Resources),
						InitializeAudio("instruct6b", AudioType.Level1InstructPhrase, AudioRequirement.Mandatory));

					break;

				case 1:

					// The record button flashes only while this prompt plays.
					_instruct6.Started += (s, e) => _recordButton.StartFlashing();
					_instruct6.Stopped += (s, e) => _recordButton.StopFlashing();
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));

					break;


				case 2:

					// Only from here can the record button be used; its Pressed handler moves to
					// Record.
					_recordButton.Enable();

					NavBar.EnableButton(NavBarButton.Microphone, false);
					EnableUserInput(15000);

					break;

				default:

					StateManager.RepeatInteraction();

					break;
			}
		}

		[State(Record_State)]
		public void Record()
		{
			switch (StateManager.Interaction)
			{
				case 0:

					ResetState();
					// Stops any audio sequence still playing before recording begins.
					AudioManager.InterruptAudioSequence();

					_instruct7 = InitializeAudio("instruct7", AudioType.Resources);

					// Loaded here, played at the start of Playback and disposed there.
					_mikeStop = InitializeAnimation("mike_stop");

					break;

				case 1:
					
					_recordButton.Seek(DEPRESSEDFRAME);	// Be sure button is depressed.

					break;

				case 2:

					// The stop button is enabled now, but input stays disabled from ResetState
					// until step 5, so stop cannot be pressed before the delay in step 4 has
					// passed.
					_micVisualizer.Visible = true;
					_micVisualizer.Start();

					_reels.Loop = true;
					_reels.Play();

					_stopButton.Enable();

					break;

				case 3:

					// e.g. DataSet 6 with phrase 2 gives "hereItIs"; the name is kept for playback
					// and for LetsGo.
					_currentRecordingName = _videoSegments[DataSet - 1][_currentPhrase - 1];

					// Ends the recording after 6000 if stop is never pressed; it is started just
					// before RecordingManager.Start.
					_recordTimer = InitializeActivityTimer(6000, RecordTimer_Fired);
					_recordTimer.Start();

					RecordingManager.Start(_currentRecordingName);

					break;

				case 4:

					StateManager.WaitFor(Delay(1000));

					break;

				case 5:

					UserInput.Enable();

					NavBar.LegacyShow(false, false);

					break;

				default:

					StateManager.RepeatInteraction();

					break;
			}
		}

		[State(Playback_State)]
		public void Playback()
		{
			switch (StateManager.Interaction)
			{
				case 0:

					// ResetState disables both buttons and input for the whole playback.
					ResetState();

					_mikeStop.Location = new Point(0, 0);
					StateManager.WaitFor(_mikeStop.Play());

					break;

				case 1:

					_mikeStop.Dispose();
					_mikeStop = null;

					break;

				case 2:

					_stopButton.Seek(_recordButton.TotalFrames/2);

					_recordButton.Seek(1);	// Change right away so child will see that recording sequence is over.

					_reels.Stop();

					_micVisualizer.Visible = false;
					_micVisualizer.Stop();

                    // Counted once per finished recording, whether the timer or the stop button
                    // ended it.
                    _numRecordingsCurrentPhrase++;

					break;
					
				case 3:

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));

					break;

				case 4:

					_reels.Play();
					// The reels spin while the child's own recording plays and are stopped in step
					// 5.
					StateManager.WaitFor(RecordingManager.PlayRecording(_currentRecordingName));

					break;

				case 5:

					_reels.Stop();
					StateManager.GoToState(Outro_State);

					break;

				default:

					StateManager.RepeatInteraction();

					break;
			}
		}

		[State(Outro_State)]
		public void Outro()
		{
			switch (StateManager.Interaction)
			{
				case 0:

                    ResetState();
					
					break;

				case 1:

                    // Disposes the UI made in SetupRecorder, which builds it again if the child
                    // records again or moves on; _recorder and _background are kept and shown
                    // again.
                    _recorderBackground.Dispose();
                    _stillShot.Dispose();
                    _screen.Dispose();

                    _recordHighlight.Dispose();
                    _stopHighlight.Dispose();
                    _recordButton.Dispose();
                    _stopButton.Dispose();
                    _reels.Dispose();

                    _micVisualizer.Dispose();

					break;

				case 2:

					// Audio for every Outro outcome is loaded; step 3 picks one by phrase position
					// and recording count.
					_instruct9 = InitializeAudio("instruct9", AudioType.Level1InstructPhrase);
					_instruct10 = InitializeAudioSequence(
						InitializeAudio("instruct10", AudioType.Level1InstructPhrase, AudioRequirement.Mandatory),
						InitializeAudio("instruct10letsgo", AudioType.Level1InstructPhrase),
						InitializeAudio("instruct10b", AudioType.Level1InstructPhrase, AudioRequirement.Mandatory));
					_instruct11 = InitializeAudio("instruct11", AudioType.Level1InstructPhrase);
					_instruct12 = InitializeAudioSequence(
						InitializeAudio("instruct12", AudioType.Level1InstructPhrase, AudioRequirement.Mandatory),
						InitializeAudio("instruct10letsgo", AudioType.Resources),
						InitializeAudio("instruct12b", AudioType.Level1InstructPhrase, AudioRequirement.Mandatory));

					// Plays instruct9 (try again) then instruct11 (move on); their AudioStarted
					// handlers flash the recorder and then the MoveOn button.
					_repeatInstruct = InitializeAudioSequence(_instruct9, _instruct11);

					break;

				case 3:

					// Disabled first and enabled again only if a retry is allowed.
					_recorder.Disable();
                    _recorder.StopFlashing();

					_background.Visible = true;
					_recorder.Visible = true;

					NavBar.EnableButton(NavBarButton.Microphone, false);

					// MoveOn moves to the next phrase; LetsGo appears only on the last phrase.
					if(_currentPhrase < _numphrases)
						NavBar.EnableButton(NavBarButton.MoveOn, false);
					else
						NavBar.EnableButton(NavBarButton.LetsGo, false);
	
					// e.g. after the first recording the count is 1, so the recorder is enabled
					// and a retry prompt plays; after the second it is 2, the recorder stays
					// disabled and only moving on is offered.
					if (_numRecordingsCurrentPhrase < 2)
					{
					    _recorder.Enable();
						_recordBool = false;
						if (_currentPhrase < _numphrases)
						{
							StateManager.WaitFor(AudioManager.PlayInstruction(_repeatInstruct));
						}
						else
						{
							StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10));
						}
					}
					else
					{
						
						if (_currentPhrase < _numphrases)
						{
							StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11));
						}
						else
						{
							// instruct12 has no case in AudioManager_AudioStarted; only its
							// instruct10letsgo part flashes LetsGo.
							StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12));
						}
					}

					NavBar.LegacyShow(false, false);

					break;

				case 4:

					// Input was disabled by ResetState in step 0 and is enabled only once the
					// prompts have finished.
					EnableUserInput(15000);

					break;

				default:

					StateManager.RepeatInteraction();

					break;
			}
		}

		#endregion StateMachine

		#region Utilities

		/// <summary>
		/// Called at step 0 of every state except Intro; always disables MoveOn and user input, and
		/// in states 3 to 6 also stops both buttons flashing and disables them.
		/// </summary>
		private void ResetState()
		{
			switch (StateManager.State)
			{
				case Intro_State:
					break;

				case SetupRecorder_State:
					break;

				case WaitForRecord_State:

				case Record_State:

				case Playback_State:

				case Outro_State:

					_recordButton.StopFlashing();
					_stopButton.StopFlashing();

					_recordButton.Disable();
					_stopButton.Disable();
					
					break;
			}

			NavBar.DisableButton(NavBarButton.MoveOn, true);

			DisableUserInput(true);
		}

		/// <summary>
		/// Runs when the record timer expires; stops the recording, stops and disposes the timer,
		/// since Record creates a new one on each pass, then moves to Playback.
		/// </summary>
		protected void RecordTimer_Fired(object sender, ActivityTimerEventArgs e)
		{
			UserInput.Disable();

			RecordingManager.Stop();
			_recordTimer.Stop();
			_recordTimer.Dispose();

			StateManager.GoToState(Playback_State);
		}

        /// <summary>
        /// Ties flashing to specific clips by name, so the flash follows the clip whether it plays
        /// alone or inside a sequence; AudioManager_AudioStopped undoes each case.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
	    {
            switch (e.AudioRecord.Name)
            {
                case "instruct3":
                    _recorder.StartFlashing();
                    break;

                case "instruct9":
                    _recorder.StartFlashing();
	                break;

                case "instruct11":
                    NavBar.StartFlashing(NavBarButton.MoveOn);
	                break;

                case "instruct10":
                    _recorder.StartFlashing();
	                break;

                case "instruct10letsgo":
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
            }
        }

        /// <summary>
        /// Mirrors AudioManager_AudioStarted, stopping each flash when its clip ends.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "instruct3":
                    _recorder.StopFlashing();
                    break;

                case "instruct9":
                    _recorder.StopFlashing();
                    break;

                case "instruct11":
                    NavBar.StopFlashing(NavBarButton.MoveOn);
                    break;

                case "instruct10":
                    _recorder.StopFlashing();
                    break;

                case "instruct10letsgo":
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
            }
        }

        public override void OnMoveOnButton()
        {
            base.OnMoveOnButton();
            // Not bounds-checked here; MoveOn is enabled only while _currentPhrase < _numphrases.
            _currentPhrase++;
            // Reset so the new phrase again allows two recordings.
            _numRecordingsCurrentPhrase = 0;
            StateManager.GoToState(SetupRecorder_State);
        }

        /// <summary>
        /// Delegates to the overload with no skip type.
        /// </summary>
        public override void LetsGo()
        {
            LetsGo(null);
        }

        /// <summary>
        /// Gathers every segment of the data set, reading raw audio by the bare segment name used
        /// when recording and storing it under a display name such as "Your Turn to Talk - hello",
        /// then hands off to the base class.
        /// </summary>
        public override void LetsGo(SkipType? skippedType)
        {
            var recordings = new List<RecordingInfo>();

            foreach (var rec in _videoSegments[DataSet-1])
            {
                var name = string.Format("Your Turn to Talk - {0}", rec);
                recordings.Add(new RecordingInfo() { RecordingName = name, RawAudioData = RecordingManager.GetRawAudioData(rec) });
            }
            StoreRecordings(recordings.ToArray());
            
            base.LetsGo(skippedType);
        }
		#endregion Utilities
	}
}
