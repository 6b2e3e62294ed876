/*
 * Runs a timed letter-recognition round: aliens carrying letters pop out of twelve doors on a
 * layered planet, and the player presses those that show the target letter. Init picks the target
 * and two distractor letters from DataSet. StateManager then drives the three state methods by
 * their Interaction number: state 1 builds and places the media and starts two timers, state 2
 * polls for the end of the round, and state 3 shows rewards for freed aliens and offers a replay.
 * During play, _activityTimer drives GameTick and _openDoorTimer drives OpenDoorAndShowAlien,
 * while AlienPressed moves _tally and _speed, and the door interval follows _speed.
 * OnPlayAgainButton resets the counters and re-enters state 1 at interaction 1, reusing the media
 * built the first time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Framework;

namespace SelvoVel.FreeTheAliens
{
	[ProductFeature(Product.Word)]
    [ActivityVisibility(ReleaseLevel.Released)]
	public class FreeTheAliens : Activity
	{
        /// <summary>
        /// A round lasts this many GameTick calls: 24 ticks at 2500 ms each is 60 seconds. The
        /// timer animation is seeked to _ticks * 25, so the last tick lands on 600.
        /// </summary>
        protected const int NUMBER_OF_TICKS = 24;
        /// <summary>
        /// Reaching this many correct presses ends the round early in State2_GameLoop and hides the
        /// tally display in State3_End.
        /// </summary>
        protected const int NUMBER_OF_TALLIES = 33;
        private const int TICK_TIME_IN_MS = 2500;

        /// <summary>
        /// The state ids: the introduction, the game's rounds and the end.
        /// </summary>
        protected enum States
        {
            /// <summary>
            /// Starts at 1 so that the Introduction value matches the [StateAttribute(1)] on
            /// State1_Introduction.
            /// </summary>
            Introduction = 1,
            GameLoop,
            End
        }

		#region Media Names

        /// <summary>
        /// Holds twelve names, one per door. _rewardAnims is filled from this array in order, and
        /// State3_End picks an entry by the freed door's DoorData.Number minus 1.
        /// </summary>
        private static readonly string[] REWARD_MEDIA_NAMES = new string[] {"baubletoes_reward_anim", "littlegreen_reward_anim", "crab_reward_anim", "tentacles_reward_anim", "springy_reward_anim",
                "cousinIT_reward_anim", "mouth_reward_anim", "bubbles_reward_anim", "autumnleaves_reward_anim", "robot_reward_anim", "tongue_reward_anim",
                "eye_reward_anim"};

        #endregion
        #region Locations

        /// <summary>
        /// Fixed corners for the four light animations. The right-hand ones reuse the left-side
        /// media and are mirrored in PlaceLights.
        /// </summary>
        private static readonly Point LIGHTS_UL_LOC = new Point(0, 0);
        private static readonly Point LIGHTS_LL_LOC = new Point(0, 507);
        private static readonly Point LIGHTS_UR_LOC = new Point(586, 0);
        private static readonly Point LIGHTS_LR_LOC = new Point(724, 507);

        #endregion
        #region Graphics and Animations

        private IGraphic _planet;
        private IGraphic _planetLayer2;
        private IGraphic _planetLayer3;
        private IGraphic _planetLayer4;
        private IGraphic _planetLayer5;
        private IGraphic _console;
        private IGraphic _dim;
        private IGraphic _stars;
        /// <summary>
        /// Each of these four lists holds twelve entries. Index i of every list belongs to the same
        /// door, and SetUpAndPlaceDoorsAndAliens pairs them by that index.
        /// </summary>
        private List<IAnimation> _alienAnims;
        private List<IAnimation> _doorAnims;
        private List<IParticleSystem> _poofAnims;
        private List<IAnimation> _rewardAnims;

        /// <summary>
        /// Built only once, on the first pass through State1 interaction 5, and reused on every
        /// replay; OnPlayAgainButton resets each entry instead of rebuilding it.
        /// </summary>
        protected List<DoorWithAlien> _doors;
        private IGraphic _planetZoom;

        private IAnimation _lightsULAnim;
        private IAnimation _lightsLLAnim;
        private IAnimation _lightsURAnim;
        private IAnimation _lightsLRAnim;
        private IAnimation _speedAnim;
        private IAnimation _tallyAnim;
        private IAnimation _timerAnim;

        #endregion
        #region Audio

        private IAudio _freeTheAliens;
        private IAudio _correctLetterAudio;
        protected IAudio _correct;
        protected IAudio _letsGo;
        private IAudio _fall;
        private IAudio _redAlert;
        private IAudio _speedDecrease;
        private IAudio _speedIncrease;
        private IAudio _timerClick;
        private IAudio _whoosh;
        private IAudio _whooshOut;
        private IAudio _wrongLetter;
        protected IAudio _endTimer;

        protected AudioSequence _intro;
        protected AudioSequence _justClick;
        protected AudioSequence _outro;
        protected AudioSequence _playAgain;

        #endregion
        #region Attributes
        protected int Tally { get { return _tally; } }
        protected string CorrectLetter { get { return _correctLetter; } }
        protected List<DoorWithAlien> Doors { get { return _doors; } }
        /// <summary>
        /// Counts correct presses in the current round, is shown by _tallyAnim, and is reset to 0
        /// by OnPlayAgainButton.
        /// </summary>
        protected int _tally = 0;
        /// <summary>
        /// Stays between 0 and 12. A correct press raises it by 1 up to 12 and a wrong press lowers
        /// it through DecrementSpeed. It sets the speed gauge frame and the open-door interval.
        /// </summary>
        private int _speed = 0;
        /// <summary>
        /// Counts GameTick calls in the current round; the round ends in State2_GameLoop once it
        /// reaches NUMBER_OF_TICKS.
        /// </summary>
        protected int _ticks;
        /// <summary>
        /// Counts finished rounds and is never reset by OnPlayAgainButton. From 3 on, Play Again is
        /// disabled and the lets-go prompt plays instead.
        /// </summary>
        private int _timesThrough = 0;
        #endregion
        #region Data Attributes
        private List<string> _letterOrder;
        protected List<string> _letters;
        protected string _correctLetter;
        protected string _distractorLetter1;
        protected string _distractorLetter2;
        /// <summary>
        /// DataSet folded into the range 1 to 26. Values above 26 select the same letter, in lower
        /// case.
        /// </summary>
        private int _fakeDataSet;
        #endregion
        #region Timers

        private IActivityTimer _activityTimer;
        private IActivityTimer _openDoorTimer;

        #endregion

        public FreeTheAliens(ActivityDependencies dependencies) : base(dependencies) { }

        public FreeTheAliensData FreeTheAliensData { get; set; }

        /// <summary>
        /// The data set must be picked before FreeTheAliensData exists; SetUpAndPlaceDoorsAndAliens
        /// later reads FreeTheAliensData.Doors[i] for each of the twelve doors.
        /// </summary>
        protected override void Init()
        {
            InitializeDataSet();
            FreeTheAliensData = new FreeTheAliensData();
        }

        protected virtual void InitializeDataSet()
        {
            // Indexing _letterOrder below needs _fakeDataSet to be 1 to 26, so DataSet must be 1
            // to 52.
            _fakeDataSet = DataSet;
            if (DataSet > 26) _fakeDataSet = DataSet - 26;
            // Letters appear in this teaching order, not alphabetically. Data set n targets the
            // nth letter here, and distractors come from letters before or after it.
            _letterOrder = new List<string>() { "A", "M", "D", "S", "T", "P", "B", "O", "N", "H", "C", "F", "V", "I", "U", "R", "G", "K", "E", "L", "J", "Y", "W", "Z", "Q", "X" };
            // Example: DataSet 5 gives index 4, so the target is "T". DataSet 31 folds to 5 and
            // also gives "T", lowered to "t" below.
            _correctLetter = _letterOrder[_fakeDataSet - 1];

            // The first and last letters have no neighbours on one side, so both distractors are
            // drawn from the other 25. The loop redraws the second until the two differ.
            if (_fakeDataSet == 1)
            {
                // If Next(n) returns 0 to n-1, as its other uses here rely on, indexes run 1 to
                // 25, which skips the target "A" at index 0.
                _distractorLetter1 = _letterOrder[RandomFactory.Next(25) + 1];
                _distractorLetter2 = _letterOrder[RandomFactory.Next(25) + 1];

                while (_distractorLetter1 == _distractorLetter2)
                    _distractorLetter2 = _letterOrder[RandomFactory.Next(25) + 1];
            }
            else if (_fakeDataSet == 26)
            {
                // The indexes run 0 to 24, which skips the target at index 25.
                _distractorLetter1 = _letterOrder[RandomFactory.Next(25)];
                _distractorLetter2 = _letterOrder[RandomFactory.Next(25)];

                while (_distractorLetter1 == _distractorLetter2)
                    _distractorLetter2 = _letterOrder[RandomFactory.Next(25)];
            }
            else
            {
                // For a middle data set, one distractor comes from an earlier letter (index 0 to
                // n-2) and one from a later letter (index n to 25). The ranges do not overlap, so
                // the two never match each other or the target. Example: n=5 picks from A, M, D, S
                // and from index 5 to 25.
                _distractorLetter1 = _letterOrder[RandomFactory.Next(_fakeDataSet - 1)];
                _distractorLetter2 = _letterOrder[RandomFactory.Next(26 - _fakeDataSet) + _fakeDataSet];
            }

            if(DataSet > 26){
                _correctLetter = _correctLetter.ToLowerInvariant();
                _distractorLetter1 = _distractorLetter1.ToLowerInvariant();
                _distractorLetter2 = _distractorLetter2.ToLowerInvariant();
            }

            // The target appears twice, so each door opening shows the target letter with a 2 in 4
            // chance and each distractor with a 1 in 4 chance.
            _letters = new List<string>() { _correctLetter, _correctLetter, _distractorLetter1, _distractorLetter2 };
        }

        [StateAttribute(1)]
        public void State1_Introduction()
        {
            switch (StateManager.Interaction)
            {
                // Runs only on the first entry. Replays enter at interaction 1, so everything
                // created here is kept across rounds.
                case 0:
                    _stars = InitializeGraphic("sky");
                    _planetZoom = InitializeGraphic("planetzoomstill");
                    _console = InitializeGraphic("console");
                    _lightsULAnim = InitializeAnimation("lights_up_left");
                    _lightsLLAnim = InitializeAnimation("lights_low_left");
                    _lightsURAnim = InitializeAnimation("lights_up_left");
                    _lightsLRAnim = InitializeAnimation("lights_low_left");
                    _speedAnim = InitializeAnimation("speed");
                    _tallyAnim = InitializeAnimation("tally");
                    _timerAnim = InitializeAnimation("timer");
                    _correctLetterAudio = InitializeAudio("correct_letter", Interface.Enum.AudioType.Sfx);
                    _redAlert = InitializeAudio("red_alert", Interface.Enum.AudioType.Sfx);
                    _whooshOut = InitializeAudio("whoosh_out", Interface.Enum.AudioType.Sfx);
                    _wrongLetter = InitializeAudio("wrong_letter1", Interface.Enum.AudioType.Sfx);
                    _endTimer = InitializeAudio("end_timer", Interface.Enum.AudioType.Sfx);

                    // The state-1 audio must exist before interaction 3 plays _intro. Subclasses
                    // can override it to swap the voice lines.
                    InitializeState1Audios();

                    _freeTheAliens = InitializeAudio("Free_the_Aliens", Interface.Enum.AudioType.Sfx);
                    // _openDoorTimer must exist before SetUpAndPlaceDoorsAndAliens, because each
                    // DoorWithAlien is handed this timer.
                    _activityTimer = InitializeActivityTimer(TICK_TIME_IN_MS, (s, e) => GameTick(), true);
                    _openDoorTimer = InitializeActivityTimer(1000, (s, e) => OpenDoorAndShowAlien(), true);

                    InitGameAudio();
                    // The planet layers must be created before InitAliensPoofsAndDoors, which
                    // attaches aliens, doors and poofs to them as parents.
                    InitPlanetGraphics();

                    InitAliensPoofsAndDoors();

                    NavBar.LegacyShow(false, false);
                    break;
                // OnPlayAgainButton re-enters here, so this and the later cases run on every
                // round.
                case 1:
                    TimeOutManager.Stop();

                    _stars.Location = new Point(0, 0);
                    _stars.ZIndex = -1;
                    _stars.Visible = true;

                    // Parks the zoomed planet still above the screen. Interaction 2 slides it down
                    // to (0, 0) over one tick length, and State3 interaction 6 slides it back.
                    _planetZoom.Location = new Point(200, -600);

                    // The console and looping lights are placed only in the first round and stay
                    // on screen afterwards.
                    if (_timesThrough == 0)
                    {
                        _console.Location = new Point(400, 300);
                        _console.RegPoint = new Point(400, 300);
                        _console.ZIndex = 102;

                        PlaceLights();
                    }

                    _speedAnim.Location = new Point(579, 516);
                    _speedAnim.ZIndex = 999;
                    _tallyAnim.Location = new Point(246, 506);
                    _tallyAnim.ZIndex = 999;
                    _timerAnim.Location = new Point(149, 549);
                    _timerAnim.RegPoint = new Point(59, 36);
                    _timerAnim.ZIndex = 999;
                    _timerAnim.HighlightEffect = new TintEffect() { TintColor = new Color(0, 255, 0) };

                    AudioManager.PlaySfx(_redAlert, 0.35f);
                    // _whoosh comes from InitGameAudio, which ran in interaction 0.
                    AudioManager.PlaySfx(_whoosh, 0.75f);
                    break;
                case 2:
                    StateManager.WaitFor(new WaitEvent[] {
                        _planetZoom.SlideTo(new Point(0, 0), TICK_TIME_IN_MS)
                    });
                    break;
                case 3:
                    StateManager.WaitFor(new WaitEvent[] {
                         AudioManager.PlayInstruction(_intro)
                     });
                    break;
                case 4:
                    // A virtual hook. The base version plays the short click prompt without
                    // waiting for it to finish.
                    State1Case4();
                    break;
                case 5:
                    // Doors are built only if none exist yet. Placing the planet layers then makes
                    // them hidden again, and ShowPlanetAnimation(false) swaps the zoom still for
                    // the visible layered planet.
                    SetUpAndPlaceDoorsAndAliens();
                    PlacePlanetGraphics();

                    ShowPlanetAnimation(false);

                    _activityTimer.Start();
                    _openDoorTimer.Start();

                    // Starting and then pausing the timer animation holds it at its first frame;
                    // GameTick then moves it by seeking.
                    _timerAnim.Play(true);
                    _timerAnim.Pause();

                    // The trailing true is passed here and not in the other PlaySfx calls in this
                    // state.
                    AudioManager.PlaySfx(_freeTheAliens, 0.25f, true);

                    UserInput.Enable();

                    break;
                case 6:
                    StateManager.GoToState((int)States.GameLoop);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Each light loops at a slow 0.1 speed ratio, and GameTick raises that by 0.03 per tick,
        /// so after 24 ticks it reaches 0.82. The right-side pair uses left-side media flipped
        /// horizontally.
        /// </summary>
        private void PlaceLights()
        {
            _lightsULAnim.Location = LIGHTS_UL_LOC;
            _lightsULAnim.ZIndex = 104;
            _lightsULAnim.SpeedRatio = 0.1;
            _lightsULAnim.Loop = true;
            _lightsULAnim.Play();
            _lightsULAnim.Disable();

            _lightsLLAnim.Location = LIGHTS_LL_LOC;
            _lightsLLAnim.ZIndex = 104;
            _lightsLLAnim.SpeedRatio = 0.1;
            _lightsLLAnim.Loop = true;
            _lightsLLAnim.Play();
            _lightsLLAnim.Disable();

            _lightsURAnim.Location = LIGHTS_UR_LOC;
            _lightsURAnim.FlipHorizontally();
            _lightsURAnim.ZIndex = 104;
            _lightsURAnim.SpeedRatio = 0.1;
            _lightsURAnim.Loop = true;
            _lightsURAnim.Play();
            _lightsURAnim.Disable();

            _lightsLRAnim.Location = LIGHTS_LR_LOC;
            _lightsLRAnim.FlipHorizontally();
            _lightsLRAnim.ZIndex = 104;
            _lightsLRAnim.SpeedRatio = 0.1;
            _lightsLRAnim.Loop = true;
            _lightsLRAnim.Play();
            _lightsLRAnim.Disable();
        }

        private void InitGameAudio()
        {
            _speedDecrease = InitializeAudio("speed_decrease", Interface.Enum.AudioType.Sfx);
            _speedIncrease = InitializeAudio("speed_increase", Interface.Enum.AudioType.Sfx);
            _timerClick = InitializeAudio("timer_click", Interface.Enum.AudioType.Sfx);
            _whoosh = InitializeAudio("whoosh", Interface.Enum.AudioType.Sfx);
            _fall = InitializeAudio("fall", Interface.Enum.AudioType.Sfx);
        }

        private void InitPlanetGraphics()
        {
            _planet = InitializeGraphic("planet");
            _planetLayer2 = InitializeGraphic("planet_layer2");
            _planetLayer3 = InitializeGraphic("planet_layer3");
            _planetLayer4 = InitializeGraphic("planet_layer4");
            _planetLayer5 = InitializeGraphic("planet_layer5");
        }

        /// <summary>
        /// The list positions tie each alien, door and poof to a parent layer: 0-3 on layer 5, 4-6
        /// on layer 4, 7-9 on layer 3, and 10-11 on layer 2. The one exception is poof 11, which
        /// sits on the base planet graphic.
        /// </summary>
        private void InitAliensPoofsAndDoors()
        {
            _alienAnims = new List<IAnimation>(new IAnimation[] { null, null, null, null, null, null, null, null, null, null, null, null });
            _alienAnims[0] = InitializeAnimation("baubletoes", _planetLayer5);
            _alienAnims[1] = InitializeAnimation("littlegreen", _planetLayer5);
            _alienAnims[2] = InitializeAnimation("crab", _planetLayer5);
            _alienAnims[3] = InitializeAnimation("tentacles", _planetLayer5);
            _alienAnims[4] = InitializeAnimation("springy", _planetLayer4);
            _alienAnims[5] = InitializeAnimation("cousinIT", _planetLayer4);
            _alienAnims[6] = InitializeAnimation("mouth", _planetLayer4);
            _alienAnims[7] = InitializeAnimation("bubblestuff", _planetLayer3);
            _alienAnims[8] = InitializeAnimation("autumnleaves", _planetLayer3);
            _alienAnims[9] = InitializeAnimation("robot", _planetLayer3);
            _alienAnims[10] = InitializeAnimation("tongue", _planetLayer2);
            _alienAnims[11] = InitializeAnimation("theeye", _planetLayer2);

            _doorAnims = new List<IAnimation>(new IAnimation[] { null, null, null, null, null, null, null, null, null, null, null, null });
            _doorAnims[0] = InitializeAnimation("door1", _planetLayer5);
            _doorAnims[1] = InitializeAnimation("door2", _planetLayer5);
            _doorAnims[2] = InitializeAnimation("door3", _planetLayer5);
            _doorAnims[3] = InitializeAnimation("door4", _planetLayer5);
            _doorAnims[4] = InitializeAnimation("door5", _planetLayer4);
            _doorAnims[5] = InitializeAnimation("door6", _planetLayer4);
            _doorAnims[6] = InitializeAnimation("door7", _planetLayer4);
            _doorAnims[7] = InitializeAnimation("door8", _planetLayer3);
            _doorAnims[8] = InitializeAnimation("door9", _planetLayer3);
            _doorAnims[9] = InitializeAnimation("door10", _planetLayer3);
            _doorAnims[10] = InitializeAnimation("door11", _planetLayer2);
            _doorAnims[11] = InitializeAnimation("door12", _planetLayer2);

            _poofAnims = new List<IParticleSystem>(new IParticleSystem[] { null, null, null, null, null, null, null, null, null, null, null, null });
            _poofAnims[0] = InitializeParticleSystem("poof", _planetLayer5);
            _poofAnims[1] = InitializeParticleSystem("poof", _planetLayer5);
            _poofAnims[2] = InitializeParticleSystem("poof", _planetLayer5);
            _poofAnims[3] = InitializeParticleSystem("poof", _planetLayer5);
            _poofAnims[4] = InitializeParticleSystem("poof", _planetLayer4);
            _poofAnims[5] = InitializeParticleSystem("poof", _planetLayer4);
            _poofAnims[6] = InitializeParticleSystem("poof", _planetLayer4);
            _poofAnims[7] = InitializeParticleSystem("poof", _planetLayer3);
            _poofAnims[8] = InitializeParticleSystem("poof", _planetLayer3);
            _poofAnims[9] = InitializeParticleSystem("poof", _planetLayer3);
            _poofAnims[10] = InitializeParticleSystem("poof", _planetLayer2);
            _poofAnims[11] = InitializeParticleSystem("poof", _planet);

            _rewardAnims = new List<IAnimation>(new IAnimation[] { null, null, null, null, null, null, null, null, null, null, null, null });
            // Reward animations have no layer parent. State3_End places them and sets their Z
            // order itself.
            for (int i = 0; i < _rewardAnims.Count; i++)
            {
                _rewardAnims[i] = InitializeAnimation(REWARD_MEDIA_NAMES[i]);
            }
        }

        /// <summary>
        /// Every layer is left hidden here. ShowPlanetAnimation decides when they appear, as the
        /// opposite of the zoom still.
        /// </summary>
        private void PlacePlanetGraphics()
        {
            _planet.Location = new Point(0, 0);
            _planet.Visible = false;
            _planet.ForcePixelPerfect = true;

            _planetLayer2.Location = new Point(0, 0);
            _planetLayer2.Visible = false;
            _planetLayer2.ZIndex = 2;
            _planetLayer2.ForcePixelPerfect = true;

            _planetLayer3.Location = new Point(0, 0);
            _planetLayer3.Visible = false;
            _planetLayer3.ZIndex = 3;
            _planetLayer3.ForcePixelPerfect = true;

            _planetLayer4.Location = new Point(0, 0);
            _planetLayer4.Visible = false;
            _planetLayer4.ZIndex = 4;
            _planetLayer4.ForcePixelPerfect = true;

            _planetLayer5.Location = new Point(0, 0);
            _planetLayer5.Visible = false;
            _planetLayer5.ZIndex = 5;
            _planetLayer5.ForcePixelPerfect = true;
        }

        private void SetUpAndPlaceDoorsAndAliens()
        {
            if (_doors == null)
            {
                _doors = new List<DoorWithAlien>(_doorAnims.Count);

                for (int i = 0; i < _doorAnims.Count; i++)
                {
                    IParticleSystem poof = _poofAnims[i];
                    IAnimation alien = _alienAnims[i];
                    IAnimation door = _doorAnims[i];

                    // The letter text is a child of the alien, so it moves with it. It is a 75 by
                    // 75 box with the letter centred both ways.
                    IText doorText = InitializeText(string.Empty, alien);
                    doorText.Location = new Point(0, 0);
                    doorText.Width = 75;
                    doorText.Height = 75;
                    doorText.ZIndex = 100;
                    doorText.FontSize = 45;
                    doorText.TextAlignment = QuaviTix.TextAlignment.Center;
                    doorText.VerticalContentAlignment = QuaviTix.VerticalContentAlignment.Center;

                    alien.Pressed += AlienPressed;
                    // Stores the door index on the alien. Both AlienPressed and the close timer
                    // below read it back to find the door.
                    alien.Vars["Index"] = i;

                    // The interval is worked out once, when the doors are built. On the first
                    // round _speed is 0, so the call is Next(1), which returns 0, and the interval
                    // is 4000 ms.
                    IActivityTimer timer = InitializeActivityTimer(4000 - RandomFactory.Next(_speed * 2000 / 12 + 1), (s, e) => CloseDoorAndHideAlien((int)alien.Vars["Index"]), false);

                    // FreeTheAliensData.Doors must hold at least twelve entries, one per index.
                    SelvoVel.FreeTheAliens.DoorWithAlien doorWithAlien = new DoorWithAlien(i, door, poof, alien, timer, _openDoorTimer, doorText, FreeTheAliensData.Doors[i], FreeTheAliensData);
                    _doors.Add(doorWithAlien);
                }
            }
        }

        /// <summary>
        /// Runs every TICK_TIME_IN_MS (2500 ms) while _activityTimer is going. It counts toward
        /// NUMBER_OF_TICKS and speeds up the lights.
        /// </summary>
        private void GameTick()
        {
            _ticks++;

            _lightsULAnim.SpeedRatio += 0.03;
            _lightsLLAnim.SpeedRatio += 0.03;
            _lightsURAnim.SpeedRatio += 0.03;
            _lightsLRAnim.SpeedRatio += 0.03;

            AudioManager.PlaySfx(_timerClick);

            // Tick n seeks to 25 * n, so tick 24 reaches 600, the point State3_End plays the timer
            // animation from.
            _timerAnim.Seek(_ticks * 25);

            AddSpanishAudio();
        }

        /// <summary>
        /// Called on every tick. Localized subclasses override it to add voice audio.
        /// </summary>
        protected virtual void AddSpanishAudio()
        {
            //do nothing here (override in localized activities)
        }

        [StateAttribute((int)States.GameLoop)]
        public void State2_GameLoop()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Polled on every pass through the state manager through RepeatInteraction.
                    // Timer and press callbacks change _tally and _ticks in the meantime.
                    if (_tally == NUMBER_OF_TALLIES || _ticks >= NUMBER_OF_TICKS )
                    {
                        // Both timers and input stop before the doors close, so no new alien can
                        // appear and no press can land during the end sequence.
                        _activityTimer.Stop();
                        _openDoorTimer.Stop();

                        UserInput.Disable();

                        foreach (DoorWithAlien door in _doors) door.CloseDoorAndHideAlien(true);

                        StateManager.GoToState((int)States.End);
                    }
                    else
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [StateAttribute((int)States.End)]
        public void State3_End()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Counted here, at the end of each round, so the replay checks in interactions
                    // 7 and 8 see the finished round.
                    _timesThrough++;
                    _timerAnim.Play(true, 600, -1);

                    if (_tally == NUMBER_OF_TALLIES)
                        _tallyAnim.Visible = false;

                    break;
                case 1:
                    // Also plays the end-timer sound, so that sound starts in this interaction.
                    InitializeState3Audios();

                    _dim = InitializeGraphic("dim");
                    break;
                case 2:
                    StateManager.WaitFor(new WaitEvent[]{
                        AudioManager.PlayInstruction(_outro)
                    });
                    break;
                case 3:
                    _dim.Opacity = 0;
                    // Set just below the reward animations, which use Z order 90 plus their layer,
                    // so the dim covers the planet but not the rewards.
                    _dim.ZIndex = 89;
                    _dim.Location = new Point(0, 0);
                    _dim.FadeIn(1000);
                    break;
                case 4:
                    // Only doors whose Freed flag is set show a reward. DoorData.Number counts
                    // from 1, which is why 1 is subtracted to index _rewardAnims.
                    foreach(DoorWithAlien door in _doors){
                        if(door.Freed){
                            DoorData data = door.PositionData;
                            IAnimation rewardAnim = _rewardAnims[data.Number - 1];
                            rewardAnim.Visible = true;
                            rewardAnim.Location = data.RewardLocation;
                            rewardAnim.ZIndex = 90 + data.RewardLayer;
                            rewardAnim.Loop = false;
                            rewardAnim.Play();
                        }
                    }
                    break;
                case 5:
                    // Gives the reward animations three seconds before the next interaction hides
                    // them.
                    StateManager.WaitFor(new WaitEvent[]{
                        Delay(3000, true)
                    });
                    break;
                case 6: //hide reward and alien animations
                    foreach (IAnimation animation in _rewardAnims)
                    {
                        if (animation != null)
                        {
                            // Each reward is stopped, rewound and hidden so it can play from the
                            // start in a later round.
                            animation.Stop();
                            animation.Seek(0);
                            animation.Visible = false;
                        }
                    }

                    AudioManager.PlaySfx(_whooshOut, 0.75f, false, true);

                    // Shows the zoom still again and hides the layers, then slides the still back
                    // to the parked spot used at the start of state 1.
                    ShowPlanetAnimation(true);
                    _planetZoom.SlideTo(new Point(200, -600), TICK_TIME_IN_MS);

                    break;
                case 7:
                    UserInput.Enable();
                    
                    // After the third round, Play Again is disabled and the "letsgo" prompt points
                    // to Let's Go instead.
                    if (_timesThrough < 3)
                        NavBar.EnableButton(NavBarButton.PlayAgain, false);
                    else
                        NavBar.DisableButton(NavBarButton.PlayAgain, true);

                    NavBar.EnableButton(NavBarButton.LetsGo, false);

                    NavBar.LegacyShow(false, false);

                    break;
                case 8:
                    // Starts the idle timeout that State1 interaction 1 stops when a new round
                    // begins.
                    TimeOutManager.Start(15000);

                    if (_timesThrough < 3)
                    {
                        StateManager.WaitFor(new WaitEvent[]{
                        AudioManager.PlayInstruction(_playAgain)
                    });

                    }
                    else
                    {
                       StateManager.WaitFor(new WaitEvent[]{
                        AudioManager.PlayInstruction(_letsGo)
                    });
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Virtual so subclasses can replace or extend the short prompt played in State1
        /// interaction 4.
        /// </summary>
        protected virtual void State1Case4()
        {
            AudioManager.PlayInstruction(_justClick);
        }

        protected virtual void InitializeState1Audios()
        {
            // _correct is the target-letter voice clip. It is set here and reused inside the
            // sequences built in InitializeState3Audios, so that method needs this one to have run
            // first.
            _correct = InitializeAudio("correct", Interface.Enum.AudioType.Voice);
            _intro = InitializeAudioSequence(InitializeAudio("Instruct1", Interface.Enum.AudioType.Instructions),
                                            InitializeAudio("Instruct2", Interface.Enum.AudioType.Instructions, Interface.Enum.AudioRequirement.Required),
                                            _correct,
                                            InitializeAudio("Instruct2b", Interface.Enum.AudioType.Instructions, Interface.Enum.AudioRequirement.Required),
                                            InitializeAudio("Instruct3", Interface.Enum.AudioType.Instructions),
                                            InitializeAudio("Instruct4", Interface.Enum.AudioType.Instructions));

            // A shorter version of _intro that keeps only the lines naming the target letter.
            _justClick = InitializeAudioSequence(InitializeAudio("Instruct2", Interface.Enum.AudioType.Instructions, Interface.Enum.AudioRequirement.Required),
                                            _correct,
                                            InitializeAudio("Instruct2b", Interface.Enum.AudioType.Instructions, Interface.Enum.AudioRequirement.Required));
        }

        protected virtual void InitializeState3Audios()
        {
            _outro = InitializeAudioSequence(InitializeAudio("Instruct5", Interface.Enum.AudioType.Instructions, Interface.Enum.AudioRequirement.Required),
                                            _correct,
                                            InitializeAudio("Instruct5b", Interface.Enum.AudioType.Instructions, Interface.Enum.AudioRequirement.Required));

            _letsGo = InitializeAudio("letsgo", Interface.Enum.AudioType.Voice);

            // _letsGo is played inside this sequence. Because AudioManager_AudioStarted matches on
            // the "letsgo" name, the Let's Go button is also highlighted during the Play Again
            // prompt.
            _playAgain = InitializeAudioSequence(InitializeAudio("Instruct6", Interface.Enum.AudioType.Instructions, Interface.Enum.AudioRequirement.Required),
                                            _letsGo,
                                            InitializeAudio("Instruct6b", Interface.Enum.AudioType.Instructions, Interface.Enum.AudioRequirement.Required));

             AudioManager.PlaySfx(_endTimer, 0.5f);
        }

        #region Portal Events

        /// <summary>
        /// Runs on each _openDoorTimer tick. It opens a random door out of twelve with a random
        /// entry from _letters, so the same door can be picked again.
        /// </summary>
        public virtual void OpenDoorAndShowAlien()
        {
            int door = RandomFactory.Next(12);
            string text = _letters[RandomFactory.Next(4)];

            _doors[door].OpenDoorAndShowAlien(text);
        }

        public void CloseDoorAndHideAlien(int doorNum, bool force = false)
        {
            _doors[doorNum].CloseDoorAndHideAlien(force);
        }

        /// <summary>
        /// Disabling the alien first keeps a second press on the same alien from counting before
        /// its door closes.
        /// </summary>
        private void AlienPressed(object sender, PressEventArgs e)
        {
            IAnimation alien = (IAnimation)sender;
            alien.Disable();
            int num = (int)alien.Vars["Index"];
            // The comparison is an exact string match, so the case of the shown letter must match
            // _correctLetter.
            if (_doors[num].GetText() == _correctLetter)
            {
                _doors[num].CorrectPress();

                _tally++;
                _tallyAnim.Seek(_tally);
                // The speed is capped at 12. The gauge is not adjusted at 12 itself, so it stays
                // on frame 5, which speed 11 already reached.
                if (_speed < 12)
                {
                    _speed++;

                    if (_speed < 12)
                    {
                        AdjustGameSpeedAnimation();
                    }

                    if (_speed % 2 == 0)
                    {
                        // Only even speeds change the door interval. Example: speed 2 gives 1000 -
                        // 1500/12 = 875 ms, speed 4 gives 750 ms, and speed 12 gives 250 ms.
                        _openDoorTimer.Interval = 1000 - _speed * 750 / 12;
                        AudioManager.PlaySfx(_speedIncrease, 0.5f);
                    }
                }
                
                _doors[num].DropAlien();

                AudioManager.PlaySfx(_correctLetterAudio, 0.85f);
                AudioManager.PlaySfx(_fall, 0.25f);
                AudioManager.Play(_correct);
            }
            else
            {
                // A wrong press always lowers the speed and resets the interval. Example: speed 9
                // drops to 6, giving 1000 - 4500/12 = 625 ms.
                DecrementSpeed();

                AdjustGameSpeedAnimation();

                _openDoorTimer.Interval = 1000 - _speed * 750 / 12;

                AudioManager.Play(_wrongLetter);

                _doors[num].CloseDoorAndHideAlien();
                
                // Both counters are empty hooks here; subclasses override them to record results.
                CountIncorrect();
            }

            CountClicks();
        }

        protected virtual void CountIncorrect()
        {
            //do nothing
        }

        protected virtual void CountClicks()
        {
            //do nothing
        }

        /// <summary>
        /// Larger speeds drop more per mistake, and the result never goes below 0. Examples: 12 to
        /// 9, 9 to 6, 5 to 3, and 2 to 0.
        /// </summary>
        private void DecrementSpeed()
        {
            if (_speed > 8) _speed -= 3;
            else if (_speed > 2) _speed -= 2;
            else _speed = 0;
        }

        private void AdjustGameSpeedAnimation()
        {
            //figure out what frame we should be on
            int frame;
            int origSpeed = _speed;
            // Maps 12 speeds onto six gauge frames: 0-1 to 0, 2-3 to 1, 4-5 to 2, 6-7 to 3, 8-10
            // to 4, and 11 or more to 5.
            switch (_speed)
            {
                case 0:
                case 1:
                    frame = 0;
                    break;
                case 2:
                case 3:
                    frame = 1;
                    break;
                case 4:
                case 5:
                    frame = 2;
                    break;
                case 6:
                case 7:
                    frame = 3;
                    break;
                case 8:
                case 9:
                case 10:
                    frame = 4;
                    break;
                default:
                    frame = 5;
                    break;
            }

            //if we're on that frame already, just return.
            if (_speedAnim.CurrentFrame == frame)
                return;

            //otherwise, seek
            _speedAnim.Seek(frame);
            AudioManager.PlaySfx(_speed > origSpeed ? _speedIncrease : _speedDecrease, 0.5f);
        }

        #endregion

        /// <summary>
        /// The zoomed still and the five planet layers are always shown opposite to each other, so
        /// exactly one version of the planet is visible.
        /// </summary>
        private void ShowPlanetAnimation(bool visible)
        {
            _planetZoom.Visible = visible;
            _planet.Visible = !visible;
            _planetLayer2.Visible = !visible;
            _planetLayer3.Visible = !visible;
            _planetLayer4.Visible = !visible;
            _planetLayer5.Visible = !visible;
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // These handlers react by audio name. The flashing timer and the button highlights
            // last exactly as long as the matching clips play.
            switch (e.AudioRecord.Name)
            {
                case "Instruct3":
                    _timerAnim.StopFlashing();
                    _timerAnim.Unhighlight();
                    break;
                case "Instruct6":
                case "Instruct6b":
                    NavBar.Unhighlight(NavBarButton.PlayAgain);
                    break;
                case "letsgo":
                    NavBar.Unhighlight(NavBarButton.LetsGo);
                    break;
                default:
                    break;
            }
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct3":
                    _timerAnim.StartFlashing();
                    break;
                case "Instruct6":
                case "Instruct6b":
                    NavBar.Highlight(NavBarButton.PlayAgain);
                    break;
                case "letsgo":
                    NavBar.Highlight(NavBarButton.LetsGo);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns to interaction 1 of the introduction, so the media from interaction 0 and the
        /// doors are reused. _timesThrough keeps counting across rounds.
        /// </summary>
        public override void OnPlayAgainButton()
        {
            NavBar.LegacyHide(false);

            // Audio is stopped before the state change so the end prompts do not overlap the new
            // intro.
            AudioManager.InterruptAllAudio();

            _tally = 0;
            _ticks = 0;
            _speed = 0;
            // The dim graphic is moved off screen, not hidden; State3 sets its opacity and
            // position again next round.
            _dim.Location = SpriteConstants.OffscreenLocation;
            _tallyAnim.Visible = true;
            _tallyAnim.Seek(0);
            _timerAnim.Stop();
            _timerAnim.Seek(0);
            _speedAnim.Seek(0);

            foreach (DoorWithAlien door in _doors)
            {
                door.Reset();
            }

            StateManager.GoToState((int)States.Introduction, 1);
        }

        /// <summary>
        /// The timers are created only in State1 interaction 0, so they may still be null if the
        /// activity ends earlier.
        /// </summary>
        public override void Dispose()
        {
            if (_activityTimer != null)
            {
                _activityTimer.Dispose();
            }

            if (_openDoorTimer != null)
            {
                _openDoorTimer.Dispose();
            }

            base.Dispose();
        }
	}
}
