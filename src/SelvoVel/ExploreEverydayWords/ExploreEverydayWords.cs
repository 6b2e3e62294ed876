/*
 * Runs a drag-and-drop word activity as four numbered states, each handler switching on
 * StateManager.Interaction so that one case runs per step and the default repeats the step.
 * Introduction shows a splash, loads art and audio, and builds five stamp groups. ForcePlaceItems
 * names a random word that is not yet placed and waits for its icon to be dragged into the scene.
 * FreePlay lets any icon be placed until a timer fires. Finish disables everything and plays a
 * closing line. Placement events from the groups drive the moves between states, and
 * AudioStarted/AudioStopped add visual cues tied to audio names.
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

namespace SelvoVel.ExploreEverydayWords
{
    [ActivityVisibility(ReleaseLevel.Unreleased)]
    [ProductFeature(Product.Deluxe)]
    public class ExploreEverydayWords : Activity
    {
        private IAudio _eraserSound;
        private IAudio _music;
        private IAudio _cktAboutScene;
        private IAudio _instruct24;
        private IAudio _instruct3;
        private IAudio _instruct5;

        private IAudio _instruct18;
        private IAudio _instruct19;
        private IAudio _instruct21;
        private IAudio _instruct22;
        private IAudio _instruct17;
        private IAudio _instruct20;

        private IGraphic _background;
        private IGraphic _whiteLeftSide;
        private IGraphic _eraser;

        /// <summary>
        /// One group per word, built in SetupGraphicStamps from icon1..icon5 and audio1..audio5 in
        /// that order.
        /// </summary>
        private readonly List<GraphicStampGroup> _stampGroups = new List<GraphicStampGroup>();

        private const int WhiteLeftSideZindex = 34;
        private const int EraserZindex = 35;
        /// <summary>
        /// NumberOfStamps groups of PlaceableItems stamps each, so 15 stamps in all.
        /// </summary>
        private const int NumberOfStamps = 5;
        private const int PlaceableItems = 3;

        /// <summary>
        /// Counts targets chosen in ForcePlaceItems; values 1 and 2 select different spoken
        /// prompts, and later targets get only the word audio.
        /// </summary>
        private int _itemsAskedToBePlaced;

        private bool _musicPlaying;

        protected List<GraphicStampGroup> test_stampGroups => _stampGroups;
        private readonly GraphicStampGroupFactory _graphicStampGroupFactory;

        /// <summary>
        /// The group the child must place into during ForcePlaceItems; a placement into any other
        /// group counts as wrong.
        /// </summary>
        private GraphicStampGroup _targetGroup;
        protected GraphicStampGroup test_targetGroup => _targetGroup;

        /// <summary>
        /// Wrong placements for the current target, reset when a new target is picked; at 2 the
        /// target icon starts flashing.
        /// </summary>
        private int _incorrectCount;

        private IAudio _correctSfx;
        private IAudio _incorrectSfx;

        private IGraphic _splash;

        private IActivityTimer _timer;

        #region States
        /// <summary>
        /// State numbers referenced by the [State] attributes and by GoToState calls.
        /// </summary>
        protected const int Introduction = 1;
        protected const int ForcePlaceItems = 2;
        protected const int FreePlay = 3;
        protected const int Finish = 4;
        #endregion
        
        public ExploreEverydayWords(ActivityDependencies dependencies) : base(dependencies)
        {
            // Groups are not made here; SetupGraphicStamps uses this factory during Introduction.
            _graphicStampGroupFactory = new GraphicStampGroupFactory(MediaSet, Factory.GraphicFactory, Factory.AudioFactory);
        }

        protected IGraphic test_background => _background;
        protected IGraphic test_eraser => _eraser;

        [State(Introduction)]
        public void Introduction_State()
        {
            // Steps: splash and instruct17 load, wait for instruct17, load art and audio with
            // input off, drop the splash and build groups, give each group its first draggable
            // icon, play the intro sequence, then go to ForcePlaceItems.
            switch (StateManager.Interaction)
            {
                case 0:
                    _splash = InitializeGraphic("splash_screen");
                    _splash.Location = new Point(0, 0);
                    _splash.Visible = true;
                    _instruct17 = InitializeAudio("instruct17", AudioType.Reflex, AudioRequirement.Optional);

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct17, false));

                    break;
                case 2:
                    DisableUserInput(true);

                    _background = InitializeGraphic("background");
                    _background.Location = new Point(0, 0);
                    _background.Visible = true;

                    _eraser = InitializeGraphic("eraser");
                    _eraser.Location = new Point(155, 535);
                    _eraser.ZIndex = EraserZindex;
                    _eraser.Visible = false;

                    _eraserSound = InitializeAudio("eraserSound", AudioType.Sfx, AudioRequirement.Optional);

                    // For datasets 3, 4, 9 and 10 the white left-side graphic is not created and
                    // the field stays null.
                    if (DataSet != 3 && DataSet != 4 && DataSet != 9 && DataSet != 10)
                    {
                        _whiteLeftSide = InitializeGraphic("extra1");
                        _whiteLeftSide.ZIndex = WhiteLeftSideZindex;
                        _whiteLeftSide.Location = new Point(0, 0);
                    }

                    // AudioStarted/AudioStopped match on "Instruct24", "Instruct1.2", "Instruct3"
                    // and "Instruct5", so renaming these assets changes which visual cues run.
                    _cktAboutScene = InitializeAudio("Instruct1.2", AudioType.Reflex, AudioRequirement.Optional);
                    _instruct24 = InitializeAudio("Instruct24", AudioType.Instruction, AudioRequirement.Optional);
                    _instruct3 = InitializeAudio("Instruct3", AudioType.Instruction, AudioRequirement.Optional);
                    _instruct5 = InitializeAudio("Instruct5", AudioType.Instruction, AudioRequirement.Optional);
                    _music = InitializeAudio("Library_loop", AudioType.Sfx, AudioRequirement.Optional);

                    _instruct18 = InitializeAudio("instruct18", AudioType.Instruction, AudioRequirement.Optional);
                    _instruct20 = InitializeAudio("instruct20", AudioType.Instruction, AudioRequirement.Optional);
                    _instruct19 = InitializeAudio("instruct19", AudioType.Instruction, AudioRequirement.Optional);
                    _instruct21 = InitializeAudio("instruct21", AudioType.Instruction, AudioRequirement.Optional);
                    _instruct22 = InitializeAudio("instruct22", AudioType.Instruction, AudioRequirement.Optional);

                    _correctSfx = InitializeAudio("correct_sfx", AudioType.Sfx, AudioRequirement.Optional);
                    _incorrectSfx = InitializeAudio("incorrect_sfx", AudioType.Sfx, AudioRequirement.Optional);
                    break;
                case 3:
                    _splash.Dispose();
                    DisableUserInput(true);

                    // Groups and their downloads come first; step 4 relies on them existing when
                    // it sets each group's first draggable icon.
                    SetupGraphicStamps();
                    PlaceIcons();
                    break;
                case 4:
                    _eraser.HighlightEffect = new TintEffect()
                    {
                        TintColor = new Color(179, 179, 255)
                    };

                    foreach (var item in _stampGroups)
                    {
                        item.SetNextAvailableGraphicAsDraggableIcon();
                    }

                    break;
                case 5:
                    // These two clips make unplaced icons flash while they play, through the
                    // audio-started and audio-stopped handlers.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct24, _cktAboutScene),
                        false));
                    break;
                case 6:
                    StateManager.GoToState(ForcePlaceItems);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ForcePlaceItems)]
        public void ForcePlaceItems_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    _targetGroup = null;

                    // Draws random groups until one has FirstItemPlaced false; this needs such a
                    // group to exist, and the placement handler only comes back to this state
                    // while one remains.
                    while (_targetGroup == null)
                    {
                        var targetGroup = _stampGroups[RandomFactory.Next(0, _stampGroups.Count)];
                        if (targetGroup.FirstItemPlaced) continue;
                        _incorrectCount = 0;
                        _targetGroup = targetGroup;
                        _itemsAskedToBePlaced++;
                    }
                    break;

                case 1:
                    // First target plays instruct18, the word and instruct19; the second swaps
                    // instruct18 for instruct20; from the third target on only the word is heard.
                    if (_itemsAskedToBePlaced == 1)
                    {
                        StateManager.WaitFor(
                            AudioManager.PlayInstruction(
                                new AudioSequence(_instruct18, _targetGroup.GetAudioOfCurrentIcon(), _instruct19),
                                false));
                    }
                    else if (_itemsAskedToBePlaced == 2)
                    {
                        StateManager.WaitFor(
                            AudioManager.PlayInstruction(
                                new AudioSequence(_instruct20, _targetGroup.GetAudioOfCurrentIcon(), _instruct19),
                                false));
                    }
                    else
                    {
                        StateManager.WaitFor(
                            AudioManager.PlayInstruction(_targetGroup.GetAudioOfCurrentIcon(), false));
                    }
                    break;
                case 2:
                    // The flag keeps the looping music from being started again each time this
                    // state is re-entered for a new target.
                    if (!_musicPlaying)
                    {
                        AudioManager.PlaySfx(_music, 0.75f, true, false);
                        _musicPlaying = true;
                    }
                    EnableUserInput(15000, false);
                    break;
                // After step 2 the step repeats, so the state idles until
                // StampGroupOnGraphicPlacedInScene moves to another state.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FreePlay)]
        public void FreePlay_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    foreach(var group in _stampGroups)
                    {
                        // In free play, pressing any stamp plays the audio the group passes in its
                        // event args.
                        group.PressBegan += (sender, args) => AudioManager.Play(args.PlayBackAudio, false);
                        group.Enable();
                    }
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct21, _cktAboutScene, _instruct22), false));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_instruct3, false));
                    break;
                case 3:
                    // The timer's callback is the only shown path from FreePlay to Finish.
                    _timer = InitializeActivityTimer(30000, (sender, args) => StateManager.GoToState(Finish), false);
                    _timer.Start();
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
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);
                    // Stamps and the eraser are disabled so nothing can be placed or erased while
                    // the closing instruction plays.
                    foreach (var item in _stampGroups)
                    {
                        item.Disable();
                    }
                    _eraser.Disable();

                    break;
                case 1:
                    IAudio finalInstruction = _instruct5;
                    StateManager.WaitFor(AudioManager.PlayInstruction(finalInstruction, false));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        public void PlaceIcons()
        {
            // A press resets every group and then plays the eraser sound; this runs once, from
            // Introduction step 3.
            _eraser.Pressed += (s, e) => { Erase(); AudioManager.Play(_eraserSound, false); };
            _eraser.Enable();
        }

        private void Erase()
        {
            foreach (var group in _stampGroups)
            {
                group.Reset();
            }
        }

        /// <summary>
        /// Icons sit in a column at x 75 and y 100, 200, ... 500; all groups share one
        /// GraphicGroupZIndex so stamp numbers keep rising across groups, and each group's
        /// downloads are handed to WaitFor.
        /// </summary>
        public void SetupGraphicStamps()
        {
            var graphicGroupZIndex = new GraphicGroupZIndex();
            for (var i = 0; i < NumberOfStamps; i++)
            {
                var audioName = "audio" + (i + 1);
                var graphicName = "icon" + (i + 1);
                WaitEvent[] waitEvents;
                var stampGroup = _graphicStampGroupFactory.Create(PlaceableItems, graphicName, audioName,
                    new Point(75, 100*(i + 1)), graphicGroupZIndex, out waitEvents);

                stampGroup.GraphicPlacedInScene += StampGroupOnGraphicPlacedInScene;

                _stampGroups.Add(stampGroup);

                StateManager.WaitFor(waitEvents);
            }
        }

        /// <summary>
        /// Decides what a placement means: free placing in FreePlay, a correct target, or a wrong
        /// group.
        /// </summary>
        private void StampGroupOnGraphicPlacedInScene(object sender, System.EventArgs eventArgs)
        {
            var currentGroup = (GraphicStampGroup)sender;

            // set up for free play
            if (StateManager.State == FreePlay)
            {
                // In free play every placement simply brings up that group's next stamp as an
                // icon.
                currentGroup.SetNextAvailableGraphicAsDraggableIcon();
            }
            else if (currentGroup == _targetGroup)
            {
                AudioManager.PlaySfx(_correctSfx, 0.5f, false, false);

                currentGroup.StopFlashingIcon();
                // Marks this word as done, so target selection in ForcePlaceItems skips it.
                currentGroup.FirstItemPlaced = true;

                currentGroup.SetNextAvailableGraphicAsDraggableIcon();
                // The next icon is chosen from stamps not in the scene, so disabling the placed
                // stamps afterwards leaves the new icon draggable.
                currentGroup.DisablePlacedIcon();
            }
            else
            {
                _incorrectCount++;
                // A wrong drop plays the error sound, then instruct18 and the target word again.
                AudioManager.Play(new AudioSequence(_incorrectSfx, _instruct18, _targetGroup.GetAudioOfCurrentIcon()), false);
                

                // From the second wrong drop on, the target icon flashes; the IsFlashing check
                // keeps it from being restarted.
                if (_incorrectCount >= 2)
                {
                    if (!_targetGroup.IsFlashing)
                    {
                        _targetGroup.StartFlashingIcon();
                    }
                }

                currentGroup.SetActiveIconBackToOriginalLocation();

                // Leaving here keeps the current state, so the same target stays active.
                return;
            }

            if (StateManager.State == FreePlay) return;

            // Example: with four of five words placed, the flag is true and ForcePlaceItems picks
            // the last one; after the fifth it moves to FreePlay.
            var needsItemsPlaced = _stampGroups.Any(x => x.FirstItemPlaced == false);

            StateManager.GoToState(needsItemsPlaced ? ForcePlaceItems : FreePlay);
        }

        private void FlashIcons()
        {
            foreach (var group in _stampGroups)
            {
                // Only words with no stamp placed yet flash.
                if (!group.AtLeastOneStampPlaced()) group.StartFlashingIcon();
            }
        }

        private void StopFlashingIcons()
        {
            foreach (var group in _stampGroups)
            {
                group.StopFlashingIcon();
            }
        }

        /// <summary>
        /// Visual cues follow audio by name: Let's Go for Instruct5, icons for the scene talk, eraser
        /// for Instruct3.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct5":
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
                case "Instruct24":
                case "Instruct1.2":
                    FlashIcons();
                    break;
                case "Instruct3":
                    // The eraser was hidden at ZIndex 35 during Introduction; this raises it and
                    // shows it the first time Instruct3 plays.
                    _eraser.ZIndex = 850;
                    _eraser.Visible = true;
                    _eraser.StartFlashing();
                    break;
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Mirrors the start cues; the eraser stays visible after it stops flashing.
            switch (e.AudioRecord.Name)
            {
                case "Instruct5":
                    NavBar.Unhighlight(NavBarButton.LetsGo);
                    break;
                case "Instruct24":
                case "Instruct1.2":
                    StopFlashingIcons();
                    break;
                case "Instruct3":
                    _eraser.StopFlashing();
                    break;
            }
        }

        public override void Dispose()
        {
            // The timer exists only once FreePlay has reached its step 3.
            if (_timer != null)
            {
                _timer.Dispose();
            }
            base.Dispose();
        }
    }
}
