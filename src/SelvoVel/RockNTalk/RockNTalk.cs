/*
 * Runs a four-state activity. First a music video, then the set's intro still with every phrase's
 * audio. Next the intro video, then each phrase in turn as a still that the student presses to
 * hear the phrase and watch its video, and finally a replay and a lets-go prompt. Each state
 * method switches on StateManager.Interaction, and each case does one step. WaitFor is given the
 * audio or video to wait on, and the default case repeats the interaction, so a state idles until
 * a press handler calls GoToState. _currentPhrase is the shared position in the phrase list, and
 * the Pressed handler in PhrasesState is the only place that advances it.
 */
using System;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using ValneRex.Event;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Static;
using ValneRex.Sprites;

namespace SelvoVel.RockNTalk
{
	[ProductFeature(Product.Literacy)]
	[ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Unreleased)]
	public class RockNTalk : Activity
	{
		/// <summary>
		/// The base graphic whose HighlightSprite is shown while a still is pressed or while RNT_2
		/// plays.
		/// </summary>
		private IGraphic _background;
		private IGraphic _highlightBackground;
		private IGraphic _introVideoStill;
		private IGraphic _phraseVidStill;
		private IGraphic _convoVidStill;

		/// <summary>
		/// Loaded once in the constructor for the current DataSet; every state reads phrase and
		/// video names from it.
		/// </summary>
		private readonly RockNTalkData _rockData;

		private IVideo _musicVideo;
		private IVideo _introVideo;
		private IVideo _phraseVideo;

		private IAudio _audioToPlay;
		/// <summary>
		/// Holds every phrase's LangAudio in data order; it plays once in the initial state.
		/// </summary>
		private AudioSequence _phraseSequence;
		private IVideo _replayVideo;
		private IAudio _letsGo;

		/// <summary>
		/// State ids matched by the [State] attributes; GoToState takes these values.
		/// </summary>
		protected const int Initial = 1;
		protected const int Intro = 2;
		protected const int Phrases = 3;
		protected const int Final = 4;

		protected IGraphic IntroVideoStill
		{
			get { return _introVideoStill; }
		}

		protected IGraphic PhaseVidStill
		{
			get { return _phraseVidStill; }
		}

		protected IGraphic ConvoVidStill
		{
			get { return _convoVidStill; }
		}

		/// <summary>
		/// Index into _rockData.PhraseDatas; assets for index + 1 are preloaded before the student
		/// presses to move on.
		/// </summary>
		private int _currentPhrase = 0;

		/// <summary>
		/// Slot i holds audio "RNT_" + (i + 1), so slot 0 is RNT_1 and slot 1 is RNT_2, the prompt
		/// that highlights the background through AudioManager_AudioStarted.
		/// </summary>
		private readonly IAudio[] _instructionalAudios = new IAudio[7];

		private static readonly Point PhraseLocation = new Point(400, 259);

		public RockNTalk(ActivityDependencies dependencies) : base(dependencies)
		{
			_rockData = new RockNTalkDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
		}

		/// <summary>
		/// Box that RelocateSprite resizes every still and video to, so swapped sprites fill the
		/// same frame.
		/// </summary>
		const int PhraseMaxWidth = 755;
		const int PhraseMaxHeight = 423;

		[State(Initial)]
		public void InitialState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Loads every asset the intro needs; GetMusicVideoName picks the music video
					// from DataSet.
					_musicVideo = InitializeVideo(GetMusicVideoName(), null, true);
					_background = InitializeGraphic("RNT_background");
					_highlightBackground = InitializeGraphic("RNT_background_hi");

					for (int i = 0; i < _instructionalAudios.Length; i++)
					{
                        _instructionalAudios[i] = InitializeAudio("RNT_" + (i + 1), AudioType.Instruction);
					}
					break;
				case 1:
                    // Attaches the highlight sprite so later Highlight and Unhighlight calls have
                    // something to show.
                    _background.HighlightSprite = _highlightBackground;
					_musicVideo.Width = PhraseMaxWidth;
					_musicVideo.Height = PhraseMaxHeight;
					RelocateSprite(_musicVideo);
					StateManager.WaitFor(_musicVideo.Play());
					break;
				case 2:
					// The music video has finished by now, so it is released before the intro
					// video and the set still are loaded.
					if (_musicVideo != null)
					{
                        _musicVideo.Dispose();
						_musicVideo = null;
					}
					_background.Location = Point.Origin;
					_introVideo = InitializeVideo(_rockData.Video, null, true);
					_introVideoStill = InitializeGraphic(_rockData.StillShot);
					_background.HighlightSprite.Location = new Point(-4,23);
					break;
				case 3:
					RelocateSprite(_introVideoStill);
					StateManager.WaitFor(AudioManager.Play(_instructionalAudios[0]));
					break;
				case 4:
					_phraseSequence = new AudioSequence(_rockData.PhraseDatas.Select(phrase => InitializeAudio(phrase.LangAudio, AudioType.Phrase)).ToArray());
					break;
				case 5:
					StateManager.WaitFor(AudioManager.Play(_phraseSequence));
					break;
				case 6:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudios[1]));
					// Pressing moves to Intro, and the still is disabled in the same handler so
					// further presses do not start the state again.
					_introVideoStill.PressBegan += (s, e) => { _background.Highlight(); };
					_introVideoStill.PressEnded += (s, e) => { _background.Unhighlight(); };
					_introVideoStill.Pressed += (s, e) =>
					{
						StateManager.GoToState(Intro);
						_introVideoStill.Disable();
					};
					_introVideoStill.Enable();
					break;
				case 7:
					// Later interactions fall to the default case and repeat, so the state waits
					// here for the press.
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(Intro)]
		public void IntroState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Input is off and the intro still is moved out of view while the intro video
					// plays in the same frame.
					DisableUserInput(true);
					_introVideoStill.Location = SpriteConstants.OffscreenLocation;

					RelocateSprite(_introVideo);
					StateManager.WaitFor(_introVideo.Play());
					break;
				case 1:
					if (_introVideo != null)
					{
                        _introVideo.Dispose();
						_introVideo = null;
					}
					// On entry _currentPhrase is still 0, so this is the first phrase's still.
					_phraseVidStill = InitializeGraphic(_rockData.PhraseDatas[_currentPhrase].PhraseStillShot);
					break;
				case 2:
					RelocateSprite(_phraseVidStill);
					StateManager.WaitFor(AudioManager.Play(_instructionalAudios[2]));
					// The current phrase's video is loaded during the RNT_3 prompt so that it is
					// ready in the Phrases state.
					_phraseVideo = InitializeVideo(_rockData.PhraseDatas[_currentPhrase].PhraseVideo, null, true);
					break;
				case 3:
					StateManager.WaitFor(AudioManager.Play(_instructionalAudios[1]));
					_phraseVidStill.PressBegan += (s, e) => { _background.Highlight(); };
					_phraseVidStill.PressEnded += (s, e) => { _background.Unhighlight(); };
					_phraseVidStill.Pressed += (s, e) =>
					{
						StateManager.GoToState(Phrases);
						_phraseVidStill.Disable();
					};
					_phraseVidStill.Enable();
					break;
				case 4:
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(Phrases)]
		public void PhrasesState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					// The count check chooses between the current phrase's still and the set
					// still; _convoVidStill is set only in the first branch.
					if (_currentPhrase < _rockData.PhraseDatas.Count)
					{
						_convoVidStill = InitializeGraphic(_rockData.PhraseDatas[_currentPhrase].PhraseStillShot);
					}
					else
					{
						_introVideoStill = InitializeGraphic(_rockData.StillShot);
					}
                    _audioToPlay = InitializeAudio(_rockData.PhraseDatas[_currentPhrase].LangAudio, AudioType.Phrase);
					break;
				case 1:
					if (_currentPhrase < _rockData.PhraseDatas.Count)
					{
						RelocateSprite(_convoVidStill);
						// _convoVidStill takes the frame while the still loaded on the previous
						// pass leaves view.
						_phraseVidStill.Location = SpriteConstants.OffscreenLocation;
					}
					else
					{
						RelocateSprite(_introVideo);
					}
					StateManager.WaitFor(AudioManager.Play(_audioToPlay));
					break;
				case 2:
					// A non-null _convoVidStill means a phrase still is showing; the phrase video
					// takes its place in the frame before the still is released.
					if (_convoVidStill != null)
					{
						RelocateSprite(_phraseVideo);
                        _phraseVideo.Stop();
                        _convoVidStill.Dispose();
						_convoVidStill = null;
					}

					// The RNT_4 prompt is skipped for students whose L1 is Hawaiian.
					if (Student.L1 != Language.Hawaiian) StateManager.WaitFor(AudioManager.Play(_instructionalAudios[3]));
					break;
				case 3:
					StateManager.WaitFor(_phraseVideo.Play());
					break;
				case 4:
					// This preloads the next still. On the last phrase the set still is reloaded
					// instead, and _phraseVidStill points to the same graphic. For example, with 3
					// phrases at index 2, 3 < 3 fails, so pressing it leads to Final.
					if (_currentPhrase + 1 < _rockData.PhraseDatas.Count)
					{
						_phraseVidStill = InitializeGraphic(_rockData.PhraseDatas[_currentPhrase + 1].PhraseStillShot);
					}
					else
					{
						_introVideoStill.Dispose();
						_introVideoStill = InitializeGraphic(_rockData.StillShot);
						_phraseVidStill = _introVideoStill;
					}
					break;
				case 5:
					// This releases the video that just played and loads the next phrase's video
					// ready for the next pass. On the last phrase no video is loaded, so
					// _phraseVideo stays null.
					if (_phraseVideo != null)
					{
                        _phraseVideo.Dispose();
						_phraseVideo = null;
					}
					if (_currentPhrase + 1 < _rockData.PhraseDatas.Count)
					{
						_phraseVideo = InitializeVideo(_rockData.PhraseDatas[_currentPhrase + 1].PhraseVideo, null, true);
					}
					StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudios[1]));
					RelocateSprite(_phraseVidStill);
					// A new set of handlers is added on each pass, and _phraseVidStill is a fresh
					// graphic on every pass.
					_phraseVidStill.PressBegan += (s, e) => { _background.Highlight(); };
					_phraseVidStill.PressEnded += (s, e) => { _background.Unhighlight(); };
					_phraseVidStill.Pressed += (s, e) =>
					{
						// With 3 phrases, presses at indexes 0 and 1 advance and re-enter Phrases,
						// and the press at index 2 goes to Final.
						if (_currentPhrase + 1 < _rockData.PhraseDatas.Count)
						{
							_currentPhrase++;
							StateManager.GoToState(Phrases);
						}
						else
						{
							StateManager.GoToState(Final);
						}
						_phraseVidStill.Disable();
					};
					_phraseVidStill.Enable();
					break;
				case 6:
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(Final)]
		public void FinalState()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// This is null on the usual path, because case 5 of the last pass loads no
					// video.
					if (_phraseVideo != null)
					{
                        _phraseVideo.Dispose();
						_phraseVideo = null;
					}
					DisableUserInput(true);

					// The intro video was released in the Intro state, so it is loaded again for
					// the closing play.
					_introVideo = InitializeVideo(_rockData.Video, null, true);
		            _letsGo = InitializeAudio("letsgo", AudioType.Phrase);
					break;
				case 1:
					RelocateSprite(_introVideo);
					// On arrival from the last phrase, this is the same graphic as
					// _introVideoStill.
					_phraseVidStill.Location = SpriteConstants.OffscreenLocation;
					StateManager.WaitFor(_introVideo.Play());
					break;
				case 2:
					if (_introVideo != null)
					{
                        _introVideo.Dispose();
						_introVideo = null;
					}
					if (_convoVidStill != null)
					{
                        _convoVidStill.Dispose();
						_convoVidStill = null;
					}
					// IntroReplay is optional. When it is null, _replayVideo stays null, cases 3
					// and 4 do nothing, and only the lets-go prompt follows.
					if (_rockData.IntroReplay != null)
					{
						_replayVideo = InitializeVideo(_rockData.IntroReplay, null, true);
						StateManager.WaitFor(AudioManager.Play(_instructionalAudios[5]));
					}
					break;
				case 3:
					if (_replayVideo != null)
					{
						RelocateSprite(_replayVideo);
						StateManager.WaitFor(_replayVideo.Play());
					}
					break;
				case 4:
					if (_replayVideo != null)
					{
						StateManager.WaitFor(AudioManager.PlayInstruction(_instructionalAudios[6]));
					}
					break;
				case 5:
					// Releasing _introVideoStill also releases the graphic that _phraseVidStill
					// points to, because on the last pass both refer to it.
					if (_introVideoStill != null)
					{
                        _introVideoStill.Dispose();
						_introVideoStill = null;
					}

					if (_replayVideo != null)
					{
                        _replayVideo.Dispose();
						_replayVideo = null;
					}
					// The letsgo audio highlights the vocabulary button through
					// AudioManager_AudioStarted; after it, input opens and that button is
					// disabled.
					StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
					EnableUserInput(15000, false);
                    NavBar.EnableButton(NavBarButton.VocabularyButton, false);
                    NavBar.LegacyShow(false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// For example, DataSet 1 gives RNT_musicvideo_1, DataSet 20 gives RNT_musicvideo_2 (20 /
		/// 10), and DataSet 7 gives RNT_musicvideo_short_4 (7 % 4 + 1).
		/// </summary>
		private string GetMusicVideoName()
		{
			if (DataSet == 1) return "RNT_musicvideo_" + 1;
            return DataSet % 10 != 0 ? "RNT_musicvideo_short_" + (DataSet%4 + 1) : "RNT_musicvideo_" + (DataSet/10);
		}

        /// <summary>
        /// Every still and video is resized to the phrase box and placed at PhraseLocation with the
        /// same registration point, so swaps line up exactly.
        /// </summary>
        private static void RelocateSprite(ISprite sprite)
		{
			sprite.Resize(PhraseMaxWidth, PhraseMaxHeight, false);
			sprite.RegPoint = new Point(377, 211);
			sprite.Location = new Point(PhraseLocation.X, PhraseLocation.Y);
		}

        /// <summary>
        /// The background is released before the base class handles the lets-go action.
        /// </summary>
        public override void OnLetsGoButton()
        {
            if (_background != null)
            {
                _background.Dispose();
                _background = null;
            }
            base.OnLetsGoButton();
        }

        /// <summary>
        /// The instruction names here match the names passed to InitializeAudio. The background is
        /// highlighted while RNT_2 plays, and the vocabulary button while letsgo plays;
        /// AudioManager_AudioStopped undoes each highlight.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            if (e.Audio.AudioName == "RNT_2") _background.Highlight();
            if (e.Audio.AudioName == "letsgo")
            {
                NavBar.Highlight(NavBarButton.VocabularyButton);
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.Audio.AudioName == "RNT_2") _background.Unhighlight();
            if (e.Audio.AudioName == "letsgo")
            {
                NavBar.Unhighlight(NavBarButton.VocabularyButton);
            }
        }
	}
}
