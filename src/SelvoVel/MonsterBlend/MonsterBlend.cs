/*
 * Runs a listen-and-blend word game as a state machine: each [State] method switches on
 * StateManager.Interaction as a step counter, and each step either does work, waits on events or
 * jumps to another state. After an optional first-run video, setup loads the current stage and,
 * when a later question exists, the next one. Each question then introduces three shuffled word
 * icons on a cloud, waits for a tap on the monster and lets the child drag an icon to the plate. A
 * correct drop lets the child hop the monster across rocks, showing one phoneme per rock, before
 * the letters merge and the monster eats and changes phase; a second miss makes the monster cross
 * by itself. The current/next stage pair, four reused phoneme texts, the miss counter and the
 * first-try count are shared across states, and the run ends with a score built from that count.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.MonsterBlend
{
    /// <summary>
    /// Each [State] method below switches on StateManager.Interaction, and its default branch calls
    /// RepeatInteraction; the methods share the fields declared here.
    /// </summary>
    [ProductFeature(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Final, ReleaseVisibility.Visible)]
    public class MonsterBlend : Activity
    {
        /// <summary>
        /// State ids used by the [State] attributes and by GoToState; MonsterPressed also compares
        /// StateManager.State with TAP_MONSTER_STATE to tell a starting tap from a later one.
        /// </summary>
        protected const int COMMERCIAL_STATE = 1;
        protected const int SETUP_STATE = 2;
        protected const int TAP_MONSTER_STATE = 3;
        protected const int DRAG_ITEM_STATE = 4;
        protected const int MOVE_MONSTER_STATE = 5;
        protected const int JUMP_STATE = 6;
        protected const int ROCK_STATE = 7;
        protected const int PLATE_STATE = 9;
        protected const int CORRECT_DRAG_STATE = 10;
        protected const int FIRST_INCORRECT_DRAG_STATE = 11;
        protected const int SECOND_INCORRECT_DRAG_STATE = 12;
        protected const int FORCE_MOVE_MONSTER_STATE = 13;
        protected const int MOVE_STAGE_STATE = 14;
        protected const int END_STATE = 15;
        protected const int INTRO_WORDS_STATE = 16;
        protected const int SETUP_INTRO_STATE = 17;
		
		/// <summary>
		/// Stage being played and the stage prepared for the following question; _nextStage stays
		/// null when no later question exists, which MoveOnToNextStage and InitializeNextBackgound
		/// test.
		/// </summary>
		private Stage _currentStage;
        private Stage _nextStage;
        private Monster _monster;
		/// <summary>
		/// Four texts created once in setup and reused on every stage; entry i shows the phoneme of
		/// rock i once the monster reaches jump point i + 1.
		/// </summary>
		private List<IText> _phonemeTexts;
        /// <summary>
        /// Shuffled copy of the three icon keys of _iconsOffScreen; its order is both the intro
        /// order and the cloud slot each icon takes in _iconPoints.
        /// </summary>
        private List<IGraphic> keyList;
        private List<Point> _iconPoints;
        /// <summary>
        /// Maps each icon of the current stage to its intro sequence (prefix plus word); rebuilt by
        /// RandomizeIcons for every stage.
        /// </summary>
        private Dictionary<IGraphic, AudioSequence> _iconsOffScreen;
        /// <summary>
        /// One-based question number; it picks the question data for the next stage and limits the
        /// cloud and plate highlights to the first question.
        /// </summary>
        private int _currentQuestionNumber;
        /// <summary>
        /// Misses on the current question, reset when a new stage is wired up; 0 or 1 picks the
        /// reward colour, 2 forces the crossing.
        /// </summary>
        private int _incorrectTries;
		private int _introIndex;
        /// <summary>
        /// Questions solved with no miss; kept as short because it goes straight into the score
        /// array.
        /// </summary>
        private short _numberCorrectOnFirstTry;
		
		private IVideo _commercialIntro;
		private IAudio _monsterIsHungry;
        private IAudio _clickMonster;
        private IAudio _helpMonsterCrossWaterToEatThe;
        private IAudio _moveMonsterHere;
        private IAudio _dragThe;
        private IAudio _toMonstersPlate;
        private IAudio _noThatsA;
        private IAudio _monsterWantsA;
        private IAudio _monsterWantedA;
        private IAudio _letsGo;
        private IAudio[] _rewardAudios;
        private IAudio _bgMusic;
        private IAudio _monsterEatSfx;
        private IAudio _monsterIncorrectSfx;
        private IAudio _transformationSfx;
        /// <summary>
        /// Jump sound per monster phase, indexed by CurrentPhaseNum.
        /// </summary>
        private IAudio[] _jumpAudios;
		
        /// <summary>
        /// Rebuilt per stage by SetUpIntroAudio: the first three pair each word with its intro
        /// prefix, the say sequences pair the stage's say clip with the same words.
        /// </summary>
        private AudioSequence _targetAudioSequence;
        private AudioSequence _distractor1AudioSequence;
        private AudioSequence _distractor2AudioSequence;
        private AudioSequence _sayTargetAudio;
        private AudioSequence _sayDistractor1Audio;
        private AudioSequence _sayDistractor2Audio;
		
        private IGraphic _lastChosenIcon;
        private IRectangleSprite _progressIndicatorParent;
        private IGraphic[] _progressIndicatorSprites;
        private IGraphic _iconHi;
        /// <summary>
        /// Drives the monster's blinking during the first-stage tap instruction; it is disposed
        /// when that instruction stops.
        /// </summary>
        private IActivityTimer _flashHighlightTimer;
        private readonly MonsterBlendDatasetData _data;
		
		private IProgressDots _progressDots;
		
		protected Monster test_Monster { get { return _monster; } }
		protected Stage test_CurrentStage { get { return _currentStage; } }
        /// <summary>
        /// Slide time for the intro icons; it starts at 1500 ms and drops by 500 per icon, so the
        /// three icons take 1500, 1000 and 500 ms.
        /// </summary>
        private int _delay = 1500;
		
        /// <summary>
        /// Draw-order layers; the members take the values 0 to 9 in declaration order, so the stage
        /// background gets the smallest value and a held icon the largest.
        /// </summary>
        private enum ZIndex
        {
            Stage,
            Rocks,
            Cloud,
            HighlightGraphic,
            Monster,
            Texts,
            Plate,
            RightSideClickZone,
            Icon,
            HeldIcon
        }
		
		private readonly IProgressDotsFactory _progressDotsFactory;
		private readonly IRandomFactory _randomFactory;
		private ActivityDependencies dependencies;

        /// <summary>
        /// Question numbering starts at 1, and the dataset for this activity's DataSet is read once
        /// here; the injected factories are kept for the progress dots and the icon shuffle.
        /// </summary>
        public MonsterBlend(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory, IRandomFactory randomFactory)
            : base(dependencies)
        {
            _currentQuestionNumber = 1;
            var dataProvider = new MonsterBlendDataProvider(dependencies.DynamicDataProvider);
            _data = dataProvider.GetDatasetData(DataSet);
			_progressDotsFactory = progressDotsFactory;
			_randomFactory = randomFactory;
        }
		
        [State(COMMERCIAL_STATE)]
        public void CommercialState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The commercial plays only on the very first run; later runs go straight to
                    // setup and never create _commercialIntro.
                    if (IsFirstTimeEver)
                    {
                        _commercialIntro = InitializeVideo("commercial", null, true);
                    }
                    else
                    {
                        StateManager.GoToState(SETUP_STATE);
                    }
                    break;
                case 1:
                    // Placed at the origin with a z-order of 999, far above the ZIndex enum values
                    // used by the activity.
                    _commercialIntro.Location = new Point(0, 0);
                    _commercialIntro.ZIndex = 999;
                    StateManager.WaitFor(_commercialIntro.Play());
                    break;
                case 2:
                    _commercialIntro.Dispose();
                    break;
                case 3:
                    StateManager.GoToState(SETUP_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SETUP_STATE)]
        public void SetupState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Progress dots sized to the question count; every SetStatus call below
                    // indexes them by StageNumber - 1.
                    _progressDots = _progressDotsFactory.Create(_data.Questions.Count, 5);
					StateManager.WaitFor(_progressDots.Download());
					// Creates and downloads the current stage and, when a second question exists,
					// the next one, so the next stage is ready before it slides in.
					StateManager.WaitFor(InitializeNextBackgound());
                    _monster = new Monster(Factory.AnimationFactory, Factory.RectangleFactory, Factory.GraphicFactory, MediaSet);
                    StateManager.WaitFor(_monster.InitializeMonsterPhase(0));
                    _monsterIsHungry = InitializeAudio("Instruct1");
                    _clickMonster = InitializeAudio("Instruct11");
                    _helpMonsterCrossWaterToEatThe = InitializeAudio("Instruct2");
                    _moveMonsterHere = InitializeAudio("Instruct4");
                    _dragThe = InitializeAudio("Instruct5");
                    _toMonstersPlate = InitializeAudio("Instruct6");
                    _noThatsA = InitializeAudio("Instruct8");
                    _monsterWantsA = InitializeAudio("Instruct9");
                    _monsterWantedA = InitializeAudio("Instruct10");
                    _letsGo = InitializeAudio("LetsGo", AudioType.Instruction);
                    // Three reward clips, loaded as reward1 to reward3; CorrectDragState picks one
                    // at random.
                    _rewardAudios = new IAudio[3];
                    for (int i = 0; i < _rewardAudios.Length; i++)
                    {
                        _rewardAudios[i] = InitializeAudio("reward" + (i + 1), AudioType.Instruction);
                    }
                    _bgMusic = InitializeAudio("bgsounds", AudioType.Sfx);
                    IAudio jumpAudio12 = InitializeAudio("jumpSfx12", AudioType.Sfx);
                    IAudio jumpAudio34 = InitializeAudio("jumpSfx34", AudioType.Sfx);
                    IAudio jumpAudio5 = InitializeAudio("jumpSfx5", AudioType.Sfx);
                    // Five slots, one per monster phase: phases 0 and 1 share the first jump
                    // sound, 2 and 3 the second, and phase 4 has its own.
                    _jumpAudios = new IAudio[5];
                    _jumpAudios[0] = jumpAudio12;
                    _jumpAudios[1] = jumpAudio12;
                    _jumpAudios[2] = jumpAudio34;
                    _jumpAudios[3] = jumpAudio34;
                    _jumpAudios[4] = jumpAudio5;
                    _monsterEatSfx = InitializeAudio("monsterEatSfx", AudioType.Sfx);
                    _monsterIncorrectSfx = InitializeAudio("monsterIncorrectSfx", AudioType.Sfx);
                    _transformationSfx = InitializeAudio("transformationSfx", AudioType.Sfx);
                    // 500 ms timer whose handler flips the monster highlight; StartFlashingMonster
                    // starts it.
                    _flashHighlightTimer = InitializeActivityTimer(500, FlashHighlightTimerFired, true);
                    // Highlight graphic for the target icon, parented to the current background
                    // and hidden until the second miss.
                    _iconHi = InitializeGraphic("monster_icon_hi", _currentStage.Background);
                    _iconHi.Visible = false;
                    break;
                case 1:
					_progressDots.Initialize();
					_progressDots.CenterOnScreenAtY(555);
                    NavBar.LegacyShow(false, false);
                    _currentStage.PlaceOnScreen();
                    _phonemeTexts = new List<IText>();

                    // Texts start empty and hidden; ShowPhonemeTextAndPlayAudio fills and places
                    // them, and pressing one replays its phoneme through TextPressed.
                    for (int i = 0; i < 4; i++)
                    {
                        _phonemeTexts.Add(InitializeText(""));
                        _phonemeTexts[i].Visible = false;
                        _phonemeTexts[i].FontSize = 45;
                        _phonemeTexts[i].ZIndex = (int)ZIndex.Texts;
                        _phonemeTexts[i].TextAlignment = TextAlignment.Middle;
                        _phonemeTexts[i].Pressed += TextPressed;
                        _phonemeTexts[i].Enable();
                    }

                    // Icon presses were wired when each stage was built; rock and click-zone
                    // presses are wired here only for the stage on screen.
                    WireUpCurrentStagePressEvents();
                    _nextStage.PlaceOffScreen();
                    // The monster starts at jump point 0, before the first rock.
                    _monster.Location = _currentStage.GetMonsterJumpPoint(0);
                    _monster.ZIndex = (int)ZIndex.Monster;
                    _monster.ChangeParentStage(_currentStage);
                    break;
                case 2:
					_progressDots.Show();
                    DisableUserInput();
                    break;
                case 3:
                    StateManager.GoToState(SETUP_INTRO_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SETUP_INTRO_STATE)]
        public void SetupIntroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Shuffling first fixes both the intro order and the slot each icon takes on
                    // the cloud.
                    RandomizeIcons();
                    break;
                case 1:
                    PlaceIconsOnCloud();
                    break;
                case 2:
                    StateManager.GoToState(INTRO_WORDS_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(INTRO_WORDS_STATE)]
        public void IntroWordsState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Ends the intro once every icon in keyList has been shown; otherwise the
                    // following steps introduce keyList[_introIndex].
                    if (_introIndex >= keyList.Count) StateManager.GoToState(TAP_MONSTER_STATE);
                    break;
                case 1:
                    // Slides the icon to its cloud slot; the move is not waited on, so the intro
                    // audio starts while the icon travels.
                    keyList[_introIndex].MoveTo(_iconPoints[_introIndex], _delay, EaseType.QuadOut);
                    break;
                case 2:
                    StateManager.WaitFor(PlayThisIsAudio());
                    break;
                case 3:
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 4:
                    keyList[_introIndex].Highlight();
                    break;
                case 5:
                    StateManager.WaitFor(PlaySayAudio());
                    break;
                case 6:
                    StateManager.WaitFor(Delay(2500));
                    break;
                case 7:
                    // After the last step the index advances and the state restarts at step 0,
                    // giving one pass per icon until the check at step 0 ends the loop.
                    UnhighlightAll();
                    _introIndex++;
                    _delay -= 500;
                    StateManager.GoToState(INTRO_WORDS_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
		
        [State(TAP_MONSTER_STATE)]
        public void TapMonsterState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Restores intro index and slide time so the next stage's intro starts again
                    // from the first icon at 1500 ms.
                    ResetIntroControlVariables();
                    DisableUserInput();
                    AudioManager.InterruptSfxChannel();

                    // Only stage 1 blinks the monster during the tap instruction and plays the
                    // hungry line; ClickMonsterStopped removes these handlers after one playing.
                    if (_currentStage.StageNumber == 1)
                    {
                        _clickMonster.Started += ClickMonsterStarted;
                        _clickMonster.Stopped += ClickMonsterStopped;
                    }
                    if (_currentStage.StageNumber == 1)
                        StateManager.WaitFor(AudioManager.Play(_monsterIsHungry));

                    // Removing before adding keeps exactly one MonsterPressed subscription even
                    // though this state runs once per stage.
                    _monster.Pressed -= MonsterPressed;
                    _monster.Pressed += MonsterPressed;
                    _monster.Enable();
                    break;
                case 1:
                    // The tap instruction is waited on only on stage 1; on later stages input is
                    // enabled while it still plays.
                    AudioWaitEvent waitEvent = AudioManager.PlayInstruction(_clickMonster);
                    if (_currentStage.StageNumber == 1)
                        StateManager.WaitFor(waitEvent);
                    break;
                case 2:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DRAG_ITEM_STATE)]
        public void DragItemState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    break;
                case 1:
                    // Plays the target word stretched into its sounds before the drag instruction.
                    StateManager.WaitFor(PlayCurrentWordPhonemes());
                    break;
                case 2:
                    // Drag instruction made of "drag the", the stretched word and "to monster's
                    // plate"; on the first question the cloud lights when it starts and the plate
                    // takes over when the last clip begins.
                    var instructionAudioSequence =
                        new AudioSequence(_dragThe, _currentStage.TargetStretchAudio, _toMonstersPlate);
                    instructionAudioSequence.Started += (param0, param1) =>
                    {
                        if (_currentQuestionNumber < 2)
                            _currentStage.Cloud.Highlight();
                    };
                    instructionAudioSequence.Stopped += (param0, param1) =>
                    {
                        if (_currentQuestionNumber < 2)
                            _currentStage.Cloud.Unhighlight();
                    };
                    // The question-number guard makes these handlers do nothing after question 1.
                    _toMonstersPlate.Started += (param0, param1) =>
                    {
                        if (_currentQuestionNumber < 2)
                        {
                            _currentStage.Cloud.Unhighlight();
                            _currentStage.Plate.Highlight();
                        }
                    };
                    _toMonstersPlate.Stopped += (param0, param1) =>
                    {
                        if (_currentQuestionNumber < 2)
                            _currentStage.Plate.Unhighlight();
                    };

                    // Not waited on, so icons and input are enabled while the instruction still
                    // plays.
                    AudioManager.PlayInstruction(instructionAudioSequence);
                    break;
                case 3:
                    _currentStage.EnableIcons();
                    break;
                case 4:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CORRECT_DRAG_STATE)]
        public void CorrectDragState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // RandomFactory.Next(3) picks index 0, 1 or 2 of the three reward clips.
                    StateManager.WaitFor(AudioManager.Play(_rewardAudios[RandomFactory.Next(3)]));
                    _currentStage.DisableIcons();
                    _currentStage.FadeOutDistractorIcons(750);
                    AudioManager.PlaySfx(_bgMusic, 1f, false, false);
                    // A correct drop can follow only zero or one miss, because the second miss
                    // routes through SECOND_INCORRECT_DRAG_STATE to the forced crossing; first try
                    // earns green and counts toward the score, one miss earns blue.
                    if (_incorrectTries == 0)
                    {
                        _numberCorrectOnFirstTry++;
						RewardManager.AddBoosterBit(BoosterBitColor.Green);
						// Stage numbers start at 1, so stage 3 updates dot 2.
						_progressDots.SetStatus(ProgressStatus.Correct, _currentStage.StageNumber - 1);
                    }
                    else if (_incorrectTries == 1)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Blue);
						_progressDots.SetStatus(ProgressStatus.CorrectAfterOneError, _currentStage.StageNumber - 1);
                    }
                    break;
                case 1:
                    StateManager.GoToState(MOVE_MONSTER_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FIRST_INCORRECT_DRAG_STATE)]
        public void FirstIncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // _lastChosenIcon was set by IconPressEnded to the icon dropped on the plate.
                    _lastChosenIcon.Gray();
                    break;
                case 1:
                    StateManager.WaitFor(
                        AudioManager.Play(new AudioSequence(_noThatsA, GetAudioForIcon(_lastChosenIcon))));
                    StateManager.WaitFor(_monster.ShakeHead());
                    AudioManager.PlaySfx(_monsterIncorrectSfx, 0.5f, false, false);
					_progressDots.SetStatus(ProgressStatus.Error, _currentStage.StageNumber - 1);
                    break;
                case 2:
                    // Sends the wrong icon back to its cloud slot; after the first miss the target
                    // word is named again.
                    MoveIconBack(_lastChosenIcon);
                    if (_incorrectTries == 1)
                    {
                        StateManager.WaitFor(
                            AudioManager.Play(new AudioSequence(_monsterWantsA, _currentStage.TargetStretchAudio)));
                    }
                    break;
                case 3:
                    // The first miss hands control back to the child; any other count goes on to
                    // the reveal.
                    if (_incorrectTries == 1)
                        EnableUserInput();
                    else
                        StateManager.GoToState(SECOND_INCORRECT_DRAG_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SECOND_INCORRECT_DRAG_STATE)]
        public void SecondIncorrectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Names the target word, stretched and then whole, and shows the highlight
                    // graphic over the target icon.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_monsterWantedA,
                        _currentStage.TargetStretchAudio, _currentStage.TargetAudio)));
                    _iconHi.ZIndex = (int)ZIndex.HighlightGraphic;
                    if (_iconHi.Width != 120)
                    {
                        _iconHi.Resize(160, 160);
                    }
                    // Placed 20 units left of and above the target icon's location.
                    _iconHi.Location = _currentStage.TargetIcon.Location - new Point(20, 20);
                    _iconHi.Visible = true;
					_progressDots.SetStatus(ProgressStatus.Error, _currentStage.StageNumber - 1);
                    // A white booster bit marks a question solved only with help.
                    RewardManager.AddBoosterBit(BoosterBitColor.White);
                    break;
                case 1:
                    StateManager.GoToState(FORCE_MOVE_MONSTER_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(MOVE_MONSTER_STATE)]
        public void MoveMonsterState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Started without waiting; only the first rock is enabled and flashing, so
                    // pressing rock 0 starts the crossing.
                    AudioManager.PlayInstruction(new AudioSequence(_helpMonsterCrossWaterToEatThe,
                        _currentStage.TargetAudio));
                    // Disabling the monster keeps MonsterPressed from firing during the crossing.
                    _monster.Disable();
                    _currentStage.Rocks[0].StartFlashing();
                    _currentStage.Rocks[0].Enable();
                    break;
                case 1:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(JUMP_STATE)]
        public void JumpState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(_monster.JumpToNextStop(1000));
                    // Jump sound is chosen by the monster's current phase through _jumpAudios.
                    AudioManager.PlaySfx(_jumpAudios[_monster.CurrentPhaseNum], 0.5f, false, false);
                    break;
                case 1:
                    // A jump point up to Rocks.Length means the monster stands on a rock; past it,
                    // it has reached the plate. With 3 rocks, points 1 to 3 go to ROCK_STATE and 4
                    // to PLATE_STATE.
                    if (_monster.CurrentJumpPoint <= _currentStage.Rocks.Length)
                    {
                        StateManager.GoToState(ROCK_STATE);
                    }
                    else
                    {
                        StateManager.GoToState(PLATE_STATE);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ROCK_STATE)]
        public void RockState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Jump point n shows phoneme n - 1, the one for the rock just reached, when
                    // the stage has audio for it.
                    if (_monster.CurrentJumpPoint <= _currentStage.PhonemeAudios.Count)
                    {
                        ShowPhonemeTextAndPlayAudio();
                    }
                    break;
                case 1:
                    // Enables the next rock, whose index equals the jump point, and makes the
                    // "help monster cross" line the repeatable instruction; from the last rock the
                    // plate click zone is enabled instead.
                    if (_monster.CurrentJumpPoint < _currentStage.Rocks.Length)
                    {
                        _currentStage.Rocks[_monster.CurrentJumpPoint].Enable();
                        _currentStage.Rocks[_monster.CurrentJumpPoint].StartFlashing();
                        AudioManager.SetLastInstruction(new AudioSequence(_helpMonsterCrossWaterToEatThe, _currentStage.TargetAudio));
                    }
                    else
                    {
                        _currentStage.RightSideClickZone.Enable();
                        _currentStage.Plate.StartFlashing();
                        AudioManager.SetLastInstruction(_moveMonsterHere);
                    }
                    break;
                case 2:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PLATE_STATE)]
        public void PlateState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    break;
                case 1:
                    // Letters slide together while the whole word plays; both are waited on before
                    // the monster eats.
                    StateManager.WaitFor(MoveLettersTogether(1200));
                    StateManager.WaitFor(AudioManager.Play(_currentStage.TargetAudio));
                    break;
                case 2:
                    StateManager.WaitFor(_monster.EatItem());
                    // Fades the target icon from the plate while the monster eats it.
                    StateManager.WaitFor(_currentStage.TargetIcon.FadeOut(10, 600));
                    AudioManager.PlaySfx(_monsterEatSfx, 0.5f, false, false);
                    break;
                case 3:
                    _currentStage.TargetIcon.Dispose();
                    // The next phase is loaded only while the monster is below phase 4.
                    if (_monster.CurrentPhaseNum < 4)
                        StateManager.WaitFor(_monster.InitializeNextPhase());
                    break;
                case 4:
                    StateManager.WaitFor(_monster.ChangeToNextMonsterPhase());
                    AudioManager.PlaySfx(_transformationSfx, 0.5f, false, false);
                    break;
                case 5:
                    _monster.DisposePreviousPhase();
                    break;
                case 6:
                    MoveOnToNextStage();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FORCE_MOVE_MONSTER_STATE)]
        public void ForceMoveMonsterState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Hides and disables the icons, since the child no longer picks one.
                    FadeAndDisableIcons();
                    // Moves the highlight graphic onto the next stage's background when there is
                    // one, then hides it.
                    if (_nextStage != null)
                    {
                        _iconHi.ChangeParentTo(_nextStage.Background, false);
                    }
                    _iconHi.Visible = false;
                    // First jump, onto the first rock, without any press.
                    StateManager.WaitFor(_monster.JumpToNextStop(1000));
                    break;
                case 1:
                    ShowPhonemeTextAndPlayAudio();
                    break;
                case 2:
                    StateManager.WaitFor(_monster.JumpToNextStop(1000));
                    break;
                case 3:
                    // Loops back to step 1 while CurrentJumpPoint is at most Rocks.Length, so each
                    // rock reached shows its phoneme; once past the rocks the letters merge.
                    // Unlike PlateState, no eating or phase change happens on this path.
                    if (_monster.CurrentJumpPoint <= _currentStage.Rocks.Length)
                    {
                        StateManager.GoToInteraction(1);
                    }
                    break;
                case 4:
                    StateManager.WaitFor(MoveLettersTogether(1200));
                    StateManager.WaitFor(AudioManager.Play(_currentStage.TargetAudio));
                    break;
                case 5:
                    MoveOnToNextStage();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(MOVE_STAGE_STATE)]
        public void MoveStageState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    break;
                case 1:
                    // Monster, old stage and new stage move together, and all three moves are
                    // waited on.
                    StateManager.WaitFor(_monster.MoveToNextStage(_nextStage, 1000));
                    StateManager.WaitFor(_currentStage.MoveOffScreen(2000));
                    StateManager.WaitFor(_nextStage.MoveOnScreen(2000));
                    _iconHi.ChangeParentTo(_nextStage.Background, false);
                    _iconHi.Visible = false;
                    break;
                case 2:
                    // Detaches the reused texts from the old background before it is disposed;
                    // ShowPhonemeTextAndPlayAudio re-parents them on the new one.
                    for (int i = 0; i < _phonemeTexts.Count; i++)
                    {
                        _phonemeTexts[i].ChangeParentTo(null, false);
                    }
                    
                    _currentStage.Dispose();
                    // The prepared stage becomes current and the question number advances, so
                    // InitializeNextBackgound builds the stage after it when another question
                    // exists.
                    _currentStage = _nextStage;
                    _nextStage = null;
                    _lastChosenIcon = null;
                    _currentQuestionNumber++;
                    StateManager.WaitFor(InitializeNextBackgound());
                    break;
                case 3:
                    // The new current stage's rocks and click zone get their press handlers; its
                    // icons were wired when the stage was built.
                    WireUpCurrentStagePressEvents();
                    if (_nextStage != null)
                    {
                        _nextStage.PlaceOffScreen();
                    }
                    // A new question starts with no misses.
                    _incorrectTries = 0;
                    break;
                case 4:
                    // Back to the icon intro for the new stage.
                    StateManager.GoToState(SETUP_INTRO_STATE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(END_STATE)]
        public void EndState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Unhooks press handlers before disabling the parts of the final stage.
                    _monster.Pressed -= MonsterPressed;
                    _currentStage.RightSideClickZone.Pressed-= RightSideClickZonePressed;
                    break;
                case 1:
                    for (int i = 0; i < _phonemeTexts.Count; i++)
                    {
                        _phonemeTexts[i].Disable();
                    }
                    _currentStage.TargetIcon.Disable();
                    _currentStage.DistractorIcon1.Disable();
                    _currentStage.DistractorIcon2.Disable();
                    for (int i = 0; i < _currentStage.Rocks.Length; i++)
                    {
                        _currentStage.Rocks[i].Disable();
                    }
                    _monster.Disable();

                    // The sound button flashes while the "let's go" line plays.
                    _letsGo.Started += (s, e) => NavBar.StartFlashing(NavBarButton.Sound);
                    _letsGo.Stopped += (s, e) => NavBar.StopFlashing(NavBarButton.Sound);
                    NavBar.EnableButton(NavBarButton.Sound, false);
                    AudioManager.PlayInstruction(_letsGo);
                    ScoreActivity();
                    break;
                case 2:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Flips the highlight on each tick, so the monster blinks at the timer's 500 ms interval.
        /// </summary>
        private void FlashHighlightTimerFired(object sender, EventArgs args)
        {
            if (_monster.IsHighlighted) _monster.Unhighlight();
            else _monster.Highlight();
        }

        private void ClickMonsterStarted(object sender, EventArgs args)
        {
            StartFlashingMonster();
        }

        /// <summary>
        /// The handlers are removed on the first stop, so blinking happens only for the first
        /// playing of the tap instruction.
        /// </summary>
        private void ClickMonsterStopped(object sender, EventArgs args)
        {
            _clickMonster.Started -= ClickMonsterStarted;
            _clickMonster.Stopped -= ClickMonsterStopped;
            StopFlashingMonster();
        }
        
        /// <summary>
        /// In the tap state a press starts the drag; at any other time it just replays the
        /// stretched target word.
        /// </summary>
        private void MonsterPressed(object sender, PressEventArgs e)
        {
            if (StateManager.State == TAP_MONSTER_STATE)   
            {
                StateManager.GoToState(DRAG_ITEM_STATE);
            }
            else
            {
                PlayCurrentWordPhonemes();
            }
        }

        /// <summary>
        /// Maps the pressed text to its position 0 to 3 in _phonemeTexts and plays that phoneme; a
        /// sender not in the list leaves the index at -1.
        /// </summary>
        private void TextPressed(object sender, PressEventArgs e)
        {
            IText text = sender as IText;
            if (text != null)
            {
                int phonemeNumber = -1;

                if (text == _phonemeTexts[0])
                    phonemeNumber = 0;
                else if (text == _phonemeTexts[1])
                    phonemeNumber = 1;
                else if (text == _phonemeTexts[2])
                    phonemeNumber = 2;
                else if (text == _phonemeTexts[3])
                    phonemeNumber = 3;
            
                PlayPhonemeAudio(phonemeNumber);
            }
        }
       
        /// <summary>
        /// Interrupts any playing sequence, then finds the rock's index. Pressing the rock whose
        /// index equals CurrentJumpPoint makes the monster jump; any other rock just replays its
        /// phoneme, so at jump point 0 only rock 0 jumps.
        /// </summary>
        private void RockPressed(object sender, PressEventArgs e)
        {
            AudioManager.InterruptAudioSequence();
            IGraphic rock = sender as IGraphic;
            rock.StopFlashing();
            int phonemeNumber = -1;

            for (int i = 0; i < _currentStage.Rocks.Length; i++)
            {
                if (rock == _currentStage.Rocks[i])
                {
                    phonemeNumber = i;
                    break;
                }
            }

            if (_monster.CurrentJumpPoint == phonemeNumber)
            {
                StateManager.GoToState(JUMP_STATE);
            }
            else
            {
                PlayPhonemeAudio(phonemeNumber);
            }
        }

        /// <summary>
        /// Jumps to the plate only from the last rock, where CurrentJumpPoint equals Rocks.Length;
        /// earlier presses replay the stretched word.
        /// </summary>
        private void RightSideClickZonePressed(object sender, PressEventArgs e)
        {
            _currentStage.Plate.StopFlashing();
            if (_monster.CurrentJumpPoint == _currentStage.Rocks.Length)
            {
                StateManager.GoToState(JUMP_STATE);
            }
            else
            {
                PlayCurrentWordPhonemes();
            }
        }

        /// <summary>
        /// Lifts the held icon above the others; after a miss, picking up an icon also says its
        /// word.
        /// </summary>
        private void IconPressBegan(object sender, PressEventArgs e)
        {
            IGraphic icon = sender as IGraphic;
            icon.ZIndex = (int)ZIndex.HeldIcon;
            if (_incorrectTries > 0)
                AudioManager.Play(GetAudioForIcon(icon));
        }

        /// <summary>
        /// A drop overlapping the plate area snaps the icon onto the plate and judges it; any other
        /// drop slides it back to its slot.
        /// </summary>
        private void IconPressEnded(object sender, PressEventArgs e)
        {
            IGraphic icon = sender as IGraphic;
            if (icon != null)
            {
                if (icon.IsCollidingWith(_currentStage.PlateDropArea))
                {
                    _lastChosenIcon = icon;
                    // Centres the icon across the plate and raises it by 0.6 of its height. With
                    // the plate at (500, 400), 200 wide, and a 120 by 120 icon, it lands at (540,
                    // 328).
                    icon.SlideTo(
                        _currentStage.Plate.Location +
                        new Point((_currentStage.Plate.Width - icon.Width)/2, icon.Height*-0.6), 750);
                    icon.Disable();
                    if (icon == _currentStage.TargetIcon)
                    {
                        StateManager.GoToState(CORRECT_DRAG_STATE);
                    }
                    else
                    {
                        // The count is raised before the state change because FirstIncorrectState
                        // reads it to choose between retry and reveal.
                        _incorrectTries++;
                        StateManager.GoToState(FIRST_INCORRECT_DRAG_STATE);
                    }
                }
                else
                {
                    MoveIconBack(icon);
                }
            }          
        }

        /// <summary>
        /// Despite the name nothing fades: each icon in keyList is made invisible and disabled at
        /// once.
        /// </summary>
        private void FadeAndDisableIcons()
        {

            foreach (IGraphic key in keyList)
            {
                key.Visible = false;
                key.Disable();
            }
        }
        
        /// <summary>
        /// Matches by MediaName rather than by reference and returns the matching say sequence, or
        /// null when none matches.
        /// </summary>
        private AudioSequence GetAudioFromGraphic(IGraphic graphic)
        {
            AudioSequence audioSequence = null;
            if (graphic.MediaName == _currentStage.TargetIcon.MediaName)
            {
                audioSequence = _sayTargetAudio;
            }
            else if (graphic.MediaName == _currentStage.DistractorIcon1.MediaName)
            {
                audioSequence = _sayDistractor1Audio;
            }
            else if (graphic.MediaName == _currentStage.DistractorIcon2.MediaName)
            {
                audioSequence = _sayDistractor2Audio;
            }

            return audioSequence;
        }
        
        /// <summary>
        /// Pairs each of the three stage icons with its intro sequence, then shuffles a copy of the
        /// keys with the injected random factory.
        /// </summary>
        private void RandomizeIcons()
        {
            _iconsOffScreen = new Dictionary<IGraphic, AudioSequence>
            {
                {_currentStage.TargetIcon, _targetAudioSequence},
                {_currentStage.DistractorIcon1, _distractor1AudioSequence},
                {_currentStage.DistractorIcon2, _distractor2AudioSequence}
            };
            keyList = new List<IGraphic>(_iconsOffScreen.Keys);
            keyList.Shuffle(_randomFactory);
        }

        /// <summary>
        /// Three fixed cloud slots, 225 units apart at y 70; the intro and MoveIconBack index them
        /// by keyList position.
        /// </summary>
        private void PlaceIconsOnCloud()
        {
            _iconPoints = new List<Point>
            {
                new Point(75, 70),
                new Point(300, 70),
                new Point(525, 70)
            };
        }

        /// <summary>
        /// Clears the highlight left on an icon by the intro step.
        /// </summary>
        private void UnhighlightAll()
        {
            if (_currentStage.TargetIcon.IsHighlighted) _currentStage.TargetIcon.Unhighlight();
            if (_currentStage.DistractorIcon1.IsHighlighted) _currentStage.DistractorIcon1.Unhighlight();
            if (_currentStage.DistractorIcon2.IsHighlighted) _currentStage.DistractorIcon2.Unhighlight();
        }

        private void ResetIntroControlVariables()
        {
            _introIndex = 0;
            _delay = 1500;
        }

        /// <summary>
        /// Lines up the visible texts on the current background as one row centred on x 400,
        /// keeping the first text's y. With widths 60, 80 and 100 the total is 240, so they slide
        /// to x 280, 340 and 420. Returns one wait per slide.
        /// </summary>
        private WaitEvent[] MoveLettersTogether(int duration = 1200)
        {
            List<WaitEvent> waits = new List<WaitEvent>();
            double totalWidth = 0;
            for (int i = 0; i < _phonemeTexts.Count; i++)
            {
                if (_phonemeTexts[i] != null && _phonemeTexts[i].Visible && _phonemeTexts[i].ParentSprite == _currentStage.Background)
                {
                    totalWidth += _phonemeTexts[i].Width;
                }
            }

            double textPoint = 400 - totalWidth/2;
            double yPoint = _phonemeTexts[0].Location.Y;
            for (int i = 0; i < _phonemeTexts.Count; i++)
            {
                if (_phonemeTexts[i] != null && _phonemeTexts[i].Visible && _phonemeTexts[i].ParentSprite == _currentStage.Background)
                {
                  waits.Add(_phonemeTexts[i].SlideTo(new Point(textPoint, yPoint) + _phonemeTexts[i].RegPoint, duration));
                  textPoint += _phonemeTexts[i].Width;
                }
            }
            
            return waits.ToArray();
        }

        /// <summary>
        /// Moves on only while questions remain and the next stage was built; otherwise the
        /// activity ends.
        /// </summary>
        private void MoveOnToNextStage()
        {
            if (_currentQuestionNumber < _data.Questions.Count && _nextStage != null)
            {
                StateManager.GoToState(MOVE_STAGE_STATE);
            }
            else
            {
                StateManager.GoToState(END_STATE);
            }
        }

        /// <summary>
        /// Uses jump point n to show phoneme n - 1: plays its audio, moves its text onto the
        /// current background and places it above rock n - 1. Subtracting (-width/2, 225) means a
        /// rock at (100, 300) that is 80 wide puts the text at (140, 75).
        /// </summary>
        private void ShowPhonemeTextAndPlayAudio()
        {
            StateManager.WaitFor(AudioManager.Play(_currentStage.PhonemeAudios[_monster.CurrentJumpPoint - 1]));
            _phonemeTexts[_monster.CurrentJumpPoint - 1].ChangeParentTo(_currentStage.Background, false);
            _phonemeTexts[_monster.CurrentJumpPoint - 1].SetText(_data.Questions[_currentStage.StageNumber - 1].PhonemeTexts[_monster.CurrentJumpPoint - 1]);
            _phonemeTexts[_monster.CurrentJumpPoint - 1].CenterRegPoint(false, true);
            _phonemeTexts[_monster.CurrentJumpPoint - 1].Location = _currentStage.Rocks[_monster.CurrentJumpPoint - 1].Location - new Point(_currentStage.Rocks[_monster.CurrentJumpPoint - 1].Width / -2, 225);
            _phonemeTexts[_monster.CurrentJumpPoint - 1].Visible = true;
        }

        /// <summary>
        /// Returns null and plays nothing when the index is past the stage's phoneme audios.
        /// </summary>
        private WaitEvent PlayPhonemeAudio(int phonemeNumber)
        {
            if (phonemeNumber < _currentStage.PhonemeAudios.Count)
            {
                return AudioManager.Play(_currentStage.PhonemeAudios[phonemeNumber]);
            }

            return null;
        }

        /// <summary>
        /// Intro sequence, prefix plus word, for the icon being introduced.
        /// </summary>
        private WaitEvent PlayThisIsAudio()
        {
            return AudioManager.Play(_iconsOffScreen[keyList[_introIndex]]);
        }

        private WaitEvent PlaySayAudio()
        {
            return AudioManager.Play(GetAudioFromGraphic(keyList[_introIndex]));
        }

        /// <summary>
        /// The target word said stretched into its sounds.
        /// </summary>
        private WaitEvent PlayCurrentWordPhonemes()
        {
            return AudioManager.Play(_currentStage.TargetStretchAudio);
        }

        private void WireUpCurrentStagePressEvents()
        {
            for (int i = 0; i < _currentStage.Rocks.Length; i++)
            {
                _currentStage.Rocks[i].Pressed += RockPressed;
            }
            _currentStage.RightSideClickZone.Pressed += RightSideClickZonePressed;
        }

        /// <summary>
        /// Creates the current stage only when none exists, then the next stage while a later
        /// question exists. Question numbers are 1-based, so on question 2 the next stage uses
        /// Questions[2] and gets stage number 3. Intro audio is rebuilt from the current stage on
        /// every call. Returns the download waits.
        /// </summary>
        private WaitEvent[] InitializeNextBackgound()
        {
            List<WaitEvent> waits = new List<WaitEvent>();
            if (_currentStage == null)
            {
                _currentStage = new Stage(Factory.GraphicFactory, Factory.AudioFactory, Factory.RectangleFactory,
                                          RandomFactory, MediaSet,
                                          _data.Questions[_currentQuestionNumber - 1].PhonemeTexts.Count, _currentQuestionNumber);
                waits.AddRange(SetUpStage(_currentStage));
            }
            if (_nextStage == null && _currentQuestionNumber < _data.Questions.Count)
            {
                _nextStage = new Stage(Factory.GraphicFactory, Factory.AudioFactory, Factory.RectangleFactory,
                                       RandomFactory, MediaSet,
                                       _data.Questions[_currentQuestionNumber].PhonemeTexts.Count, _currentQuestionNumber + 1);
                waits.AddRange(SetUpStage(_nextStage));
            }
            SetUpIntroAudio();
            return waits.ToArray();
        }

        /// <summary>
        /// Starts the stage download, hooks its icon presses and gives each part its draw layer;
        /// returns the download wait.
        /// </summary>
        private WaitEvent[] SetUpStage(Stage stage)
        {
            List<WaitEvent> waits = new List<WaitEvent>();
            waits.Add(stage.Download());
            WireUpIconPressEvents(stage);
            stage.Background.ZIndex = (int)ZIndex.Stage;
            stage.Cloud.ZIndex = (int)ZIndex.Cloud;
            for (int i = 0; i < stage.Rocks.Length; i++)
            {
                stage.Rocks[i].ZIndex = (int)ZIndex.Rocks;
            }
            stage.Plate.ZIndex = (int)ZIndex.Plate;
            stage.RightSideClickZone.ZIndex = (int)ZIndex.RightSideClickZone;
            stage.TargetIcon.ZIndex = (int)ZIndex.Icon;
            stage.DistractorIcon1.ZIndex = (int)ZIndex.Icon;
            stage.DistractorIcon2.ZIndex = (int)ZIndex.Icon;
            return waits.ToArray();
        }

        /// <summary>
        /// Builds the six intro sequences from the current stage; the returned array holds no
        /// waits.
        /// </summary>
        private WaitEvent[] SetUpIntroAudio()
        {
            List<WaitEvent> waits = new List<WaitEvent>();
            IAudio sayAudio = _currentStage.Say;

            _targetAudioSequence = new AudioSequence(_currentStage.IntroTargetWordAudioPrefix, _currentStage.IntroTargetWordAudio);
            _distractor1AudioSequence = new AudioSequence(_currentStage.IntroDistractorWord1AudioPrefix,
                                                          _currentStage.IntroDistractorWord1Audio);
            _distractor2AudioSequence = new AudioSequence(_currentStage.IntroDistractorWord2AudioPrefix,
                                                          _currentStage.IntroDistractorWord2Audio);
            _sayTargetAudio = new AudioSequence(sayAudio, _currentStage.IntroTargetWordAudio);
            _sayDistractor1Audio = new AudioSequence(sayAudio, _currentStage.IntroDistractorWord1Audio);
            _sayDistractor2Audio = new AudioSequence(sayAudio, _currentStage.IntroDistractorWord2Audio);

            return waits.ToArray();
        }

        private void WireUpIconPressEvents(Stage stage)
        {
            if (stage != null)
            {
                stage.TargetIcon.PressEnded += IconPressEnded;
                stage.TargetIcon.PressBegan += IconPressBegan;
                stage.DistractorIcon1.PressEnded += IconPressEnded;
                stage.DistractorIcon1.PressBegan += IconPressBegan;
                stage.DistractorIcon2.PressEnded += IconPressEnded;
                stage.DistractorIcon2.PressBegan += IconPressBegan;
            }
        }

        /// <summary>
        /// Plain spoken word for an icon, matched by reference; null for an icon not on the current
        /// stage.
        /// </summary>
        private IAudio GetAudioForIcon(IGraphic icon)
        {
            IAudio audio = null;
            if (icon == _currentStage.TargetIcon)
                audio = _currentStage.TargetAudio;
            else if (icon == _currentStage.DistractorIcon1)
                audio = _currentStage.DistractorAudio1;
            else if (icon == _currentStage.DistractorIcon2)
                audio = _currentStage.DistractorAudio2;
            return audio;
        }

        /// <summary>
        /// Sends an icon back to the cloud slot at its keyList position and returns it to the icon
        /// layer.
        /// </summary>
        private void MoveIconBack(IGraphic icon)
        {
            int iconIndex = this.keyList.IndexOf(icon);
            icon.ZIndex = (int) ZIndex.Icon;
            icon.SlideTo(_iconPoints[iconIndex], 750);
        }

        private void StartFlashingMonster()
        {
            _monster.Highlight();
            _flashHighlightTimer.Start();
        }

        /// <summary>
        /// Stops and disposes the blink timer and leaves the monster unhighlighted.
        /// </summary>
        private void StopFlashingMonster()
        {
            _flashHighlightTimer.Stop();
            _flashHighlightTimer.Dispose();
            _monster.Unhighlight();
        }

        /// <summary>
        /// Score data is {first-try correct, question count}, for example {4, 5} for four of five.
        /// The item id depends on whether DataSet is below the value of MOVE_STAGE_STATE, 14.
        /// </summary>
        private void ScoreActivity()
        {
            string scoreAPItemId = DataSet < MOVE_STAGE_STATE ? "Phonemic_Blending" : "Blend_Phonemes";
            short[] scoreAPItemData = new short[] { _numberCorrectOnFirstTry, (short)_data.Questions.Count };
            var scoreAPItemIdAndData = new Dictionary<string, short[]> { { scoreAPItemId, scoreAPItemData } };
            SetPercentageScoresData(scoreAPItemIdAndData);
        }
    }
}
