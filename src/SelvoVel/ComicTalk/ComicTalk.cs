using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.ComicTalk
{
	/* The ComicTalk activity was designed to give insight to students about the way in which they are similar and different than native Chinese speakers.
		 * When a student clicks on the character on the screen, the character will change to another Chinese person's face and body. 
		 * The student is prompted to record his/her response to the question that one of the characters asks in order to store the recording.
		 * Later in the activity, the student plays back their own recording and compares it with the recording from the question of the native Chinese speaker.
		 *
		 * States:
		 * Introduction_State: A video of Lily, the virtual instructor, is played and the student clicks the done button to move on.
		 * View_Character_State: The student explores different characters on the screen, clicking each of them to see a variety of demographics.
		 * Record_Intro_State: Each character asks a basic introductory question, which the student prompted to respond to.
		 * Record_Phrase_State: Another character asks a basic yes/no question for the student to respond to.
		 * Prompt_Listen_State: The student is instructed to click the play button.  When the student clicks the play button, their recording plays back.  The student also hears the Chinese recording.
		 * Listen_State: The student's recording plays back.  If the student has not responded to the Chinese recording yet, the student is prompted to record.
		 */
	[ActivityVisibility(ReleaseLevel.COMPLETE, ReleaseVisibility.STUDENT)]
    [ProductFeature(Product.TOTALCHINESE)]
	public class ComicTalk : Activity
	{
		#region Constants
		protected const int IntroductionState = 1;
		protected const int ViewCharacterState = 2;
		protected const int RecordIntroState = 3;
		protected const int RecordPhraseState = 4;
		protected const int PromptListenState = 5;
		protected const int ListenState = 6;
		const int ListenState_PlayLeftBubble = 0;
		const int ListenState_PlayRightBubble = 1;
		const int ListenState_CheckPromptListen = 2;
		const int ListenState_TargetPhrase = 3;
		const int ListenState_TryAgain = 4;
		const int ListenState_LetsGo = 5;
		const int ListenState_EnableUserInput = 6;
		#endregion
		
		#region Fields
		Dictionary<int, double[]> _datasetPointLocations;
		Dictionary<string, bool> _masteryData;		
		ComicTalkDataset _dataset;
		readonly Point _center = new Point(400, 300);
		Point _leftbubble = new Point(208, 119);
		Point _rightbubble = new Point(588, 119);
		ChangeableCharacter _changeable;
		StaticCharacter _static;
		Utilities.CharacterLocation _choosableSide;		
		IVideo _introMovie;
		List<IGraphic> _leftPerson,_rightPerson;
		IGraphic _background, _scene, _prop, _lSpeechBubble, _rSpeechBubble, _lSpeechBubbleHi, _rSpeechBubbleHi,_lNewSpeechBubble, _rNewSpeechBubble, _lNewSpeechBubbleHi, _rNewSpeechBubbleHi;
		IGraphic _recordButton,_recordButtonHi,_stopButton,_stopButtonHi,_soundMeter,_soundMeterFill, _soundMeterLine, _hilightOutline, _doneButton,_doneButtonHi,_doneButtonGray,_playButton, _playButtonHi;
		AudioSequence _speechBubbles;
		IAudio _ct2Lily, _ct3Lily, _ct4Lily, _ct5Lily, _ct6Lily, _ct7Lily, _ct8Lily, _ct9Lily, _ct10Lily, _ct12Lily, _ct30Lily, _leftBubbleAudio, _rightBubbleAudio, _recordingTargetAudio, _changeYourCharacter;
		IMicVisualizer _visualizer;
		IText _phrase, _recordedText;
		string _sanitizedPhrase;
		int _state6TimeOuts = 0;
		int _timesRecorded;
		bool _recording = false;
		#endregion
		
		public ComicTalk(ActivityDependencies dependencies) : base(dependencies) { }

		protected override void Init()
		{
			base.Init();
			
			// The point table is keyed by DataSet and each entry is read by index: 0 and 1 place
			// the left character, 2 and 3 the right one, and 4 and 5 the prop, so every dataset
			// with props needs at least six values.
			var comicTalkProvider = new ComicTalkDataProvider(DynamicDataProvider);
			_datasetPointLocations = comicTalkProvider.SetUpPointLocations();			
			_dataset = comicTalkProvider.GetDatasetData(DataSet);
						
			_masteryData = new Dictionary<string, bool>();	
			// Mastery starts false for the target phrase and only flips to true once the student
			// presses record, so leaving the activity before recording stores false.
			_masteryData.Add(FormatStringToSkill(_dataset.TargetPhrase), false);	  
		}
		
		#region Video, Sound, and Graphic Stuff
		void DownloadComicTalkMedia() 
		{
			// Reset here because this runs once per pass through the Introduction state;
			// Listen_State uses the count to skip the second recording prompt.
			_timesRecorded = 0;
			_leftPerson = new List<IGraphic>();
			_rightPerson = new List<IGraphic>();			
			string firstSet = _dataset.FirstSet;
			string firstType = _dataset.FirstType;
			string secondSet = _dataset.SecondSet;
			string secondType = _dataset.SecondType;			
			// An "outline" first type means the left character is the one the student changes;
			// anything else makes the right character changeable. Every later left/right branch
			// follows this one value.
			_choosableSide = firstType == "outline" ? Utilities.CharacterLocation.Left : Utilities.CharacterLocation.Right;

			_background = InitializeGraphic("background_frame");
			_scene = InitializeGraphic(_dataset.Scene);
			
			_hilightOutline = InitializeGraphic("character_outline_hi");
            _doneButton = InitializeGraphic("done_button");
            _doneButtonHi = InitializeGraphic("done_button_hi");
            _doneButtonGray = InitializeGraphic("done_button_gray");

			_ct2Lily = InitializeAudio("CT_2", AudioType.INSTRUCTION);
			_ct3Lily = InitializeAudio("CT_3", AudioType.INSTRUCTION);
			_ct4Lily = InitializeAudio("CT_4", AudioType.INSTRUCTION);
			_changeYourCharacter = InitializeAudio("CT_52_lily");

			// The phrase text is the line spoken by the static character, so it is filled from
			// SecondText when the left side is changeable and from FirstText otherwise.
			_phrase = InitializeText("");
			_phrase.FontSize = 22;
			_phrase.ZIndex = 1;
			
			var characterFactory = new CharacterFactory();
						
			_recordingTargetAudio = InitializeAudio(_dataset.TargetAudio, AudioType.EXEMPLAR);
			_recordedText = InitializeText("");
			_recordedText.WordWrap = true;
			_recordedText.Width = 250;
			// The recorded text shows the target phrase in the student's own bubble, on the side
			// opposite the phrase text (see SetLocations).
			_recordedText.SetText(_dataset.TargetPhrase);
            _recordedText.FontSize = 22;
			// Run-on naming is kept as it stands: Init only registers the formatted skill key, and
			// the record button's Pressed handler writes true under that same key, so the two must
			// format the phrase identically or mastery is stored under a second, stray key.
			_recordedText.ZIndex = 1;
			_recordedText.Center();
			_recordedText.SetHighlightColor(Colors.Orange);
						
			if(_choosableSide == Utilities.CharacterLocation.Left) {
				_static = characterFactory.MakeStaticCharacter(this,secondSet,secondType,Utilities.CharacterLocation.Right,
				                               				   new Point(_datasetPointLocations[DataSet][2],_datasetPointLocations[DataSet][3]), MediaSet);
				_changeable = characterFactory.MakeChangeableCharacter(this,RandomFactory,firstSet,Utilities.CharacterLocation.Left,
				                                    			 	   new Point(_datasetPointLocations[DataSet][0],_datasetPointLocations[DataSet][1]), MediaSet);
				_phrase.SetText(_dataset.SecondText);
				_phrase.WordWrap = true;
				_phrase.Width = 250;
				_phrase.Center();				
				_rSpeechBubble = InitializeGraphic("dialog_bubbleR");
				_rSpeechBubbleHi = InitializeGraphic("dialog_bubble_hiR");
				_lSpeechBubble = InitializeGraphic("question_bubbleL");
				_lSpeechBubbleHi = InitializeGraphic("question_bubble_hiL");							
				// The static character's bubble gets the INSTRUCTION type and the changeable
				// character's bubble gets FEEDBACK, so the audio types swap with the chosen side.
				_leftBubbleAudio = InitializeAudio(_dataset.FirstAudio, AudioType.FEEDBACK);
				_rightBubbleAudio = InitializeAudio(_dataset.SecondAudio, AudioType.INSTRUCTION);
			}
			else {
				_static = characterFactory.MakeStaticCharacter(this,firstSet,firstType,Utilities.CharacterLocation.Left,
															   new Point(_datasetPointLocations[DataSet][0],_datasetPointLocations[DataSet][1]), MediaSet);
				_changeable = characterFactory.MakeChangeableCharacter(this,RandomFactory,secondSet,Utilities.CharacterLocation.Right,
				                                                       new Point(_datasetPointLocations[DataSet][2],_datasetPointLocations[DataSet][3]), MediaSet);
				_phrase.SetText(_dataset.FirstText);
				_phrase.WordWrap = true;
				_phrase.Width = 250;
				_phrase.Center();
				_lSpeechBubble = InitializeGraphic("dialog_bubbleL");
				_lSpeechBubbleHi = InitializeGraphic("dialog_bubble_hiL");	
				_rSpeechBubble = InitializeGraphic("question_bubbleR");
				_rSpeechBubbleHi = InitializeGraphic("question_bubble_hiR");												
				_leftBubbleAudio = InitializeAudio(_dataset.FirstAudio, AudioType.INSTRUCTION);
				_rightBubbleAudio = InitializeAudio(_dataset.SecondAudio, AudioType.FEEDBACK);
			}
			// Plays left then right so the scene is always heard in reading order, whichever side
			// is changeable.
			_speechBubbles =  new AudioSequence(new[]{_leftBubbleAudio, _rightBubbleAudio});
			
			string props = _dataset.Props;
			// An empty Props string means no prop; _prop then stays null, and SetLocations checks
			// the same condition before touching it.
			if(props != "") {
				_prop = InitializeGraphic(props);
				_prop.ZIndex = 0;
			}
		}
		
		/// <summary>
		/// Must run after DownloadComicTalkMedia because it wires events onto the graphics and
		/// audio created there.
		/// </summary>
		void InitiliazeComicTalkMedia() 
		{
			_background.ZIndex = 1;
            _doneButton.HighlightSprite = _doneButtonHi;
            _doneButton.GraySprite = _doneButtonGray;
			_doneButton.ZIndex = 1;
            _doneButton.Visible = false;
			_doneButton.Gray();
			_rSpeechBubble.HighlightSprite = _rSpeechBubbleHi;
			_lSpeechBubble.HighlightSprite = _lSpeechBubbleHi;

			// Bubbles light up while their audio plays, whether playback comes from a click or
			// from the _speechBubbles sequence.
			_leftBubbleAudio.Started += (s, e) => _lSpeechBubble.Highlight();  
			_leftBubbleAudio.Stopped += (s, e) => _lSpeechBubble.Unhighlight();  
			_rightBubbleAudio.Started += (s, e) => _rSpeechBubble.Highlight();  
			_rightBubbleAudio.Stopped += (s, e) => _rSpeechBubble.Unhighlight();

			_doneButton.PressBegan += (s, e) => _doneButton.Highlight();
            _doneButton.PressEnded += (s, e) => _doneButton.Unhighlight();
			_doneButton.Pressed += (s,e) => { 
				_changeable.Disable();
				// The changeable character is disabled first so that further clicks cannot change
				// the look once recording begins.
				StateManager.GoToState(RecordIntroState);
			};				
			// The first click on the changeable character leaves the introduction for the
			// character-viewing explanation.
			_changeable.ClickedFirstTime += (s, e) => StateManager.GoToState(ViewCharacterState); 
			_ct4Lily.Started += (s, e) => _doneButton.Highlight()	;
			_ct4Lily.Stopped += (s, e) => _doneButton.Unhighlight();
			_rSpeechBubble.PressBegan += (s, e) =>  { 
				AudioManager.Play(_rightBubbleAudio);         
				_rSpeechBubble.Highlight();							
			};
			_rSpeechBubble.PressEnded += (s, e) => _rSpeechBubble.Unhighlight();
			_lSpeechBubble.PressEnded += (s, e) => _lSpeechBubble.Unhighlight();
			_lSpeechBubble.PressBegan += (s, e) =>  {
				AudioManager.Play(_leftBubbleAudio);
				_lSpeechBubble.Highlight();
			};		
		}
		#endregion
		
		#region States
		
		/* In the Introduction state, a video of Lily, the virtual instructor, is played.  When the video stops playing, the student is directed to click on the
		 * outlined character, which will create a sound stating where the "Done" button is located.  The student clicks the Done Button to move on.
		 */
		[State(IntroductionState)]
		public void Introduction_State() {		
			// Each case is one interaction step; WaitFor holds the state machine on that step
			// until the returned media finishes, and RepeatInteraction keeps the state idle after
			// the last step.
			switch(StateManager.Interaction) {
			case 0:
				// The video is created in its own step, before media setup, and only shown in the
				// next one.
				_introMovie = InitializeVideo("CT_intro_vid");
				break;
			case 1:	
				DownloadComicTalkMedia();
				InitiliazeComicTalkMedia();												
				_introMovie.Visible = true;
				_introMovie.Location = new Point(0, 0);
				_introMovie.ZIndex = 2;
				break;
			case 2:	
				// Media setup and layout wait until the video finishes, so the scene is built
				// behind it and shown when it ends.
				StateManager.WaitFor(_introMovie.Play());
				break;	
			case 3:
				SetLocations();
				_static.Show();
				_changeable.Show(true);
				_changeable.FlashOutlineOnAudio(_ct3Lily);						
				_changeable.EnableButtonOnOutlineClick(_doneButton);
				break;
			case 4:
				_introMovie.Visible = false;
				// Hidden before disposal so no frame of a disposed video is drawn.
				_introMovie.Dispose();
				break;
			case 5:
                StateManager.WaitFor(AudioManager.PlayInstruction(_ct2Lily));
				break;	
			case 6:				
				break;
			case 7:
                _doneButton.Visible = false;
                _doneButtonHi.Visible = false;
                _doneButtonGray.Visible = true;
				break;					
			case 8:
			    // On a first run the student must hear the prompt out before input opens; later
			    // runs play it without blocking.
			    if(IsFirstTimeEver) {
					StateManager.WaitFor(AudioManager.PlayInstruction(_ct3Lily));
				}
				else
					AudioManager.PlayInstruction(_ct3Lily);
				break;		
			case 9:
				_lSpeechBubble.Enable();
				_rSpeechBubble.Enable();				
				_doneButton.Enable();	
				// Same 15 second timeout used by every state for its final input step.
				EnableUserInput(15000,false);
				break;
			default:			
				StateManager.RepeatInteraction();
				break;	
			}
		}		
		
		/* The View_Character_State explains to the student that by clicking the outlined character, other possible characters will be displayed.
		 */
		[State(ViewCharacterState)]		
		public void View_Character_State() {
			switch(StateManager.Interaction) {
			case 0:
				if(IsFirstTimeEver) {					
					DisableUserInput();
					// The extra explanation plays, with input off, only on the very first run;
					// later runs go straight to the done-button prompt.
					StateManager.WaitFor(AudioManager.PlayInstruction(_changeYourCharacter));					
				}
				break;
			case 1:
				if(IsFirstTimeEver) {																								
					StateManager.WaitFor(AudioManager.PlayInstruction(_ct4Lily));
				}
				// Set even when the prompt was skipped, so the listen button repeats the
				// done-button instruction.
				AudioManager.SetLastInstruction(_ct4Lily);
				break;
			case 2:				
				EnableUserInput(15000,false);
				break;
			default:			
				StateManager.RepeatInteraction();
				break;	
			}
		}
		
		/* In the Record_Intro_State, the student listens to the two characters ask each other basic greeting questions.  The student is then
		 * prompted to tap the record button and to record their response.
		 */
		[State(RecordIntroState)]
		public void Record_Intro_State() {
			switch(StateManager.Interaction) {
			case 0:	
				_ct5Lily = InitializeAudio("CT_5", AudioType.INSTRUCTION);
				_ct6Lily = InitializeAudio("CT_6", AudioType.INSTRUCTION);
				_ct30Lily = InitializeAudio("CT_30", AudioType.INSTRUCTION);
				// These prompts are created per state on entry, so each handler is attached only
				// once per pass through the state.
				_ct6Lily.Started += (s, e) => _recordButton.Highlight();
				_ct6Lily.Stopped += (s, e) => _recordButton.Unhighlight();
				// Past this point the student cannot return to choosing a character, so the done
				// button is removed instead of hidden.
				_doneButton.Dispose();
				DisableUserInput();
				foreach(var item in _leftPerson.Concat(_rightPerson))
					item.Disable();				
				// Both scripted lines play before any recording prompt is shown.
				StateManager.WaitFor(AudioManager.Play(_speechBubbles));
				break;			
			case 1:
				StateManager.WaitFor(AudioManager.PlayInstruction(_ct5Lily));
				// The student's bubble is replaced by a fresh copy because the original still
				// carries press handlers that play the static line.
				if(_choosableSide == Utilities.CharacterLocation.Left) { // Makes the "new" speech bubble so that highlights can work
					_lSpeechBubble.Disable();
					_lNewSpeechBubble = InitializeGraphic("dialog_bubbleL");
					_lNewSpeechBubbleHi = InitializeGraphic("dialog_bubble_hiL");
					_lNewSpeechBubble.HighlightSprite = _lNewSpeechBubbleHi;			
					_lNewSpeechBubble.Visible = true;
					_lNewSpeechBubble.ZIndex = 0;
				}
				else{
					_rSpeechBubble.Disable();
					_rNewSpeechBubble = InitializeGraphic("dialog_bubbleR");
					_rNewSpeechBubbleHi = InitializeGraphic("dialog_bubble_hiR");
					_rNewSpeechBubble.HighlightSprite = _rNewSpeechBubbleHi;
					_rNewSpeechBubble.Visible = true;
					_rNewSpeechBubble.ZIndex = 0;
				}			
				_recordButton = InitializeGraphic("record_button");
				_recordButtonHi = InitializeGraphic("record_button_hi");				
				_soundMeter = InitializeGraphic("recording_bar");
				_soundMeterFill = InitializeGraphic("recording_bar_fill");
				_stopButton = InitializeGraphic("stopbutton");
				_stopButtonHi = InitializeGraphic("stopbutton_hi");			
				_recordButton.HighlightSprite = _recordButtonHi;
				_stopButton.HighlightSprite = _stopButtonHi;
				_stopButton.PressBegan += (s, e) => _stopButton.Highlight();
				_stopButton.PressEnded += (s, e) =>	_stopButton.Unhighlight();
				_stopButton.Pressed += (s, e) => _stopButton.Disable();
				_recordButton.PressBegan += (s,e) => _recordButton.Highlight();
				_recordButton.PressEnded += (s, e) => _recordButton.Unhighlight();
				_recordButton.Pressed += (s, e) => {
					NavBar.LegacyHide();
					NavBar.DisableButton(NavBarButton.Compare,true);
					// Pressing record is what counts as practising the phrase, even if no
					// permission is granted afterwards.
					_masteryData[FormatStringToSkill(_dataset.TargetPhrase)] = true;
					RecordingManager.RequestPermission();
					// Without microphone permission the recording step is skipped and playback
					// begins at once; Listen_State then checks whether a recording exists.
					StateManager.GoToState(RecordingManager.HasPermission() ? RecordPhraseState : ListenState);
				};
				break;
			case 2:
				if(_choosableSide == Utilities.CharacterLocation.Left) {
					_lNewSpeechBubble.CenterRegPoint(xCentered: false);
					_lNewSpeechBubbleHi.CenterRegPoint(xCentered: false);
					_lNewSpeechBubble.Location = _leftbubble;
					_lNewSpeechBubbleHi.Location = _leftbubble;
				}
				else {
					_rNewSpeechBubble.CenterRegPoint(xCentered: false);
					_rNewSpeechBubbleHi.CenterRegPoint(xCentered: false);
					_rNewSpeechBubble.Location = _rightbubble;
					_rNewSpeechBubbleHi.Location = _rightbubble;
				}
				_recordButton.Visible = true;
				_recordButton.Enable();
				_recordButton.CenterRegPoint(xCentered: false);
				_recordButtonHi.CenterRegPoint(xCentered: false);
				// The record button sits 15 pixels above the centre of the student's bubble, e.g.
				// (208, 104) when the left side is changeable.
				_recordButton.Location = _choosableSide == Utilities.CharacterLocation.Left ? new Point(_leftbubble.X,_leftbubble.Y - 15) : new Point(_rightbubble.X, _rightbubble.Y - 15);
				_recordButtonHi.Location = _recordButton.Location;
				// On a first run input stays off until the later prompts finish.
				if(!IsFirstTimeEver)EnableUserInput(15000,false);				
				StateManager.WaitFor(AudioManager.PlayInstruction(_ct6Lily));
				break;
			case 3:
				StateManager.WaitFor(AudioManager.PlayInstruction(_ct30Lily));
				break;
			case 4:
				AudioManager.SetLastInstruction(_ct6Lily);
				EnableUserInput(15000,false);
				break;
			default:			
				StateManager.RepeatInteraction();
				break;	
			}
		}
		
		/* In the Record_Phrase_State, one character asks if the other couldn't hear what was said (the Chinese phrase for "Pardon"), followed by
		 * another character asking a question ("It's eleven o'clock. Did you see?").  The student is prompted to tap the record buttonacross from where the
		 * "Pardon" phrase was heard, and to record their response.
		 */ 
		[State(RecordPhraseState)]
		public void Record_Phrase_State() {
			switch(StateManager.Interaction) {
			case 0:
				_playButton = InitializeGraphic("playbutton");
				_playButtonHi = InitializeGraphic("playbutton_hi");		
				
				_ct7Lily = InitializeAudio("CT_7", AudioType.INSTRUCTION);
				_ct7Lily.Started += (s, e) => _stopButton.Highlight();
				_ct7Lily.Stopped += (s, e) => _stopButton.Unhighlight();				
				
				// The recording timeout is one second per space-separated word plus one second,
				// e.g. a four-word phrase gives 5000 ms. Phrases without spaces count as one word.
				TimeOutManager.Start(NumberOfWords(_dataset.TargetPhrase)*1000+1000);	
				_recording = true;
				_soundMeter.Visible = true;	
				
				_recordButton.Visible = false;
				// The stop button is centred on its registration point and offset (-89, -15) from
				// the bubble, so it lands at (119, 104) on the left side.
				_stopButton.CenterRegPoint();
				_stopButtonHi.CenterRegPoint();
				_soundMeter.CenterRegPoint();
				
				var pointOffset = new Point(-89,-15);
				var stop2sound = new Point(128,0);
				
				_stopButton.Visible = true;								
				_stopButton.Location = _choosableSide == Utilities.CharacterLocation.Left ? _leftbubble.Add(pointOffset) : _rightbubble.Add(pointOffset);
				_stopButtonHi.Location = _stopButton.Location;
				
				_soundMeterLine = InitializeGraphic("line");
				
				_visualizer = Factory.MicVisualizerFactory.Create(_soundMeterLine, MediaSet, _soundMeterLine.MediaName, VisualizationType.CENTERLINEBITSPEAK, 16);
				
				// The meter sits 128 pixels right of the stop button; the fill and the visualizer
				// are placed from the meter's position, and the meter is drawn on top of both.
				_soundMeter.Location = _stopButton.Location.Add(stop2sound);
				_soundMeterFill.Location = new Point(_soundMeter.X - 89, _soundMeter.Y - 36);
				_visualizer.Location = new Point(_soundMeter.Location.X - _soundMeter.Width/2 + 20, _soundMeter.Location.Y - _soundMeter.Height/2 + 15);
				_visualizer.ZIndex = _soundMeterFill.ZIndex + 5;
				_soundMeter.ZIndex = _visualizer.ZIndex + 5;
				
				_soundMeter.Visible = true;
				_soundMeterFill.Visible = true;
				
				_stopButton.Pressed += (s,e) => {				
					if(!_recording)
						return;
					// Once recording ends, the static character's bubble is enabled again so its
					// line can be replayed.
					if(_choosableSide == Utilities.CharacterLocation.Left)
						_rSpeechBubble.Enable();
					else
						_lSpeechBubble.Enable();
					_stopButton.StopFlashing();
					_visualizer.Stop();
					RecordingManager.Stop();
					_recording = false;
					_stopButton.Visible = false;
					_soundMeter.Visible = false;
					_soundMeterFill.Visible = false;				     	
					DisableUserInput();	
					StateManager.GoToState(PromptListenState);
				
				};
				// The cleaned phrase is the recording key used for starting, checking, playing
				// back and storing, so all of those must use this same value.
				_sanitizedPhrase = MakeValidFileName(_dataset.TargetPhrase);
				// The static bubble is disabled while recording so a click cannot play audio over
				// the microphone.
				if(_choosableSide == Utilities.CharacterLocation.Left)
					_rSpeechBubble.Disable();
				else
					_lSpeechBubble.Disable();
				break;
			case 1:
				StateManager.WaitFor(AudioManager.PlayInstruction(_ct7Lily));
				break;
			case 2:			
				RecordingManager.Start(_sanitizedPhrase);
				// Counts every pass through this step; at two or more, Listen_State skips the
				// re-record prompt.
				_timesRecorded++;
				break;
			case 3:				
				// The stop button stays disabled for 1.5 seconds so the recording cannot be cut
				// off at once.
				StateManager.WaitFor(Delay(1500));
				break;
			case 4:
				_stopButton.Enable();
				break;
			default:			
				StateManager.RepeatInteraction();
				break;	
			}
		}
		
		/* In the Prompt_Listen_State, the student is instructed to tap the play button after hearing their recording and a native Chinese speaker's recording again.
		 * After the student taps the play button, and then leaves the screen to listen to the two recordings, it's time to advance to the next state, which is Listen_State.
		 */ 
		[State(PromptListenState)]
		public void Prompt_Listen_State() {
			switch(StateManager.Interaction) {
			case 0:				
				_ct8Lily = InitializeAudio("CT_8", AudioType.INSTRUCTION);
				_ct8Lily.Started += (s, e) => _playButton.Highlight();
				_ct8Lily.Stopped += (s, e) => _playButton.Unhighlight();
				
				// A 15 second timeout runs while the student is waiting to press play.
				TimeOutManager.Start(15000);
                _playButton.HighlightSprite = _playButtonHi;
				_playButton.Enable();
				_playButton.PressBegan += (s,e) => _playButton.Highlight();
				_playButton.PressEnded += (s,e) => _playButton.Unhighlight();
				_playButton.Pressed += (s,e) =>	{
					// Hidden and input off before the state change, so a second press cannot enter
					// ListenState twice.
					_playButton.Visible = false;
					DisableUserInput();
					StateManager.GoToState(ListenState);
				};
				break;
			case 1:				
				_playButton.CenterRegPoint();
				_playButtonHi.CenterRegPoint();
				break;
			case 2:				
				_playButton.Location = _center;
				_playButtonHi.Location = _center;
				if(IsFirstTimeEver)
					StateManager.WaitFor(AudioManager.PlayInstruction(_ct8Lily));
				else
					AudioManager.PlayInstruction(_ct8Lily);
				break;				
			case 3:
				EnableUserInput(15000,false);
				break;
			default:			
				StateManager.RepeatInteraction();
				break;	
			}
		}
		
		/* In the Listen_State, the student listens to their recording, a native Chinese speaker's recording (the answer to the basic question), and another recording for
		 * the Chinese "Pardon" phrase.  After this, the student is prompted to record on the place where the "Pardon" phrase was heard (while no images or speech bubbles are
		 * highlighted).  After the student records this response, the student hears the Chinese recording for the basic question and the Chinese "Pardon" recording one more time.
		 * Then, the student is prompted to use the navigation bar and select Compare. After the student does this, the activity is closed, and the recordings are saved.
		 */
		[State(ListenState)]
		public void Listen_State() {						
			switch(StateManager.Interaction) {
			case 0:
				// Reset on each entry to this state so repeated timeouts are counted per visit.
				_state6TimeOuts = 0;																
				_ct9Lily = InitializeAudio("CT_9", AudioType.INSTRUCTION);
				_ct10Lily = InitializeAudio("CT_10", AudioType.INSTRUCTION);
				_ct12Lily = InitializeAudio("CT_12", AudioType.INSTRUCTION);
				
				_ct10Lily.Started += (s, e) => _recordButton.Highlight(); //Show the user where to record
				_ct10Lily.Stopped += (s, e) => _recordButton.Unhighlight();

				_recordedText.Visible = true;				
				
				// The bubbles play in reading order, left then right: on the left side the
				// student's recording comes first, on the right side it comes second.
				if(_choosableSide == Utilities.CharacterLocation.Left) {			//Plays their recording						
					_lNewSpeechBubble.Highlight();
					// With no saved recording, playback is skipped and the flow jumps straight to
					// the re-record decision.
					if(!RecordingManager.Contains(_sanitizedPhrase)) {
						_recordButton.Disable();						
						StateManager.GoToInteraction(ListenState_CheckPromptListen);
					}
					else {
						StateManager.WaitFor(RecordingManager.PlayRecording(_sanitizedPhrase));
					}
				}
				else
					StateManager.WaitFor(AudioManager.Play(_leftBubbleAudio));	
				break;
			case 1:
				if(_choosableSide == Utilities.CharacterLocation.Left) {			//Plays the Chinese recording
					_lNewSpeechBubble.Unhighlight();						
					StateManager.WaitFor(AudioManager.Play(_rightBubbleAudio));
				}
				else {			
					_rNewSpeechBubble.Highlight();
					if(_sanitizedPhrase == null || !RecordingManager.Contains(_sanitizedPhrase)) {
						_recordButton.Disable();
						StateManager.GoToInteraction(ListenState_CheckPromptListen);
					}
					else {
						StateManager.WaitFor(RecordingManager.PlayRecording(_sanitizedPhrase));
					}
				}						
				break;
			case 2:
				if(_choosableSide == Utilities.CharacterLocation.Right) {
					_rNewSpeechBubble.Unhighlight();					
				}
				// GoToInteraction moves the next step; the visibility lines below still run in
				// this step.
				if(_timesRecorded > 1) {													//If the student has already recorded twice, skip straight to the compare button prompt.
					StateManager.GoToInteraction(ListenState_LetsGo);
				}
				_recordButton.Visible = false;
				_recordedText.Visible = true;
				break;
			case 3://Highlights and plays the second character's saying "Pardon"
				_recordedText.Highlight();                
				// A Chinese-L1 student hears the target audio before the instruction on the first
				// pass; everyone else hears the instruction first.
				if(ValneRex.Static.Student.L1 == Language.CHINESE && TimesThrough == 0)
					StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_recordingTargetAudio, _ct9Lily)));
				else                       
					StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_ct9Lily,_recordingTargetAudio)));
				break;
			case 4: //Get's ready for the recording to be saved and prompts the student to record the "Pardon" phrase, referring to it with the string name above.
				_recordedText.Unhighlight();
				_recordedText.Visible = false;
				_recordButton.Visible = true;
				StateManager.WaitFor(AudioManager.PlayInstruction(_ct10Lily));				
				break;
			case 5: //Prompts to advance to the compare activity and then stores the recording once this has completed.
				// Compare is turned back on here after being disabled when recording started.
				NavBar.EnableButton(NavBarButton.Compare,false);
				NavBar.LegacyShow(false);
				StateManager.WaitFor(AudioManager.PlayInstruction(_ct12Lily));				
				break;
			case 6:															
				EnableUserInput(15000,false);				
				break;
			default:			
				StateManager.RepeatInteraction();
				break;
			}
		}
		#endregion		

		protected IGraphic OutlineCharacterGraphic { get { return _changeable.CharaterOutline; } }
		
		protected int CharacterCount { get { return _changeable.PossibleCharacterNames.Count; } }
		
		protected IGraphic RecordButton { get { return _recordButton; } }
		
		protected IGraphic StopButton { get { return _stopButton; } }
		
		protected IGraphic DoneButton { get { return _doneButton; } }
		
		protected IGraphic PlayButton { get { return _playButton; } }
		
		private void SetLocations()
		{	
			//Centers
			_background.CenterRegPoint();
			_scene.CenterRegPoint();
			_lSpeechBubble.CenterRegPoint();
			_rSpeechBubble.CenterRegPoint();
			_lSpeechBubbleHi.CenterRegPoint();
			_rSpeechBubbleHi.CenterRegPoint();
			_hilightOutline.CenterRegPoint();
            _doneButton.CenterRegPoint();
            _doneButtonHi.CenterRegPoint();
            _doneButtonGray.CenterRegPoint();
			_phrase.CenterRegPoint();
			_recordedText.CenterRegPoint();
			_recordedText.Visible = false;

			//Locations			
			_background.Location = _center;
			_scene.Location = _center;		
			_lSpeechBubble.Location = _leftbubble;
			_rSpeechBubble.Location = _rightbubble;			
			_phrase.Location = _choosableSide == Utilities.CharacterLocation.Left ? _rSpeechBubble.Location.AddY(-15) : _lSpeechBubble.Location.AddY(-15);
			_recordedText.Location = _choosableSide == Utilities.CharacterLocation.Right ? _rSpeechBubble.Location.AddY(-15) : _lSpeechBubble.Location.AddY(-15);
            _doneButton.Location = _choosableSide == Utilities.CharacterLocation.Left ? new Point(335, 476) : new Point(735, 476);
            _doneButtonHi.Location = _doneButton.Location;
            _doneButtonGray.Location = _doneButton.Location;
            _doneButton.Visible = false;
            _doneButtonHi.Visible = false;
	        _doneButtonGray.Visible = false;	

			if(_dataset.Props != "")
 				_prop.Location = new Point(_datasetPointLocations[DataSet][4],_datasetPointLocations[DataSet][5]);
			
			_lSpeechBubbleHi.Location = _lSpeechBubble.Location;
			_rSpeechBubbleHi.Location = _rSpeechBubble.Location;		
			
		}        
		#region Helper methods
		/// <summary>
		/// Split on single spaces, so runs of spaces add empty entries that each count as a word.
		/// </summary>
		private int NumberOfWords(string phrase)
        {
           return phrase.Split(' ').Count();
        }


        private static string MakeValidFileName(string name)
        {
            // Path-invalid characters plus ':', '.', '?', '"' and '/' are merged into one class;
            // each run of them becomes a single '_', e.g. "It's 11:00." becomes "It's 11_00_".
            string invalidChars = Regex.Escape(new string(Path.GetInvalidPathChars()));
            invalidChars += @":.?""/""";
            string invalidRegStr = string.Format(@"[{0}]+", invalidChars);
            return Regex.Replace(name, invalidRegStr, "_");
        }
		#endregion
		
		#region Overridden Activity methods    
        /// <summary>
        /// While recording, the first timeout flashes the stop button, the second stops the
        /// recording and repeats the stop prompt, and later ones use the base behaviour.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            if (_recording)
            {
                if (timedOutTimes == 1)
                {
                    _stopButton.StartFlashing();
                }
                else if (timedOutTimes == 2)
                {
                    RecordingManager.Stop();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ct7Lily)); //repeat prompt how to stop                    
                }
                else
                    base.TimedOut(timedOutTimes);
            }
            else if (StateManager.State == ListenState)
            {
                _state6TimeOuts++;

                // In ListenState the first two timeouts restart from the re-record decision; the
                // third uses the base behaviour with this state's own count, then resets it.
                if (_state6TimeOuts < 3)
                    StateManager.GoToState(ListenState, ListenState_CheckPromptListen);
                else
                {
                    base.TimedOut(_state6TimeOuts);
                    _state6TimeOuts = 0;
                }
            }
            else if(StateManager.State == ViewCharacterState)
            {
                if (timedOutTimes == 1)
                {
                    base.TimedOut(timedOutTimes);
                    // After the first timeout in character viewing the interval is set to 15
                    // seconds.
                    TimeOutManager.ChangeInterval(15000);
                }
                else
                    base.TimedOut(timedOutTimes);
            }
            else
                base.TimedOut(timedOutTimes);
        }

        public override void OnListenButton()
        {
            if (StateManager.State == ListenState)
            {
                _state6TimeOuts = 0;
                // The listen button replays from the re-record decision in ListenState, not from
                // the start of the state.
                StateManager.GoToState(ListenState, ListenState_CheckPromptListen);
            }
            else
                base.OnListenButton();
        }
		
		public override void TimedIn()	{	
			if(StateManager.State == ListenState)
				StateManager.GoToState(ListenState, ListenState_CheckPromptListen);				
			else
				base.TimedIn();
		}
		
		protected override void FinalActivityActions()
		{
			// The recording is read by the same cleaned phrase it was saved under; the stored name
			// is "Comic Talk - " followed by that phrase.
			StoreRecordings(new RecordingInfo{RawAudioData = RecordingManager.GetRawAudioData(_sanitizedPhrase), RecordingName = String.Format("Comic Talk - {0}",_sanitizedPhrase)});
			SetMasteryScoresData(_masteryData);
			base.FinalActivityActions();
		}

		private string FormatStringToSkill(string targetPhrase)
        {
            string newSkillName = "";
            // Fixed clock phrases map to spelled-out names; any other phrase drops underscores,
            // turns spaces into underscores, strips ?.,!';- and lowercases, e.g. "How are you?"
            // becomes "convo_how_are_you".
            switch (targetPhrase)
            {
                case "It's 11:00.":
                    newSkillName = "its_eleven_oclock";
                    break;
                case "It's 11:15.":
                    newSkillName = "its_eleven_fifteen";
                    break;
                case "It's 11:30.":
                    newSkillName = "its_eleven_thirty";
                    break;
                case "It's 11:45.":
                    newSkillName = "its_eleven_forty_five";
                    break;
                case "It's 12:00.":
                    newSkillName = "its_twelve_oclock";
                    break;
                default:
                    newSkillName = targetPhrase.Replace("_", ""); //get rid of underscores first                  
                    newSkillName = newSkillName.Replace(" ", "_"); //here's where we take care of the spaces
                    string toStrip = @"[?.,!';-]"; //remove other invalid characters
                    char character;
                    for (int j = 0; j < toStrip.Length; j++)
                    {
                        character = toStrip[j];
                        newSkillName = newSkillName.Replace(character + "", "");
                    }
                    newSkillName = newSkillName.ToLower();
                    break;
            }
            newSkillName = "convo_" + newSkillName;


            //check for 16, 24, 29, 41
            if (DataSet == 16 || DataSet == 24 || DataSet == 29 || DataSet == 41)
            {
                newSkillName = SpecialCaseSkillNames();
            }

            return newSkillName;
        }

        private string SpecialCaseSkillNames()
        {
            string specialSkillName = "";
            if (DataSet == 16)
            {
                specialSkillName = "convo_i_have_blue_and_yellow";
            }
            if (DataSet == 24)
            {
                specialSkillName = "here it is";
            }
            if (DataSet == 29)
            {
                specialSkillName = "convo_twenty_one";
            }
            if (DataSet == 41)
            {
                specialSkillName = "hows the weather";
            }

            return specialSkillName;
        }

		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                // The Compare button is highlighted only while CT_12, the prompt to press it, is
                // playing.
                case "CT_12":
                    NavBar.Highlight(NavBarButton.Compare );
                    break;
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "CT_12":
                    NavBar.Unhighlight(NavBarButton.Compare);
                    break;
            }
            base.AudioManager_AudioStopped(sender, e);
        }
		#endregion		
	}
}
