/*
 * Runs a four-round review game: the child drags a slingshot handle and fires a coconut at one of
 * four 3D crates, each showing one icon, and must hit the crate whose icon is the round's target
 * word. Each state method switches on StateManager.Interaction, and every case either finishes,
 * waits through StateManager.WaitFor, repeats through RepeatInteraction or jumps with GoToState.
 * Intro loads sprites, audio and the Unity scene, then hands over to PullBack. PullBack voices the
 * syllable and waits for a release on a highlighted crate, and Fired watches the shot until a
 * timer routes to Correct or Incorrect. Correct scores the round and loops back to PullBack, or
 * moves to LetsGo after round index 3. The shared round state is _timesThruIndex, _correctIndex
 * and _timesIncorrect, and scene objects are found by fixed names such as Crate_1..Crate_4, so
 * InitializeIcons must run before AdjustTextures.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using UnityEngine;
using Rect = QuaviTix.Rect;
using AudioType = ValneRex.Enum.AudioType;
using Color = UnityEngine.Color;

namespace SelvoVel.SilabasRepaso
{
    /// <summary>
    /// The state methods are bound to the integer constants below through the State attribute.
    /// Every event handler works on the same private fields, so any field a handler reads must be
    /// set by the time the handler is subscribed in Intro.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Development, ReleaseVisibility.Build)]
    [ProductFeature(Product.TouchMyAnimals)]
    public class SilabasRepaso : Activity
    {
        #region Properties - Only Exposed for Unit Testing
        /// <summary>
        /// These read-only views hand back the same list and sprite instances the activity uses,
        /// not copies, so a test that changes them changes the running activity.
        /// </summary>
        protected IRectangleSprite test_rect { get { return _rect; } }
        protected List<IRectangleSprite> test_iconRecs { get { return _iconRecs; } }
        protected int test_correctIndex { get { return _correctIndex; } }
        #endregion

        #region States

        /// <summary>
        /// These ids are used both in the State attributes and in every GoToState call; only their
        /// distinctness matters, and the States enum reuses them.
        /// </summary>
        protected const int IntroState = 1;
        protected const int PullBackState = 2;
        protected const int FiredState = 3;
        protected const int CorrectState = 4;
        protected const int InCorrectState = 5;
        protected const int LetsGoState = 6;

        /// <summary>
        /// The same states under the names the automated test gives them.
        /// </summary>
        protected enum States
        {
            /// <summary>
            /// Each member takes its value from the matching constant, so casting an enum value to
            /// int gives exactly the id used by GoToState.
            /// </summary>
            Intro = IntroState,
            PullBack = PullBackState,
            Fired = FiredState,
            Correct = CorrectState,
            Incorrect = InCorrectState,
            LetsGo = LetsGoState
        }
        #endregion

        #region Private Member Variables

        /// <summary>
        /// These are the per-round rows. TargetData[i] supplies the target word and syllable, the
        /// skill name, the syllable location and three distractor words for round i.
        /// </summary>
        private SilabasRepasoDatasetData _data;

        /// <summary>
        /// This handle is returned by InitializeScene in Intro interaction 1, and it must exist
        /// before any GameObject.Find lookup in interaction 2.
        /// </summary>
        private IScene _scene;
        /// <summary>
        /// _rect is the slingshot's drag handle, a 120x130 press area at (400, 500). _iconRecs
        /// holds one 120x120 press area per crate, in crate order.
        /// </summary>
        private IRectangleSprite _rect;
        private List<IRectangleSprite> _iconRecs;
        /// <summary>
        /// The splash is placed at the origin in Intro interaction 1 and disposed in interaction 3.
        /// _screen is the panel that carries _screenText; it is moved between y=-150 (raised) and
        /// y=0 (lowered).
        /// </summary>
        private IGraphic _splashGraphic;
        private IGraphic _screen;
        /// <summary>
        /// After the shuffle, _icons holds the current round's four icon graphics, and index i is
        /// the icon shown on Crate_(i+1).
        /// </summary>
        private List<IGraphic> _icons;

        /// <summary>
        /// These are the spoken prompts loaded in InitializeAudios. Which one plays depends on the
        /// miss count and on _isLastSyllable, as chosen in PullBack interaction 4 and in the
        /// Correct and Incorrect states.
        /// </summary>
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

        /// <summary>
        /// _syllableAudios holds one entry per round in TargetData order. _wordAudios is keyed by
        /// the exact word text and is shared by all rounds, for targets and distractors alike.
        /// </summary>
        private List<IAudio> _syllableAudios;
        private Dictionary<string, IAudio> _wordAudios;

        /// <summary>
        /// This sound plays only when the child taps the correct icon in third-miss mode.
        /// </summary>
        private IAudio _correctAudio;

        /// <summary>
        /// These two sounds go with the one-time monkey transition that marks the start of
        /// last-syllable mode: _monkeyOne in Correct interaction 7 and _monkeyTwo in interaction 9.
        /// </summary>
        private IAudio _monkeyOne;
        private IAudio _monkeyTwo;

        /// <summary>
        /// These are the sound effects for the stretch, the shot, the coconut landing, the crate
        /// impacts and the ambience started in Intro interaction 1.
        /// </summary>
        private IAudio _boxHitNoFall;
        private IAudio _coconutGroundImpact;
        private IAudio _stretchMain;
        private IAudio _shootCoconut;
        private IAudio _boxHitFall1;
        private IAudio _boxHitFall2;
        private IAudio _jungleAmbience;
        private IAudio _cratesFall;

        /// <summary>
        /// A new timer is created for each shot in Fired_State, and its own handler disposes it.
        /// </summary>
        private IActivityTimer _myTimer;

        /// <summary>
        /// The text is created with the syllable in PullBack interaction 0 of each new round and
        /// changed to the whole word in Correct interaction 1. It is disposed in Correct
        /// interaction 8, or in OnLetsGoButton after the last round.
        /// </summary>
        private IText _screenText;

        /// <summary>
        /// These are found by the names "CenterPiece" and "Coconut_Projectile". The centre piece
        /// carries the SpringJoint, Rigidbody and Renderer used by the drag and gray-out code.
        /// </summary>
        private GameObject _myCenterGameObject;
        private GameObject _coconutObject;

        /// <summary>
        /// These scene scripts are found in Intro interaction 2. Their public flags
        /// (CoconutCollided, HitGround, IsShot, IsPulledBack, CorrectCrateIndex, BoxIsHighlighted,
        /// CanPlayWordAudio) are how this class learns what happened in the 3D scene.
        /// </summary>
        private CoconutCollision _coconut;
        private MoveCenterPiece center;
        private MainGameController _mainGameController;
        /// <summary>
        /// This object's "Take 001" animation plays once, when last-syllable mode begins, and the
        /// object is then deactivated.
        /// </summary>
        private GameObject monkeyTransition;

        /// <summary>
        /// Top-left corners of the four icon press rects, in the same order as _icons and
        /// Crate_1..Crate_4.
        /// </summary>
        private readonly List<Point> _iconLocations = new List<Point>
		{
			new Point(95, 95),
			new Point(260, 95),
			new Point(420, 95),
			new Point(580, 95)
		};

        /// <summary>
        /// This is the zero-based position of the target word's icon in _icons after the shuffle. A
        /// shot counts as a hit when it equals MainGameController.CorrectCrateIndex - 1; for
        /// example, 2 means Crate_3.
        /// </summary>
        private int _correctIndex;

        /// <summary>
        /// _timesIncorrect grows by one per miss on the current round and selects the hint level;
        /// Correct interaction 8 sets it back to 0. _timesThruIndex is the current round and picks
        /// the TargetData row.
        /// </summary>
        private int _timesIncorrect;
        private int _timesThruIndex;


        /// <summary>
        /// _isFired limits each shot to one reset timer. _isLastSyllable switches on once and stays
        /// on. _isMonkeyPlayed and _hasSecondInstructionAudioPlayed make the monkey transition and
        /// instruct7 each happen only once.
        /// </summary>
        private bool _isFired;
        private bool _playAudio;
        private bool _isLastSyllable;
        private bool _isMonkeyPlayed;
        private bool _hasSecondInstructionAudioPlayed;

        /// <summary>
        /// This flag mirrors the value last passed to center.Blink, so handlers can turn the blink
        /// off only when it is on.
        /// </summary>
        private bool _slingshotIsHighlighted;

        /// <summary>
        /// This maps a skill name to a two-value array whose second value is always 3 and whose
        /// first is 3, 2 or 0 by miss count. Dictionary.Add throws on a repeated key, so every
        /// round's SkillName must be distinct.
        /// </summary>
        private Dictionary<string, short[]> _scoring;

        #endregion

        /// <summary>
        /// The dataset rows are fetched here, before any state runs, because InitializeIcons in
        /// Intro interaction 0 already reads TargetData. _icons and _scoring start empty because
        /// later code only appends to them.
        /// </summary>
        public SilabasRepaso(ActivityDependencies dependencies, ICameras cameras)
            : base(dependencies)
        {
            _icons = new List<IGraphic>();
            _data = new SilabasRepasoDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            cameras.Camera2D.SwitchToDepthOnly();
            cameras.Camera2D.DisableAudioListener();
            _scoring = new Dictionary<string, short[]>();

        }

        /// <summary>
        /// Setup is spread over interactions so that each step can use the previous one.
        /// Interaction 0 builds sprites and the ambience, 1 loads the scene, 2 resolves scene
        /// objects and starts instruct1, 3 and 4 arm the handle and the screen, and 5 hands over to
        /// PullBack.
        /// </summary>
        [State(IntroState)]
        public void Intro_State1()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                // Interaction 0 only creates sprites and audio handles; scene objects are looked
                // up in interaction 2, after InitializeScene in interaction 1.
                case 0:
                    {
                        // make rects

                        _rect = InitializeRectangleSprite(new Rect(400, 500, 120, 130));
                        // The rects are built in _iconLocations order, so _iconRecs[i] covers
                        // Crate_(i+1). Both icon press handlers rely on that match between index
                        // and crate.
                        _iconRecs = new List<IRectangleSprite>();

                        foreach (var point in _iconLocations)
                        {
                            _iconRecs.Add(InitializeRectangleSprite(new Rect(point.X, point.Y, 120, 120)));
                        }

                        _splashGraphic = InitializeGraphic("splash", null, false, true);

                        // Round 0's icons are loaded before the scene exists. AdjustTextures in
                        // interaction 2 then copies their textures onto the crates.
                        InitializeIcons();


                        _screen = InitializeGraphic("screen", null, false, true);

                        _jungleAmbience = InitializeAudio("JungleAmbience", AudioType.Sfx, AudioRequirement.Mandatory, true);

                        // These subscriptions are removed only in OnLetsGoButton.
                        NavBar.PauseButtonPressed += NavBarOnPauseButtonPressed;
                        PauseScreen.ContinuePressed += PauseScreenOnContinuePressed;
                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    {
                        AudioManager.PlaySfx(_jungleAmbience, .5f);
                        _splashGraphic.Location = Point.Origin;
                        _scene = InitializeScene("SilabasRepaso");

                    }
                    break;
                #endregion

                #region Interaction 2
                case 2:
                    {
                        // The audio handles are created only now, and they must exist before any
                        // icon press can call RectangleSpriteOnPressBegan, which the next loop
                        // makes possible.
                        InitializeAudios();

                        // This needs both the scene loaded in interaction 1 and the _icons built
                        // in interaction 0.
                        AdjustTextures();


                        // The icon rects are enabled from the start so a press plays the icon's
                        // word. A tap only counts as an answer in third-miss mode.
                        foreach (var rect in _iconRecs)
                        {
                            rect.PressBegan += RectangleSpriteOnPressBegan;
                            rect.PressEnded += RectangleSpriteOnPressEnded;
                            rect.Enable();
                        }


                        _myCenterGameObject = GameObject.Find("CenterPiece");
                        _coconutObject = GameObject.Find("Coconut_Projectile");
                        _coconut = (CoconutCollision)GameObject.Find("Coconut_Projectile").GetComponent(typeof(CoconutCollision));
                        center = (MoveCenterPiece)_myCenterGameObject.GetComponent(typeof(MoveCenterPiece));
                        _mainGameController = (MainGameController)GameObject.Find("MainGameController").GetComponent(typeof(MainGameController));
                        monkeyTransition = GameObject.Find("TransitionMonkey");
                        // instruct1 is started without waiting, so only the 2500 ms delay holds
                        // back interaction 3.
                        AudioManager.Play(_instruct1);
                        StateManager.WaitFor(Delay(2500));
                    }
                    break;
                #endregion

                #region Interaction 3
                case 3:
                    {
                        _splashGraphic.Dispose();
                        _rect.Enable();
                        // With dragging on, the framework moves _rect, and RectOnPressMoved then
                        // clamps the position after each move.
                        _rect.Dragging.IsEnabled = true;
                        // Anchor at the top-center so Location.X reads as the handle's center when
                        // compared with 400.
                        _rect.RegPoint = new Point(_rect.Width / 2, 0);
                        StateManager.WaitFor(Delay(1000));
                    }
                    break;
                #endregion

                #region Interaction 4
                case 4:
                    {
                        // The handlers are attached in the same call, so the handle can already be
                        // dragged while instruct2 plays. Interaction 5 runs only after the prompt
                        // ends.
                        StateManager.WaitFor(AudioManager.Play(_instruct2));
                        _rect.PressMoved += RectOnPressMoved;
                        _rect.PressBegan += RectOnPressBegan;
                        _rect.PressEnded += RectOnPressEnded;

                        _screen.Pressed += ScreenOnPressed;
                        _screen.Enable();

                    }
                    break;
                #endregion

                #region Interaction 5
                case 5:
                    {
                        // Handing over to PullBack starts the first round with _timesIncorrect at
                        // 0, which triggers the full syllable presentation there.
                        StateManager.GoToState(PullBackState);
                    }
                    break;
                #endregion

                #region Default
                // Interactions past the last case keep repeating, so the state idles there.
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion

            }
        }

        /// <summary>
        /// This state is entered from RectOnPressEnded after a release over a highlighted crate. It
        /// tracks the shot in flight and leaves only through MyTimerOnActivityTimerEventHandler,
        /// which picks Correct or Incorrect.
        /// </summary>
        [State(FiredState)]
        public void Fired_State()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                case 0:
                    {
                        // Input stays off during the flight; PullBack interaction 6 enables it
                        // again once the slingshot is pulled back.
                        DisableUserInput(true);
                        // The flag is cleared before interaction 1 polls it, so a collision left
                        // over from the previous shot is not read as this shot's result.
                        _coconut.CoconutCollided = false;
                        // Any crate blink from the second-miss hint is stopped while the coconut
                        // flies.
                        FlashCorrectOne(false);

                        // CorrectCrateIndex from MainGameController is one-based while
                        // _correctIndex is zero-based, so every comparison subtracts 1. Raising
                        // the word screen here only happens on a hit on the correct crate.
                        if (_correctIndex == _mainGameController.CorrectCrateIndex - 1)
                            _screen.MoveTo(new Point(300, -150), 500);
                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    {
                        // Polls once per interaction until the coconut reports a collision;
                        // RepeatInteraction keeps this interaction running so the timer check
                        // below keeps getting evaluated.
                        if (_coconut.CoconutCollided)
                        {
                            // Once a collision is seen, this branch does not call
                            // RepeatInteraction, so the hit or miss effects run only once and the
                            // next calls go to interaction 2.
                            if (_correctIndex != (_mainGameController.CorrectCrateIndex - 1))
                            {
                                AudioManager.Play(_boxHitNoFall);

                            }

                            else
                            {
                                // Turning on gravity lets the correct big crate fall. PullBack
                                // interaction 0 turns gravity off again for the next attempt.
                                GameObject.Find("Crate_" + (_correctIndex + 1)).GetComponent<Rigidbody>().useGravity = true;
                                // The two clips play as one sequence, _boxHitFall1 first and then
                                // _cratesFall.
                                AudioManager.Play(new AudioSequence(_boxHitFall1, _cratesFall));

                                ParticleSystem parts = GameObject.Find("Crate_" + (_correctIndex + 1)).GetComponentInChildren<ParticleSystem>();

                                if (parts != null)
                                    parts.Play(true);

                                _mainGameController.SetCrates(false);

                                // Shake other crates
                                for (int i = 1; i < 5; i++)
                                {
                                    // The loop covers CrateSmall2_1 to CrateSmall2_4, including
                                    // the one on the hit crate. Each crate gets a force of 600
                                    // from a point 0.5 behind it on z, with radius 1 and upward
                                    // modifier 1.
                                    GameObject _otherCrate = GameObject.Find("CrateSmall2_" + i);

                                    Vector3 pointOfContact = new Vector3(_otherCrate.transform.position.x, _otherCrate.transform.position.y, _otherCrate.transform.position.z - .5f);
                                    _otherCrate.GetComponent<Rigidbody>().AddExplosionForce(600, pointOfContact, 1, 1);
                                }

                            }
                        }

                        else
                        {
                            StateManager.RepeatInteraction();

                        }

                        // _isFired makes sure only one reset timer is created per shot even though
                        // this interaction repeats every tick.
                        if (center.IsShot == true && _isFired == false)
                        {
                            _isFired = true;
                            // A correct hit waits 4000 ms so the crate fall and sounds finish; a
                            // miss waits only 2500 ms before the reset.
                            int time = 4000;

                            // adjust time to wait for console text or any deviations
                            if (_correctIndex != (_mainGameController.CorrectCrateIndex - 1))
                            {
                                // Freezing the correct crate after a miss keeps it in place for
                                // the next attempt.
                                ToggleCorrectMovable(true);
                                time = 2500;
                            }

                            // wait to reset coconut
                            _myTimer = InitializeActivityTimer(time, MyTimerOnActivityTimerEventHandler, false);
                            _myTimer.Start();
                        }

                    }
                    break;
                #endregion

                #region Interaction 2
                case 2:
                    {
                        // Plays the ground thud once per landing by clearing HitGround, and only
                        // on a miss, since on a hit the crate-fall audio is already playing.
                        if (_coconut.HitGround == true && _correctIndex != _mainGameController.CorrectCrateIndex - 1)
                        {
                            AudioManager.PlaySfx(_coconutGroundImpact, 0.5f);
                            _coconut.HitGround = false;
                        }

                        // Interaction 2 repeats until the timer handler calls GoToState, so the
                        // thud can still play on any tick until then.
                        StateManager.RepeatInteraction();
                    }
                    break;
                #endregion

                #region Default
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion

            }

        }

        /// <summary>
        /// This state closes a round. It shows and voices the whole word, records the score, fades
        /// and refreshes the crates with the next round's icons, and returns to PullBack, or ends
        /// in LetsGo after round index 3.
        /// </summary>
        [State(CorrectState)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                case 0:
                    {
                        DisableUserInput(true);

                        if (_timesIncorrect > 1)
                        {
                            // remove light orange tint from correct one
                            FlashCorrectOne(false);
                        }

                        // Undoes the third-miss mode: restores slingshot and crate colours and
                        // re-enables all press targets for the next round.
                        if (_timesIncorrect > 2)
                        {
                            GrayOutSlingshot(false);

                            _rect.Enable();

                            for (int i = 0; i < 4; i++)
                            {
                                _iconRecs[i].Enable();
                            }
                        }
                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    {
                        // The syllable that PullBack put on the screen is replaced by the full
                        // target word, at size 50 instead of 60.
                        _screenText.SetText(_data.TargetData[_timesThruIndex].TargetWord);
                        _screenText.FontSize = 50;

                        StateManager.WaitFor(_screen.MoveTo(new Point(300, 0), 500));
                    }
                    break;
                #endregion

                #region Interaction 2
                case 2:
                    {
                        _mainGameController.SetCrates(true);

                        // WaitFor holds interaction 3 until the syllable audio ends. When that
                        // audio stops, AudioManager_AudioStopped also clears the highlight set
                        // below.
                        StateManager.WaitFor(AudioManager.Play(_syllableAudios[_timesThruIndex]));


                        // first highlight
                        if (_isLastSyllable == false)
                        {
                            _screenText.HighlightSubstring(0, 2);
                        }

                        // second highlight
                        else
                        {
                            // In last-syllable mode the highlight marks the word's final syllable.
                            // For "carro" (5 letters) the start is Length - 3 = 2 with length 3,
                            // which marks "rro". Every other word gets characters 2 and 3, which
                            // is the last syllable only when that syllable sits at index 2 with
                            // two letters, as in a four-letter word.
                            if (_screenText.GetText() == "carro")
                            {
                                _screenText.HighlightSubstring(_screenText.GetText().Length - 3, 3);
                            }

                            else
                            {
                                _screenText.HighlightSubstring(2, 2);
                            }
                        }
                    }
                    break;
                #endregion

                #region Interaction 3
                case 3:
                    {
                        // The unhighlight runs at once in this same call; the 250 ms delay is only
                        // the pause before the whole word lights up in interaction 4.
                        StateManager.WaitFor(Delay(250));
                        _screenText.UnHighlightAllText();
                    }
                    break;
                #endregion

                #region Interaction 4
                case 4:
                    {
                        _screenText.HighlightAllText();

                        // The key is the target word itself, which InitializeAudios always adds to
                        // _wordAudios.
                        StateManager.WaitFor(AudioManager.Play(_wordAudios[_data.TargetData[_timesThruIndex].TargetWord]));
                    }
                    break;
                #endregion

                #region Interaction 5
                case 5:
                    {
                        _screenText.UnHighlightAllText();

                        // The screen is raised again while the score is recorded; the next round's
                        // syllable text is built in PullBack.
                        StateManager.WaitFor(_screen.MoveTo(new Point(300, -150), 500));

                        // score code
                        if (_timesIncorrect == 0)
                        {
                            // Each round adds one entry keyed by its SkillName: {3,3} with no
                            // miss, {2,3} after one miss, and {0,3} after two or more. LetsGo
                            // passes the whole map to SetPercentageScoresData.
                            _scoring.Add(_data.TargetData[_timesThruIndex].SkillName, new[] { (short)3, (short)3 });
                        }

                        else if (_timesIncorrect == 1)
                        {
                            _scoring.Add(_data.TargetData[_timesThruIndex].SkillName, new[] { (short)2, (short)3 });
                        }

                        else
                        {
                            _scoring.Add(_data.TargetData[_timesThruIndex].SkillName, new[] { (short)0, (short)3 });
                        }
                    }
                    break;
                #endregion

                #region Interaction 6
                case 6:
                    {
                        StateManager.WaitFor(Delay(1000));

                        // The fade-out is started without being awaited; the 1000 ms delay above
                        // is what holds back interaction 7.
                        _mainGameController.FadeCratesOut(1);
                    }
                    break;
                #endregion

                #region Interaction 7
                case 7:
                    {
                        // The round counts are fixed at four targets (index 0..3) here, in
                        // InitializeAudios and in the icon and crate loops, so TargetData must
                        // hold at least four entries.
                        if (_timesThruIndex == 3)
                        {
                            StateManager.GoToState(LetsGoState);
                        }

                        else
                        {
                            // Switches to last-syllable mode the first time the next target is
                            // marked "Last". The flag is never cleared, so all targets after the
                            // first "Last" one must also be "Last".
                            if (_data.TargetData[_timesThruIndex + 1].SyllableLocation == "Last" && _isLastSyllable == false)
                            {
                                _isLastSyllable = true;
                            }


                            // The monkey transition plays only once, on entering last-syllable
                            // mode; _isMonkeyPlayed is set in interaction 10, after the animation
                            // has been paused and resumed around the round reset.
                            if (_isLastSyllable == true && _isMonkeyPlayed == false)
                            {
                                // The 3000 ms wait covers the start of the monkey animation and
                                // _monkeyOne before interaction 8 pauses the animation and resets
                                // the round.
                                StateManager.WaitFor(Delay(3000));
                                monkeyTransition.GetComponent<Animation>().Play();
                                AudioManager.Play(_monkeyOne);
                            }

                            else
                            {
                                StateManager.WaitFor(Delay(1000));
                            }

                        }
                    }
                    break;
                #endregion

                #region Interaction 8
                case 8:
                    {
                        // The crate reset is handed to MainGameController.Crates before
                        // interaction 9 applies the new round's textures.
                        ResetCrates();

                        // The old icon graphics are disposed and the list is emptied because
                        // InitializeIcons appends four new entries rather than replacing them.
                        foreach (var icon in _icons)
                        {
                            icon.Dispose();
                        }

                        _icons.Clear();

                        _timesIncorrect = 0;
                        // The text must be rebuilt for the next round. Since _timesIncorrect was
                        // just set to 0, PullBack interaction 0 creates a new one.
                        _screenText.Dispose();
                        // The index must advance before InitializeIcons, which reads the icons and
                        // the correct index for the new target.
                        ++_timesThruIndex;

                        InitializeIcons();

                        if (_isLastSyllable == true && _isMonkeyPlayed == false)
                        {
                            StateManager.WaitFor(AudioManager.Play(_instruct13));


                            Animation _animation = monkeyTransition.GetComponent<Animation>();
                            // Freezes the monkey animation while instruct13 plays; interaction 9
                            // resumes it at normal speed.
                            _animation["Take 001"].speed = 0.0f;
                        }

                    }
                    break;
                #endregion

                #region Interaction 9
                case 9:
                    {
                        // The textures can only be copied now, after interaction 8 built the new
                        // _icons and set the new _correctIndex.
                        AdjustTextures();

                        _mainGameController.FadeCratesIn(1);

                        if (_isLastSyllable == true && _isMonkeyPlayed == false)
                        {
                            Animation _animation = monkeyTransition.GetComponent<Animation>();
                            _animation["Take 001"].speed = 1.0f;

                            // The 5800 ms wait lets the resumed monkey animation and _monkeyTwo
                            // play out before interaction 10 deactivates the object.
                            StateManager.WaitFor(Delay(5800));

                            AudioManager.Play(_monkeyTwo);
                        }

                        else
                        {
                            StateManager.WaitFor(Delay(1000));

                        }
                    }
                    break;
                #endregion

                #region Interaction 10
                case 10:
                    {
                        if (_isLastSyllable == true && _isMonkeyPlayed == false)
                        {
                            // Deactivating the object and setting _isMonkeyPlayed make every later
                            // round take the short 1000 ms paths in interactions 7 to 9.
                            monkeyTransition.SetActive(false);
                            _isMonkeyPlayed = true;
                        }

                        StateManager.GoToState(PullBackState);
                    }
                    break;
                #endregion

                #region Default
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion

            }

        }



        /// <summary>
        /// This state is entered from the timer handler after a miss. It either sends the child
        /// back to PullBack for another shot with stronger hints or, on the third miss, switches to
        /// tap-to-answer mode.
        /// </summary>
        [State(InCorrectState)]
        public void Incorrect_State()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                case 0:
                    {
                        DisableUserInput(true);

                        if (_timesIncorrect > 1)
                        {
                            // remove light orange tint from correct one
                            FlashCorrectOne(false);
                        }

                        // Incremented after the check above, so the blink started on the 2nd miss
                        // is stopped when the 3rd miss arrives. Interaction 1 then restarts it
                        // together with the gray-out.
                        ++_timesIncorrect;

                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    {
                        // After the third miss the child no longer shoots. Only the correct
                        // crate's icon rect stays enabled, and pressing it goes straight to
                        // CorrectState through RectangleSpriteOnPressEnded.
                        if (_timesIncorrect == 3)
                        {
                            FlashCorrectOne(true);

                            GrayOutSlingshot(true);

                            EnableUserInput(15000);

                            _rect.Disable();

                            for (int i = 0; i < 4; i++)
                            {
                                if (i != _correctIndex)
                                {
                                    _iconRecs[i].Disable();
                                }
                            }

                            // The state waits on this sequence and then idles in the default case
                            // until a tap on the correct icon's rect calls
                            // GoToState(CorrectState).
                            StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(
                                                            _wordAudios[_data.TargetData[_timesThruIndex].TargetWord
                                        ], _instruct6)));
                        }

                        else
                        {
                            // On the first and second miss the round continues in PullBack, where
                            // interaction 4 picks the prompt from _timesIncorrect.
                            StateManager.GoToState(PullBackState);
                        }
                    }
                    break;
                #endregion

                #region Default
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion

            }
        }

        /// <summary>
        /// This state prepares one shot attempt. It resets crate physics, presents and voices the
        /// syllable on a new round, plays a hint prompt chosen by miss count, then arms the
        /// slingshot and polls while the child aims. It is left only through RectOnPressEnded.
        /// </summary>
        [State(PullBackState)]
        public void PullBack_State()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                case 0:
                    {
                        // ToggleCorrectMovable(true) makes the correct crate and its two small
                        // crates kinematic. The lines below then make only the big crate dynamic
                        // again with gravity off, so it takes part in physics but does not fall
                        // until Fired_State turns gravity on.
                        ToggleCorrectMovable(true);

                        GameObject _correctCrate = GameObject.Find("Crate_" + (_correctIndex + 1));
                        _correctCrate.GetComponent<Rigidbody>().useGravity = false;
                        _correctCrate.GetComponent<Rigidbody>().isKinematic = false;

                        DisableUserInput(true);

                        // instruct7 plays once, on the first PullBack after last-syllable mode
                        // starts.
                        if (_isLastSyllable == true && _hasSecondInstructionAudioPlayed == false)
                        {
                            _hasSecondInstructionAudioPlayed = true;
                            StateManager.WaitFor(AudioManager.Play(_instruct7));
                        }

                        // Setup for a new target only happens on the first attempt; retries after
                        // a miss keep the existing text and screen position.
                        if (_timesIncorrect == 0)
                        {
                            // At the start of each round the distractor crates and their small
                            // crates become kinematic, and they stay that way through the retries.
                            ToggleDistractorsMovable(true);
                            // The syllable text is created on _screen at size 60. Correct_State
                            // later changes it to the whole word.
                            _screenText = InitializeText(_data.TargetData[_timesThruIndex].TargetSyllable, 60, _screen);
                        }

                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    {
                        if (_timesIncorrect == 0)
                        {
                            // The panel starts raised at y=-150 and then slides down to y=0. The
                            // text is placed by SetLocationOfText, centred, and given an orange
                            // highlight colour (255, 165, 0).
                            _screen.Location = new Point(300, -150);
                            _screenText.Location = SetLocationOfText(_screenText);
                            _screenText.Center();
                            _screenText.SetHighlightColor(255, 165, 0);

                            // This relies on a scene object named "Sprite_" plus the syllable; its
                            // TextMesh is anchored to the middle centre.
                            GameObject _textInScene = GameObject.Find("Sprite_" + _data.TargetData[_timesThruIndex].TargetSyllable);
                            _textInScene.GetComponent<TextMesh>().anchor = TextAnchor.MiddleCenter;

                            StateManager.WaitFor(_screen.MoveTo(new Point(300, 0), 500));
                        }
                    }
                    break;
                #endregion

                #region Interaction 2
                case 2:
                    {
                        if (_timesIncorrect == 0)
                        {
                            // The text stays highlighted while the syllable plays. It is cleared
                            // in interaction 3 or when AudioManager_AudioStopped sees the audio
                            // end.
                            StateManager.WaitFor(AudioManager.Play(_syllableAudios[_timesThruIndex]));
                            _screenText.HighlightAllText();
                        }
                    }
                    break;
                #endregion

                #region Interaction 3
                case 3:
                    {
                        if (_timesIncorrect == 0)
                        {
                            _screenText.UnHighlightAllText();
                        }
                    }
                    break;
                #endregion

                #region Interaction 4
                case 4:
                    {
                        // play certain audios if the user has pressed the incorrect answer
                        if (_timesIncorrect == 1)
                        {
                            // First miss: instruct11 plays first, then instruct9 or instruct3 by
                            // mode, then the syllable. SetLastInstruction is given the same
                            // sequence without instruct11.
                            if (_isLastSyllable == true)
                            {
                                StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct11, _instruct9, _syllableAudios[_timesThruIndex])));
                                AudioManager.SetLastInstruction(new AudioSequence(_instruct9, _syllableAudios[_timesThruIndex]));
                            }

                            else
                            {
                                StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct11, _instruct3, _syllableAudios[_timesThruIndex])));
                                AudioManager.SetLastInstruction(new AudioSequence(_instruct3, _syllableAudios[_timesThruIndex]));
                            }

                        }

                        else if (_timesIncorrect == 2)
                        {
                            // Second miss: instruct4, the whole target word, then instruct10 or
                            // instruct5 by mode, then the syllable.
                            if (_isLastSyllable == true)
                            {
                                StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(
                                                                            _instruct4,
                                                                            _wordAudios[_data.TargetData[_timesThruIndex].TargetWord], _instruct10,
                                                                            _syllableAudios[_timesThruIndex])));
                            }

                            else
                            {
                                StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(
                                                                            _instruct4,
                                                                            _wordAudios[_data.TargetData[_timesThruIndex].TargetWord], _instruct5,
                                                                            _syllableAudios[_timesThruIndex])));
                            }
                        }

                        else
                        {
                            // With no miss, as on every new round, the plain prompt plays:
                            // instruct8 in last-syllable mode, otherwise instruct3.
                            // AudioManager_AudioStopped turns off the slingshot blink at the end
                            // of these two prompts only after a miss.
                            if (_isLastSyllable == true)
                            {
                                StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct8, _syllableAudios[_timesThruIndex])));
                            }

                            else
                            {
                                StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_instruct3, _syllableAudios[_timesThruIndex])));
                            }
                        }
                    }
                    break;
                #endregion

                #region Interaction 5
                case 5:
                    {
                        // On the second miss the correct crate starts blinking as a visual hint;
                        // Correct and Incorrect states stop it once _timesIncorrect > 1.
                        if (_timesIncorrect == 2)
                        {
                            FlashCorrectOne(true);
                        }

                        // Pullback asks MoveCenterPiece to draw the slingshot back, and
                        // interaction 6 polls IsPulledBack until it is done.
                        center.Pullback = true;
                        AudioManager.Play(_stretchMain);

                        // The slingshot blink is started here only on a fresh round; on retries
                        // only TimedOut starts it.
                        if (_timesIncorrect == 0)
                        {
                            HighlightSlingshot(true);
                        }

                    }
                    break;
                #endregion

                #region Interaction 6
                case 6:
                    {
                        if (center.IsPulledBack == true)
                        {
                            // The first time the slingshot reports pulled back, input is enabled
                            // with a 15000 ms timeout and the interaction repeats; after that this
                            // branch polls every tick.
                            if (UserInput.IsEnabled == false)
                            {
                                EnableUserInput(15000);
                                StateManager.RepeatInteraction();

                            }

                            else
                            {
                                // Hover word audio only plays while the handle is pulled away from
                                // its rest X of 400; at rest the flag is cleared so nothing plays.
                                if (_rect.Location.IsXBetween(399, 401) == false)
                                {
                                    // CanPlayWordAudio is cleared right after one play, so a
                                    // highlighted crate's word plays once until MainGameController
                                    // sets the flag again.
                                    if (_mainGameController.CanPlayWordAudio == true)
                                    {
                                        // NameOfHighlighted is expected to carry a 6-character
                                        // prefix followed by a one-based crate number; that number
                                        // picks the icon shown on that crate.
                                        int value = Convert.ToInt32(_mainGameController.NameOfHighlighted.Remove(0, 6));
                                        // MediaName is "icon_" plus the word, so removing 5
                                        // characters gives the key into _wordAudios.
                                        AudioManager.Play(_wordAudios[_icons[value - 1].MediaName.Remove(0, 5)]);
                                        _mainGameController.CanPlayWordAudio = false;
                                    }
                                }

                                else
                                {
                                    _mainGameController.CanPlayWordAudio = false;
                                }

                                StateManager.RepeatInteraction();
                            }
                        }

                        else
                        {
                            StateManager.RepeatInteraction();
                        }

                    }
                    break;
                #endregion

                #region Default
                default:
                    StateManager.RepeatInteraction();
                    break;
                #endregion

            }

        }

        /// <summary>
        /// This final state locks the handle and icon rects, submits _scoring, and offers a
        /// flashing LetsGo button; OnLetsGoButton then tears the activity down.
        /// </summary>
        [State(LetsGoState)]
        public void LetsGo_State()
        {
            switch (StateManager.Interaction)
            {
                #region Interaction 0
                case 0:
                    {
                        _mainGameController.SetCrates(true);

                        _rect.Disable();

                        foreach (var rect in _iconRecs)
                        {
                            rect.Disable();
                        }

                        // Scores are submitted once, after the fourth round, before the LetsGo
                        // button is offered.
                        AudioManager.PlayInstruction(_instruct12);
                        SetPercentageScoresData(_scoring);
                    }
                    break;
                #endregion

                #region Interaction 1
                case 1:
                    {
                        // The LetsGo button is enabled and flashing, and user input is on with a
                        // 15000 ms timeout, so the child can leave the activity.
                        NavBar.EnableButton(NavBarButton.LetsGo);
                        NavBar.StartFlashing(NavBarButton.LetsGo);
                        NavBar.LegacyShow(false);
                        EnableUserInput(15000);
                    }
                    break;
                #endregion

                #region Default
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
                #endregion

            }
        }


        /// <summary>
        /// This unhooks both pause handlers, disposes the sprites, graphics and text this class
        /// created, and destroys the crate textures before calling the base implementation.
        /// </summary>
        public override void OnLetsGoButton()
        {
            NavBar.PauseButtonPressed -= NavBarOnPauseButtonPressed;
            PauseScreen.ContinuePressed -= PauseScreenOnContinuePressed;

            foreach (var icon in _icons)
            {
                icon.Dispose();
            }

            _rect.Dispose();

            foreach (var rect in _iconRecs)
            {
                rect.Dispose();
            }

            _screen.Dispose();
            // After round index 3, Correct_State leaves at interaction 7, before the dispose in
            // interaction 8, so the last round's text is still live here.
            _screenText.Dispose();

            GameObject _tempObject;

            for (int i = 1; i < 5; i++)
            {
                _tempObject = GameObject.Find("Crate_" + i);
                // The crate textures assigned in AdjustTextures are destroyed here before leaving
                // the activity.
                UnityEngine.Object.Destroy(_tempObject.GetComponent<Renderer>().materials[1].mainTexture);
            }

            base.OnLetsGoButton();
        }

        /// <summary>
        /// Hint prompts instruct3 and instruct8 end the slingshot blink after a miss; on the first
        /// attempt the blink set in PullBack_State stays on.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // unhighlight text if necessary
            if (_screenText != null && _screenText.IsHighlighted)
                _screenText.UnHighlightAllText();


            // unhighlight slingshot if necessary
            if (e.Audio == _instruct3 && _slingshotIsHighlighted == true && _timesIncorrect > 0)
            {
                HighlightSlingshot(false);
            }

            else if (e.Audio == _instruct8 && _slingshotIsHighlighted == true && _timesIncorrect > 0)
            {
                HighlightSlingshot(false);
            }

            // Any audio ending clears the text highlight first. That is how the highlights set in
            // Correct interactions 2 and 4, in PullBack and by ScreenOnPressed go off when their
            // audio finishes. The base handler then runs for every stopped audio.
            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// On timeout the slingshot blinks again as a reminder, but only once it is in the
        /// pulled-back position.
        /// </summary>
        public override void TimedOut(int timedOutTimes)
        {
            // A blink starts only when none is on and the handle is pulled back, so a timeout
            // during the flight or before PullBack interaction 6 changes nothing here.
            if (_slingshotIsHighlighted == false)
            {
                if (center.IsPulledBack == true)
                {
                    HighlightSlingshot(true);
                }
            }

            base.TimedOut(timedOutTimes);
        }


        /// <summary>
        /// Pausing stops Unity physics and timing through timeScale; Continue restores it to 1.
        /// </summary>
        private void NavBarOnPauseButtonPressed(object sender, EventArgs eventArgs)
        {
            Time.timeScale = 0;
        }

        private void PauseScreenOnContinuePressed(object sender, PauseScreenClickedEventArgs pauseScreenClickedEventArgs)
        {
            Time.timeScale = 1;
        }

        private void ScreenOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // The current round's syllable is replayed; the highlight set below is cleared when
            // that audio stops.
            AudioManager.Play(_syllableAudios[_timesThruIndex]);

            _screenText.HighlightAllText();
        }

        /// <summary>
        /// Fired by the one-shot timer from Fired_State. Resets the slingshot and coconut to their
        /// rest poses, disposes the timer, then branches to Correct or Incorrect. This must run
        /// before the next shot, because _isFired is only cleared here.
        /// </summary>
        private void MyTimerOnActivityTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            center.IsShot = false;
            // These are hard-coded world coordinates, and the coconut rests 0.44 in front of the
            // centre piece on z (0.3 against -0.14).
            _myCenterGameObject.transform.position = new Vector3(0f, .8768f, -.14f);
            _coconutObject.transform.position = new Vector3(0, .87686f, .3f);
            // Zero the velocity before making the body kinematic so the coconut does not carry
            // leftover motion the next time it is released.
            _coconutObject.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
            _coconutObject.GetComponent<Rigidbody>().isKinematic = true;
            _isFired = false;
            _myTimer.Dispose();

            if (_correctIndex == _mainGameController.CorrectCrateIndex - 1)
            {
                StateManager.GoToState(CorrectState);
            }

            else
            {
                StateManager.GoToState(InCorrectState);
            }

        }

        private void RectangleSpriteOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            // The sender is matched by reference against _iconRecs to find its index i, which
            // names the crate Crate_(i+1).
            var rectangleSprite = sender as IRectangleSprite;

            if (rectangleSprite != null)
            {
                // The rects are distinct objects, so at most one index matches even though the
                // loop does not stop early.
                for (int i = 0; i < _iconRecs.Count; i++)
                {
                    if (rectangleSprite == _iconRecs[i])
                    {
                        GameObject _tempCrate = GameObject.Find("Crate_" + (i + 1));

                        if (_tempCrate != null)
                        {
                            HighlightIconBox box = (HighlightIconBox)_tempCrate.GetComponent(typeof(HighlightIconBox));
                            box.Highlight(false);
                        }

                        // Tapping an icon only counts as an answer in the third-miss mode, where
                        // every other icon rect has been disabled.
                        if (_timesIncorrect == 3)
                        {
                            AudioManager.Play(_correctAudio);
                            StateManager.GoToState(CorrectState);
                        }
                    }
                }
            }
        }

        private void RectangleSpriteOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            var rectangleSprite = sender as IRectangleSprite;

            if (rectangleSprite != null)
            {
                for (int i = 0; i < _iconRecs.Count; i++)
                {
                    if (rectangleSprite == _iconRecs[i])
                    {
                        GameObject _tempCrate = GameObject.Find("Crate_" + (i + 1));

                        if (_tempCrate != null)
                        {
                            HighlightIconBox box = (HighlightIconBox)_tempCrate.GetComponent(typeof(HighlightIconBox));
                            box.Highlight(true);
                            // IconName is "icon_" plus a word, as set in AdjustTextures, so
                            // removing five characters gives the _wordAudios key.
                            string name = box.IconName.Remove(0, 5);
                            AudioManager.Play(_wordAudios[name]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releasing only fires when MainGameController reports a highlighted crate; otherwise the
        /// aim line is hidden and the slingshot stays in PullBackState.
        /// </summary>
        private void RectOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            // IsPressed is cleared on every release, whether or not a shot is fired.
            center.IsPressed = false;

            if (_mainGameController.BoxIsHighlighted == true)
            {
                AudioManager.PlaySfx(_shootCoconut, 0.5f);
                _myCenterGameObject.GetComponent<Rigidbody>().isKinematic = false;
                // Re-enables the spring that RectOnPressBegan set to 0, so the spring pulls the
                // piece forward and launches it. The handle is moved back to its rest X of 400.
                _myCenterGameObject.GetComponent<SpringJoint>().spring = 200;
                center.IsPressedUp = true;
                // The handle jumps back to (400, 500), which PullBack's hover check treats as at
                // rest because X lies within 399..401.
                _rect.Location = new Point(400, 500);
                StateManager.GoToState(FiredState);
            }
            else
            {
                center.SetLineVisibility(false);
            }
        }

        /// <summary>
        /// While dragging, the spring is off and the body is kinematic, so RectOnPressMoved can
        /// place the piece directly.
        /// </summary>
        private void RectOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _myCenterGameObject.GetComponent<SpringJoint>().spring = 0;
            _myCenterGameObject.GetComponent<Rigidbody>().isKinematic = true;

            if (center != null)
            {
                center.IsPressed = true;
            }

            if (_slingshotIsHighlighted == true)
            {
                HighlightSlingshot(false);
            }
        }

        private void RectOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            //area where box can be dragged
            if (_rect.Location.X < 320)
            {
                // X is clamped to 320..480: a drag to X=300 becomes 320, and a drag to 500 becomes
                // 480.
                _rect.Location = new Point(320, _rect.Location.Y);
            }

            else if (_rect.Location.X > 480)
            {
                _rect.Location = new Point(480, _rect.Location.Y);
            }

            // The drag handle is pinned to Y=500, so it only ever slides sideways along the
            // slingshot base.
            if (_rect.Location.Y > 500 || _rect.Location.Y < 500)
            {
                _rect.Location = new Point(_rect.Location.X, 500);
            }

            // Maps the clamped pull-back range 320..480 onto a world x of -0.533..0.533; for
            // example X=470 gives (470-400)/150 = 0.4667. If Location.X is an integer type the
            // division truncates, so only -1, 0 or 1 come out.
            var x = (float)((_rect.Location.X - 400) / 150);

            // Only x follows the handle; y and z stay fixed at -0.3333 and -0.6666.
            _myCenterGameObject.transform.position = new Vector3(x, -.3333f, -.6666f);
        }

        private void ResetCrates()
        {
            // The crate reset is delegated entirely to MainGameController.
            _mainGameController.Crates();
        }

        private void InitializeAudios()
        {
            // Every clip is marked Mandatory. The prompts are split between the Instruction type
            // (instruct1, 11, 12) and the AmbientPrompt type (the rest).
            _correctAudio = InitializeAudio("correct", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _instruct1 = InitializeAudio("instruct1", AudioType.Instruction, AudioRequirement.Mandatory, true);
            _instruct2 = InitializeAudio("instruct2", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _instruct3 = InitializeAudio("instruct3", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _instruct4 = InitializeAudio("instruct4", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _instruct5 = InitializeAudio("instruct5", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _instruct6 = InitializeAudio("instruct6", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _instruct7 = InitializeAudio("instruct7", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _instruct8 = InitializeAudio("instruct8", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _instruct9 = InitializeAudio("instruct9", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _instruct10 = InitializeAudio("instruct10", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _instruct11 = InitializeAudio("instruct11", AudioType.Instruction, AudioRequirement.Mandatory, true);
            _instruct12 = InitializeAudio("instruct12", AudioType.Instruction, AudioRequirement.Mandatory, true);
            _instruct13 = InitializeAudio("instruct13", AudioType.AmbientPrompt, AudioRequirement.Mandatory, true);
            _boxHitNoFall = InitializeAudio("BoxHitNoFall", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _coconutGroundImpact = InitializeAudio("CoconutGround", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _stretchMain = InitializeAudio("StretchMain", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _shootCoconut = InitializeAudio("ShootSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _boxHitFall1 = InitializeAudio("BoxHitFall1", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _boxHitFall2 = InitializeAudio("BoxHitFall1", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _cratesFall = InitializeAudio("CrateFall", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _monkeyOne = InitializeAudio("Monkey1", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _monkeyTwo = InitializeAudio("Monkey2", AudioType.Sfx, AudioRequirement.Mandatory, true);

            _syllableAudios = new List<IAudio>();
            _wordAudios = new Dictionary<string, IAudio>();

            // A word can appear as a target in one round and a distractor in another, so the word
            // audios are deduplicated by key; syllable audios are kept one per round in order.
            for (int i = 0; i < 4; ++i)
            {
                _syllableAudios.Add(InitializeAudio(_data.TargetData[i].TargetSyllable, AudioType.Instruction, AudioRequirement.Mandatory, true));

                // For example, if round 0's DistractorTwo equals round 2's TargetWord, the key
                // already exists on round 2 and the existing handle is reused.
                if (!_wordAudios.ContainsKey(_data.TargetData[i].TargetWord))
                {
                    _wordAudios.Add(_data.TargetData[i].TargetWord, InitializeAudio(_data.TargetData[i].TargetWord, AudioType.Instruction, AudioRequirement.Mandatory, true));
                }

                if (!_wordAudios.ContainsKey(_data.TargetData[i].DistractorOne))
                {
                    _wordAudios.Add(_data.TargetData[i].DistractorOne, InitializeAudio(_data.TargetData[i].DistractorOne, AudioType.Instruction, AudioRequirement.Mandatory, true));
                }

                if (!_wordAudios.ContainsKey(_data.TargetData[i].DistractorTwo))
                {
                    _wordAudios.Add(_data.TargetData[i].DistractorTwo, InitializeAudio(_data.TargetData[i].DistractorTwo, AudioType.Instruction, AudioRequirement.Mandatory, true));
                }

                if (!_wordAudios.ContainsKey(_data.TargetData[i].DistractorThree))
                {
                    _wordAudios.Add(_data.TargetData[i].DistractorThree, InitializeAudio(_data.TargetData[i].DistractorThree, AudioType.Instruction, AudioRequirement.Mandatory, true));
                }
            }
        }

        /// <summary>
        /// On true, this tints both slingshot materials and the three distractor crates gray to
        /// mark third-miss mode. On false, it restores the slingshot to RGB (0.71, 0.65, 0.42) and
        /// the distractors to white. The correct crate is never touched, so _correctIndex must not
        /// change between the on and off calls.
        /// </summary>
        private void GrayOutSlingshot(bool active)
        {
            Renderer slingshotRend = _myCenterGameObject.GetComponent<Renderer>();

            if (active == true)
            {
                slingshotRend.materials[0].SetColor("_Color", Color.gray);
                slingshotRend.materials[1].SetColor("_Color", Color.gray);

                for (int i = 0; i < 4; i++)
                {
                    if (i != _correctIndex)
                    {
                        GameObject _tempCrate = GameObject.Find("Crate_" + (i + 1));
                        _tempCrate.GetComponent<Renderer>().materials[0].SetColor("_Color", Color.gray);
                        _tempCrate.GetComponent<Renderer>().materials[1].SetColor("_Color", Color.gray);
                    }
                }
            }

            else
            {
                slingshotRend.materials[0].SetColor("_Color", new Color(0.71f, 0.65f, 0.42f));
                slingshotRend.materials[1].SetColor("_Color", new Color(0.71f, 0.65f, 0.42f));

                for (int i = 0; i < 4; i++)
                {
                    if (i != _correctIndex)
                    {
                        GameObject _tempCrate = GameObject.Find("Crate_" + (i + 1));
                        _tempCrate.GetComponent<Renderer>().materials[0].SetColor("_Color", Color.white);
                        _tempCrate.GetComponent<Renderer>().materials[1].SetColor("_Color", Color.white);
                    }
                }
            }
        }

        /// <summary>
        /// This keeps _slingshotIsHighlighted in step with the blink; going through here rather
        /// than calling center.Blink directly keeps the two in step.
        /// </summary>
        private void HighlightSlingshot(bool active)
        {
            _slingshotIsHighlighted = active;

            center.Blink(active);
        }

        /// <summary>
        /// This starts or stops the blink on the crate at _correctIndex, so it must be stopped
        /// before Correct interaction 8 moves _correctIndex to the next round.
        /// </summary>
        private void FlashCorrectOne(bool active)
        {
            GameObject _tempCrate = GameObject.Find("Crate_" + (_correctIndex + 1));
            HighlightIconBox box = (HighlightIconBox)_tempCrate.GetComponent(typeof(HighlightIconBox));

            box.Blink(active);
        }

        /// <summary>
        /// This sets isKinematic on the correct big crate and its two small crates; true takes them
        /// out of physics-driven movement.
        /// </summary>
        private void ToggleCorrectMovable(bool active)
        {
            GameObject _tempSmallCrate = GameObject.Find("CrateSmall1_" + (_correctIndex + 1));
            GameObject _tempSmallCrate2 = GameObject.Find("CrateSmall2_" + (_correctIndex + 1));
            GameObject _tempBigCrate = GameObject.Find("Crate_" + (_correctIndex + 1));

            _tempSmallCrate.GetComponent<Rigidbody>().isKinematic = active;
            _tempSmallCrate2.GetComponent<Rigidbody>().isKinematic = active;
            _tempBigCrate.GetComponent<Rigidbody>().isKinematic = active;
        }

        /// <summary>
        /// This does the same for the three distractor crates and their small crates, skipping
        /// _correctIndex.
        /// </summary>
        private void ToggleDistractorsMovable(bool active)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i != _correctIndex)
                {
                    GameObject _tempSmallCrate = GameObject.Find("CrateSmall1_" + (i + 1));
                    GameObject _tempSmallCrate2 = GameObject.Find("CrateSmall2_" + (i + 1));
                    GameObject _tempBigCrate = GameObject.Find("Crate_" + (i + 1));

                    _tempSmallCrate.GetComponent<Rigidbody>().isKinematic = active;
                    _tempSmallCrate2.GetComponent<Rigidbody>().isKinematic = active;
                    _tempBigCrate.GetComponent<Rigidbody>().isKinematic = active;
                }
            }
        }

        /// <summary>
        /// Loads the four icons for the current target, shuffles them, and records where the target
        /// word landed in _correctIndex. Crate N (one-based) shows _icons[N-1] through
        /// AdjustTextures, so this must run before AdjustTextures.
        /// </summary>
        private void InitializeIcons()
        {
            _icons.Add(InitializeGraphic("icon_" + _data.TargetData[_timesThruIndex].TargetWord, null, false, true));
            _icons.Add(InitializeGraphic("icon_" + _data.TargetData[_timesThruIndex].DistractorOne, null, false, true));
            _icons.Add(InitializeGraphic("icon_" + _data.TargetData[_timesThruIndex].DistractorTwo, null, false, true));
            _icons.Add(InitializeGraphic("icon_" + _data.TargetData[_timesThruIndex].DistractorThree, null, false, true));

            // The shuffle uses the framework's RandomFactory, and the loop then finds the target's
            // new position. For example, if the target icon lands at position 2, _correctIndex is
            // 2 and the answer is Crate_3; if a distractor has the same name as the target, the
            // last match wins.
            _icons.Shuffle(RandomFactory);

            for (int i = 0; i < _icons.Count; i++)
            {
                if (_icons[i].MediaName == "icon_" + _data.TargetData[_timesThruIndex].TargetWord)
                {
                    _correctIndex = i;
                }
            }
        }

        /// <summary>
        /// Copies each icon's texture onto material slot 1 of its crate and tags the crate with the
        /// icon's media name, which the press handlers rely on.
        /// </summary>
        private void AdjustTextures()
        {
            GameObject _crateOne;
            GameObject _tempObject;

            // j runs from 1 to 4 for the crate names while _icons is indexed j-1, so j=3 pairs
            // Crate_3 with _icons[2].
            for (int j = 1; j < 5; j++)
            {
                _crateOne = GameObject.Find("Crate_" + j);
                // The source texture comes from the scene sprite named "Sprite_" plus the icon's
                // media name.
                _tempObject = GameObject.Find("Sprite_" + _icons[j - 1].MediaName);
                _crateOne.GetComponent<Renderer>().materials[1].mainTexture = _tempObject.GetComponent<Renderer>().material.mainTexture;

                HighlightIconBox box = (HighlightIconBox)_crateOne.GetComponent(typeof(HighlightIconBox));
                box.IconName = _icons[j - 1].MediaName;
            }
        }

        /// <summary>
        /// Words containing any of these letters get a lower text offset, 30 instead of 25.
        /// </summary>
        private Point SetLocationOfText(IText text)
        {
            // IndexOfAny returns -1 when none of these characters appear, so a text without any of
            // them is placed at (100, 25) and any match moves it to (100, 30).
            char[] delimiters = { 'l', 'b', 'í', 't', 'd', 'ñ' };

            bool _hasDescenders = text.GetText().IndexOfAny(delimiters) == -1 ? false : true;

            if (_hasDescenders)
            {
                return new Point(100, 30);
            }

            else
            {
                return new Point(100, 25);
            }
        }
    }
}
