/*
 * Runs a two-part lesson as a state machine of four states. Each state is a method that branches
 * on StateManager.Interaction, so its numbered steps run in order. Intro loads the assets and
 * plays a splash and a first video. Play then runs once per round: it shows a main icon with a
 * target and a distractor, and the child drags one onto a drop rectangle. Part2Video replaces the
 * round assets with a second video and four end icons, which EndState has the child press in
 * order. The shared _index field carries progress through states and handlers, and its value picks
 * which branch of each step runs.
 */
using SelvoVel.RimasIntroduccion;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using System;
using System.Collections.Generic;

namespace SelvoVel.RimasIntroduccion
{
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.None)]
    [ProductFeature(Product.Espanol)]
    public class RimasIntroduccion : Activity
    {
        #region States
        /// <summary>
        /// State ids used by the State attributes and by every GoToState call; each state method is
        /// bound to one of these numbers, so they must stay distinct.
        /// </summary>
        protected const int Intro = 1;
        protected const int Play = 2;
        protected const int Part2Video = 3;
        protected const int EndState = 4;

        #endregion
        #region private variables
        /// <summary>
        /// Passed with SafeTimer to InitializeActivityTimer in Intro step 0. The timer is only
        /// started after the last round's correct drop, giving a second route to Part2Video besides
        /// the sound-effect Stopped event.
        /// </summary>
        private const int SafeTimerTime = 9000;
        private IVideo _part1Video;
        private IVideo _part2Video;
        private IGraphic _background;
        private IGraphic _splash;
        private IAudio _loopingAudio;
        private IAudio _correctAudio;
        private IAudio _incorrectAudio;
        private IAudio _finalInstruct1;
        private IAudio _finalInstruct2;
        private IAudio _letsGoAudio;
        private IAudio _splashAudio;
        /// <summary>
        /// Filled with exactly four clips each by InitializeAudios and indexed by round number, so
        /// Play can run at most four rounds (_index 0 to 3).
        /// </summary>
        private readonly List<IAudio> _instruct;
        private readonly List<IAudio> _instructCue;
        private IRectangleSprite _rectangle;
        private IActivityTimer _timer;
        /// <summary>
        /// Parallel lists filled by InitializeIcons with one entry per data item: the same index in
        /// each list belongs to the same round.
        /// </summary>
        private readonly List<Icon> _mainGraphics;
        private readonly List<Icon> _targetGraphics;
        private readonly List<Icon> _distractorGraphics;
        /// <summary>
        /// Built in Part2Video from EndData. EndState, BoxOnPressed and TimedOut address entries 0
        /// to 3 by _index.
        /// </summary>
        private readonly List<Icon> _endIcons;
        /// <summary>
        /// Set in Play step 0 and cleared in Part2Video step 0. TimedOut and SafeTimer check it to
        /// know that round icons are live.
        /// </summary>
        private Boolean _isInMiddleInteracticePart;
        /// <summary>
        /// Set at the start of every EndState entry and cleared once the last end icon has been
        /// pressed; TimedOut uses it to flash the current end icon.
        /// </summary>
        private Boolean _isfinalPartOfActivity;
        #endregion

        #region Properties for tests
        /// <summary>
        /// Read-only views of internal state so that a derived test class can inspect the icon
        /// lists, the drop rectangle and the progress index.
        /// </summary>
        protected IRectangleSprite test_rectangle { get { return _rectangle; } }
        protected List<Icon> test_mainGraphics { get { return _mainGraphics; } }
        protected List<Icon> test_targetGraphics { get { return _targetGraphics; } }
        protected List<Icon> test_distractorGraphics { get { return _distractorGraphics; } }
        protected List<Icon> test_endIcons { get { return _endIcons; } }
        protected Int32 test_index { get { return _index; } }
        #endregion
        
        #region constructors
        /// <summary>
        /// Only creates the empty lists; all graphics, audio and the timer are loaded later in
        /// Intro step 0.
        /// </summary>
        public RimasIntroduccion(ActivityDependencies dependencies) : base(dependencies)
        {
            _mainGraphics = new List<Icon>();
           _distractorGraphics = new List<Icon>();
           _targetGraphics = new List<Icon>();
           _endIcons = new List<Icon>();
           _instruct = new List<IAudio>();
           _instructCue = new List<IAudio>();
        }
        #endregion

        #region states implementation
        [State(Intro)]
        public void Intro_State()
        {
            // Steps run 0 to 3: load, splash, first video, then hand over to Play; any other
            // interaction number repeats.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Every round icon and instruction clip is created here up front, so Play only
                    // positions and shows icons that already exist.
                    _splash = InitializeGraphic("splash");
                    _background = InitializeGraphic("background");
                        _part1Video = InitializeVideo("RI_Part1");
                        _loopingAudio = InitializeAudio("RI_Looping");
                        _correctAudio = InitializeAudio("correct");
                        _incorrectAudio = InitializeAudio("incorrect");
                        InitializeIcons();
                        // The drop zone that target and distractor boxes are tested against with
                        // IsCollidingWith when a drag ends.
                        _rectangle = InitializeRectangleSprite(new Rect(x: 420, y: 60, width: 177, height: 197), null);
                        InitializeAudios();
                    _timer = InitializeActivityTimer(SafeTimerTime, SafeTimer);
                    break;
                case 1:
                    _splash.Location = Point.Origin;
                    StateManager.WaitFor(AudioManager.Play(_splashAudio));
                    break;
                case 2:
                    // The background is placed at ZIndex -1 while the video plays so it sits
                    // behind later icons.
                    _part1Video.Location = Point.Origin;
                    StateManager.WaitFor(_part1Video.Play());
                    _background.Location = Point.Origin;
                    _background.ZIndex = -1;
                    break;
                case 3:
                    // The splash is only disposed once the first video has been waited on, so
                    // nothing is left blank between them.
                    _splash.Dispose();
                    StateManager.GoToState(Play);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        } 

        [State(Play)]
        public void Play_State()
        {
            // Entered once per round through GoToState(Play). _index is -1 on the first entry, so
            // the delay, fade-out and handler removal for a previous round are skipped.
            switch (StateManager.Interaction)
                {
                    case 0:
                        DisableUserInput(true);
                        _isInMiddleInteracticePart = true;
                        if (_index != -1)
                        {
                            StateManager.WaitFor(Delay(1000));
                        }
                        break;
                    case 1:
                        // Waits only on the target's fade; the other two fades start together and
                        // run alongside it.
                        if (_index != -1)
                        {
                            StateManager.WaitFor( _targetGraphics[_index].Box.FadeOut(500));
                            _distractorGraphics[_index].Box.FadeOut(500);
                            _mainGraphics[_index].Box.FadeOut(500);
                        }
                        break;
                    case 2:
                        // On the first round this releases the first video and starts the looping
                        // background sound at half volume. Later rounds instead detach the target
                        // and distractor handlers from the icons that just faded out.
                        if (_index == -1)
                        {
                            _part1Video.Dispose();
                            AudioManager.PlaySfx(_loopingAudio, 0.5f, true, true);
                        }
                        else
                        {
                            _distractorGraphics[_index].Box.PressBegan -= BoxOnPressBegan;
                            _targetGraphics[_index].Box.PressBegan -= BoxOnPressBegan;
                            _distractorGraphics[_index].Box.PressEnded -= DistractorOnPressEnded;
                            _targetGraphics[_index].Box.PressEnded -= TargetOnPressEnded;
                        }
                        // Advances to the next round: -1 becomes 0 on the first pass, so every
                        // list lookup below uses the new round.
                        _index++;
                        SetGraphicLocations();
                        // Opacity is set to 0 before FadeIn so the new icons appear from fully
                        // transparent.
                        _targetGraphics[_index].Box.Opacity = 0;
                        _distractorGraphics[_index].Box.Opacity = 0;
                        _mainGraphics[_index].Box.Opacity = 0;
                        _targetGraphics[_index].Box.FadeIn(500);
                        _distractorGraphics[_index].Box.FadeIn(500);
                        StateManager.WaitFor(_mainGraphics[_index].Box.FadeIn(500));
                        break;
                    case 3:
                        // Handlers are attached only after the icons are visible and before the
                        // spoken instruction, whose cue points highlight the answer choices.
                        SetGraphicEvents();
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct[_index],_instructCue[_index])));
                        AudioManager.SetLastInstruction(_instruct[_index]);
                        break;
                    case 4:
                        // Clears any highlight left by the cue points before input is enabled.
                        _distractorGraphics[_index].Unhighlight();
                        _targetGraphics[_index].Unhighlight();
                        EnableUserInput(8000, false);
                        break;
                    default:
                        StateManager.RepeatInteraction();
                        break;
                }
         }

        [State(Part2Video)]
        public void Part2Video_State()
        {
            // Steps run 0 to 3: leave the interactive part, remove round assets, play the second
            // video while building the end icons, then go to EndState.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Clearing the flag first stops SafeTimer and TimedOut from acting on round
                    // icons that are about to be disposed.
                    _isInMiddleInteracticePart = false;
                    _part2Video = InitializeVideo("RI_Part2");
                    break;
                case 1:
                    DisposeMainGraphics();
                    break;
                case 2:
                    // The end icons are built while the video is waited on, so they are ready when
                    // it finishes.
                    StateManager.WaitFor(_part2Video.Play());
                    _background = InitializeGraphic("background2");
                        // Each end icon is a box with a highlight sprite, a graphic and a text,
                        // plus an audio clip loaded under the graphic's name.
                        foreach  (RimasIntroduccionData.EndActivityData endActivityData in  RimasIntroduccionData.EndData)
                        {
                            IGraphic graphic = InitializeGraphic("box");
                            graphic.HighlightSprite = InitializeGraphic("boxhi");
                            _endIcons.Add(new Icon()
                            {
                                Box = graphic,
                                Graphic = InitializeGraphic(endActivityData.GraphicToDisplay, graphic),
                                Text = InitializeText(endActivityData.TextToDisplay, 26, graphic),
                                Audio = InitializeAudio(endActivityData.GraphicToDisplay)
                            });
                        }
                        foreach  (Icon icon in  _endIcons)
                        {
                            // x = 104 - Width/2 centres the text on 104; a text 80 wide starts at
                            // 64.
                            icon.Text.Location=new Point(104-icon.Text.Width/ 2, 150);
                            icon.Text.SetHighlightColor(15,219,182);
                            icon.Text.Center();
                        }
                    break;
                case 3:
                    // All four end icons start off the right edge: 0 and 1 stacked at x 800, 2 and
                    // 3 at x 1116. EndState slides them in two at a time.
                    _endIcons[0].Box.Location = new Point(800,194);
                    _endIcons[2].Box.Location = new Point(1116, 194);
                    _endIcons[1].Box.Location = new Point(800, 194);
                    _endIcons[3].Box.Location = new Point(1116, 194);
                     // _index now counts end icons (0 to 3, and 4 once all have been pressed)
                     // instead of rounds.
                     _index = 0;
                    _part2Video.Dispose();
                    _background.Location = Point.Origin;
                    StateManager.GoToState(EndState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(EndState)]
        public void End_State()
        {
            // Entered three times. With _index 0 it slides in icons 0 and 1 and gives the final
            // instructions. With _index 2, after BoxOnPressed, it slides out 0 and 1 and slides in
            // 2 and 3. With _index 4 it disables everything and starts the Let's Go prompt.
            switch (StateManager.Interaction)
            {
                case 0:
                    _isfinalPartOfActivity = true;
                    // Only the second entry (_index 2) pauses before moving icons.
                    if (_index == 2)
                    {
                        StateManager.WaitFor(Delay(1000));
                    }
                    break;
                case 1:
                    if (_index == 2)
                    {
                       // Icons 0 and 1 leave to x -250; only icon 1's move is waited on, since
                       // both take 500 units. Icon 2 is enabled as the next to press.
                       _endIcons[0].Box.MoveTo(new Point(-250,194),500);
                        StateManager.WaitFor(_endIcons[1].Box.MoveTo(new Point(-250,194),500));
                        _endIcons[_index].Box.Enable();
                    }
                    break;
                case 2:
                    // For _index 0 the pair 0/1 slides to x 138 and 454; for _index 2 the pair 2/3
                    // does. At 4 nothing moves.
                    if (_index < 3)
                    {
                        _endIcons[_index].Box.MoveTo(new Point(138, 194), 500);
                        StateManager.WaitFor(_endIcons[_index + 1].Box.MoveTo(new Point(454, 194), 500));
                    }
                    break;
                case 3:
                    // The Pressed handler is attached once, on the first entry only, so later
                    // entries do not add duplicate handlers.
                    if (_index == 0)
                    {
                        foreach (Icon icon in _endIcons)
                        {
                            var icon1 = icon;
                            icon1.Box.Pressed += BoxOnPressed;
                        }
                        _endIcons[_index].Box.Enable();
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_finalInstruct1,_finalInstruct2)));
                        AudioManager.SetLastInstruction(_finalInstruct2);
                        _letsGoAudio = InitializeAudio("letsgo");
                    }
                    // Only after the fourth press (_index 4) is there a pause before the wrap-up
                    // in the next step.
                    if (_index > 3)
                    {
                        StateManager.WaitFor(Delay(1000));
                    }
                    break;
                case 4:
                    // Ends the end icons: boxes are disabled, the Let's Go clip plays and the nav
                    // bar's Let's Go button flashes; clearing the flag stops TimedOut hints.
                    if (_index > 3)
                    {
                        foreach (Icon endIcon in _endIcons)
                        {
                            var icon = endIcon;
                            icon.Box.Disable();
                        }
                        AudioManager.PlayInstruction(_letsGoAudio);
                        NavBar.EnableButton(NavBarButton.LetsGo,false);
                        NavBar.LegacyShow(false);
                        NavBar.StartFlashing(NavBarButton.LetsGo);
                        _isfinalPartOfActivity = false;
                    }
                    break;
                case 5:
                    EnableUserInput(15000,false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #region private methods

        /// <summary>
        /// The two x positions of the answer slots, left (128) and right (477), both at y 340. Used
        /// for placement and to tell cue point 1 from 2.
        /// </summary>
        private readonly List<Int32> _iconLocations = new List<Int32> {128,477};
        /// <summary>
        /// -1 means no round has been shown yet; Play step 2 increments it before first use.
        /// </summary>
        private Int32 _index = -1;
        #endregion

        #region events

        #region activityEvents
        /// <summary>
        /// Highlights an end icon while its own clip plays. While the second final instruction
        /// plays with input off, all end icons flash together; AudioStopped undoes both.
        /// </summary>
        public override void AudioManager_AudioStarted(Object sender, AudioEventArgs e)
        {
            foreach (Icon icon in _endIcons)
            {
                if (icon.Audio == e.Audio)
                {
                    icon.Highlight();
                }
            }
            if (e.Audio == _finalInstruct2 && !UserInput.IsEnabled)
            {
                foreach(Icon icon in _endIcons)
                {
                    icon.StartFlashing();
                }

            }
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(Object sender, AudioEventArgs e)
        {
            foreach (Icon icon in _endIcons)
            {
                if (icon.Audio == e.Audio)
                {
                    icon.Unhighlight();
                }
            }
            if (e.Audio == _finalInstruct2 && !UserInput.IsEnabled)
            {
                foreach(Icon icon in _endIcons)
                {
                    icon.StopFlashing();
                }
            }
            base.AudioManager_AudioStopped(sender,e);
        }
        /// <summary>
        /// Hints start on the second timeout. In a round, the target flashes and the distractor is
        /// disabled and greyed. In the end part, the icon to press next flashes.
        /// </summary>
        public override void TimedOut(Int32 timedOutTimes)
        {
            if (timedOutTimes > 1)
            {
                if (_isInMiddleInteracticePart)
                {
                    _targetGraphics[_index].StartFlashing();
                    _distractorGraphics[_index].Box.Disable();
                    _distractorGraphics[_index].GrayGraphic.Visible = true;

                }
                else if (_isfinalPartOfActivity)
                {
                    _endIcons[_index].StartFlashing();
                }
            }
            base.TimedOut(timedOutTimes);
        }

        /// <summary>
        /// Releases the timer, every end icon part and the second background before the base
        /// handling runs.
        /// </summary>
        public override void OnLetsGoButton()
        {
            _timer.Dispose();

            foreach(Icon icon in _endIcons)
            {
                icon.Text.Dispose();
                icon.Graphic.Dispose();
                icon.Box.HighlightSprite.Dispose();
                icon.Box.Dispose();
            }
            _background.Dispose();
            base.OnLetsGoButton();
        }
        #endregion
        #endregion

        #region Initializers

        /// <summary>
        /// Loads instruct1..4 and instruct_cue1..4. Each cue clip's cue points call
        /// OnCuePointReached, and i - 1 maps clip names 1..4 to indexes 0..3.
        /// </summary>
        private void InitializeAudios()
        {
            _splashAudio = InitializeAudio("splash");
            for (var i = 1; i < 5; i++)
            {
                _instruct.Add(InitializeAudio("instruct" + i));
                _instructCue.Add(InitializeAudio("instruct_cue" + i));
                _instructCue[i - 1].CuePointReached += OnCuePointReached;
            }

            _finalInstruct1 = InitializeAudio("final_instruct_1");
            _finalInstruct2 = InitializeAudio("final_instruct_2");
        }

        /// <summary>
        /// Builds three icons per data item, each with its own box, highlight sprite, graphic, text
        /// and audio named after the graphic. Only distractors get the grey overlay used to show a
        /// wrong drop.
        /// </summary>
        private void InitializeIcons()
        {
            foreach (RimasIntroduccionData.InteractivePartData data in RimasIntroduccionData.Data)
            {
                IGraphic box1 = InitializeGraphic("box");
                box1.HighlightSprite = InitializeGraphic("boxhi");
                _mainGraphics.Add(new Icon
                {
                    Box = box1,
                    Graphic = InitializeGraphic(data.MainGraphicToDisplay, box1),
                    Text = InitializeText(data.MainTextToDisplay, 26, box1),
                    Audio = InitializeAudio(data.MainGraphicToDisplay)
                });
                IGraphic box2 = InitializeGraphic("box");
                box2.HighlightSprite = InitializeGraphic("boxhi");
                _targetGraphics.Add(new Icon
                {
                    Box = box2,
                    Graphic = InitializeGraphic(data.TargetGraphicToDisplay, box2),
                    Text = InitializeText(data.TargetTextToDisplay, 26, box2),
                    Audio = InitializeAudio(data.TargetGraphicToDisplay)
                });
                IGraphic box3 = InitializeGraphic("box");
                box3.HighlightSprite = InitializeGraphic("boxhi");
                _distractorGraphics.Add(new Icon
                {
                    Box = box3,
                    Graphic = InitializeGraphic(data.DisGraphicToDisplay, box3),
                    Text = InitializeText(data.DisTextToDisplay, 26, box3),
                    Audio = InitializeAudio(data.DisGraphicToDisplay),
                    GrayGraphic = InitializeGraphic("boxgray", box3)
                });
            }
        }

        #endregion
        #region private various methods
        /// <summary>
        /// Enables the three boxes of the current round. Only the target and distractor are
        /// draggable. The main box gets only highlight handlers, while target and distractor get
        /// their own drop handlers.
        /// </summary>
        private void SetGraphicEvents()
        {
            _distractorGraphics[_index].Box.Enable();
            _distractorGraphics[_index].Box.Dragging.IsEnabled = true;
            _targetGraphics[_index].Box.Enable();
            _targetGraphics[_index].Box.Dragging.IsEnabled = true;
            _mainGraphics[_index].Box.Enable();
            _mainGraphics[_index].Box.PressBegan += BoxOnPressBegan;
            _mainGraphics[_index].Box.PressEnded += BoxOnPressEnded;
            _distractorGraphics[_index].Box.PressBegan += BoxOnPressBegan;
            _targetGraphics[_index].Box.PressBegan += BoxOnPressBegan;
            _distractorGraphics[_index].Box.PressEnded += DistractorOnPressEnded;
            _targetGraphics[_index].Box.PressEnded += TargetOnPressEnded;
        }

        /// <summary>
        /// Places the main icon at (196, 52) and puts the target left in rounds 0 and 3 and right
        /// in rounds 1 and 2. For round 1 the target goes to x 477 and the distractor to x 128.
        /// </summary>
        private void SetGraphicLocations()
        {
            _mainGraphics[_index].Box.Location = new Point(196, 52);
            _mainGraphics[_index].Text.Location = new Point(104 - _mainGraphics[_index].Text.Width / 2, 150);
            _mainGraphics[_index].Text.Center();
            _mainGraphics[_index].Text.SetHighlightColor(15,219,182);

            if (_index == 0 || _index == 3)
            {
                _distractorGraphics[_index].Box.Location = new Point(_iconLocations[1], 340);
                _targetGraphics[_index].Box.Location = new Point(_iconLocations[0], 340);
            }
            else
            {
                _distractorGraphics[_index].Box.Location = new Point(_iconLocations[0], 340);
                _targetGraphics[_index].Box.Location = new Point(_iconLocations[1], 340);
            }
            _distractorGraphics[_index].Text.Location = new Point(104 - _distractorGraphics[_index].Text.Width / 2, 150);
            _distractorGraphics[_index].Text.Center();
            _distractorGraphics[_index].Text.SetHighlightColor(15, 219, 182);
            _targetGraphics[_index].Text.Location = new Point(104 - _targetGraphics[_index].Text.Width / 2, 150);
            _targetGraphics[_index].Text.Center();
            _targetGraphics[_index].Text.SetHighlightColor(15, 219, 182);
            // These positions are where a failed drop snaps back to. The grey overlay is hidden
            // because a previous hint may have shown it.
            _distractorGraphics[_index].OriginalLocation = _distractorGraphics[_index].Box.Location;
            _distractorGraphics[_index].GrayGraphic.Visible = false;
            _targetGraphics[_index].OriginalLocation = _targetGraphics[_index].Box.Location;

        }

        /// <summary>
        /// Called from Part2Video step 1 after the part-two video has been loaded. It puts that
        /// video at the origin and disposes the first background, every part of every round icon,
        /// and the drop rectangle.
        /// </summary>
        private void DisposeMainGraphics()
        {
            _part2Video.Location = Point.Origin;
            _background.Dispose();
            foreach (Icon icon in _mainGraphics)
            {
                icon.Text.Dispose();
                icon.Graphic.Dispose();
                icon.Box.HighlightSprite.Dispose();
                icon.Box.Dispose();
            }
            
            foreach (Icon icon in _distractorGraphics)
            {
                icon.Text.Dispose();
                icon.Graphic.Dispose();
                icon.Box.HighlightSprite.Dispose();
                icon.GrayGraphic.Dispose();
                icon.Box.Dispose();
            }
            
            foreach (Icon icon in _targetGraphics)
            {
                icon.Text.Dispose();
                icon.Graphic.Dispose();
                icon.Box.HighlightSprite.Dispose();
                icon.Box.Dispose();
            }
            
            _rectangle.Dispose();      
        }
      
        #endregion

       #region Audio event implementation


        /// <summary>
        /// Cue text "1" means the left slot and "2" the right one. Whichever icon sits within 2 of
        /// that slot's x is highlighted. In round 1 cue "1" finds the target at 477, 349 away, so
        /// the distractor at 128 is highlighted.
        /// </summary>
        private void OnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
        {
            var id = cuePointReachedEventArgs.Text;
            _targetGraphics[_index].Unhighlight();
            _distractorGraphics[_index].Unhighlight();
            switch (id)
            {
                case "1":
                    if (Math.Abs(_targetGraphics[_index].Box.Location.X - _iconLocations[0]) < 2)
                    {
                        _targetGraphics[_index].Highlight();
                    }
                    else
                    {
                        _distractorGraphics[_index].Highlight();
                    }
                    break;
                case "2":
                    if (Math.Abs(_targetGraphics[_index].Box.Location.X - _iconLocations[1]) < 2)
                    {
                        _targetGraphics[_index].Highlight();
                    }
                    else
                    {
                        _distractorGraphics[_index].Highlight();
                    }
                    break;
            }
        }

        #endregion
        #region general event implementation
        /// <summary>
        /// Only the enabled box can be pressed. Pressing 0 or 2 enables the next icon in place.
        /// Pressing 1 or 3 advances _index to 2 or 4 and re-enters EndState to move the icons or
        /// finish.
        /// </summary>
        private void BoxOnPressed(Object sender, PressEventArgs pressEventArgs)
        {
            _endIcons[_index].Box.Disable();
            _endIcons[_index].Box.StopFlashing();
            AudioManager.Play(_endIcons[_index].Audio);
            if (_index == 1 || _index == 3)
            {
                _index++;
                StateManager.GoToState(EndState);
            }
            else
            {
                _index++;
                _endIcons[_index].Box.Enable();
            }
            
         
        }
        /// <summary>
        /// Drops outside the rectangle snap back to OriginalLocation. A drop inside fixes the
        /// target at (400, 52), plays the correct sound and ends the round.
        /// </summary>
        private void TargetOnPressEnded(Object sender, PressEventArgs pressEventArgs)
        {
            var target = sender as IGraphic;
            if (target == null) return;
            // Undoes the raise made in BoxOnPressBegan so layering returns to where it was.
            target.ZIndex -= 1;
            _targetGraphics[_index].Unhighlight();
            if (target.IsCollidingWith(_rectangle))
            {
                target.Location = new Point(400, 52);
                AudioManager.Play(_correctAudio);
                target.Disable();
                if (_targetGraphics[_index].Box.IsFlashing)
                {
                    _targetGraphics[_index].StopFlashing();
                }

                // Only the last round (_index 3) ends the interactive part. Input is disabled, the
                // safe timer starts and the looping sound is stopped. OnStopped then leads to
                // Part2Video; earlier rounds go straight back to Play.
                if (_index > 2)
                {
                    DisableUserInput(true);
                    _timer.Start();
                    AudioManager.SetLoopSfxChannel(false);
                    AudioManager.GetSingleSoundFxChannel().Stopped += OnStopped;
                }
                else
                {
                    StateManager.GoToState(Play);
                }
               
            }
            else
            {
                _targetGraphics[_index].Box.Location = _targetGraphics[_index].OriginalLocation;
            }
      
        }

        /// <summary>
        /// Removes the highlight from a main icon when the press ends; presses on other boxes find
        /// no match here.
        /// </summary>
        private void BoxOnPressEnded(Object sender, PressEventArgs pressEventArgs)
        {
            var icon = sender as IGraphic;
            if (icon == null) return;
            foreach (Icon item in _mainGraphics)
            {
                if (item.Box == icon)
                {
                    item.Unhighlight();
                }
            }
        }

        /// <summary>
        /// Whichever list owns the pressed box gets its icon highlighted and its clip played.
        /// Target and distractor boxes also rise one ZIndex step while dragged, and their
        /// PressEnded handlers lower them again.
        /// </summary>
        private void BoxOnPressBegan(Object sender, PressEventArgs pressEventArgs)
        {
            var icon = sender as IGraphic;
            if (icon == null) return;
            foreach (Icon item in _mainGraphics)
            {
                if (item.Box == icon)
                {
                    item.Highlight();
                    AudioManager.Play(item.Audio);
                }
            }
            foreach (Icon item in _targetGraphics)
            {
                if (item.Box == icon)
                {
                    item.Highlight();
                    AudioManager.Play(item.Audio);

                    //move it to the forefront
                    icon.ZIndex += 1;

                }
            }
            foreach (Icon item in _distractorGraphics)
            {
                if (item.Box == icon)
                {
                    item.Highlight();
                    AudioManager.Play(item.Audio);

                    //Move it to the forefront
                    icon.ZIndex += 1;
                }
            }
        }

        /// <summary>
        /// A distractor always returns to its start. Dropping it on the rectangle also plays the
        /// incorrect sound, flashes the target as a hint, shows the grey overlay and disables the
        /// distractor.
        /// </summary>
        private void DistractorOnPressEnded(Object sender, PressEventArgs pressEventArgs)
        {
            var distractor = sender as IGraphic;
            if (distractor == null) return;
            distractor.ZIndex -= 1;
            _distractorGraphics[_index].Unhighlight();
            if (distractor.IsCollidingWith(_rectangle))
            {
                AudioManager.Play(_incorrectAudio);
                _targetGraphics[_index].StartFlashing();
                _distractorGraphics[_index].GrayGraphic.Visible = true;
                distractor.Disable();


            }
            _distractorGraphics[_index].Box.Location = _distractorGraphics[_index].OriginalLocation;
        }
        #endregion

        /// <summary>
        /// Subscribed on the single sound-effect channel after the last correct drop; when that
        /// channel stops, the lesson moves to Part2Video.
        /// </summary>
        private void OnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            StateManager.GoToState(Part2Video);
        }
        /// <summary>
        /// Acts only while the interactive part is still flagged. Once Part2Video has begun, the
        /// flag is clear and the tick does nothing.
        /// </summary>
        private void SafeTimer(object sender, ActivityTimerEventArgs e)
        {
            if (_isInMiddleInteracticePart)
            {
                StateManager.GoToState(Part2Video);
            }
        }

        /// <summary>
        /// Groups one on-screen choice: a box with child graphic and text, optional grey overlay,
        /// spoken clip, and the location a drag snaps back to.
        /// </summary>
        protected class Icon
        {
            IGraphic _box;
            IGraphic _graphic;
            IGraphic _grayGraphic;
            IText _text;
            IAudio _audio;
            Point _originalLocation;


            public IGraphic Box
            {
                get { return _box; }
                set { _box = value; }
            }
            public IGraphic Graphic
            {
                get { return _graphic; }
                set { _graphic = value; }
            }
            public IGraphic GrayGraphic
            {
                get { return _grayGraphic; }
                set { _grayGraphic = value; }
            }
            public IText Text
            {
                get { return _text; }
                set { _text = value; }
            }
            public IAudio Audio
            {
                get { return _audio; }
                set { _audio = value; }
            }

            public Point OriginalLocation
            {
                get { return _originalLocation; }
                set { _originalLocation = value; }
            }

            public void StartFlashing()
            {
                Box.StartFlashing();
                Text.StartFlashing();
            }

            public void StopFlashing()
            {
                Box.StopFlashing();
                Text.StopFlashing();
            }

            /// <summary>
            /// Flashing is stopped before highlighting so a hinted icon shows a steady highlight
            /// while its clip plays.
            /// </summary>
            public void Highlight()
            {
                Box.StopFlashing();
                Text.StopFlashing();
                Box.Highlight();
                Text.Highlight();
            }

            public void Unhighlight()
            {
                Box.Unhighlight();
                Text.Unhighlight();
            }

        }
    }
}
