/*
 * Runs a karaoke activity as a chain of state methods, each stepping through
 * StateManager.Interaction one case at a time and calling StateManager.GoToState to move on. The
 * chain runs an intro video with a pressable wall screen, then the countdown and full song, then a
 * recording take sung over the song with a microphone visualizer, then playback of the take over
 * an instrumental, and finally a reward that offers up to three takes. Graphics, audio and videos
 * live in fields shared across states. Some are disposed and set to null as soon as a state is
 * done with them, and others are loaded behind null checks so re-entered states reuse them. Button
 * Pressed handlers drive most jumps between states, and OnLetsGoButton stores the take under the
 * name "Song" before DisposeAll releases whatever is still held.
 */
using System.Collections.Generic;

using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

using QuaviTix;
using ValneRex.Framework;

namespace SelvoVel.BeARecordingArtist
{
	/// <summary>
	/// Karaoke activity in which the student records themself singing along to a song.
	/// </summary>
	[ProductFeature( Product.ClassroomCenter )]
	[ActivityVisibility( ReleaseLevel.Production, ReleaseVisibility.Normal )]
	public class BeARecordingArtist : Activity
	{
		/// <summary>
		/// Count of dark placeholder lines drawn under the visualizer, and of lines the visualizer
		/// itself is created with, so the two rows match; at a 20-pixel step they span x = 249 to
		/// 549.
		/// </summary>
		private const int NUM_VOLUME_LINES = 16;

		/// <summary>
		/// The state ids, in the order the activity runs them.
		/// </summary>
		protected enum States
		{
			/// <summary>
			/// Starts at 1, so the later ids run 2 to 7; these values are what the State attributes
			/// and GoToState calls use.
			/// </summary>
			Initialize = 1,
			PlaySong,
			PrepareToRecord,
			Record,
			EndRecord,
			RecordingPlays,
			Reward
		}

		private IGraphic _karaokeScreen;
		private IGraphic _movieStill;
		private IGraphic _karaokeRoom;
		private IGraphic _karaokeBackground;
		private IGraphic _karaokeCutout;
		private IButtonSprite _recordButton;
		private IButtonSprite _playButton;
		private IGraphic _line;
		private List<IGraphic> _darkLines;
		private IMicVisualizer _visualizer;
		private IAudio _instruct5, _instruct9, _instruct11, _instruct14, _instruct15, _instruct16, _instruct17, _instruct18, _instruct19, _reward;
		private AudioSequence _recordAgain;
		private IVideo _mikeIntro, _movieIntro, _song, _songInstrumental;
		/// <summary>
		/// True until the first Reward pass that offers another take; it stops flash handlers being
		/// attached again to audio objects that are loaded once and kept.
		/// </summary>
		private bool _initialRecording;
		/// <summary>
		/// Completed takes, incremented in Reward before it decides whether another take is
		/// allowed.
		/// </summary>
		private int _timesRecorded;
		private int _baseLayer, _karaokeCutoutLayer, _videoLayer, _buttonLayer;
		/// <summary>
		/// Test_KaraokeScreen.
		/// </summary>
		protected IGraphic Test_KaraokeScreen { get { return _karaokeScreen; } }
		/// <summary>
		/// Test_RecordButton.
		/// </summary>
		protected IButtonSprite Test_RecordButton { get { return _recordButton; } }
		/// <summary>
		/// Test_PlayButton.
		/// </summary>
		protected IButtonSprite Test_PlayButton { get { return _playButton; } }

		#region Methods

		/// <summary>
		/// New constructor.
		/// </summary>
		/// <param name="dependencies">Activity dependencies.</param>
		public BeARecordingArtist( ActivityDependencies dependencies ) : base( dependencies ) { }

		/// <summary>
		/// Initializes the member variables.
		/// </summary>
		protected override void Init( )
		{
			// Layers in rising order 1, 20, 30, 40: the cutout at 30 sits over the videos and
			// movie still at 20, and buttons and volume lines at 40 sit above everything.
			_baseLayer = 1;
			_videoLayer = 20;
			_karaokeCutoutLayer = 30;
			_buttonLayer = 40;
			_initialRecording = true;
			_timesRecorded = 0;
		}

