/*
 * Runs a sound-counting activity as a set of numbered states. Each state method switches on
 * StateManager.Interaction, and WaitFor holds a step until audio, video or needle motion
 * completes. Intro builds the graphics and plays the intro video. CountSounds then presents each
 * of four words, whose sound counts come from the SoundCheckData array loaded in the constructor.
 * The toggle buttons and the submit button drive the flow through shared fields: _selectedSound
 * counts lit buttons, _numberOfTries picks the feedback state, and _currentWord indexes the data,
 * asset names and needle angles. Correct and SecondIncorrect advance the word, and after the
 * fourth word EndingAnimation plays a randomly chosen toy outro.
 */
using System;
using System.Collections.Generic;
using SelvoVel.SoundCheck;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.SoundPlay
{
    [ProductFeature(Product.ELA)]
    [ActivityVisibility(ReleaseLevel.Development, ReleaseVisibility.Internal)]
	public class SoundPlay : Activity
	{
        #region Graphics
        private IGraphic _background;                    //Background
        private IGraphic _bkgPiece;                      //Piece behind the gate door
        private IGraphic _needle;                        //Needle

        /// <summary>
        /// _submitOff (z 9) and _submitIncorrect (z 8) are overlays drawn over the submit button (z
        /// 7). Which of them is visible decides whether the button looks off, wrong or live.
        /// </summary>
        private IGraphic _submitIncorrect;               //Red SubmitOff
        private IGraphic _submitOff;                     //Off SubmitOff
        private IButtonSprite _submitButton;             //SubmitButton
        private IGraphic _screen;                        //Screen
        private IGraphic _screenHL;                      //Screen Highlight
        private IGraphic _gate;                          //Gate
        private IGraphic _icon;                          //Icon
        /// <summary>
        /// There are five buttons in a row, and slot i stands for i + 1 counted sounds.
        /// </summary>
        private List<ToggleButton> _buttons;             //Buttons

        //figure
        private IAnimation _soundWaveLoop;

        //figure
        private IAnimation _soundWaveSound; 
        #endregion

        #region Sounds
        //Sounds
        private IAudio _instruct1;                                  //Three words have three sounds
        private IAudio _instruct2;                                  //Look at the screen to see a picture of the three-sound word.
        private IAudio _instruct3;                                  //Tell me how many sounds if your answer, then click submit
        private IAudio _word;                                       //Prompted word sound
        /// <summary>
        /// Sized per word from NumberOfSounds. Each audio name ends in its one-based position,
        /// which Phoneme_Started parses back into a button index.
        /// </summary>
        private IAudio[] _sounds;                                   //Array of all the sounds that make the three sound word
        private AudioSequence _wordSounds;                          //Audiosequece of three prompted sound word sounds

        //Reward
        private IAudio _great;                                      //Great job FDK sound

        //Incorrects
        private IAudio _thereAreNumSounds;                          //There are 3 sounds in the word Phseg
        private IAudio _say;                                        //Can you say the word ... slowly ... 
        private IAudio _clickHere;                                  //Click here to highlight the phonemes
        private IAudio _incorrect1;                                 //If your answer is not right, 
        private IAudio _incorrect2;                                 //It sounds like this: Phseg
        
        //gate sounds
        private IAudio _SFXdoorOpen;                                //SFX Gate open
        private IAudio _SFXdoorClose;                               //SFX Gate close
        private IAudio _bgMusic;                                    //Background music, looped

        //Restart things
        private IAudio SP_2;                                        //Thats not right, listen to the word ... slowly ...
        private IAudio SP_1;                                        //You'll let the toy out of the stuck machine by guessing the correct number of sounds. Some words have two, three, or four sounds. Listen to the word...
        private IAudio _toyFixed;
        private IAudio _toyReward;

        //SFX
        private IAudio _buttonClickedSFX;                           //SFX for button clicked
        private IAudio _correctSFX;                                 //SFX for a correct answer
        private IAudio _incorrectSFX;                               //SFX for an incorrect answer
        private IAudio _needleMoveSfx;                              //SFX for the needle
        #endregion

        #region Videos
        //Vids
        private IVideo _intro;
        private IVideo _outro;
        #endregion

        /// <summary>
        /// Outro choices for EndingAnimation. Each name forms part of a video asset name and is
        /// matched by the reward-audio switch there.
        /// </summary>
        private readonly List<string> _toys = new List<string> { "Car", "Bot", "Rock" };

        //data
        private int _currentWord, _selectedSound, _numberOfTries, _phonemeIndex;
        private readonly SoundCheckData[] _data;


        //Other variables
        private const int TIMEOUTEVENT = 15000;

        #region Points
        //More points

        private static readonly Point[] BUTTONLOCS = 
        {
            new Point(42, 348), new Point(158, 348), new Point(274, 348), new Point(390, 348), new Point(506, 348)
        };
	
	    /// <summary>
	    /// Button slots sit 116 pixels apart on one row, from x 42 to x 506 at y 348. ORIGIN places
	    /// full-screen images and videos at the top left.
	    /// </summary>
	    private static readonly Point ORIGIN = new Point(0, 0);
        private static readonly Point SCREEN = new Point(33, 0);
        private static readonly Point SCREENHL = new Point(21,37);
        /// <summary>
        /// The gate slides between these two points, 516 pixels apart vertically, to close over the
        /// screen and to open away from it.
        /// </summary>
        private static readonly Point GATEONSCREEN = new Point(34, -7);
        private static readonly Point GATEOFFSCREEN = new Point(34, -523);
	    private static readonly Point SUBMIT_BUTTON_LOC = new Point(658,358);
        private static readonly Point NEEDLEPOINT = new Point(588, 270);
        /// <summary>
        /// Set as the needle's RegPoint, so rotations turn it about this point.
        /// </summary>
        private static readonly Point NEEDLEPIVOT = new Point(12,120);
        private static readonly Point SOUNDWAVELOC = new Point(240, 450);
        #endregion

        #region Needle
        /// <summary>
        /// Rotates the needle a small step; registered as a per-frame action while the needle moves.
        /// </summary>
        private void _moveNeedle() { _needle.Rotate(0.5, true, Axis.Z); }

        /// <summary>
        /// Indexed by _currentWord when MoveNeedle runs, which is 1 to 4 in the states shown. The
        /// needle therefore steps to -30, 0, 30 and 60 from its starting -60.
        /// </summary>
        private static readonly int[] NEEDLEANGLES = new [] {-30, -30, 0, 30, 60, 90};

        /// <summary>
        /// A wait event that keeps a stepping action registered until the graphic reaches an exact
        /// angle. The action is unregistered from inside the IsFinished check itself.
        /// </summary>
        internal class AnimationActionWaitEvent : WaitEvent
        {
            private readonly Activity _activity;
            private readonly IGraphic _graphic;
            private readonly Action _action;
            /// <summary>
            /// Set by Interrupt so that IsFinished ends the wait on its next check regardless of
            /// the angle.
            /// </summary>
            private bool _interrupted;
            private readonly int _finalAngle;

            public AnimationActionWaitEvent(Activity act, Action toRemove, IGraphic toRotate, int endingRotation)
            {
                _interrupted = false;
                _graphic = toRotate;
                _activity = act;
                _action = toRemove;
                _finalAngle = endingRotation;

                // Registration happens in the constructor, so the needle starts turning as soon as
                // MoveNeedle returns, before WaitFor receives the event.
                _activity.StateManager.RegisterAction(_action);
            }

            public override bool IsFinished
            {
                get
                {
                    // This is an exact comparison. If each action call adds 0.5, turning from -60
                    // to -30 takes 60 calls and lands exactly on the whole angle.
                    if (_interrupted || _graphic.Rotation == _finalAngle)
                    {
                        _activity.StateManager.UnRegisterAction(_action);
                        return true;
                    }
                    return false;
                }
            }

            public override void Interrupt()
            {
                // Snaps straight to the target, so a cut-short animation still leaves the needle
                // at its angle.
                _graphic.Rotate(_finalAngle, false, Axis.Z);
                _interrupted = true;
            }
        }

        /// <summary>
        /// Plays the needle sound and rotates the needle to the angle for the current word.
        /// </summary>
        /// <returns>An action for the waiting state.</returns>
        internal AnimationActionWaitEvent MoveNeedle()
        {
            // The index must be the word just answered, so callers run this before incrementing
            // _currentWord.
            AudioManager.PlaySfx(_needleMoveSfx);
            return new AnimationActionWaitEvent(this, _moveNeedle, _needle, NEEDLEANGLES[_currentWord]);
        }

        #endregion
        
        protected List<ToggleButton> Buttons          { get { return _buttons; }}

        protected IButtonSprite SubmitButton          { get { return _submitButton; } }

        protected IGraphic Screen                     { get { return _screen; } }

        protected SoundCheckData[] Data               { get { return _data; } }


        public SoundPlay(ActivityDependencies dependencies)
            : base(dependencies)
		{
        	// Word data is fetched once per activity. Entry k describes word k + 1, and its
        	// NumberOfSounds sizes that word's sound list and decides a correct answer.
        	var provider = new SoundCheckDataProvider(dependencies.DynamicDataProvider);
            _data = provider.GetWordsForDataSet(DataSet);
        }

        #region States

        #region Intro
        /// <summary>
        /// Interaction 0 creates every shared graphic, button and sound effect that later states
        /// use. Interaction 4 lays out the play screen, and interaction 6 sets _currentWord to 1
        /// before handing over to CountSounds.
        /// </summary>
        [State(1)]
        public void Intro()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    //INITIALIZATIONS.

					
					_bkgPiece = InitializeGraphic("bkg_piece");
                    //Sound wave things
                    _soundWaveLoop = InitializeAnimation("waveformLoop");
                    _soundWaveSound = InitializeAnimation("waveformBig");
                    //GATE
                    _gate = InitializeGraphic("icon_gate");

					//BACKGROUND
					_background = InitializeGraphic("background");


					//NEEDLE
                    _needle = InitializeGraphic("needle");

					//FDK Instructions
					_clickHere = InitializeAudio("clickhere");
					// The submit button flashes while the click-here prompt plays, toggled by
					// _clickHere_Started and _clickHere_Stopped.
					_clickHere.Started += _clickHere_Started;
	                _clickHere.Stopped += _clickHere_Stopped;

	                //Anim Needle Start
	                _soundWaveSound.Completed += (param0, param1) => 
		                {
			                // When the one-shot big waveform finishes, it is hidden and the
			                // looping waveform shown again. Phoneme_Started and SecondIncorrect do
			                // the reverse swap.
			                _soundWaveSound.Visible = false;
			                _soundWaveLoop.Visible = true;
		                };

	                //SCREEN
                    _screen = InitializeGraphic("icon_screen");
                    // Created as a child of the screen and set as its highlight sprite, so
                    // Highlight and Unhighlight on the screen drive it.
                    _screenHL = InitializeGraphic("icon_screen_HL", _screen);
                    _screen.HighlightSprite = _screenHL;
                    // Pressing the screen replays the current word through _icon_Pressed.
                    _screen.Pressed += _icon_Pressed;
					_screen.Enable();


                    //BUTTONS
                    _buttonClickedSFX = InitializeAudio("SP_buttonclicked_sfx", AudioType.Sfx);
                    _buttons = new List<ToggleButton>();

                    // Each ToggleButton pairs a dim sprite with a lit one. Index records its slot,
                    // which button_click compares with _selectedSound.
                    for (var i = 0; i < 5; i++) 
                    {
                        _buttons.Add(new ToggleButton(InitializeButtonSprite("button_dim", "button_highlight", "button_depressed"),
                            InitializeButtonSprite("button_on", "button_highlight", "button_depressed")));
                        _buttons[i].Index = i;
                    	_buttons[i].Pressed += button_click;

                    }
                    _submitButton = InitializeButtonSprite("Submit_On", "Submit_Correct", "Submit_Depressed");
                    _submitIncorrect = InitializeGraphic("Submit_Incorrect");
                    _submitOff = InitializeGraphic("Submit_Off");
                    // _doneSwitch_Pressed decides between the correct and incorrect states.
                    _submitButton.Pressed += _doneSwitch_Pressed;
                    
                    
                    //bgMusic
                    _bgMusic = InitializeAudio("bkg_loop", AudioType.Sfx);
                    _SFXdoorOpen = InitializeAudio("door_open_sfx", AudioType.Sfx);
                    _SFXdoorClose = InitializeAudio("door_close_sfx", AudioType.Sfx);
                    _correctSFX = InitializeAudio("CorrectSFX", AudioType.Sfx);
                    _incorrectSFX = InitializeAudio("IncorrectSFX", AudioType.Sfx);
                    _needleMoveSfx = InitializeAudio("NeedleMoveSFX", AudioType.Sfx);
                    break;

                //INTRO - INITIALIZE AFTER BACKGROUND SO THAT IT GETS PLACED ON THE TOP.
                case 1: _intro = InitializeVideo("intro");
                    break;

				//Setup Intro Video
                case 2: _intro.Location = ORIGIN;
                    break;

                //Intro Video Plays
                case 3: StateManager.WaitFor(_intro.Play());
                    break;

				//Setup Gameplay
                case 4:
                    _intro.Dispose();
                    _bkgPiece.Location = ORIGIN;
                    _background.Location = ORIGIN;
                    // Layering runs as follows: gate 5 under background 6, buttons 7, submit
                    // button 7 with the incorrect overlay 8 and the off overlay 9 above it, and
                    // the needle 20 on top.
                    _background.ZIndex = 6;

                    _screen.Location = SCREEN;
                    _screenHL.Location = SCREENHL;

                    for (var i = 0; i < 5; i++)
                    {
                        _buttons[i].Location = BUTTONLOCS[i];
                        _buttons[i].ZIndex = _background.ZIndex + 1;
                    }

                    _gate.Location = GATEONSCREEN;
                    _gate.ZIndex = 5;

                    // Submit starts disabled with the off overlay shown. UpdateButtons enables it
                    // once a button is lit.
                    _submitButton.Disable();
                    _submitButton.Location = SUBMIT_BUTTON_LOC;
                    _submitButton.ZIndex = 7;

                    _submitOff.Location = SUBMIT_BUTTON_LOC;
                    _submitOff.ZIndex = 9;
                    _submitOff.Visible = true;

                    _submitIncorrect.Location = SUBMIT_BUTTON_LOC;
                    _submitIncorrect.ZIndex = 8;
                    _submitIncorrect.Visible = false;

                    _needle.Location = NEEDLEPOINT;
                    _needle.ZIndex = 20;

                    _needle.RegPoint = NEEDLEPIVOT;
                    // The starting angle of -60 is below every target used, so each MoveNeedle
                    // call turns the needle to a larger angle.
                    _needle.Rotate(-60, false, Axis.Z);

                    _soundWaveLoop.Location = SOUNDWAVELOC;
                    _soundWaveLoop.Loop = true;
                    _soundWaveLoop.Play(true, -1, -1);

                    //sound wave sound
                    _soundWaveSound.Location = SOUNDWAVELOC;
                    _soundWaveSound.Visible = false;

                    AudioManager.PlaySfx(_bgMusic, 0.5f, true);
                    break;

                case 5:
                    break;

                case 6:
                   // CountSounds treats _currentWord == 1 as the first word and loads the
                   // once-only instructions then.
                   _currentWord = 1;
                    StateManager.GoToState(3);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region Count Sounds
        /// <summary>
        /// Runs once per word. It resets the controls, loads the word's picture and sounds, opens
        /// the gate and plays the prompts, then opens input. Instructions 1, 2 and 3 play only for
        /// word 1.
        /// </summary>
        [State(3)]
        public void CountSounds()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //Only at the beginning we have the three instructions + instruct3
                    if (_currentWord == 1)
                    {
						// These audios are created only here, for word 1, and are reused for later
						// words. UpdateButtons checks them for null.
						_instruct1 = InitializeAudio("SP_instruct1");
						_instruct2 = InitializeAudio("SP_instruct2");
						_instruct3 = InitializeAudio("SP_instruct3");

                        // While instruct3 plays, the off overlay is lifted and submit flashes.
                        // When it ends, the overlay returns only if submit is still disabled.
                        _instruct3.Started += (param0, param1) => 
                                {
                                    _submitOff.Visible = false;
                                    _submitButton.StartFlashing();
                                };
                        _instruct3.Stopped += (param0, param1) => 
                                {
                                    if (!_submitButton.IsEnabled) _submitOff.Visible = true;
                                    _submitButton.StopFlashing();
                                };
                        						
						SP_2 = InitializeAudio("SP_2");
                    	SP_1 = InitializeAudio("SP_1");
                    }
                    break;

                case 1:
                    // ResetButtons sets _selectedSound to -1, so each word starts with no sounds
                    // counted.
                    ResetButtons();
                    _submitOff.Visible = true;
                    _submitButton.Unhighlight();
                    _submitIncorrect.Visible = false;
                    
                    //Close gate
                    if(_currentWord > 1)
                    {
                        // Word 1 skips this step because Intro already placed the gate closed.
                        StateManager.WaitFor(_gate.SlideTo(GATEONSCREEN, 1250));
                        AudioManager.PlaySfx(_SFXdoorClose, 0.5f, false, false);
                    }

                    break;

                case 2:
                    // With _selectedSound at -1, this disables submit and enables only the first
                    // button.
                    UpdateButtons();
                    // Restarted for each word, because the try count picks between first-miss
                    // feedback and the guided walkthrough.
                    _numberOfTries = 0;

                    // The previous word's picture is disposed before the new one is created on the
                    // screen.
                    if (_icon != null) _icon.Dispose();
                    _icon = InitializeGraphic("icon" + _currentWord, _screen);

                    // Asset names follow the word number. For example, word 2 loads icon2, word2,
                    // word2sound1 and so on.
                    _word = InitializeAudio("word" + _currentWord, AudioType.Voice);
                    _word.Started += (param0, param1) => _screen.Highlight();
                    _word.Stopped += (param0, param1) => _screen.Unhighlight();                    
                    // The screen is lit while the word or instruct2 plays.
                    _instruct2.Started += (param0, param1) => _screen.Highlight();
                    _instruct2.Stopped += (param0, param1) => _screen.Unhighlight();
                    
                    //Sound check splitting up the word
                    _wordSounds = InitializeAudioSequence();
                    // For word 3 with a count of 3, this loads word3sound1 to word3sound3 into one
                    // sequence.
                    _sounds = new IAudio[_data[_currentWord - 1].NumberOfSounds];

                    for (var i = 0; i < _data[_currentWord - 1].NumberOfSounds; i++)
                    {
                        _sounds[i] = InitializeAudio("word" + _currentWord + "sound" + (i + 1), AudioType.Voice);
                        _wordSounds.Audios.Add(_sounds[i]);

                        // Phoneme_Started acts only while _syncHighlightPhonemes is set, so these
                        // sounds can also play without lighting buttons.
                        _sounds[i].Started += Phoneme_Started;
                    }
                    break;

                case 3:
                    // The picture is fitted to 220 by 180, then its registration point is centred
                    // so the location refers to its middle.
                    _icon.Resize(220, 180, true, true);
                    _icon.RegPoint = new Point(_icon.Width/2, _icon.Height/2);
                    _icon.Location = new Point(191, 165);

                    break;


                case 4:
                    AudioManager.PlaySfx(_SFXdoorOpen, 0.5f, false);
                    StateManager.WaitFor(_gate.SlideTo(GATEOFFSCREEN, 1250));
                    break;

                case 5: //TRIAL NUMBER ONE - FIRST PLAYTHROUGH

                    //Generic first word that plays
                    StateManager.WaitFor(AudioManager.Play(_word));
                    break;

                case 6:
                    // Later replaced by UpdateButtons and button_click as the selection changes.
                    AudioManager.SetLastInstruction(_instruct1);
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(SP_2, _word)));
                    break;

                case 7:
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 8:
                    // Interactions 8 and 10 play only for word 1.
                    if (_currentWord == 1) StateManager.WaitFor(AudioManager.Play(_instruct2));
                    break;

                case 9:
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(SP_1, _word)));
                    break;

                case 10:
                    //Only for the first time we say instruct1 and 3
                    if (_currentWord == 1) StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instruct1, _instruct3)));
                    
                    break;

                case 11:
                    
                    // From here the button and submit handlers move the flow on.
                    EnableUserInput(TIMEOUTEVENT);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region SegmentChoice2Selected

        [State(4)]
        public void ButtonClicked()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    break;

                default: StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Correct

        /// <summary>
        /// Reached from _doneSwitch_Pressed when the count matches. It praises the player, moves
        /// the needle and replays the word sound by sound with lit buttons, then goes to the next
        /// word or the ending.
        /// </summary>
        [State(5)]
        public void Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0: 	//Initialize
                    DisableUserInput();

                    //  sounds
                    //a random great job sound, picked once per correct answer
                    _great = InitializeAudio("phseg_reward" + (RandomFactory.Next(6) + 1) + "_Dana", AudioType.Voice);

                    _thereAreNumSounds = InitializeAudio("SP_fdk_sounds", AudioType.Feedback);
                    _say = InitializeAudio("SP_instruct4", AudioType.Feedback);
                    break;

                case 1:
                    _submitButton.Highlight();
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSFX));
                    break;

                    case 3:
                    // The needle motion and the praise are both waited on in this one interaction.
                    StateManager.WaitFor(MoveNeedle());
                    StateManager.WaitFor(AudioManager.Play(_great));

                        
                    break;

                case 4:
                    // Buttons are cleared so the following sound playback can relight them one by
                    // one.
                    ResetButtons();
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_thereAreNumSounds, _word, _say)));
                    break;

                case 5:
                    // Phoneme_Started lights button i as sound i starts, rebuilding the count in
                    // step with the audio.
                    _syncHighlightPhonemes = true;
                    StateManager.WaitFor(AudioManager.Play(_wordSounds));
                    break;

                case 6:
                    _syncHighlightPhonemes = false;
                    break;

                case 7:
                    _currentWord++;

                    // Words run from 1 to 4. After the fourth, _currentWord is 5 and the ending
                    // state follows.
                    if(_currentWord < 5) StateManager.GoToState(3);
                    else StateManager.GoToState(8);
                    break;
                
                default: StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region FirstIncorrect
        /// <summary>
        /// Entered on every wrong submit. Interaction 4 keeps the first miss here and sends any
        /// later miss to SecondIncorrect.
        /// </summary>
        [State(6)]
        public void FirstIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    _incorrect1 = InitializeAudio("SP_incorrectfdk1", AudioType.Feedback);

					// _instruct2 is reassigned to the SP_instruct1 asset, which interaction 7
					// plays.
					_instruct2 = InitializeAudio("SP_instruct1");
                    
                    break;

                case 1:
                    _submitIncorrect.Visible = true;
                    _submitOff.Visible = false;
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSFX));
                    break;

                case 3:
                    // This leaves no button lit and submit disabled, then shows the incorrect
                    // overlay again.
                    ResetButtons();
                    UpdateButtons();
                    _submitIncorrect.Visible = true;
                    _submitOff.Visible = false;
                    break;

                case 4:
                    // _numberOfTries was reset in CountSounds and raised by each submit, so 1
                    // means the first miss. A value of 2 or more goes to SecondIncorrect.
                    if (_numberOfTries == 1) StateManager.GoToNextInteraction();
                    else StateManager.GoToState(7);
                    break;

                case 5:
                    StateManager.WaitFor(AudioManager.Play(_incorrect1));
                    break;

                case 6:
                    // In this state Phoneme_Started animates the waveform but leaves the buttons
                    // dark.
                    _syncHighlightPhonemes = true;
                    StateManager.WaitFor(AudioManager.Play(_wordSounds));
                    break;

                case 7:
                    _syncHighlightPhonemes = false;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    break;

                case 8:
                    _submitIncorrect.Visible = false;
                    _submitOff.Visible = true;
                    // The player tries again, and the next submit raises _numberOfTries to 2.
                    EnableUserInput(TIMEOUTEVENT);
                    break;
                
                default: StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region SecondIncorrect
        /// <summary>
        /// Walks the player through the word sound by sound. Each button flashes in turn, and a
        /// click plays its sound and lights it. When all are lit, the needle moves and the next
        /// word starts.
        /// </summary>
        [State(7)]
        public void SecondIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _phonemeIndex = 0;

                    _incorrect2 = InitializeAudio("SCH_16", AudioType.Voice);

                    _thereAreNumSounds = InitializeAudio("SP_fdk_sounds", AudioType.Feedback);
                    _say = InitializeAudio("SP_instruct4", AudioType.Feedback);
                    
                    break;

                case 1:
                    DisableUserInput();

                    // A value of -1 makes UpdateButtons disable submit and show its off overlay.
                    _selectedSound = -1; 
                    UpdateButtons();
                     break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(_incorrect2));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_thereAreNumSounds, _word)));
                    break;

                case 4:
                    _submitIncorrect.Visible = false;

                    foreach(var button in _buttons)
                    {
                        // All buttons go dark and disabled, so only the one enabled at interaction
                        // 100 can be clicked. Screen and icon presses are also blocked until
                        // interaction 6.
                        button.ShowInactiveButton();
                        button.Disable();
                    }

                    _submitOff.Visible = true;
                    _screen.Disable();
                    _icon.Disable();
                    // This flag makes button_click jump to interaction 103 instead of changing the
                    // count.
                    _forceClickThrouhPhonemes = true;
                    
                    StateManager.WaitFor(AudioManager.Play(_say));
                    
                    break;

                case 5:
                    // The guided loop uses interactions 100 to 104, which keeps it apart from 6 to
                    // 8, the steps that run after it.
                    StateManager.GoToInteraction(100);
                    break;

                case 100:
                    _buttons[_phonemeIndex].StartFlashing();
                    _buttons[_phonemeIndex].Enable();
                    break;

                case 101:
                    // Only the first sound gets the spoken prompt, and its handlers flash submit
                    // while it plays.
                    if(_phonemeIndex == 0) StateManager.WaitFor(AudioManager.Play(_clickHere));
                    AudioManager.SetLastInstruction(_clickHere);
                    // No case handles 102, so the default branch applies until button_click jumps
                    // to 103.
                    EnableUserInput(TIMEOUTEVENT);
                    break;

                case 103:
                    // The sound plays without _syncHighlightPhonemes, so the waveform swap is done
                    // here by hand.
                    StateManager.WaitFor(AudioManager.Play(_wordSounds.Audios[_phonemeIndex]));
                    _buttons[_phonemeIndex].Disable();
                    _soundWaveLoop.Visible = false;
                    _soundWaveSound.Visible = true;
                    _soundWaveSound.Play(true, -1, -1);
                    break;

                case 104:
                    DisableUserInput();
                    
                    _buttons[_phonemeIndex].StopFlashing();
                    _buttons[_phonemeIndex].ShowActiveButton();
                    _buttons[_phonemeIndex].Disable();


                    // With three sounds the index runs 0, 1, 2 through interaction 100. After the
                    // third click it becomes 3, equal to the count, so the flow leaves for
                    // interaction 6.
                    if ((++_phonemeIndex) < _wordSounds.Audios.Count) StateManager.GoToInteraction(100);
                    else
                    {
                        StateManager.GoToInteraction(6);
                    }
                    break;

                case 6:
                    _screen.Enable();
                    _icon.Enable();
                    _forceClickThrouhPhonemes = false;
                    _syncHighlightPhonemes = false;
                    break;

                case 7:
                    // _currentWord still names this word here, so the needle goes to that word's
                    // angle.
                    StateManager.WaitFor(MoveNeedle());
                    break;

                case 8:
                    _currentWord++;

                    if(_currentWord < 5) StateManager.GoToState(3);
                    else StateManager.GoToState(8);
                    break;
                
                default: StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Picks a toy at random and plays the fixed voice line. It then plays the matching outro
        /// video together with the reward line, and finally calls LetsGo.
        /// </summary>
        [State(8)]
        public void EndingAnimation()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    var chosenToy = _toys[RandomFactory.Next(_toys.Count)];
                    _outro = InitializeVideo("outro" + chosenToy);
                    // The default branch is reached only if _toys holds a name not listed here.
                    switch (chosenToy)
                    {
                        case "Car" : _toyReward = InitializeAudio("SP_carfixed_anim_Dana", AudioType.Voice);
                            break;
                        case "Rock" : _toyReward = InitializeAudio("SP_rocketfixed_anim_Dana", AudioType.Voice);
                            break;
                        case "Bot" : _toyReward = InitializeAudio("SP_robotfixed_anim_Dana", AudioType.Voice);
                            break;
                        default : _toyReward = InitializeAudio("SP_toyfixed_Dana", AudioType.Voice);
                            break;
                    }
                    _toyFixed = InitializeAudio("SP_toyfixed_Dana", AudioType.Voice);
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_toyFixed));
                    break;

                case 2: 
                    // The background drops to z 0 and the outro rises to 99 so that the video
                    // covers the game, and the needle is disposed.
                    _background.ZIndex = 0;
                    _outro.ZIndex = 99;
                    _needle.Dispose();
                    _outro.Location = ORIGIN;
                    break;

                case 3:
                    StateManager.WaitFor(_outro.Play());
                    StateManager.WaitFor(AudioManager.Play(_toyReward));
                    break;
                case 4:
                    LetsGo();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion


        #region Helper methods

        /// <summary>
        /// Turns every button dark and clears the count without changing enabled states or submit.
        /// UpdateButtons follows where those matter.
        /// </summary>
        void ResetButtons()
        {
            foreach (var button in _buttons) { button.ShowInactiveButton(); button.Unhighlight(); }
            _selectedSound = -1;
        }

        /// <summary>
        /// Buttons 0 to _selectedSound show lit and the rest dark. Only the last lit button, to
        /// take a sound back, and the first dark one, to add a sound, are enabled. With
        /// _selectedSound 1, buttons 0 and 1 are lit, 1 and 2 are enabled, and 3 and 4 are
        /// disabled. With -1, only button 0 is enabled.
        /// </summary>
        void UpdateButtons()
        {
            // With nothing chosen, submit stays off and instruct1 becomes the last instruction;
            // otherwise submit is live with instruct3. Both instructions are skipped while still
            // null.
            if (_selectedSound < 0)
            {
                _submitButton.Disable();
                _submitOff.Visible = true;
				if (_instruct1 != null) AudioManager.SetLastInstruction(_instruct1);
            }

            else
            {
                _submitButton.Enable();
                _submitOff.Visible = false;
				if (_instruct3 != null) AudioManager.SetLastInstruction(_instruct3);
            }

            // Walks all five buttons, the same count created in Intro and placed by BUTTONLOCS.
            for (var i = 0; i < 5; i++)
            {
                if(i <= _selectedSound)
                {
                    _buttons[i].ShowActiveButton();
                    
                    if(i == _selectedSound) _buttons[i].Enable();
                    
                    else _buttons[i].Disable();
                }

                else if(i > _selectedSound)
                {
                    _buttons[i].ShowInactiveButton();

                    if (i == (_selectedSound + 1))
                    {
                        _buttons[i].Enable();

                    }

                    else
                    {
                        _buttons[i].Disable();

                    }
                }

            }
        }
        #endregion

        #region EventHandler Methods
        
        /// <summary>
        /// Any click cuts off the audio that is playing first.
        /// </summary>
        void button_click(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAudio();
            AudioManager.PlaySfx(_buttonClickedSFX, 0.5f);

            //if the user is clicking through the phonemes one by one
            if (_forceClickThrouhPhonemes) 
            {
                StateManager.GoToInteraction(103);
            }

            //else they're pressing a segmenting button
            else
            {
                AudioManager.SetLastInstruction(_instruct3);

                // Only buttons _selectedSound and _selectedSound + 1 are enabled, so a higher
                // index adds a sound and any other removes one. With _selectedSound 2, pressing
                // button 3 makes it 3, and pressing button 2 makes it 1.
                var b = sender as ToggleButton;
                var index = b.Index;
                if (index > _selectedSound) _selectedSound++;
                else _selectedSound--;

                UpdateButtons();

                //go to the CheckPhonemeSounds States
                if (StateManager.State == 2) 
                {
                    b.StopFlashing();
                	StateManager.GoToInteraction(20);
                }
            }
        }

        /// <summary>
        /// The try count rises before branching so that FirstIncorrect can read it. A word with
        /// NumberOfSounds 3 is correct when _selectedSound is 2, that is, when three buttons are
        /// lit.
        /// </summary>
        void _doneSwitch_Pressed(object sender, PressEventArgs e)
        {
            _numberOfTries++;

            //if part of the sound checking state
            if (StateManager.State == 2)
            {
                _submitButton.StopFlashing();
                StateManager.GoToState(5);
            }

            else if (_selectedSound == _data[_currentWord - 1].NumberOfSounds - 1) StateManager.GoToState(5);
            else
            {
                //Decide which incorrect
                StateManager.GoToState(6);
            }
        }

        private bool _syncHighlightPhonemes, _forceClickThrouhPhonemes;
        /// <summary>
        /// Takes the last character of the audio name as the one-based sound number, so word2sound3
        /// gives button index 2. Only that single character is read.
        /// </summary>
        private void Phoneme_Started(object sender, AudioEventArgs e)
        {
            if (_syncHighlightPhonemes)
            {
                var i = Convert.ToInt32(e.Audio.AudioName.Substring(e.Audio.AudioName.Length - 1)) - 1;
            
                // FirstIncorrect keeps the buttons dark while the sounds replay, and every other
                // state lights them.
                if (StateManager.State != 6) 
                {
                	_buttons[i].ShowActiveButton();
                }

                _soundWaveLoop.Visible = false;
                _soundWaveSound.Visible = true;
                _soundWaveSound.Play(true, -1, -1);
            }
        }



        void _icon_Pressed(object sender, PressEventArgs e)
        {
            // Plays the current word without a wait, in whichever state is running.
            AudioManager.Play(_word);
        }

        void _clickHere_Stopped(object sender, AudioEventArgs e)
        {
            // Paired with _clickHere_Started, so the flashing lasts as long as the prompt.
            SubmitButton.StopFlashing();
        }

        void _clickHere_Started(object sender, AudioEventArgs e)
        {
            SubmitButton.StartFlashing();
        }

        #endregion
    }
}
