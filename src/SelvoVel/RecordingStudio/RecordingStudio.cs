/*
 * Runs a chant sing-along activity: the learner watches a chant video at normal or slow speed,
 * records themselves over it, then replays the recording over a backing-only video. Each state
 * method switches on StateManager.Interaction. Its cases load media, place sprites, and then
 * either advance, jump with GoToInteraction, or WaitFor media to finish; any unmatched interaction
 * repeats. Button handlers move the state (Play to PlayChant, Record to Record, Listen Again to
 * RecordingPlays), and those states return to PrepareToRecord, EndRecording or Finished. The
 * fields _isSlow, _timesRecorded, _listenAgainCount and _newRecording carry choices and counts
 * between states. First-time users hear extra guided instructions, and the audio start and stop
 * callbacks highlight the control that matches each instruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Sprites;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Event;
using ValneRex.Enum;
using ValneRex.Attributes;
using ValneRex.Factory;
using QuaviTix;
using ValneRex.Framework;

namespace SelvoVel.RecordingStudio
{
	[ActivityVisibility(ReleaseLevel.Testing, ReleaseVisibility.Unlisted)]
	[ProductFeature(Interface.Enum.Product.SRI_Level1)]
	public class RecordingStudio : Activity
	{
		#region private fields
		/// <summary>
		/// Size of the chant area in pixels. A single video fills it; the two-video layout splits
		/// the width into two 258-pixel halves (516 / 2).
		/// </summary>
		private const int ChantMaxWidth = 516;
		private const int ChantMaxHeight = 324;
		/// <summary>
		/// Finished offers Record only while _timesRecorded is below 3. It offers Listen Again
		/// while _listenAgainCount is below 2, and that count resets after each recording.
		/// </summary>
		private const int MaxRecords = 3;
		private const int MaxListenAgains = 2;

		/// <summary>
		/// The slider snaps between these two spots, 50 pixels apart. The top one means normal
		/// speed and the bottom one means slow (see SliderOnPressEnded).
		/// </summary>
		private static readonly Point SLIDER_TOP_LOCATION = new Point(220,475);
		private static readonly Point SLIDER_BOTTOM_LOCATION = new Point(220,525);
		private static readonly Point PLAY_LOCATION = new Point(303, 453);
		private static readonly Point LISTEN_AGAIN_LOCATION = new Point(296,487);
		private static readonly Point RECORD_LOCATION = new Point(299,537);
		private static readonly Point CHANT_LOCATION = new Point(408,259);

		/// <summary>
		/// State ids, traced: Introduction 1, PlayChant 2, PrepareToRecord 3, Record 4,
		/// EndRecording 5, RecordingPlays 6, Finished 7.
		/// </summary>
		protected const int Introduction =		1;
		protected const int PlayChant =			Introduction + 1;
		protected const int PrepareToRecord =	Introduction + 2;
		protected const int Record =				PrepareToRecord + 1;
		protected const int EndRecording =			Record + 1;
		protected const int RecordingPlays =			EndRecording + 1;
		protected const int Finished =			RecordingPlays + 1;

		private IGraphic _titleScreen;
		private IGraphic _background;
		private IButtonSprite _play;
		private IButtonSprite _slider;
		private IButtonSprite _listenAgain;
		private IButtonSprite _record;
		private IGraphic _soundBar;

		private IAudio _intro;
		private IAudio _instruct1;
		private IAudio _instruct2;
		private IAudio _instruct3;
		private IAudio _instruct4;
		private IAudio _instruct5;
		private IAudio _instruct6;
		private IAudio _instruct7;
		private IAudio _instruct8;
		private IAudio _instruct9;
		private IAudio _instruct10;
		private IAudio _instruct12;
		private IAudio _instruct13;
		private IAudio _instruct14;
		private IAudio _instruct15;
		private IAudio _reward;

		private IVideo _chant;
		private IVideo _chant2;
		private IMicVisualizer _visualizer;

		/// <summary>
		/// _isSlow is set by the slider. _sideBySide selects the two-video layout. _newRecording is
		/// set by EndRecording and cleared by Finished when it plays the reward. _playCount counts
		/// finished chant plays.
		/// </summary>
		private bool _isSlow;
		private bool _sideBySide;
		private bool _newRecording;
		private int _playCount;
		private int _timesRecorded;
		private int _listenAgainCount;
		#endregion

		#region protected properties for testing
		/// <summary>
		/// Read-only accessors that let tests reach the buttons' normal images, the slider
		/// positions, some instruction audios and the chant videos.
		/// </summary>
		protected IGraphic Test_PlayButton
		{
			get { return _play.ButtonNormal; }
		}

		protected IGraphic Test_RecordButton
		{
			get { return _record.ButtonNormal; }
		}

		protected IGraphic Test_ListenAgainButton
		{
			get { return _listenAgain.ButtonNormal; }
		}

		protected IGraphic Test_Slider
		{
			get { return _slider.ButtonNormal; }
		}

		protected Point TestSliderTop
		{
			get { return SLIDER_TOP_LOCATION; }
		}

		protected Point TestSliderBottom
		{
			get { return SLIDER_BOTTOM_LOCATION; }
		}

		protected IAudio Test_Instruct1
		{
			get { return _instruct1; }
		}

		protected IAudio Test_Instruct10
		{
			get { return _instruct10; }
		}

		protected IAudio Test_Instruct12
		{
			get { return _instruct12; }
		}

		protected IAudio Test_Instruct14
		{
			get { return _instruct14; }
		}

		protected IVideo Test_Chant1
		{
			get { return _chant; }
		}

		protected IVideo Test_Chant2
		{
			get { return _chant2; }
		}
		#endregion

		#region Constructor
		public RecordingStudio(ActivityDependencies dependencies)
			: base(dependencies)
		{
		}
		#endregion

		#region Activity Methods
		[State(Introduction)]
		public void Introduction_State()
		{
			switch (StateManager.Interaction)
			{
				#region Interaction0

				case 0:
					// environment
					_background = InitializeGraphic("background", null, false);

					// buttons
					_play = InitializeButtonSprite("playbutton", "playbutton_hi", "playdepressed", _background);
					// The slider's highlight image gets a (-4, -3) location of its own, separate
					// from the slider's location.
					_slider = InitializeButtonSprite("sliderbottom", "slider_hi", "slider_dim", _background);
					_slider.ButtonHighlight.Location = new Point(-4, -3);
					_listenAgain = InitializeButtonSprite("listenagainbutton", "listenagain_hi", "listenagaindepressed", _background);
					_record = InitializeButtonSprite("recordbutton", "recordbutton_hi", "recordbuttondepressed", _background);

					_titleScreen = InitializeGraphic("TitleScreen", null, false);

					//loading audio
					int intro = ((DataSet % 2 + 1) % 2) + 1;
					// Odd DataSet values pick intro 1 and even ones pick intro 2. Examples:
					// DataSet 1 gives ((1+1)%2)+1 = 1, and DataSet 2 gives ((0+1)%2)+1 = 2.
					_intro = InitializeAudio("RS_intro_" + intro);
					_instruct1 = InitializeAudio("RS_1");
					break;
				#endregion

				#region Interaction1
				// Resets the session counters and wires the button handlers. Only Play is left
				// usable; slider, Listen Again and Record start grayed.
				case 1:
					//reset some variables
					_isSlow = false;
					_sideBySide	= false;
					_playCount = 0;
					_timesRecorded = 0;

					// environment
					_background.Location = new Point(0, 0);

					// attaching handlers to Play, Slider, Listen Again and Record
					_play.Location = PLAY_LOCATION;
					_play.Pressed += PlayOnPressed;
					_play.Enable();

					_slider.Location = SLIDER_TOP_LOCATION;
					_slider.PressBegan += SliderOnPressBegan;
					_slider.PressEnded += SliderOnPressEnded;
					_slider.Dragging.IsEnabled = true;
					_slider.Gray();

					_listenAgain.Location = LISTEN_AGAIN_LOCATION;
					_listenAgain.Pressed += ListenAgainOnPressed;
					_listenAgain.Gray();
					
					_record.Location = RECORD_LOCATION;
					_record.Pressed += RecordOnPressed;
					_record.Gray();

					// initial chant
					_titleScreen.Resize(ChantMaxWidth, ChantMaxHeight);
					// Centering the reg point makes CHANT_LOCATION the center of the title image,
					// so it spans x 150 to 666.
					_titleScreen.RegPoint = new Point(_titleScreen.Width / 2, _titleScreen.Height / 2);
					_titleScreen.Location = CHANT_LOCATION;

					//Audio sequence for introduction instructions
					AudioSequence sequence = new AudioSequence(_intro, _instruct1);
					// First-time users must hear the whole intro before interaction 2 opens input.
					// Otherwise the intro plays while the state moves on.
					if(IsFirstTimeEver)
						StateManager.WaitFor(AudioManager.Play(sequence));
					else
						AudioManager.Play(sequence);
					break;
				#endregion

				#region Interaction2
				case 2:
					AudioManager.SetLastInstruction(_instruct1);
					// From here on, progress comes from the handlers; PlayOnPressed sends the
					// state to PlayChant.
					EnableUserInput(15000);
					break;
				#endregion

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(PlayChant)]
		public void PlayChant_State()
		{
			switch (StateManager.Interaction)
			{
				#region Interaction0

				// Four media choices come from speed times layout. The second video, a minus
				// track, is loaded only for the side-by-side layout.
				case 0:
					// loading and building chant element, which is composed of first chant and optional second track
					if (_isSlow)
					{
						if (_sideBySide)
							InitializeChant("ChantSlow", "ChantSlowMinusTrack");
						else
							InitializeChant("ChantSlow");
					}
					else
					{
						if (_sideBySide)
							InitializeChant("Chant", "ChantMinusTrack");
						else
							InitializeChant("Chant");
					}
					break;
				#endregion

				#region Interaction1
				case 1:
					//make some adjustments to the chant
					PlaceChant();
					break;
				#endregion

				#region Interaction2
				case 2:
					//play the chant
					AudioManager.InterruptAllAudio();
					_titleScreen.Visible = false;
					// Only the main chant is waited on, so interaction 3 runs when it ends. The
					// second video is started alongside it without a wait.
					StateManager.WaitFor(_chant.Play());

					if (_sideBySide)
					{
						_chant2.Play();
					}
					break;
				#endregion

				#region Interaction3
				case 3:
					//switch back to where we were, increment count and get out of here
					_titleScreen.Visible = true;
					_playCount++;
					// Videos are disposed after every play. Each entry to this state loads them
					// again in interaction 0.
					_chant.Dispose();

					if (_chant2 != null)
						_chant2.Dispose();

					_play.ShowNormal();
					_play.Enable();
					// Once a recording exists, replaying the chant returns to Finished instead of
					// the record instructions.
					StateManager.GoToState(_timesRecorded > 0 ? Finished : PrepareToRecord);
					break;
				#endregion

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(PrepareToRecord)]
		public void PrepareToRecord_State()
		{
			switch (StateManager.Interaction)
			{
				#region Interaction0
				case 0:
					// First-time users go through the guided tour in interactions 10 to 18 and
					// then reach 50. Others skip straight to 50.
					StateManager.GoToInteraction(IsFirstTimeEver ? 10 : 50);
					break;
				#endregion

				#region Interaction10
				case 10:
					// Each tour step loads the audio for a later step one step ahead, so it exists
					// before it is played.
					_instruct2 = InitializeAudio("RS_2");
					break;
				#endregion

				#region Interaction11
				case 11:
					_instruct3 = InitializeAudio("RS_3");
					_instruct4 = InitializeAudio("RS_4");
					StateManager.WaitFor(AudioManager.Play(_instruct2));
					break;
				#endregion

				#region Interaction12
				case 12:
					// Each tour step lights one control while its explanation plays. The next step
					// grays it again and lights the following control.
					_slider.Ungray();
					_slider.Highlight();
					StateManager.WaitFor(AudioManager.Play(_instruct3));
					break;
				#endregion

				#region Interaction13
				case 13:
					_instruct5 = InitializeAudio("RS_5");
					StateManager.WaitFor(AudioManager.Play(_instruct4));
					break;
				#endregion

				#region Interaction14
				case 14:
					_slider.Unhighlight();
					_slider.Gray();
					_play.Highlight();

					StateManager.WaitFor(AudioManager.Play(_instruct5));

					//prepare next audio
					_instruct6 = InitializeAudio("RS_6");
					break;
				#endregion

				#region Interaction15
				case 15:
					_play.Unhighlight();
					_record.Ungray();
					_record.Highlight();

					StateManager.WaitFor(AudioManager.Play(_instruct6));

					//prepare next audio
					_instruct7 = InitializeAudio("RS_7");
					break;
				#endregion

				#region Interaction16
				case 16:
					_record.Unhighlight();
					_record.Gray();
					_listenAgain.Ungray();
					_listenAgain.Highlight();

					StateManager.WaitFor(AudioManager.Play(_instruct7));
					break;
				#endregion

				#region Interaction17
				case 17:
					_listenAgain.Unhighlight();
					_listenAgain.Gray();
					break;
				#endregion

				#region Interaction18
				case 18:
					// Rejoins the path that returning users take directly.
					StateManager.GoToInteraction(50);
					break;
				#endregion

				#region Interaction50
				case 50:
					//just load audio
					if(_playCount == 1)
						_instruct8 = InitializeAudio("RS_8");
					break;
				#endregion

				#region Interaction51
				case 51:
					_instruct9 = InitializeAudio("RS_9");
					_instruct10 = InitializeAudio("RS_10");

					if(_playCount == 1)
						StateManager.WaitFor(AudioManager.Play(_instruct8));
					break;
				#endregion

				#region Interaction52
				case 52:
					_slider.Ungray();
					_record.Ungray();

					// RS_9 and RS_10 trigger the slider and Record highlights through
					// AudioManager_AudioStarted.
					AudioSequence sequence = new AudioSequence(_instruct9, _instruct10); 
					if(IsFirstTimeEver)
					   StateManager.WaitFor(AudioManager.PlayInstruction(sequence));
					else
						AudioManager.PlayInstruction(sequence);
					break;
				#endregion

				#region Interaction53
				case 53:
					// Controls are enabled only after the instructions are queued. Ungraying in 52
					// changes only their look.
					_slider.Enable();
					_record.Enable();
					_play.Enable();

					EnableUserInput(15000);
					break;
				#endregion

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		[State(Record)]
		public void Record_State()
		{
			switch (StateManager.Interaction)
			{
				#region Interaction0
				case 0:
					// The sound bar graphic is the image the mic visualizer is built from in
					// interaction 1.
					_soundBar = InitializeGraphic("soundbar", null, false);
					InitializeChant(_isSlow ? "ChantSlow" : "Chant");
					break;
				#endregion

				#region Interaction1
				case 1:
					_visualizer = Factory.MicVisualizerFactory.Create(_soundBar, MediaSet, _soundBar.MediaName, VisualizationType.SoundBar, 13, 5, 0, null, false);
					_visualizer.Location = new Point(560, 518);
					// Centers the visualizer on (560, 518) using the sound bar's natural size.
					_visualizer.RegPoint = new Point(_soundBar.NaturalWidth / 2, _soundBar.NaturalHeight / 2);

					PlaceChant();
					break;
				#endregion

				#region Interaction2
				case 2:
					_titleScreen.Visible = false;
					// The recording is keyed by GetChantName(). RecordingPlays and OnLetsGoButton
					// fetch it with the same key, so all three must agree.
					StateManager.WaitFor(_chant.Play());
					RecordingManager.Start(GetChantName());
					StateManager.WaitFor(Delay(1000, true)); //delay between video starting and recording actually starting.
					break;
				#endregion

				#region Interaction3
				case 3:
					// Stops capture after the waits from interaction 2 end, and hides the level
					// display.
					RecordingManager.Stop();
					_visualizer.Visible = false;
					_visualizer.Stop();
					break;
				#endregion

				#region Interaction4
				case 4:
					_chant.Dispose();

					_titleScreen.Visible = true;
					_slider.Gray();
					// RecordOnPressed hid the Record button. It is shown again but stays disabled
					// and gray until Finished re-enables it.
					_record.Visible = true;
					_record.Disable();
					_record.Gray();

					StateManager.GoToState(EndRecording);
					break;
				#endregion

				default:
					StateManager.RepeatInteraction();
					break;
			}	
		}

		[State(EndRecording)]
		public void EndRecording_State()
		{
			switch (StateManager.Interaction)
			{
				#region Interaction0
				case 0:
					// Counts the take and gives this new recording a fresh allowance of
					// MaxListenAgains replays.
					_timesRecorded++;
					_listenAgainCount = 0;
					_instruct12 = InitializeAudio("RS_12");
					break;
				#endregion

				#region Interaction1
				case 1:
					_listenAgain.Ungray();

					if(IsFirstTimeEver)
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12));
					else
						AudioManager.PlayInstruction(_instruct12);
					break;
				#endregion

				#region Interaction2
				case 2:
					// Tells Finished to play a reward on its next entry. Only Listen Again is
					// enabled here, so the next step is RecordingPlays.
					_newRecording = true;
					_listenAgain.Enable();
					EnableUserInput(15000);
					break;
				#endregion

				default:
					StateManager.RepeatInteraction();
					break;
			}		
		}

		[State(RecordingPlays)]
		public void RecordingPlays_State()
		{
			switch (StateManager.Interaction)
			{
				#region Interaction0
				case 0:
					// The backing-only video plays under the learner's recording, so the recorded
					// voice is what gets heard.
					_chant = InitializeVideo(_isSlow ? "ChantSlowMinusTrack" : "ChantMinusTrack", null);
					break;
				#endregion

				#region Interaction1
				case 1:
					_titleScreen.Visible = false;
					PlaceChant();
					break;
				#endregion

				#region Interaction2
				case 2:
					// The video and the recording start together. Only the video is waited on, and
					// interaction 3 cuts off any audio still playing.
					StateManager.WaitFor(_chant.Play());
					RecordingManager.PlayRecording(GetChantName());
					break;
				#endregion

				#region Interaction3
				case 3:
					_chant.Dispose();
					AudioManager.InterruptAllAudio();

					_titleScreen.Visible = true;
					_listenAgain.Visible = true;
					_listenAgain.Disable();
					// Counts the replay against MaxListenAgains for the current recording.
					_listenAgainCount++;
					StateManager.GoToState(Finished);
					break;
				#endregion

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(Finished)]
		public void Finished_State()
		{
			switch (StateManager.Interaction)
			{
				#region Interaction0
				case 0:
					// A null check makes these three audios load only on the first entry to
					// Finished.
					if (_instruct13 == null)
					{
						//only needed for first time here
						_instruct13 = InitializeAudio("RS_13");
						_instruct14 = InitializeAudio("RS_14");
						_instruct15 = InitializeAudio("RS_15");
					}
					
					// The reward plays only right after a new recording. Other entries, such as a
					// chant replay, go straight to interaction 10.
					if(_newRecording == false)
					{
						StateManager.GoToInteraction(10);
					}
					else
					{
						_newRecording = false;
						_reward = InitializeAudio("Lily_reward_" + (RandomFactory.Next(3)+1)); //pick a random reward sound
					}

					break;
				#endregion

				#region Interaction1
				case 1:
					StateManager.WaitFor(AudioManager.Play(_reward));
					break;
				#endregion
		
				#region Interaction2
				case 2:
					StateManager.GoToInteraction(10);
					break;
				#endregion

				#region Interaction10
				case 10:
					NavBar.EnableButton(NavBarButton.SkipForward, false);
					NavBar.LegacyShow(false,false);

					// Below three takes, the learner may record again, and may listen again while
					// under two replays. At three takes, recording controls are grayed and RS_15
					// is played instead.
					if (_timesRecorded < MaxRecords)
					{
						_slider.Ungray();
						_record.Ungray();

						if (_listenAgainCount < MaxListenAgains)
							_listenAgain.Ungray();
						else
							_listenAgain.Gray();

                        AudioSequence sequence = new AudioSequence(_instruct13, _instruct14);
						// Waits on the instructions only for first-time users on their first visit
						// after the first take.
						if(IsFirstTimeEver && _timesRecorded == 1)
						   StateManager.WaitFor(AudioManager.PlayInstruction(sequence));
						else
							AudioManager.PlayInstruction(sequence);
					}
					else
					{
						_slider.Gray();
						_listenAgain.Gray();
						_record.Gray();
						if(IsFirstTimeEver)
						   StateManager.WaitFor(AudioManager.PlayInstruction(_instruct15));
						else
						  AudioManager.PlayInstruction(_instruct15);
					}
					break;
				#endregion

				#region Interaction11
				case 11:
					if (_timesRecorded < MaxRecords)
					{
						// Enables only the controls that interaction 10 ungrayed. Play stays
						// disabled once the take limit is reached.
						_slider.Enable();
						_play.Enable();
						_record.Enable();

						if (_listenAgainCount < MaxListenAgains)
						{
							_listenAgain.Enable();
						}
					}
					
					EnableUserInput(15000);
					break;
				#endregion

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region OverridenMethods
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			// Ties each control's highlight to the instruction that talks about it, matched by
			// audio name. AudioManager_AudioStopped undoes each one.
			if(e.Audio.AudioName == "RS_1")
				_play.StartFlashing();
			else if(e.Audio.AudioName == "RS_9")
				_slider.Highlight();
			else if(e.Audio.AudioName == "RS_10" || e.Audio.AudioName == "RS_14")
				_record.Highlight();
			else if(e.Audio.AudioName == "RS_12")
				_listenAgain.Highlight();
			else if(e.Audio.AudioName == "RS_13" || e.Audio.AudioName == "RS_15")
                NavBar.Highlight(NavBarButton.SkipForward);
		}

		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{

			// Mirrors AudioManager_AudioStarted so highlights and flashing last only while the
			// matching audio plays.
			if(e.Audio.AudioName == "RS_1")
				_play.StopFlashing();
			else if(e.Audio.AudioName == "RS_9")
				_slider.Unhighlight();
			else if(e.Audio.AudioName == "RS_10" || e.Audio.AudioName == "RS_14")
				_record.Unhighlight();
			else if(e.Audio.AudioName == "RS_12")
				_listenAgain.Unhighlight();
			else if(e.Audio.AudioName == "RS_13" || e.Audio.AudioName == "RS_15")
                NavBar.Unhighlight(NavBarButton.SkipForward);
		}
		#endregion

		#region Handlers
		/// <summary>
		/// plays the chant. _isSlow determines fast/slow
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PlayOnPressed(object sender, PressEventArgs e)
		{
			// Play is disabled during playback. PlayChant interaction 3 shows it normal and
			// enables it again.
			_play.StopFlashing();
			_play.ShowDepressed();
			_play.Disable();

			DisableUserInput(true);

			//must disable other buttons when replaying the chant
			if (StateManager.State == Finished)
			{
				// In Finished the other controls are live, so they are disabled during a replay.
				// Finished interaction 11 enables them again.
				_slider.Disable();
				_listenAgain.Disable();
				_record.Disable();
			}

			StateManager.GoToState(PlayChant);
		}

		private void RecordOnPressed(object sender, PressEventArgs e)
		{
			// Hides Record and locks every control before capture starts. Record interaction 4
			// makes Record visible again.
			DisableUserInput(true);
			AudioManager.InterruptAllAudio();
		
			_record.Disable();
			_record.Unhighlight();
			_record.Visible = false;
			_record.ShowDepressed();

			_slider.Disable();
			_slider.Unhighlight();

			_play.Disable();
			_play.Unhighlight();

			_listenAgain.Disable();

			StateManager.GoToState(Record);
		}

		private void ListenAgainOnPressed(object sender, PressEventArgs e)
		{
			DisableUserInput(true);
			AudioManager.InterruptAllAudio();

			// Listen Again is hidden during playback. RecordingPlays interaction 3 shows it again,
			// disabled.
			_listenAgain.Disable();
			_listenAgain.Unhighlight();
			_listenAgain.Visible = false;
			_listenAgain.ShowDepressed();

			if (StateManager.State == Finished)
			{
				// As with Play, the controls enabled by Finished are shut off for the playback.
				_slider.Disable();
				_play.Disable();
				_record.Disable();
				_record.Unhighlight();
			}

			StateManager.GoToState(RecordingPlays);
		}

		private void SliderOnPressBegan(object sender, PressEventArgs e)
		{
			// Keeps the slider lit while it is held. SliderOnPressEnded removes the highlight on
			// release.
			if(!_slider.IsHighlighted)
				_slider.Highlight();
		}
		private void SliderOnPressEnded(object sender, PressEventArgs e)
		{
			// The split is at 525 - 17 = 508. For example, a slider at 475 means normal speed, and
			// one dragged to 510 means slow.
			if(_slider.Location.Y < SLIDER_BOTTOM_LOCATION.Y - 17)
			{
				_isSlow = false;
			}
			else
			{
				_isSlow = true;
			}
			
			_slider.Unhighlight();
		}

		public override void PressMoved(Point pressPoint, ISprite sprite)
		{
			base.PressMoved(pressPoint, sprite);

			// Snaps the slider on each move to top or bottom using the same 508 split as
			// SliderOnPressEnded, so the look and the chosen speed match.
			if(_slider.Location.Y < SLIDER_BOTTOM_LOCATION.Y - 17)
			{
				_slider.Location = SLIDER_TOP_LOCATION;
			}
			else
			{
				_slider.Location = SLIDER_BOTTOM_LOCATION;
			}	
		}

		public override void OnLetsGoButton()
		{ 
			// Stores one recording, the raw audio saved under the chant name, before the base
			// handler goes on.
			StoreRecordings(new RecordingInfo[] { new RecordingInfo() { RawAudioData = RecordingManager.GetRawAudioData(GetChantName()), RecordingName = GetChantName() } } );
			base.OnLetsGoButton();
		}
		#endregion

		#region helpers
		/// <summary>
		/// Initializes member video(s) with chosen media
		/// </summary>
		/// <param name="mediaName1"></param>
		/// <param name="mediaName2"></param>
		private void InitializeChant(string mediaName1, string mediaName2 = null)
		{
			// _chant2 is assigned only when a second name is given. PlaceChant chooses its layout
			// from whether _chant2 is null.
			_chant = InitializeVideo(mediaName1);

			if (mediaName2 != null)
			{
				_chant2 = InitializeVideo(mediaName2);
			}
		}

		private void PlaceChant()
		{
			if (_chant2 != null)
			{
				// Each half is 258 wide and centered 129 pixels either side of x 408. The halves
				// cover 150–408 and 408–666, the same span as the single video.
				_chant.Location = new Point(CHANT_LOCATION.X - 129, CHANT_LOCATION.Y);
				_chant.Resize(258, ChantMaxHeight);
				_chant.RegPoint = new Point(_chant.Width / 2, _chant.Height / 2);
				_chant.ZIndex = 5;

				_chant2.Location = new Point(CHANT_LOCATION.X + 129, CHANT_LOCATION.Y);
				_chant2.Resize(258, ChantMaxHeight);
				// Uses _chant's size, which is the same 258 by 324 after the resize above.
				_chant2.RegPoint = new Point(_chant.Width / 2, _chant.Height / 2);
				_chant2.ZIndex = 5;
			}
			else
			{
				// The single video fills the 516 by 324 area, centered where the title screen
				// sits.
				_chant.Location = CHANT_LOCATION;
				_chant.Resize(ChantMaxWidth, ChantMaxHeight);
				_chant.RegPoint = new Point(_chant.Width / 2, _chant.Height / 2);
				_chant.ZIndex = 5;
			}
		}

		/// <summary>
		/// Retrieves the name of the chant file from the dataset
		/// </summary>
		/// <returns></returns>
		private string GetChantName()
		{
			// DataSet 2 and any value outside 1 to 10 take the default. For example, DataSet 2
			// gives "Jazz Chant 2".
			switch (DataSet)
			{
				case 1:
					return "Keep Counting";
				case 3:
					return "What Do You Mean";
				case 4:
					return "Make It Plural";
				case 5:
					return "Skate";
				case 6:
					return "Youre Dancing";
				case 7:
					return "In the Past";
				case 8:
					return "Maybe Not";
				case 9:
					return "Be Verbs";
				case 10:
					return "Its Mine";
				default:
					return "Jazz Chant " + DataSet;
			}
		}

		protected override void DownloadMedia()
		{
		    // Returning users skip the guided tour, so its audios RS_2 to RS_7 are removed from
		    // the media set before downloading.
		    if(IsFirstTimeEver == false)
		    {
                //remove unused audio
		        string[] aud = {"RS_2","RS_3","RS_4","RS_5","RS_6","RS_7"};
		        for (int i = 0; i < MediaSet.Audios.Count; i++)
		        {
		            if (aud.Contains(MediaSet.Audios.Keys.ElementAt(i).Name))
		            {
		                MediaSet.Audios.Remove(MediaSet.Audios.Keys.ElementAt(i));
		                // Steps back after a removal so the same index is checked again instead of
		                // skipping an entry.
		                i--;
		            }
		        }
		    }

		    base.DownloadMedia();
		}
		#endregion
	}
}