		/// <summary>
		/// Lets the user know where to go.
		/// </summary>
		[State( (int)States.Initialize )]
		public void InitializeState( )
		{
			// Each case is one step, and the steps that pass a play call to WaitFor are where the
			// sequence waits on media; past the last numbered step the default case calls
			// RepeatInteraction, and leaving this state is left to the screen's Pressed handler.
			switch ( StateManager.Interaction )
			{
				case 0:
					// Input stays off through the intro video and is turned on again only once the
					// screen is ready in case 5.
					UserInput.Disable();
					_mikeIntro = InitializeVideo( "mike_dialog_4" );
					_karaokeRoom = InitializeGraphic( "KaraokeRoom" );
				break;
				case 1:
					_mikeIntro.ZIndex = _videoLayer;
					_mikeIntro.Location = new Point( 0.0, 0.0 );
					_mikeIntro.Width = 800.0;
					_mikeIntro.Height = 600.0;
					_mikeIntro.Visible = true;
					_karaokeScreen = InitializeGraphic( "wallscreen" );
					// Pressing the screen is the only route from this state to PlaySong; the
					// handler disposes and nulls the screen so the instruct14 flash handlers,
					// which check for null, leave it alone afterwards.
					_karaokeScreen.Pressed += ( s,e ) =>
					{
						DisableUserInput( true );
						_karaokeScreen.StopFlashing();
						AudioManager.InterruptAudioSequence();
						_karaokeScreen.Dispose();
						_karaokeScreen = null;
						StateManager.GoToState( (int)States.PlaySong );
					};
				break;
				case 2:
					StateManager.WaitFor( _mikeIntro.Play() );
				break;
				case 3:
					_mikeIntro.Dispose();
					_mikeIntro = null;
					_karaokeRoom.Location = new Point( 0.0, 0.0 );
				break;
				case 4:
					_instruct14 = InitializeAudio( "instruct14" );
				break;
				case 5:
					// The screen goes to the cutout layer at (505, 27) and is enabled before
					// instruct14 plays, so it can be pressed while the prompt runs.
					_karaokeScreen.ZIndex = _karaokeCutoutLayer;
					_karaokeScreen.Location = new Point( 505.0, 27.0 );
					_karaokeScreen.Enable();
					_instruct14.Started += ( o,e ) =>
					{
						if( _karaokeScreen != null )
							_karaokeScreen.StartFlashing();
					};
					_instruct14.Stopped += ( o,e ) =>
					{
						if( _karaokeScreen != null )
							_karaokeScreen.StopFlashing();
					};
					UserInput.Enable();
					AudioManager.PlayInstruction( _instruct14, false );
				break;
				case 6:
					NavBar.LegacyShow( false, false );
					TimeOutManager.Start( 15000 );
				break;
				default:
					StateManager.RepeatInteraction();
				break;
			}
		}

		/// <summary>
		/// Plays the movie.
		/// </summary>
		[State( (int)States.PlaySong )]
		public void PlaySong( )
		{
			switch( StateManager.Interaction )
			{
				case 0:
					// The karaoke room is still on screen when the wall screen is pressed and is
					// released only here, as the countdown is loaded.
					_karaokeRoom.Dispose();
					_karaokeRoom = null;
					_movieIntro = InitializeVideo( "movie_countdown" );
				break;
				case 1:
					_movieIntro.Location = new Point( 0.0, 0.0 );
					_movieIntro.Width = 800.0;
					_movieIntro.Height = 600.0;
				break;
				case 2:
					StateManager.WaitFor( _movieIntro.Play() );
				break;
				case 3:
					_movieIntro.Dispose();
					_movieIntro = null;
				break;
				case 4:
					// The song video is kept after it plays, because PrepareToRecord only hides it
					// and Record reuses it for the first take.
					_song = InitializeVideo( "Song" );
				break;
				case 5:
					_song.Location = new Point( 0.0, 0.0 );
					_song.Width = 800.0;
					_song.Height = 600.0;
				break;
				case 6:
					StateManager.WaitFor( _song.Play() );
				break;
				case 7:
					StateManager.GoToState( (int)States.PrepareToRecord );
				break;
				default:
					StateManager.RepeatInteraction();
				break;
			}
		}

