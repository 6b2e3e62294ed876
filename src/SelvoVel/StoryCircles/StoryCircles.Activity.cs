/*
 * Runs a Venn-diagram sorting activity as numbered states, each a method that switches on
 * StateManager.Interaction to run one step per interaction and repeats the interaction past its
 * last case. Introduction loads and lays out the title and Venn screens, and Tutorial plays the
 * instruction clips and attaches the drag handlers. After that, button events drive play:
 * selecting a button goes to PlaceVennObjects, and a drop goes to Correct, FirstIncorrect or
 * SecondIncorrect. Correct retires the placed button and goes to Finish when none remain, while
 * AudioManager start and stop callbacks, matched by clip name, switch flashing cues on and off.
 */
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.StoryCircles
{
    /// <summary>
    /// Media fields stay null until the *_DownloadMedia method of their state runs at step 0, so
    /// any step that touches a clip or graphic must come after the state that loads it.
    /// </summary>
    [ProductFeature(Product.Ltb)]
    [ActivityVisibility(ReleaseLevel.Demo, ReleaseVisibility.Registered)]
    public class StoryCircles : Activity
    {
        /// <summary>
        /// Read once in the constructor for the current DataSet; Buttons receives its Buttons list
        /// and ReviewTray receives the whole object.
        /// </summary>
        private readonly StoryCirclesDatasetData _data;
        private readonly StoryCirclesDataProvider _dataProvider;
        /// <summary>
        /// State ids used both in the [State] attributes and in GoToState calls, so each value must
        /// stay distinct.
        /// </summary>
        protected const int Introduction = 1;
        protected const int Tutorial = 2;
        protected const int PlaceVennObjects = 3;
        protected const int FirstIncorrect = 4;
        protected const int SecondIncorrect = 5;
        protected const int Correct = 6;
        protected const int Finish = 7;

        /// <summary>
        /// Background and Venn background share z-index 1, which works because Introduction step 3
        /// hides one as it shows the other; the title at 2 and the arrows at 13 draw above them.
        /// </summary>
        private const int BackgroundZindex = 1;
        private const int TitleZindex = 2;
        private const int ArrowsZindex = 13;

        private IGraphic _background;
        private IGraphic _titleGraphic;
        private IGraphic _vennBackground;
        private IGraphic _arrows;

        private IAudio _titleAudio;
        private IAudio _titleBackgroundMusic;
        private IAudio _introAudio;


        /// <summary>
        /// Built in Intro_DownloadMedia and used by every later state and by the button and audio
        /// handlers.
        /// </summary>
        private VennDiagram _vennDiagram;
        private ReviewTray _reviewTray;
        private Buttons _buttons;

        /// <summary>
        /// The names these clips are loaded under ("instruct1" to "instruct6", "feedback2") are the
        /// strings AudioManager_AudioStarted and AudioManager_AudioStopped compare against.
        /// </summary>
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _incorrectSfx;
        private IAudio _incorrect1;
        private IAudio _incorrect2;
        private IAudio _correctSfx;
        private IAudio _finalCongrats;
        private IAudio _alexLetsGo;
        /// <summary>
        /// Ten clips, indexed in Correct step 2 by RandomFactory.Next(10).
        /// </summary>
        private IAudio[] _congrats;


        public StoryCircles(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // The provider must be assigned before GetDatasetData is called on it, so these two
            // lines keep this order.
            _dataProvider = new StoryCirclesDataProvider(DynamicDataProvider);
            _data = _dataProvider.GetDatasetData(DataSet);
        }

        /// <summary>
        /// Exposes the parts to subclasses; each returns null until Introduction step 0 has built
        /// it.
        /// </summary>
        protected ReviewTray reveiwTray
        {
            get { return _reviewTray; }
        }

        protected Buttons StoryButtons
        {
            get { return _buttons; }
        }

        protected VennDiagram vennDiagram
        {
            get { return _vennDiagram; }
        }

        [State(Introduction)]
        public void Introduction_State()
        {
            switch (StateManager.Interaction)
            {
                // Step 0 creates the media and hands the three parts' downloads to WaitFor, and
                // step 1 then positions the graphics.
                case 0:
                    Intro_DownloadMedia();
                    break;
                case 1:
                    Intro_InitializeMedia();
                    break;
                case 2:
                    // The title music plays at half volume and is not passed to WaitFor; only the
                    // title narration is.
                    AudioManager.PlaySfx(_titleBackgroundMusic, 0.5f, false, false);
                    var n1 = StateManager;
                    WaitEvent[] v1 = { AudioManager.PlayInstruction(_titleAudio, false) };
                    n1.WaitFor(v1);
                    break;
                case 3:
                    // Swaps the title screen for the Venn screen, with the diagram, review tray
                    // and buttons appearing together.
                    _titleGraphic.Visible = false;
                    _background.Visible = false;
                    _vennBackground.Visible = true;
                    _arrows.Visible = true;
                    _vennDiagram.Show();
                    _reviewTray.Show();
                    _buttons.Show();
                    break;
                case 4:
                    var n2 = StateManager;
                    WaitEvent[] v2 = { AudioManager.PlayInstruction(_introAudio, false) };
                    n2.WaitFor(v2);
                    break;
                case 5:
                    break;
                case 6:
                    StateManager.GoToState(Tutorial);
                    break;
                // Any interaction past the last case repeats rather than running past the end of
                // the state.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Tutorial)]
        public void Tutorial_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input and the Home button are turned off while the instructions play.
                    DisableUserInput();
                    NavBar.DisableButton(NavBarButton.Home, true);
                    Tutorial_DownloadMedia();
                    break;
                case 1:
                    var n1 = StateManager;
                    // While each instruction plays, the audio callbacks flash the matching part:
                    // for example, instruct2 flashes the left region and instruct5 the review
                    // tray.
                    WaitEvent[] v1 = { AudioManager.PlayInstruction(_instruct1, false) };
                    n1.WaitFor(v1);
                    break;
                case 2:
                    var n2 = StateManager;
                    WaitEvent[] v2 = { AudioManager.PlayInstruction(_instruct2, false) };
                    n2.WaitFor(v2);
                    break;
                case 3:
                    var n3 = StateManager;
                    WaitEvent[] v3 = { AudioManager.PlayInstruction(_instruct3, false) };
                    n3.WaitFor(v3);
                    break;
                case 4:
                    var n4 = StateManager;
                    WaitEvent[] v4 = { AudioManager.PlayInstruction(_instruct4, false) };
                    n4.WaitFor(v4);
                    break;
                case 5:
                    var n5 = StateManager;
                    WaitEvent[] v5 = { AudioManager.PlayInstruction(_instruct5, false) };
                    n5.WaitFor(v5);
                    break;
                case 6:
                    // instruct6 plays only on the first run ever; otherwise it is only recorded
                    // with SetLastInstruction, not played.
                    if (IsFirstTimeEver)
                    {
                        var n6 = StateManager;
                        WaitEvent[] v6 = { AudioManager.PlayInstruction(_instruct6, false) };
                        n6.WaitFor(v6);
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(_instruct6);
                    }
                    break;
                case 7:
                    // Handlers are attached only when no button is current; attaching them a
                    // second time would run each handler twice for every event.
                    if (_buttons.CurrentButton == null)
                    {
                        _buttons.EnableAndUngray();
                        _buttons.ButtonSelected += ButtonsOnButtonSelected;
                        _buttons.ButtonMoved += ButtonsOnButtonMoved;
                        _buttons.ButtonDropped += ButtonsOnButtonDropped;
                        _buttons.ButtonPressed += ButtonsOnButtonPressed;
                    }

                    _vennDiagram.EnableAll();
                    // Regions and input are opened for the first placement; later placements go
                    // through PlaceVennObjects, which uses EnableNonGray instead.
                    EnableUserInput(15000, true);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        [State(PlaceVennObjects)]
        public void PlaceVennObjects_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Entered whenever a button is selected and again after FirstIncorrect;
                    // regions grayed by a wrong drop in ButtonsOnButtonDropped are the non-gray
                    // exception here.
                    _vennDiagram.EnableNonGray();
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FirstIncorrect)]
        public void FirstIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Clears any drag highlight, then grays and disables the buttons while the
                    // first feedback plays.
                    _vennDiagram.UnhighlightAll();
                    FirstIncorrect_DownloadMedia();
                    _buttons.DisableAndGray();
                    break;
                case 1:
                    // The sound effect is followed by feedback1, whose Started and Stopped
                    // handlers (attached in FirstIncorrect_DownloadMedia) flash the review tray
                    // for the clip's length.
                    AudioManager.Play(new AudioSequence(_incorrectSfx, _incorrect1), false);
                    break;
                case 2:
                    AudioManager.SetLastInstruction(_incorrect1);
                    break;
                case 3:
                    // Returns to placement with the same CurrentButton, whose TimesWrong is now 1.
                    StateManager.GoToState(PlaceVennObjects);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SecondIncorrect)]
        public void SecondIncorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // feedback2 makes the audio callbacks flash the current button's correct
                    // region; unlike FirstIncorrect, the buttons are not disabled here and no
                    // GoToState follows, so the next change of state comes from a button event.
                    _vennDiagram.UnhighlightAll();
                    SecondIncorrect_DownloadMedia();
                    break;
                case 1:
                    AudioManager.Play(new AudioSequence(_incorrectSfx, _incorrect2), false);
                    break;
                case 2:
                    AudioManager.SetLastInstruction(_incorrect2);
                    break;
                case 3:
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Correct)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    Correct_DownloadMedia();
                    break;
                case 1:
                    // Input stays off until step 4; if buttons remain, all regions and buttons are
                    // reopened for the next pick.
                    DisableUserInput();
                    if (_buttons.ButtonsLeft())
                    {
                        _vennDiagram.EnableAll();
                        _buttons.EnableAndUngray();
                    }
                    break;
                case 2:
                    var sequence = new AudioSequence(_correctSfx);
                    // Praise is added only for a first-try placement: a button with TimesWrong 0
                    // gets the correct sound plus one of the ten clips, while one that missed once
                    // gets only the correct sound.
                    if (_buttons.CurrentButton.TimesWrong == 0) sequence.Audios.Add(_congrats[RandomFactory.Next(10)]);
                    // After the last button the sequence is passed to WaitFor ahead of the move to
                    // Finish; otherwise it plays without a wait while play goes on.
                    if (!_buttons.ButtonsLeft())
                    {
                        WaitEvent[] v = {AudioManager.Play(sequence, false)};
                        StateManager.WaitFor(v);
                    }
                    else
                    {
                        AudioManager.Play(sequence, false);
                    }

                    break;
                case 3:
                    // Step 2 reads CurrentButton.TimesWrong, so the button is cleared only here; a
                    // null CurrentButton is also what the Tutorial guard checks.
                    _buttons.CurrentButton.Disable();
                    _buttons.CurrentButton = null;
                    if (!_buttons.ButtonsLeft()) StateManager.GoToState(Finish);
                    break;
                case 4:
                    // Reached when step 3 did not switch to Finish; instruct6 becomes the last
                    // instruction again before input reopens.
                    AudioManager.SetLastInstruction(_instruct6);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Finish)]
        public void Finish_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    Finish_DownloadMedia();
                    break;
                case 1:
                    var n1 = StateManager;
                    WaitEvent[] v1 = { AudioManager.PlayInstruction(_finalCongrats, false) };
                    n1.WaitFor(v1);
                    // The Let's Go button is enabled once the final congratulation has been
                    // queued.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;
                case 2:
                    // The handler is attached before step 3 plays the clip, so the Let's Go button
                    // starts flashing as the clip begins.
                    _alexLetsGo.Started += AlexLetsGoOnStarted;
                    break;
                case 3:
                    var n2 = StateManager;
                    WaitEvent[] v2 = { AudioManager.PlayInstruction(_alexLetsGo, false) };
                    n2.WaitFor(v2);
                    NavBar.LegacyShow(false);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void AlexLetsGoOnStarted(object sender, AudioEventArgs args)
        {
            NavBar.StartFlashing(NavBarButton.LetsGo);
        }


        /// <summary>
        /// Graphics and audio are created by name from the media set; each of the three parts
        /// builds its own media, and its Download result goes to StateManager.WaitFor.
        /// </summary>
        private void Intro_DownloadMedia()
        {
            _background = InitializeGraphic("background");
            _titleGraphic = InitializeGraphic("title");
            _vennBackground = InitializeGraphic("venn_background");
            _arrows = InitializeGraphic("venn_arrows");

            _titleAudio = InitializeAudio("title");
            _titleBackgroundMusic = InitializeAudio("introMusic", AudioType.ReactionSfx);
            _introAudio = InitializeAudio("intro");

            _reviewTray = new ReviewTray(_data, MediaSet, Factory.GraphicFactory, Factory.RectangleFactory,
                Factory.TextFactory);
            StateManager.WaitFor(_reviewTray.Download());

            _buttons = new Buttons(_data.Buttons, MediaSet, Factory.GraphicFactory, Factory.AudioFactory,
                Factory.TextFactory);
            StateManager.WaitFor(_buttons.Download());

            // The diagram gets the data provider instead of _data, and RegionInfo on that provider
            // lists positions and asset names for each region.
            _vennDiagram = new VennDiagram(MediaSet, Factory.GraphicFactory, _dataProvider);
            StateManager.WaitFor(_vennDiagram.Download());
        }

        /// <summary>
        /// The Venn background and arrows are placed but hidden until Introduction step 3 shows
        /// them.
        /// </summary>
        private void Intro_InitializeMedia()
        {
            _background.Location = new Point(0, 0);
            _background.ZIndex = BackgroundZindex;

            _titleGraphic.Location = new Point(39, 18);
            _titleGraphic.ZIndex = TitleZindex;

            _vennBackground.Location = new Point(0, 0);
            _vennBackground.ZIndex = BackgroundZindex;
            _vennBackground.Visible = false;

            _arrows.Location = new Point(0, 0);
            _arrows.ZIndex = ArrowsZindex;
            _arrows.Visible = false;
        }

        private void Tutorial_DownloadMedia()
        {
            // These names must match the strings checked in the audio start and stop callbacks, or
            // the flashing cues never fire.
            _instruct1 = InitializeAudio("instruct1", AudioType.Instruction);
            _instruct2 = InitializeAudio("instruct2", AudioType.Instruction);
            _instruct3 = InitializeAudio("instruct3", AudioType.Instruction);
            _instruct4 = InitializeAudio("instruct4", AudioType.Instruction);
            _instruct5 = InitializeAudio("instruct5", AudioType.Instruction);
            _instruct6 = InitializeAudio("instruct6", AudioType.Instruction);
        }

        private void FirstIncorrect_DownloadMedia()
        {
            _incorrectSfx = InitializeAudio("incorrect", AudioType.ReactionSfx);
            _incorrect1 = InitializeAudio("feedback1");
            // These lambdas tie the review tray's flashing to feedback1's playback: it starts with
            // the clip and stops when the clip stops.
            _incorrect1.Started += new AudioEventHandler((sender, args) => _reviewTray.StartFlashing());
            _incorrect1.Stopped += new AudioEventHandler((sender, args) => _reviewTray.StopFlashing());
        }

        private void SecondIncorrect_DownloadMedia()
        {
            // The null check loads feedback2 on the first visit only; later visits reuse the same
            // clip.
            if (_incorrect2 == null) _incorrect2 = InitializeAudio("feedback2");
        }

        private void Correct_DownloadMedia()
        {
            _correctSfx = InitializeAudio("correct", AudioType.ReactionSfx);

            // Array order fixes the mapping: index 0 holds congrats1 and index 9 holds congrats10.
            _congrats = new[]
            {
                InitializeAudio("congrats1"),
                InitializeAudio("congrats2"),
                InitializeAudio("congrats3"),
                InitializeAudio("congrats4"),
                InitializeAudio("congrats5"),
                InitializeAudio("congrats6"),
                InitializeAudio("congrats7"),
                InitializeAudio("congrats8"),
                InitializeAudio("congrats9"),
                InitializeAudio("congrats10")
            };
        }

        private void Finish_DownloadMedia()
        {
            _finalCongrats = InitializeAudio("congrats_final");
            _alexLetsGo = InitializeAudio("alex_letsgo");
        }

        private void ButtonsOnButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            // The sender is cast to Button so the pressed button's own audio line is played.
            var button = (Button) sender;
            AudioManager.Play(button.ButtonAudio, false);
        }

        private void ButtonsOnButtonDropped(object sender, PressEventArgs eventArgs)
        {
            // The region is found from the sprite under the drop point; no match means the button
            // was dropped outside every region.
            var region = _vennDiagram.FindRegionByBackground(eventArgs.SpritesUnderPoint.NextSprite);
            if (region != null)
            {
                // A right drop places the button and moves to Correct; a wrong drop grays and
                // disables that region and counts a miss, so TimesWrong going from 0 to 1 selects
                // FirstIncorrect, and 1 to 2 or any later miss selects SecondIncorrect.
                if (_buttons.CurrentButton.CorrectRegion == region.Region)
                {
                    region.Background.Unhighlight();
                    region.AddButton(_buttons.CurrentButton);
                    StateManager.GoToState(Correct);
                }
                else
                {
                    region.Gray();
                    region.Disable();
                    _buttons.CurrentButton.TimesWrong++;
                    if (_buttons.CurrentButton.TimesWrong == 1) StateManager.GoToState(FirstIncorrect);
                    else StateManager.GoToState(SecondIncorrect);
                    // After a miss the button slides back to its start position over 500.
                    _buttons.CurrentButton.IGraphic.MoveTo(_buttons.CurrentButton.StartLocation, 500);
                }
            }
            else _buttons.CurrentButton.IGraphic.MoveTo(_buttons.CurrentButton.StartLocation, 500);
        }

        private void ButtonsOnButtonMoved(object sender, PressEventArgs eventArgs)
        {
            // While dragging, the region under the pointer is highlighted, and all highlights
            // clear when nothing is under it.
            if (eventArgs.SpritesUnderPoint.NextSprite != null)
            {
                _vennDiagram.HighlightRegionByBackground(eventArgs.SpritesUnderPoint.NextSprite);
            }
            else
            {
                _vennDiagram.UnhighlightAll();
            }
        }

        private void ButtonsOnButtonSelected(object sender, PressEventArgs eventArgs)
        {
            // Picking up any button starts a new placement round.
            StateManager.GoToState(PlaceVennObjects);
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Each name check here pairs with one in AudioManager_AudioStopped; a cue added to
            // only one side would start flashing and never stop.
            if (e.AudioRecord.Name == "instruct1")
            {
                _buttons.StartFlashing();
            }

            if (e.AudioRecord.Name == "instruct2")
            {
                _vennDiagram.StartFlashingRegion(RegionLocation.Left);
            }

            if (e.AudioRecord.Name == "instruct3")
            {
                _vennDiagram.StartFlashingRegion(RegionLocation.Right);
            }

            if (e.AudioRecord.Name == "instruct4")
            {
                _vennDiagram.StartFlashingRegion(RegionLocation.Center);
            }

            if (e.AudioRecord.Name == "instruct5")
            {
                _reviewTray.StartFlashing();
            }

            if (e.AudioRecord.Name == "instruct6")
            {
                _buttons.StartFlashing();
            }

            if (e.AudioRecord.Name == "instruct7")
            {
                _reviewTray.StartFlashing();
            }

            // The CurrentButton check guards the CorrectRegion lookup when feedback2 plays with no
            // button in hand.
            if (e.AudioRecord.Name == "feedback2" && _buttons.CurrentButton != null)
            {
                _vennDiagram.StartFlashingRegion(_buttons.CurrentButton.CorrectRegion);
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "instruct1")
            {
                _buttons.StopFlashing();
            }

            if (e.AudioRecord.Name == "instruct2")
            {
                _vennDiagram.StopFlashingRegion(RegionLocation.Left);
            }

            if (e.AudioRecord.Name == "instruct3")
            {
                _vennDiagram.StopFlashingRegion(RegionLocation.Right);
            }

            if (e.AudioRecord.Name == "instruct4")
            {
                _vennDiagram.StopFlashingRegion(RegionLocation.Center);
            }

            if (e.AudioRecord.Name == "instruct5")
            {
                _reviewTray.StopFlashing();
            }

            if (e.AudioRecord.Name == "instruct6")
            {
                _buttons.StopFlashing();
            }

            if (e.AudioRecord.Name == "instruct7")
            {
                _reviewTray.StopFlashing();
            }

            if (e.AudioRecord.Name == "feedback2" && _buttons.CurrentButton != null)
            {
                _vennDiagram.StopFlashingRegion(_buttons.CurrentButton.CorrectRegion);
            }
        }

        public override void TimedOut(int timedOutTimes)
        {
            // Timeouts are passed to the base handler only while the review tray is closed; while
            // it is open they are ignored.
            if (!_reviewTray.IsTrayShowing) base.TimedOut(timedOutTimes);
        }
    }
}
