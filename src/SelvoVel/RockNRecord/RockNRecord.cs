/*
 * Runs a record-and-compare speaking activity as a numbered state machine. Each [State] method is
 * called once per interaction step, and StateManager.WaitFor holds the step until the media it was
 * handed finishes. Button handlers and the star presses move between states with GoToState or
 * GoToInteraction. For every phrase in the loaded dataset, the learner hears the target phrase,
 * watches its video at normal or slow speed (chosen by the slider), records their own attempt, and
 * then hears the recording beside a second take of the target. They rate it with one to three
 * stars, which selects a reward video. _timesThrough indexes the current phrase in both
 * _rockData.PhraseDatas and _phraseStills and rises only in OnMoveOnButton.
 */
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.RockNRecord
{
     [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Hidden)]
    [ProductFeature( Product.LanvaniaDemo )]
	public class RockNRecord : Activity
	{
		private IGraphic _background;
		private IGraphic _stillShot;
		private IGraphic _videoBackdrop;

		private IGraphic _soundBar;

		private IButtonSprite _play;
		private IButtonSprite _slider;
		private IButtonSprite _listenAgain;
		private IButtonSprite _record;
		private IButtonSprite _stop;

		private List<IGraphic> _phraseStills;
		private List<IGraphic> _stars;

		private const int IntroVidWidth = 756;
		private const int IntroVidHeight = 424;
		private const int PhraseMaxWidth = 516;
		private const int PhraseMaxHeight = 324;
		private const int BackdropZIndex = 8;
		private const int PhraseStillZIndex = 20;
		private const int LongDelay = 30000;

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
		private IAudio _instruct11;
		private IAudio _instruct12;
		private IAudio _instruct13;
		private IAudio _instruct14;
		private IAudio _instruct15;
		private IAudio _instruct16;
		private IAudio _instruct17;

		private IAudio _targetPhrase;
		private IAudio _targetPhrase_b;
		private AudioSequence _finalInstruct;

		private IVideo _phrase;
		private IVideo _intro;
		private IVideo _rewardVideo;

		/// <summary>
		/// Protected accessors that hand the videos, buttons and star list to derived classes.
		/// </summary>
		protected IVideo Test_IntroVideo
		{
			get
			{
				return _intro;
			}
		}

		protected IVideo Test_PhraseVideo
		{
			get
			{
				return _phrase;
			}
		}

		protected IVideo Test_RewardVideo
		{
			get
			{
				return _rewardVideo;
			}
		}

		protected IButtonSprite Test_Slider
		{
			get
			{
				return _slider;
			}
		}

		protected IButtonSprite Test_PlayButton
		{
			get
			{
				return _play;
			}
		}

		protected IButtonSprite Test_ListenAgain
		{
			get
			{
				return _listenAgain;
			}
		}

		protected IButtonSprite Test_RecordButton
		{
			get
			{
				return _record;
			}
		}

		protected List<IGraphic> Test_ListOfStars
		{
			get
			{
				return _stars;
			}
		}

		/// <summary>
		/// The slider moves only vertically between these two points. Its final Y decides whether
		/// the slow phrase video is used.
		/// </summary>
		private readonly Point SliderLocTop = new Point( 218, 475 );
		private readonly Point SliderLocBottom = new Point( 218, 520 );
		/// <summary>
		/// First star position; each further star sits 60 units to the right, so the stars land at
		/// X 350, 410 and 470.
		/// </summary>
		private readonly Point StarLoc = new Point( 350, 225 );
		private readonly Point PhraseLoc = new Point( 408, 259 );
		private readonly Point SoundBarLoc = new Point( 555, 478 );

		private IMicVisualizer _micVisualizer;
		private bool _micUsePermission;
		private string _recordingName;

		/// <summary>
		/// State ids, used both by the [State] attributes and by GoToState.
		/// </summary>
		private const int Setup = 1;
		private const int SliderTutorial = 2;
		private const int IntroducePhrase = 3;
		private const int PracticePhrase = 4;
		private const int RecordPhrase = 5;
		private const int PromptToListen = 6;
		private const int ListenCompareRate = 7;
		private const int Finish = 8;

		/// <summary>
		/// Set when a slider drag ends in the lower half of its track; PracticePhraseState then
		/// loads PhraseVideoSlow instead of PhraseVideo.
		/// </summary>
		private bool _isSlow;
		private int _introVideoNum;
		/// <summary>
		/// Index of the current phrase, starting at 0. Every per-phrase lookup and the recording
		/// name use it.
		/// </summary>
		private int _timesThrough;
		/// <summary>
		/// Incremented by the play handler before entering PracticePhrase, so the first practice of
		/// a phrase sees 1. It is reset to 0 in IntroducePhrase.
		/// </summary>
		private int _timesPracticed;
		private int _timesRecorded;

		private readonly RockNRecordData _rockData;

		public RockNRecord( ActivityDependencies dependencies )
			: base( dependencies )
		{
			// Loads the phrase list for the current DataSet once, at construction. Every state
			// then reads from this list.
			_rockData = new RockNRecordDataProvider( DynamicDataProvider ).GetDatasetData( DataSet );
		}

		protected override void Init()
		{
			_timesThrough = 0;
			_timesPracticed = 0;
			_isSlow = false;
			// Starts as an empty list so that the ForEach calls in FinishState and OnMoveOnButton
			// do nothing before SetupStars has built the stars.
			_stars = new List<IGraphic>();
		}

		#region States

		[State(Setup)]
		public void SetupState()
		{
			switch( StateManager.Interaction )
			{
				case 0: { break; }
				case 1:
					{
						// Cycles the intro video number from 1 to 4 over the dataset number:
						// DataSet 1 gives 1, 4 gives 4, 5 gives 1 again and 6 gives 2.
						_introVideoNum = ((DataSet - 1) % 4) + 1;
						_intro = InitializeVideo( "RNR_1_" + _introVideoNum, null );

						// Builds one still graphic per phrase, in the same order as PhraseDatas,
						// so _timesThrough indexes both lists.
						_phraseStills = _rockData.PhraseDatas.Select( phrase => InitializeGraphic( phrase.PhraseStillShot ) ).ToList(); 
						break;
					}

				case 2:
					{
						_intro.Resize( IntroVidWidth, IntroVidHeight, true );
						_intro.Location = new Point( 400, 300 );
						// The registration point is half of 756 by 424, which centers the intro
						// video on (400, 300).
						_intro.RegPoint = new Point( 378, 212 );
						break;
					}

				case 3:
					{
						// The intro plays while the controls below are loaded; the next step runs
						// only after the video ends.
						StateManager.WaitFor( _intro.Play() );

						_background = InitializeGraphic( "background" );

						_play = InitializeButtonSprite( "playbutton", "playbutton_hi", "playdepressed", _background );
						_play.GraySprite = InitializeGraphic( "playbutton_dim" );

						_slider = InitializeButtonSprite( "sliderbottom", "slider_hi", "sliderbottom", _background );
						_slider.GraySprite = InitializeGraphic( "slider_dim" );

						_listenAgain = InitializeButtonSprite( "listenagainbutton", "listenagain_hi", "listenagaindepressed", _background );
						_listenAgain.GraySprite = InitializeGraphic( "listenagain_dim" );

						_record = InitializeButtonSprite( "recordbutton", "recordbutton_hi", "recordbutton", _background );
						_record.GraySprite = InitializeGraphic( "recordbutton_dim" );

						_stop = InitializeButtonSprite( "stopbutton", "stopbutton_hi", "stopbutton", _background );

						_soundBar = InitializeGraphic( "soundbar" );
						break;
					}

				case 4:
					{
						if( _intro != null)
						{
							// The intro is shown only once per activity, so it is released here
							// and nulled so that it cannot be disposed twice.
							_intro.Dispose();
							_intro = null;
						}

						_background.Location = Point.Origin;

						_play.Location = new Point( 296, 449 );
						_play.Gray();
						SetupHighlight( _play );
						// Each button is wired exactly once here. Later states change only gray,
						// enabled and visible flags, so no handler is attached twice.
						_play.Pressed += _play_MouseLeftButtonClick;

						_slider.Location = SliderLocTop;
						_slider.ButtonHighlight.Location = new Point( -4, -3 );
						_slider.Gray();
						SetupHighlight( _slider );
						// Only the press start is bound to the button itself. Move and end are
						// then taken from the global InputManager so the drag keeps tracking
						// outside the sprite.
						_slider.PressBegan += _slider_PressStarted;

						_listenAgain.Location = new Point( 288, 485 );
						_listenAgain.Gray();
						SetupHighlight( _listenAgain );
						_listenAgain.Pressed += _listenAgain_MouseLeftButtonClick;

						_record.Location = new Point( 288, 535 );
						_record.Gray();
						SetupHighlight( _record );
						_record.Pressed += _record_MouseLeftButtonClick;

						_stop.Location = new Point( 298, 547 );
						_stop.ButtonHighlight.Location = new Point( -4, -3 );
						// Stop shares the record button's area and stays hidden until recording
						// starts.
						_stop.Visible = false;
						SetupHighlight( _stop );
						_stop.Pressed += _stop_MouseLeftButtonClick;

						_phraseStills[_timesThrough].Resize( PhraseMaxWidth, PhraseMaxHeight, false );
						// Centering the registration point makes PhraseLoc the middle of the
						// still, whatever size Resize gives it.
						_phraseStills[_timesThrough].RegPoint = new Point( _phraseStills[_timesThrough].Width/2, _phraseStills[_timesThrough].Height/2 );
						_phraseStills[_timesThrough].Location = PhraseLoc;
						_phraseStills[_timesThrough].ZIndex = PhraseStillZIndex;

						// A first-time user sees the slider tutorial first; others go straight to
						// the first phrase.
						StateManager.GoToState( IsFirstTimeEver ? SliderTutorial : IntroducePhrase );

						break;
					}

				default:
					{
						StateManager.RepeatInteraction();
						break;
					}
			}
		}

		[State(SliderTutorial)]
		public void SliderTutorialState()
		{
			switch( StateManager.Interaction )
			{
				case 0:
					{
						_instruct1 = InitializeAudio( "RNR_1" );
						break;
					}

				case 1:
					{
						// Enabled before RNR_2 and RNR_3 play; the audio-started handler flashes
						// the slider while those clips run.
						_slider.Ungray();
						_slider.Enable();

						_instruct2 = InitializeAudio( "RNR_2" );

						StateManager.WaitFor( AudioManager.Play( _instruct1 ) );

						break;
					}

				case 2:
					{
						_instruct3 = InitializeAudio( "RNR_3" );

						StateManager.WaitFor( AudioManager.Play( _instruct2 ) );
						break;
					}

				case 3:
					{
						StateManager.WaitFor( AudioManager.PlayInstruction( _instruct3 ) );
						break;
					}

				case 4:
					{
						// Allows 15 seconds for the learner to try the slider before moving on.
						EnableUserInput( 15000, false );
						break;
					}

				case 5:
					{
						StateManager.WaitFor( Delay( 2000, true ) );
						break;
					}

				case 6:
					{
						StateManager.GoToState( IntroducePhrase );
						break;
					}

				default:
					{
						StateManager.RepeatInteraction();
						break;
					}
			}
		}

		[State(IntroducePhrase)]
		public void IntroducePhraseState()
		{
			switch( StateManager.Interaction )
			{
				case 0:
					{
						// Both counters are reset for each phrase, because this state is
						// re-entered from OnMoveOnButton.
						_timesRecorded = 0;
						_timesPracticed = 0;

						DisableUserInput( true );
						_slider.Unhighlight();

						_play.Ungray();
						_play.Enable();

						_record.Disable();
						_record.Gray();

						_targetPhrase = InitializeAudio( _rockData.PhraseDatas[_timesThrough].PhraseAudio, AudioType.SoundEffect );
						break;
					}

				case 1:
					{
						// On later phrases the controls are enabled at once and the clips below
						// play without blocking, so the learner can press play or move the slider
						// while instructions are still running. On the first phrase each clip is
						// awaited.
						if(_timesThrough != 0)
						{
							AudioManager.Play( _targetPhrase);
							_play.ShowNormal();
							_play.Visible = true;
							_play.Enable();
							_slider.Ungray();
							_slider.Enable();
							EnableUserInput( 15000, false );
						}
						else
						{
							StateManager.WaitFor( AudioManager.Play( _targetPhrase));
						}

						_instruct4 = InitializeAudio( "RNR_4" );

						break;
					}

				case 2:
					{
						if(_timesThrough == 0)
						{
							StateManager.WaitFor( AudioManager.PlayInstruction( _instruct4 ) );
						}
						else
						{
							AudioManager.PlayInstruction( _instruct4 );
						}
						break;
					}

				case 3:
					{
						_play.ShowNormal();
						_play.Visible = true;
						_play.Enable();
						
						_slider.Ungray();
						_slider.Enable();

						_instruct5 = InitializeAudio( "RNR_5" );
						break;
					}

				case 4:
					{
						if(_timesThrough == 0)
						{
							StateManager.WaitFor( AudioManager.PlayInstruction( _instruct5 ) );
						}
						else
						{
							AudioManager.PlayInstruction( _instruct5 );
						}
						break;
					}

				case 5:
					{
						_play.Unhighlight();
						// The state then waits here; the play button handler moves it on to
						// PracticePhrase.
						EnableUserInput( 15000, false );
						
						break;
					}

				default:
					{
						StateManager.RepeatInteraction();
						break;
					}
			}
		}

		[State(PracticePhrase)]
		public void PracticePhraseState()
		{
			switch( StateManager.Interaction )
			{
				case 0:
					{
						// Disposes any video from an earlier practice so that switching between
						// slow and normal speed loads a fresh file.
						if(_phrase!= null)
						{
							_phrase.Dispose();
							_phrase = null;
						}

						break;
					}

				case 1:
					{
						// The slider choice made during the last drag, stored in _isSlow, picks
						// which video file is loaded for this phrase.
						_phrase = _isSlow ? InitializeVideo( _rockData.PhraseDatas[_timesThrough].PhraseVideoSlow, null ) : InitializeVideo( _rockData.PhraseDatas[_timesThrough].PhraseVideo, null );
						DisableUserInput( true );

						_slider.Disable();
						_slider.Gray();

						_record.Disable();
						_record.Gray();
						break;
					}

				case 2:
					{
						_phrase.Resize( PhraseMaxWidth, PhraseMaxHeight, false );
						_phrase.RegPoint = new Point( _phrase.Width / 2, _phrase.Height / 2 );
						_phrase.Location = PhraseLoc;
						break;
					}

				case 3:
					{
						_phrase.Visible = true;
						// The phrase still is hidden while the video plays, since both sit at
						// PhraseLoc.
						_phraseStills[_timesThrough].Visible = false;

						StateManager.WaitFor( _phrase.Play() );
						break;
					}

				case 4:
					{
						_play.ShowNormal();
						_play.Visible = true;
						_play.Enable();
						
						_record.Ungray();
						_record.Enable();

						// The first practice of a phrase (_timesPracticed is 1) prepares RNR_6 and
						// RNR_7 and keeps play available. Any later practice prepares only RNR_8
						// and, in case 6, disables play, which leaves record as the way on.
						if(_timesPracticed <= 1)
						{
							_instruct6 = InitializeAudio( "RNR_6" );
							_instruct7 = InitializeAudio( "RNR_7" );
						}
						else
						{
							_instruct8 = InitializeAudio( "RNR_8" );
						}
						break;
					}

				case 5:
					{
						if(_timesPracticed <= 1)
						{
							var combined = new AudioSequence( _instruct6, _instruct7 );
							StateManager.WaitFor( AudioManager.PlayInstruction( combined ) );
						}
						break;
					}

				case 6:
					{
						if(_timesPracticed > 1)
						{
							_play.Disable(true);

							StateManager.WaitFor( AudioManager.PlayInstruction( _instruct8 ) );
						}
						break;
					}

				case 7:
					{
						if(_timesPracticed <= 1)
						{
							_slider.Enable();
							_slider.Ungray();
						}
						// Waits for a play press (back into this state) or a record press (into
						// RecordPhrase).
						EnableUserInput( LongDelay, false );
						break;
					}

				default:
					{
						StateManager.RepeatInteraction();
						break;
					}
			}
		}

		[State(RecordPhrase)]
		public void RecordPhraseState()
		{
			switch( StateManager.Interaction )
			{
				case 0:
					{
						_instruct9 = InitializeAudio( "RNR_9" );

						NavBar.LegacyHide();

						_slider.Disable();
						_slider.Gray();

						_play.Disable();
						_play.Gray();

						_stop.Visible = true;
						_stop.Enable();

						_record.Visible = false;

						// Recording names follow the phrase index: the first phrase is recorded as
						// "phrase1". The same name is later used for playback and storage.
						_recordingName = "phrase" + (_timesThrough+1);

						// The visualizer draws a spectrum from the microphone over the sound bar
						// graphic while recording runs.
						_micVisualizer = Factory.MicVisualizerFactory.Create(  _soundBar, MediaSet, _soundBar.MediaName, VisualizationType.Spectrum, 13, 0, 0, null, false );
						_micVisualizer.Location = SoundBarLoc;
						
						break;
					}

				case 1:
					{
						// _micUsePermission was taken from RecordingManager.HasPermission in the
						// record handler. Without it the steps still run but nothing is recorded.
						if(_micUsePermission)
						{
							RecordingManager.Start(_recordingName);
						}
						break;
					}

				case 2:
					{
						// Recording length comes from the phrase's word count; see
						// GetDelayFromSentence.
						StateManager.WaitFor( Delay( GetDelayFromSentence() , true ) );

						break;
					}

				case 3:
					{
						if(_micUsePermission)
						{
							RecordingManager.Stop();
						}

						_soundBar.Visible = false;
						_micVisualizer.Visible = false;

						// The visualizer is disposed and nulled so the stop handler's null check
						// can skip it.
						_micVisualizer.Dispose();
						_micVisualizer = null;

						StateManager.WaitFor( AudioManager.PlayInstruction( _instruct9 ) );
						break;
					}

				case 4:
					{
						_record.Visible = true;
						_stop.Visible = false;

						_record.Unhighlight();
						_record.Disable();

						_slider.Disable();
						_slider.Gray();

						_timesRecorded++;
						StateManager.GoToState( PromptToListen );
						
						break;
					}

				default:
					{
						StateManager.RepeatInteraction();
						break;
					}
			}
		}

		[State(PromptToListen)]
		public void PromptToListenState()
		{
			switch( StateManager.Interaction )
			{
				case 0:
					{
						// A fixed still shown in the phrase area while the learner is asked to
						// listen.
						_stillShot = InitializeGraphic( "RNR_2" );
						break;
					}

				case 1:
					{
						// Releases the practice video; a later practice creates a new one.
						if(_phrase != null)
						{
							_phrase.Dispose();
							_phrase = null;
						}

						_stillShot.Resize( PhraseMaxWidth, PhraseMaxHeight, false );
						_stillShot.RegPoint = new Point( _stillShot.Width / 2, _stillShot.Height / 2 );
						_stillShot.Location = PhraseLoc;

						_listenAgain.Enable();
						_listenAgain.Ungray();

						_stop.Disable();
						_stop.Visible = false;

						_record.Gray();
						_play.Gray();

						_instruct10 = InitializeAudio( "RNR_10" );
						break;
					}

				case 2:
					{
						StateManager.WaitFor( AudioManager.PlayInstruction( _instruct10 ) );

						break;
					}

				case 3:
					{
						// Waits for the listen-again press, which enters ListenCompareRate.
						EnableUserInput( LongDelay, false );
						break;
					}

				default:
					{
						StateManager.RepeatInteraction();
						break;
					}
			}
		}

		[State(ListenCompareRate)]
		public void ListenCompareRateState()
		{
			switch( StateManager.Interaction )
			{
				case 0:
					{
						_listenAgain.Disable();

						_instruct11 = InitializeAudio( "RNR_11" );

						// The backdrop is created once and reused for every phrase; OnMoveOnButton
						// only hides it.
						if(_videoBackdrop == null)
						{
							_videoBackdrop = InitializeGraphic( "colored_video_backdrop" );
						}

						// Builds a new set of three stars. The record handler disposes the
						// previous set, so a rating is always made with fresh, ungrayed stars.
						SetupStars();
					break;
					}

				case 1:
					{
						if(_micUsePermission)
						{
							// Plays the learner's own recording first, and only if microphone
							// permission was granted.
							StateManager.WaitFor( RecordingManager.PlayRecording( _recordingName ) );
						}
						break;
					}

				case 2:
					{
						_listenAgain.ShowNormal();
						_listenAgain.Visible = true;
						_listenAgain.Gray();
						
						StateManager.WaitFor( AudioManager.PlayInstruction( _instruct11 ) );
						// Loads a second take of the target phrase, named by adding "_b" to the
						// phrase audio name, for the comparison.
						_targetPhrase_b = InitializeAudio( _rockData.PhraseDatas[_timesThrough].PhraseAudio + "_b", AudioType.SoundEffect );
						
						break;
					}

				case 3:
					{
						StateManager.WaitFor( AudioManager.Play( _targetPhrase_b ) );
						break;
					}

				case 4:
					{
						// The still is created again in PromptToListen case 0 each time that state
						// runs.
						_stillShot.Dispose();

						_videoBackdrop.ZIndex = BackdropZIndex;
						_videoBackdrop.Visible = true;
						_videoBackdrop.Location = PhraseLoc;
						_videoBackdrop.Resize( PhraseMaxWidth, PhraseMaxHeight, false );
						_videoBackdrop.RegPoint = new Point( _videoBackdrop.Width / 2, _videoBackdrop.Height / 2 );

						for(int i = 0; i < _stars.Count; i++)
						{
							// Places the stars in a row 60 units apart from StarLoc.
							_stars[i].Location = new Point( StarLoc.X + 60 * i, StarLoc.Y );
							_stars[i].Enable();
						}
						break;
					}

				case 5:
					{
						_instruct12 = InitializeAudio( "RNR_12" );
						_instruct13 = InitializeAudio( "RNR_13" );
						_instruct14 = InitializeAudio( "RNR_14" );
						break;
					}

				case 6:
					{
						var combined = new AudioSequence( _instruct12, _instruct13, _instruct14 );
						// The rating instructions play without WaitFor so that the stars can be
						// pressed while they run. RNR_14 is registered as the last instruction.
						AudioManager.Play( combined );
						AudioManager.SetLastInstruction( _instruct14 );
						break;
					}

				case 7:
				{
					if(_timesThrough >= 0)
					{
						EnableUserInput( LongDelay, false );
					}
					break;
				}
				
				case 8:
				{
					// Holds the state here. A star's Pressed handler leaves this loop with
					// GoToInteraction(9).
					StateManager.RepeatInteraction();
					break;
				}

				case 9:
				{
					DisableUserInput(true);
					// The number of grayed stars, which is the rating just given, picks the reward
					// video.
					int vidNum = GetVidNumberFromStarCount();
					_rewardVideo = InitializeVideo( "RNR_" + vidNum, null );

					break;
				}

				case 10:
				{
					_rewardVideo.ZIndex = BackdropZIndex + 1;
					_rewardVideo.Resize( PhraseMaxWidth, PhraseMaxHeight, true );
					_rewardVideo.RegPoint = new Point( _rewardVideo.Width/2, _rewardVideo.Height/2 );
					// The reward video is centered 90 units below the phrase point, at (408, 349),
					// and one layer above the backdrop.
					_rewardVideo.Location = new Point( PhraseLoc.X, PhraseLoc.Y + 90 );
					break;
				}

				case 11:
				{
					StateManager.WaitFor(_rewardVideo.Play());
					break;
				}

				case 12:
				{
					_rewardVideo.Dispose();
					StateManager.GoToState( Finish );
					break;
				}

				default:
					{
						StateManager.RepeatInteraction();
						break;
					}
			}
		}

		[State(Finish)]
		public void FinishState()
		{
			switch( StateManager.Interaction )
			{
				case 0:
					{
						// Stops further rating on the stars; the record handler disposes them if
						// the learner records again.
						_stars.ForEach( star => star.Disable( ));

						_instruct15 = InitializeAudio( "RNR_15" );
						// Not the last phrase: offer MoveOn. Last phrase: offer LetsGo.
						if(_timesThrough < _rockData.PhraseDatas.Count-1)
						{
							NavBar.EnableButton( NavBarButton.MoveOn, false );

							_instruct16 = InitializeAudio( "RNR_16" );
							_finalInstruct = new AudioSequence( _instruct15, _instruct16 );
						}
						else
						{
							NavBar.EnableButton( NavBarButton.LetsGo, false );

							_instruct17 = InitializeAudio( "RNR_17" );
							_finalInstruct = new AudioSequence( _instruct15, _instruct17 );
						}
						// On phrases after the first, input is opened at once so MoveOn, LetsGo or
						// record can be used during the closing instructions.
						if(_timesThrough > 0)
						{
							EnableUserInput( 15000, false );
						}
						break;
					}

				case 1:
					{
						NavBar.LegacyShow();

						// Record is enabled again so the learner can re-record the same phrase
						// instead of moving on.
						_record.Ungray();
						_record.Enable();
						StateManager.WaitFor( AudioManager.PlayInstruction( _finalInstruct ) );
						break;
					}

				case 2:
					{
						EnableUserInput( LongDelay, false );

						break;
					}

				default:
					{
						StateManager.RepeatInteraction();
						break;
					}
			}
		}

		#endregion

		#region Higher Level Event Handling

		/// <summary>
		/// Ties each instruction clip to the control it talks about: that control flashes while the
		/// clip plays, and AudioManager_AudioStopped stops it by the same names.
		/// </summary>
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			switch( e.Audio.AudioName )
			{
				case "RNR_5":
				case "RNR_6":
				{
					_play.StartFlashing();
					break;
				}

				case "RNR_2":
				case "RNR_3":
				{
					_slider.StartFlashing();
					break;
				}

				case "RNR_7":
				case "RNR_8":
				case "RNR_15":
					{
						_record.StartFlashing();
						break;
					}

				case "RNR_9":
				{
					_stop.StartFlashing();
					break;
				}

				case "RNR_10":
				{
					_listenAgain.StartFlashing();
					break;
				}

				case "RNR_12":
				{
					// RNR_12 is only played in ListenCompareRate after SetupStars has built three
					// stars, so index 0 exists.
					_stars[0].StartFlashing();
					break;
				}

				case "RNR_13":
				{
					_stars.ForEach( star => star.StartFlashing() );
					break;
				}

				case "RNR_16":
				{
					NavBar.Highlight( NavBarButton.MoveOn );
					break;
				}

				case "RNR_17":
				{
					NavBar.Highlight( NavBarButton.LetsGo );
					break;
				}
			}
		}

		/// <summary>
		/// Mirrors AudioManager_AudioStarted name for name, so any flash or highlight begun there
		/// ends when its clip stops.
		/// </summary>
		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{
			switch( e.Audio.AudioName )
			{
				case "RNR_5":
				case "RNR_6":
				{
					_play.StopFlashing();
					break;
				}

				case "RNR_2":
				case "RNR_3":
				{
					_slider.StopFlashing();
					break;
				}

				case "RNR_7":
				case "RNR_8":
				case "RNR_15":
					{
						_record.StopFlashing();
						break;
					}

				case "RNR_9":
				{
					_stop.StopFlashing();
					break;
				}

				case "RNR_10":
				{
					_listenAgain.StopFlashing();
					break;
				}

				case "RNR_12":
				{
					_stars[0].StopFlashing();
					break;
				}

				case "RNR_13":
				{
					_stars.ForEach( star => star.StopFlashing() );
					break;
				}

				case "RNR_16":
				{
					NavBar.Unhighlight(  NavBarButton.MoveOn );
					break;
				}

				case "RNR_17":
				{
					NavBar.Unhighlight( NavBarButton.LetsGo );
					break;
				}
			}
		}

		public override void OnMoveOnButton()
		{
			// Hides the still of the phrase just finished before _timesThrough advances to the
			// next phrase.
			_phraseStills[_timesThrough].Visible = false;

			// Valid only while a next phrase exists; FinishState offers the MoveOn button only when
			// _timesThrough < PhraseDatas.Count - 1, otherwise LetsGo, so the increment cannot run
			// past the last still.
			_timesThrough++;
			_phraseStills[_timesThrough].Resize( PhraseMaxWidth, PhraseMaxHeight, true );
			_phraseStills[_timesThrough].RegPoint = new Point( _phraseStills[_timesThrough].Width / 2, _phraseStills[_timesThrough].Height / 2 );
			_phraseStills[_timesThrough].Location = PhraseLoc;
			_phraseStills[_timesThrough].ZIndex = PhraseStillZIndex;
			_phraseStills[_timesThrough].Visible = true;

			_videoBackdrop.Visible = false;
			// Disposes the rated stars; ListenCompareRate builds a new set for the next phrase.
			_stars.ForEach( star => star.Dispose() );

			_slider.Enable();
			_slider.Ungray();
			_record.StopFlashing();
			_record.Disable();

			_stop.Visible = false;

			NavBar.DisableButton( NavBarButton.MoveOn, true );
			DisableUserInput( true );

			// Saves the recording of the phrase just finished, under its name, before
			// IntroducePhrase resets the state for the next phrase.
			StoreRecordings();

			StateManager.GoToState( IntroducePhrase );
		}

		public override void OnLetsGoButton()
		{
			// Removes the slider drag handlers, including any still attached from a drag in
			// progress, before the activity ends.
			InputManager.PressMoved -= _slider_PressMoved;
			InputManager.PressEnded -= _slider_PressEnded;
			_slider.PressBegan -= _slider_PressStarted;
			StoreRecordings();
			base.OnLetsGoButton();
		}

		private void StoreRecordings()
		{
			// Packages the raw audio of the current recording under a name built from
			// _recordingName, e.g. "Rock n Record - phrase2", and passes it to the inherited
			// StoreRecordings overload.
			StoreRecordings( new RecordingInfo
			                 {
				                 RawAudioData = RecordingManager.GetRawAudioData( _recordingName ),
				                 RecordingName = String.Format( "Rock n Record - {0}", _recordingName )
			                 } );
		}

		#endregion

		#region Local Event Handling

		/// <summary>
		/// Highlights a button only for the duration of a press. Being static, it captures the
		/// sprite it is given rather than any instance field.
		/// </summary>
		private static void SetupHighlight(IButtonSprite g)
		{
			g.PressBegan += ( s, e ) => g.Highlight();
			g.PressEnded += ( s, e ) => g.Unhighlight();
		}

		/// <summary>
		/// Counts a practice and enters PracticePhrase. Audio is interrupted first so that no
		/// instruction keeps playing over the phrase video.
		/// </summary>
		private void _play_MouseLeftButtonClick( object sender, PressEventArgs e )
		{
			DisableUserInput( true );
			AudioManager.InterruptAllAudio();
			_play.StopFlashing();
			_play.Unhighlight();
			
			_play.Disable();
			_play.ShowDepressed();
			
			_slider.Unhighlight();
			
			_record.Disable();
			_record.StopFlashing();
			_record.Unhighlight();
			
			_timesPracticed++;
			StateManager.GoToState( PracticePhrase );
		}

		private void _record_MouseLeftButtonClick( object sender, PressEventArgs e )
		{
			// Permission is read again on every record press, so RecordPhraseState and
			// ListenCompareRateState act on the latest answer.
			_micUsePermission = RecordingManager.HasPermission();
			_timesRecorded++;
			NavBar.DisableButton( NavBarButton.LetsGo, true );
			NavBar.DisableButton( NavBarButton.MoveOn, true );
			AudioManager.InterruptAllAudio();
			_record.StopFlashing();
			_record.Disable();
			_record.Unhighlight();
			_record.Visible = false;
			_slider.Unhighlight();
			_slider.Disable( true );
			_play.Disable();
			_play.Unhighlight();
			_listenAgain.Disable();
			// Clears the previous rating: any stars are disposed, and new ones are built when the
			// learner next listens and compares.
			foreach( IGraphic image in _stars )
			{
				if( image != null )
				{
					image.Unhighlight();
					image.Dispose();
				}
			}

			StateManager.GoToState( RecordPhrase );
		}

		/// <summary>
		/// Ends recording early and skips the remaining RecordPhrase steps by going straight to
		/// PromptToListen.
		/// </summary>
		private void _stop_MouseLeftButtonClick( object sender, PressEventArgs e )
		{
			RecordingManager.Stop();
			// The visualizer may already be gone if RecordPhrase case 3 ran, which nulls it.
			if(_micVisualizer != null)
			{
				_micVisualizer.Visible = false;
				_micVisualizer.Dispose();
				_micVisualizer = null;
			}

			_record.Visible = true;
			_stop.Visible = false;

			_record.Unhighlight();
			_record.Disable();

			_slider.Gray();
			_timesRecorded++;
			StateManager.GoToState( PromptToListen );
		}

		private void _listenAgain_MouseLeftButtonClick( object sender, PressEventArgs e )
		{
			DisableUserInput( true );
			AudioManager.InterruptAllAudio();

			_listenAgain.Disable();
			_listenAgain.Unhighlight();
			_listenAgain.StopFlashing();
			_listenAgain.ShowDepressed();
			
			_stop.Visible = false;
			
			_slider.Unhighlight();

			_play.Disable();
			_play.Unhighlight();

			_record.Disable();
			_record.Unhighlight();

			StateManager.GoToState( ListenCompareRate );
		}

		/// <summary>
		/// Ends a drag by removing the global handlers added in _slider_PressStarted.
		/// </summary>
		private void _slider_PressEnded(object sender, PressEventArgs e)
		{
			InputManager.PressMoved -= _slider_PressMoved;
			InputManager.PressEnded -= _slider_PressEnded;

			double averageY = (SliderLocTop.Y + SliderLocBottom.Y)/2;
			// Any Y below the midpoint of 475 and 520 selects slow speed; for example, a slider
			// left at 520 sets _isSlow.
			_isSlow = _slider.Location.Y > averageY;
		}

		private void _slider_PressMoved(object sender, PressEventArgs e)
		{
			double sliderHeight = _slider.Height;
			// Places the slider's vertical center on the pointer and clamps its Y between 475 and
			// 520. For example, with a height of 20, a pointer at Y 600 gives 590, which is
			// clamped to 520.
			double y = Math.Max( SliderLocTop.Y, Math.Min( SliderLocBottom.Y, e.Point.Y - sliderHeight/2 ) );

			_slider.Location = new Point(_slider.Location.X, y);
		}

		private void _slider_PressStarted(object sender, PressEventArgs e)
		{
			// Subscribes for the length of one drag; _slider_PressEnded removes both handlers.
			InputManager.PressMoved += _slider_PressMoved;
			InputManager.PressEnded += _slider_PressEnded;
		}

		private int GetDelayFromSentence()
		{
			string[] words = _rockData.PhraseDatas[_timesThrough].Phrase.Split();
			// Two seconds per word plus two seconds of margin: 4 words give 10000 ms.
			return (words.Length * 2000) + 2000;
		}

		private int GetVidNumberFromStarCount()
		{
			int vidNum;
			// Pressing star index i grays stars 0 to i, so the count is the rating from 1 to 3.
			// One star adds 3 to Random(3), two add 13 and three add 16. With no grayed star the
			// result is 0.
			switch(_stars.Count(x => x.IsGrayed))
			{
				case 1:
				vidNum = Random(3) + 3;
				break;
				
				case 2:
				vidNum = Random(3) + 3 + 10;
				break;
				
				case 3:
				vidNum = Random(3) + 3 + 13;
				break;
				
				default:
				vidNum = 0;
				break;
			}
			return vidNum;
		}

		private void SetupStars()
		{
			// Replaces the list rather than clearing it, because the old star graphics have been
			// disposed elsewhere.
			_stars = new List<IGraphic>();
			for(int i = 0; i < 3; i++)
			{
				_stars.Add( InitializeGraphic( "star" ) );
				_stars[i].ZIndex = 10;
				// The star's position is stored in Vars so the shared press lambdas can tell which
				// star was pressed from the sender alone.
				_stars[i].Vars["Index"] = i;
				_stars[i].HighlightSprite = InitializeGraphic( "star_rollover", _stars[i] );
				_stars[i].GraySprite = InitializeGraphic( "star_hi", _stars[i] );
				// While a star is held, it and every star to its left are highlighted, previewing
				// the rating.
				_stars[i].PressBegan += ( s, e ) =>
				                         {
					                         AudioManager.InterruptAllAudio();
					                         var g = s as IGraphic;
					                         if(g == null)
					                         {
						                         return;
					                         }
					                         var number = (int)g.Vars["Index"];
					                         for(int j = 0; j <= number; j++)
					                         {
						                         _stars[j].Highlight();
					                         }
				                         };
				_stars[i].PressEnded += ( s, e ) => _stars.ForEach( star => star.Unhighlight() );
				// A completed press grays stars 0 to index as the chosen rating, then jumps
				// ListenCompareRate to interaction 9, where the reward video is picked.
				_stars[i].Pressed += ( s, e ) =>
				                     {
					                     var g = s as IGraphic;
					                     if(g == null)
					                     {
						                     return;
					                     }
					                     var number = (int)g.Vars["Index"];
					                     for(int j = 0; j <= number; j++)
					                     {
						                     _stars[j].Gray();
					                     }
					                     StateManager.GoToInteraction( 9 );
				                     };
			}
		}

		#endregion
	}
}