		/// <summary>
		/// Prepares the activity for recording.
		/// </summary>
		[State( (int)States.PrepareToRecord )]
		public void PrepareToRecord( )
		{
			switch( StateManager.Interaction )
			{
				case 0:
					_karaokeBackground = InitializeGraphic( "KaraokeBackground" );
					_karaokeCutout = InitializeGraphic( "KaraokeCutout" );
					_movieStill = InitializeGraphic( "movie_still" );
					_recordButton = InitializeButtonSprite( "Record", "Record_Rollover", "Record_Depressed" );
					_instruct5 = InitializeAudio( "instruct5" );
					_instruct15 = InitializeAudio( "instruct15" );
					_darkLines = new List<IGraphic>( );
					// Sixteen separate dark line graphics are created so each can be placed on its
					// own in the next step.
					for( int i = 0; i < NUM_VOLUME_LINES; i ++ )
						_darkLines.Add( InitializeGraphic( "lineDark" ) );
					_line = InitializeGraphic( "line" );
				break;
				case 1:
					for( int i = 0; i < NUM_VOLUME_LINES; i ++ )
					{
						_darkLines[ i ].Location = new Point( 249 + 20 * i, 540 );
						_darkLines[ i ].RegPoint = new Point( _darkLines[ i ].NaturalWidth / 2, _darkLines[ i ].NaturalHeight / 2 );
						_darkLines[ i ].ZIndex = _buttonLayer;
					}
					// The full-screen song from PlaySong is hidden, not disposed, so Record can
					// show it again.
					_song.Visible = false;
					_karaokeBackground.ZIndex = _baseLayer;
					_karaokeBackground.Location = new Point( 0.0, 0.0 );
					_karaokeBackground.Location = new Point( 0.0, 0.0 );
					_karaokeCutout.Location = new Point( 0.0, 0.0 );
					_karaokeCutout.ZIndex = _karaokeCutoutLayer;
					// The still fills the 400 by 300 window at (200, 45) that the videos later
					// use, so swapping Visible between them keeps one picture in place.
					_movieStill.Location = new Point( 200.0, 45.0 );
					_movieStill.Width = 400.0;
					_movieStill.Height = 300.0;
					_movieStill.ZIndex = _videoLayer;
					_recordButton.Location = new Point( 437.0, 388.0 );
					_recordButton.ZIndex = _buttonLayer;
					_recordButton.Enable();
					// This handler stays attached for every take: Reward only re-enables the
					// button, and each press builds a visualizer on _line with the same line
					// count, a 20.0 value equal to the dark lines' step, and the same location,
					// then jumps straight to Record.
					_recordButton.Pressed += ( o,e ) =>
					{
						UserInput.Disable();
						TimeOutManager.Stop();
						NavBar.LegacyHide( false );
						AudioManager.InterruptAllAudio();
						_recordButton.Disable();
						_visualizer = Factory.MicVisualizerFactory.Create( _line,
										MediaSet,
										_line.MediaName,
										VisualizationType.VerticalLinesWavefront,
										NUM_VOLUME_LINES,
										20.0,
										0.0,
										null,
										false );
						_visualizer.Location = new Point( 249, 540 );
						_visualizer.RegPoint = new Point( _line.NaturalWidth / 2, _line.NaturalHeight / 2 );
						_visualizer.ZIndex = _buttonLayer;
						StateManager.GoToState( (int)States.Record );
					};
					// Only the first run wires the flash handlers, which test the button for null
					// before use.
					if( _initialRecording )
					{
						_instruct15.Started += ( o,e ) =>
						{
							if( _recordButton != null )
								_recordButton.StartFlashing();
						};
						_instruct15.Stopped += ( o, e ) =>
						{
							if( _recordButton != null )
								_recordButton.StopFlashing();
						};
					}
					// Waits for instruct5 so that instruct15, played in the next step, starts
					// after it.
					StateManager.WaitFor( AudioManager.PlayInstruction( _instruct5, false ) );
				break;
				case 2:
					AudioManager.PlayInstruction( _instruct15, false );
					NavBar.LegacyShow( false, false );
					UserInput.Enable();
					TimeOutManager.Start( 15000 );
				break;
				default:
					StateManager.RepeatInteraction();
				break;
			}
		}

		/// <summary>
		/// Records the student.
		/// </summary>
		[State( (int)States.Record )]
		public void Record( )
		{
			switch( StateManager.Interaction )
			{
				case 0:
					_recordButton.StopFlashing();
					// instruct9 is loaded only once, while _song is null on later takes because
					// RecordingPlays disposes it, so it is loaded again here, this time passing
					// _karaokeBackground.
					if( _instruct9 == null )
						_instruct9 = InitializeAudio( "instruct9" );
					if( _song == null )
						_song = InitializeVideo( "Song", _karaokeBackground );
				break;
				case 1:
					_movieStill.Visible = false;
					_song.Visible = true;
					_song.Location = new Point( 200.0, 45.0 );
					_song.ZIndex = _videoLayer;
					// Same rectangle as the movie still, which is hidden for the take.
					_song.Resize( 400.0, 300.0 );
				break;
				case 2:
					// Recording under the name "Song" starts before the song video plays;
					// RecordingPlays and OnLetsGoButton read the take back under that same name.
					RecordingManager.Start( "Song" );
				break;
				case 3:
					StateManager.WaitFor( _song.Play() );
				break;
				case 4:
					// After the song finishes, the recording and visualizer stop, and the still
					// replaces the video while instruct9 plays.
					RecordingManager.Stop();
					_visualizer.Stop();
					StateManager.WaitFor( AudioManager.PlayInstruction( _instruct9, false ) );
					_movieStill.Visible = true;
					_song.Visible = false;
				break;
				case 5:
					StateManager.GoToState( (int)States.EndRecord );
				break;
				default:
					StateManager.RepeatInteraction();
				break;
			}
		}

		/// <summary>
		/// After we've finished recording the student.
		/// </summary>
		[State( (int)States.EndRecord )]
		public void EndRecord( )
		{
			switch( StateManager.Interaction )
			{
				case 0:
					// The Play button and its handler are created only on the first take; later
					// takes reuse them and re-enable the button in case 1, since the handler
					// disables it.
					if( _playButton == null )
					{
						_playButton = InitializeButtonSprite( "Play", "Play_Rollover", "Play_Depressed" );
						_playButton.Pressed += ( o,e ) =>
						{
							UserInput.Disable();
							TimeOutManager.Stop();
							NavBar.LegacyHide( false );
							AudioManager.InterruptAudioSequence();
							_playButton.Disable();
							StateManager.GoToState( (int)States.RecordingPlays );
						};
						_playButton.Location = new Point( 237.0, 389.0 );
						_playButton.ZIndex = _buttonLayer;
					}
					if( _instruct16 == null )
						_instruct16 = InitializeAudio( "instruct16" );
				break;
				case 1:
					_playButton.Enable();
					// Guarded because _instruct16 is loaded once and kept, so adding handlers on
					// every take would stack them.
					if( _initialRecording )
					{
						_instruct16.Started += ( o,e ) =>
						{
							if (_playButton != null)
								_playButton.StartFlashing();
						};
						_instruct16.Stopped += ( o,e ) =>
						{
							if( _playButton != null )
								_playButton.StopFlashing();
						};
					}
					AudioManager.PlayInstruction( _instruct16, false );
					NavBar.LegacyShow( false, false );
					UserInput.Enable();
					TimeOutManager.Start( 15000 );
				break;
				default:
					StateManager.RepeatInteraction();
				break;
			}
		}

		/// <summary>
		/// Allows the user to se how they did with the activity.
		/// </summary>
		[State( (int)States.RecordingPlays )]
		public void RecordingPlays( )
		{
			switch( StateManager.Interaction )
			{
				case 0:
					_playButton.StopFlashing();
					// The sung-over video is released here; Record loads it again if the child
					// records another take.
					_song.Dispose();
					_song = null;
				break;
				case 1:
					// Reward disposes the instrumental, so this check loads a fresh one on every
					// take.
					if( _songInstrumental == null )
						_songInstrumental = InitializeVideo( "SongInstrumental", _karaokeBackground );
				break;
				case 2:
					_movieStill.Visible = false;
					_songInstrumental.Location = new Point( 200.0, 45.0 );
					_songInstrumental.ZIndex = _videoLayer;
					_songInstrumental.Width = 400.0;
					_songInstrumental.Height = 300.0;
				break;
				case 3:
					// The saved take plays alongside the instrumental video, and the state waits
					// on the video, not on the recording.
					RecordingManager.PlayRecording( "Song" );
					StateManager.WaitFor( _songInstrumental.Play() );
				break;
				case 4:
					// Cuts off any audio still sounding when the instrumental video ends, before
					// moving to Reward.
					AudioManager.InterruptAudio();
					StateManager.GoToState( (int)States.Reward );
				break;
				default:
					StateManager.RepeatInteraction();
				break;
			}
		}

		/// <summary>
		/// Rewards the student for making a recording.
		/// </summary>
		[State( (int)States.Reward )]
		public void Reward( )
		{
			switch( StateManager.Interaction )
			{
				case 0:
					// The reward clip is picked at random only on the first pass; later passes
					// replay the same clip because _reward stays loaded.
					if( _reward == null )
						_reward = InitializeAudio( "reward" + RandomFactory.Next( 1, 10 ), AudioType.QuickAudio );
					if( _instruct11 == null )
						_instruct11 = InitializeAudio( "instruct11" );
					if( _instruct17 == null )
						_instruct17 = InitializeAudio( "instruct17" );
					if( _instruct18 == null )
						_instruct18 = InitializeAudio( "instruct18" );
					if( _instruct19 == null )
						_instruct19 = InitializeAudio( "instruct19" );
				break;
				case 1:
					// instruct17 then instruct18 form the record-again prompt, built once and
					// replayed on later passes.
					if( _recordAgain == null )
						_recordAgain = InitializeAudioSequence( _instruct17, _instruct18 );
					_movieStill.Visible = true;
					// The instrumental is released so RecordingPlays loads a fresh one for the
					// next take.
					_songInstrumental.Dispose();
					_songInstrumental = null;
					StateManager.WaitFor( AudioManager.Play( _reward, false ) );
				break;
				case 2:
					StateManager.WaitFor( AudioManager.Play( _instruct11, false ) );
				break;
				case 3:
					// Passing false to EnableButton for Let's Go comes before the prompts that make
					// Let's Go or Record flash.
					NavBar.EnableButton( NavBarButton.LetsGo, false );
					// Only the first pass attaches these, since the audio objects persist;
					// _initialRecording turns false just below on that same pass.
					if( _initialRecording )
					{
						_instruct17.Started += ( o,e ) =>
						{
							NavBar.StartFlashing( NavBarButton.LetsGo );
						};
						_instruct17.Stopped += ( o,e ) =>
						{
							NavBar.StopFlashing( NavBarButton.LetsGo );
						};
						_instruct18.Started += ( o,e ) =>
						{
							_recordButton.StartFlashing();
						};
						_instruct18.Stopped += ( o,e ) =>
						{
							_recordButton.StopFlashing();
						};
					}
					// The counter counts completed takes: after takes one and two the child may
					// record again, and after the third only the Let's Go route is offered.
					if( ++_timesRecorded < 3 )
					{
						_initialRecording = false;
						// Re-enabling the Record button is enough for another take, because its
						// handler from PrepareToRecord is still attached and goes straight to
						// Record.
						_recordButton.Enable();
						StateManager.WaitFor( AudioManager.PlayInstruction( _recordAgain, false ) );
					}
					else
					{
						// On the third take Let's Go flashes at once and instruct19 plays instead
						// of the record-again prompt.
						NavBar.StartFlashing( NavBarButton.LetsGo );
						StateManager.WaitFor( AudioManager.PlayInstruction( _instruct19, false ) );
					}
					NavBar.LegacyShow( false, false );
					UserInput.Enable();
					TimeOutManager.Start( 15000 );
				break;
				default:
					StateManager.RepeatInteraction();
				break;
			}
		}

		private string GetRecordingDisplayName()
		{
			// Maps DataSet 1 to 10 to a song title used as the stored recording's name; any other
			// value, including 0, gets the fallback title.
			switch (DataSet)
			{
				case 1 : return "If You're Happy";
				case 2 : return "Fuzzy Wuzzy";
				case 3 : return "Row, Row, Row Your Boat";
				case 4 : return "Good Morning, Good Night";
				case 5 : return "Days of the Week";
				case 6 : return "Colors";
				case 7 : return "Buckle My Shoe";
				case 8 : return "Hickory Dickory Dock";
				case 9 : return "This is the Way";
				case 10 : return "There was a Turtle";

				default : return "Unknown Be A Recording Artist Song";
			}
		}

		private void DisposeAll( )
		{
			// Fields already released by a state were set to null, so these checks skip them;
			// everything still held, including each dark line, is disposed here.
			if( _karaokeScreen != null )
				_karaokeScreen.Dispose();
			if( _movieStill != null )
				_movieStill.Dispose();
			if( _karaokeRoom != null )
				_karaokeRoom.Dispose();
			if( _karaokeBackground != null )
				_karaokeBackground.Dispose();
			if( _karaokeCutout != null )
				_karaokeCutout.Dispose();
			if( _recordButton != null )
				_recordButton.Dispose();
			if( _playButton != null )
				_playButton.Dispose();
			if( _line != null )
				_line.Dispose();
			if( _darkLines != null )
			{
				foreach( IGraphic g in _darkLines )
					if( g != null )
						g.Dispose();
			}
			if( _visualizer != null )
				_visualizer.Dispose();
			if( _instruct5 != null )
				_instruct5.Dispose();
			if( _instruct9 != null )
				_instruct9.Dispose();
			if( _instruct11 != null)
				_instruct11.Dispose();
			if( _instruct14 != null )
				_instruct14.Dispose();
			if( _instruct15 != null )
				_instruct15.Dispose();
			if( _instruct16 != null )
				_instruct16.Dispose();
			if( _instruct17 != null )
				_instruct17.Dispose();
			if( _instruct18 != null )
				_instruct18.Dispose();
			if( _instruct19 != null )
				_instruct19.Dispose();
			if( _reward != null )
				_reward.Dispose();
			if( _mikeIntro != null )
				_mikeIntro.Dispose();
			if( _movieIntro != null )
				_movieIntro.Dispose();
			if( _song != null )
				_song.Dispose();
			if( _songInstrumental != null )
				_songInstrumental.Dispose();
		}

		public override void OnLetsGoButton( )
		{
			// The take stored under "Song" is read and saved with its display name first, and only
			// then do DisposeAll and the base handler run.
			this.StoreRecordings(new RecordingInfo[] { new RecordingInfo() { RawAudioData = this.RecordingManager.GetRawAudioData("Song"), RecordingName = this.GetRecordingDisplayName() } });
			DisposeAll();
			base.OnLetsGoButton();
		}

		#endregion
	}
}
