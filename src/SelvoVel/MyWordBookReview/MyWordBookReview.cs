using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Event;
using SelvoVel.Extensions;
using ValneRex.Media;
using ValneRex.Framework;
using ValneRex.Factory;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.MyWordBookReview
{
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Public)]
    [ProductFeature(Product.Orleans)]
    public class MyWordBookReview : Activity
    {
        private const int MaxObjectsFalling = 15;
        private const int MaxWrapperObjects = 20;
        private const int MaxPoints = 20;
        private const int PointX = 732;
        private const int TotalTimesThrough = 2;
        private const int DropIntervalMin = 300;
        private const int DropIntervalMax = 700;
        private const int TimeToShrink = 500;

        private readonly string[][] _allCorrects = new string[][] {
            new string[] {"bird", "cat", "dog", "duck", "fish"}, 
            new string[] { "bread", "butter", "eggs", "meat", "milk" }, 
            new string[] { "baby", "brother", "dad", "mom", "sister" }, 
            new string[] { "bathroom", "bed", "door", "lamp", "window" }, 
            new string[] { "dress", "pants", "shirt", "shoes", "socks" }, 
            new string[] { "ears", "eyes", "hair", "mouth", "nose" }, 
            new string[] { "airplane", "bus", "car", "train", "truck" }, 
            new string[] { "board", "computer", "desk", "shelves", "teacher" }, 
            new string[] { "bench", "tree", "swing", "trashcan", "ball" }, 
            new string[] { "bear", "elephant", "lion", "monkey", "zebra" }, 
            new string[] { "chicken", "cow", "horse", "pig", "sheep" }, 
            new string[] { "apple", "grapes", "lemon", "orange", "peach" }, 
            new string[] { "boy", "busdriver", "doctor", "girl", "police" }, 
            new string[] { "chair", "fridge", "oven", "sink", "table" }, 
            new string[] { "coat", "hat", "pajamas", "shorts", "sweater" }, 
            new string[] { "arms", "feet", "hand", "head", "legs" }, 
            new string[] { "bike", "boat", "helicopter", "motorcycle", "van" }, 
            new string[] { "book", "crayon", "paper", "pen", "pencil" }, 
            new string[] { "baseball", "fence", "grass", "soccerball", "slide" }, 
            new string[] { "bug", "butterfly", "lizard", "snake", "spider" }, 
            new string[] { "mountain", "river", "lake", "forest", "map" }, 
            new string[] { "rain", "snow", "cloud", "sun", "wind" }, 
            new string[] { "library", "postoffice", "hospital", "firestation", "restaurant" }, 
            new string[] { "fingers", "chin", "elbow", "eyebrow", "shoulder" }, 
            new string[] { "title", "illustrator", "author", "pages", "picture" }
        };

        private List<FallingObject> _fallingObjects;

        protected List<FallingObject> test_fallingObjects { get { return _fallingObjects; } }

        protected int test_points { get { return _points; } }

        private IAudio _backgroundSFX;
        private IAudio _incorrect;
        private IAudio _instruct6;
        private IAudio _correct;
        private IAudio _timeToReview;
        private IAudio _myWordBookReview;
        private IAudio _clickThePicture;
        private List<IAudio> _fallingObjectAudios;
        private List<AudioSequence> _instruct5s;
        private IAnimation _sceneBackgroundAnimation;
        private IGraphic _sceneBackgroundStatic;
        private IGraphic _splashScreen;
        private List<IGraphic> _sideCounterPoints;
        private List<IGraphic> _poolOfWrappers;
        private List<IGraphic> _fallingObjectGraphics;
        private Dictionary<string, InitializedFallingGraphics> _initializedFallingGraphics;
                                            
        private IActivityTimer _gameLoopTimer;
        private IActivityTimer _nextStepTimer;

        private Scene _sceneEnum;
        private string _sceneName;

        private string[] _fallingObjectNames;
        private string _currentFallingObjectName;
        private string _pointCounterName;
        private int _timesThrough;
        private int _prevChosenNumber = -1;
        private int _points;
        private int _wrapperCounter;
        private bool _enteredEndGameState;

        protected const int IntroState = 1;
        protected const int GameState = 2;
        protected const int EndGameState = 3;

        public MyWordBookReview(ActivityDependencies dependencies) : base(dependencies) { }

        protected override void Init()
        {
            _initializedFallingGraphics = new Dictionary<string, InitializedFallingGraphics>();

            // DataSet is 1-based, and each word set holds five related words. After the shuffle,
            // the order of this array decides which word is the target in each round.
            _fallingObjectNames = _allCorrects[DataSet - 1];
            _fallingObjectNames.Shuffle(RandomFactory);

            foreach (string fallingObject in _fallingObjectNames)
            {
                // A new list is made per word, so each dictionary entry owns its own 15 graphics.
                _fallingObjectGraphics = new List<IGraphic>();

                for (int i = 0; i < MaxObjectsFalling; i++)
                {
                    _fallingObjectGraphics.Add(InitializeGraphic(fallingObject, isVisible: false));
                }

                _initializedFallingGraphics[fallingObject] = new InitializedFallingGraphics(_fallingObjectGraphics);
            }
        }


        /// <summary>
        /// The Intro_State method plays the title sound and then proceeds to GameState.
        /// Additionally, the initial background is set before going into the game state.
        /// A game loop and the nextStep Timer are initialized in the Game_State.
        /// Score variables are also reset here.
        /// </summary>
        [State(IntroState)]
        public void Intro_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);

                    _splashScreen = InitializeGraphic("SplashScreen", isVisible: false);
                    
                    _myWordBookReview = InitializeAudio("MyWordBookReview", AudioType.FallingObject, AudioRequirement.Skippable, loadImmediately: true);

                    break;

                case 1:
                    _points = 0;
                    _sideCounterPoints = new List<IGraphic>();

                    ///possible scenes
                    string[] scenes = new string[] {"coconut", "waterfall", "volcano"};

                    ///random scene as well as the corresponding static and animation names
                    _sceneName = DataSet == 1 ? scenes[1] : scenes[RandomFactory.Next(0, 3)];


                    /// this switch initializes the graphics and background sound based on a random scene, waterfall and volcano also have an animation in the background
                    switch (_sceneName)
                    {
                        case "coconut":
                            _sceneEnum = Scene.Coconut;
                            InitGraphics("coconut", "coconut_small", "bg_coconut");
                            _backgroundSFX = InitializeAudio("coconutSFX", AudioType.Sfx, AudioRequirement.Skippable, loadImmediately: true);
                            break;

                        case "waterfall":
                            _sceneEnum = Scene.Waterfall;
                            InitGraphics("bubble", "fish_small", "waterfall_anim");
                            _backgroundSFX = InitializeAudio("waterfallSFX", AudioType.Sfx, AudioRequirement.Skippable, loadImmediately: true);
                            break;

                        case "volcano":
                            _sceneEnum = Scene.Volcano;
                            InitGraphics("lava_rock", "lava", "volcano_anim");
                            _backgroundSFX = InitializeAudio("volcanoSFX", AudioType.Sfx, AudioRequirement.Skippable, loadImmediately: true);
                            break;
                    }
                    break;

                case 2:
                    _splashScreen.Location = Point.Origin;

                    StateManager.WaitFor(AudioManager.PlayInstruction(_myWordBookReview));
                    break;

                case 3:
                    _sceneBackgroundStatic.Location = new Point(0, 0);                    

                    AudioManager.PlaySfx(_backgroundSFX, 0.75f, true);

                    if (_sceneName == "waterfall" || _sceneName == "volcano")
                    {
                        if (_sceneBackgroundAnimation != null)
                        {
                            _sceneBackgroundAnimation.Loop = true;
                            _sceneBackgroundAnimation.Play();
                        }
                    }

                    if (_sceneBackgroundStatic != null)
                    {
                        // The background animation is only positioned here. In the coconut scene
                        // it is null, so no branch is taken for that scene.
                        if (_sceneEnum == Scene.Volcano)
                        {
                            _sceneBackgroundStatic.Location = new Point(0, 0);
                            _sceneBackgroundAnimation.Location = new Point(143, 0);
                        }
                        else if (_sceneEnum == Scene.Waterfall)
                        {
                            _sceneBackgroundStatic.Location = new Point(0, 0);
                            _sceneBackgroundAnimation.Location = new Point(0, 0);
                        }
                    }

                    StateManager.GoToState(GameState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Begins an object loop for falling objects that complies with the game's rules.
        /// In Game_State, up to three rounds are played before the game moves on to EndGameState.
        /// In each round, an instruction names the target word, and pictures of the words
        /// in the current set fall onto the scene background.
        /// 
        /// If the child touches an incorrect object, two sounds play: 
        /// a wrong sound, and the target word again.
        /// 
        /// If the correct object is touched, two sounds play: 
        /// a 'Correct' sound and the target word, and a point is added to the total.
        /// 
        /// The same object cannot be chosen to fall twice in a row,
        /// and the amount of time between objects falling is random.
        /// 
        /// A round ends after 30 seconds or once enough points have been gathered.
        /// 
        /// Each word has 15 graphics in a list, so it wont go over that
        /// number, but we can go around in circles through the list.
        /// 
        /// There are also 20 wrapper objects that cover objects that they are falling to
        /// make the game visually appealing.  These items are also being recycled.
        /// </summary>
        [State(GameState)]
        public void Game_State()
        {
            IAudio fallingObjectAudio;
            AudioSequence instruct5;

            switch (StateManager.Interaction)
            {
                case 0:
                    _fallingObjects = new List<FallingObject>();

                    _incorrect = InitializeAudio("Wrong", AudioType.Sfx, AudioRequirement.Skippable, loadImmediately: true);                   
                    _timeToReview = InitializeAudio("It'sTimeToReview", AudioType.Instruction, AudioRequirement.Skippable, loadImmediately: true);
                    _clickThePicture = InitializeAudio("ClickThePicture", AudioType.Instruction, AudioRequirement.Skippable, loadImmediately: true);
                    _correct = InitializeAudio("Correct", AudioType.Sfx, AudioRequirement.Skippable, loadImmediately: true);

                    _instruct5s = new List<AudioSequence>();
                    _fallingObjectAudios = new List<IAudio>();

                    foreach (string item in _fallingObjectNames)
                    {
                        fallingObjectAudio = InitializeAudio(item, AudioType.FallingObject, AudioRequirement.Skippable, loadImmediately: true);
                        _fallingObjectAudios.Add(fallingObjectAudio);

                        instruct5 = InitializeAudioSequence(new IAudio[]
                        {
                            InitializeAudio("Instruct5", AudioType.Instruction, AudioRequirement.Required, loadImmediately: true),
                            fallingObjectAudio,
                            InitializeAudio("Instruct5b", AudioType.Instruction, AudioRequirement.Required, loadImmediately: true)
                        });

                        _instruct5s.Add(instruct5);
                    }

                    _instruct6 = InitializeAudio("Instruct6", AudioType.Instruction, AudioRequirement.Skippable, loadImmediately: true);

                    break;

                case 1:
                    // Only the first data set plays the review introduction.
                    if (DataSet == 1)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_timeToReview));
                    }

                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickThePicture));

                    // The first drop comes 300 to 699 ms after the timer starts. Later intervals
                    // are set by GameLoopFired.
                    _gameLoopTimer = InitializeActivityTimer(RandomFactory.Next(400) + DropIntervalMin, 
                                                             new ActivityTimerEventHandler(GameLoopFired), 
                                                             shouldStartTimer: true);

                    // The round lasts 30 s. The timer is created stopped and is started only after
                    // the target instruction finishes in interaction 4.
                    _nextStepTimer = InitializeActivityTimer(30000,
                                                             new ActivityTimerEventHandler(NextStepFired));
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.Play(_instruct5s[_timesThrough]));
                    break;

                case 4:
                    AudioManager.SetLastInstruction(_instruct5s[_timesThrough]);

                    EnableUserInput(15000);

                    _gameLoopTimer.Start();
                    _nextStepTimer.Start();

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// In this EndGameState, the falling objects are stopped and disposed of, and 
        /// the user input is disabled.  Then the fallingObjects' and wrappers' graphics that 
        /// are no longer being used are disposed of.  Finally, the closing instruction is played.
        /// </summary>
        [State(EndGameState)]
        public void EndGame_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // prevents crashes due to game loop
                    _enteredEndGameState = true;

                    DisableUserInput(true);

                    // The loop runs backwards because disposing an object may remove it from
                    // _fallingObjects.
                    for (int i = _fallingObjects.Count - 1; i >= 0; i--)
                    {
                        /// Makes the timers stop trying to update anything before everything is disposed
                        _fallingObjects[i].Dispose();
                    }

                    _fallingObjects.Clear();

                    foreach (IGraphic unusedWrappers in _poolOfWrappers)
                    {
                        /// removes 20 unused wrapper graphics at the end of the game
                        unusedWrappers.Dispose();
                    }

                    foreach (var unusedFallingObject in _initializedFallingGraphics)
                    {
                       foreach (IGraphic unusedFallingObjectGraphics in unusedFallingObject.Value.InitializedGraphics)
                       {
                           ///removes all remaining graphics that are not being used
                           unusedFallingObjectGraphics.Dispose();
                       }
                    }
                    break;

                case 1:
                    NavBar.EnableButton(NavBarButton.Instructions, false);
                    NavBar.LegacyShow(false, false);
                    
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
                    EnableUserInput(15000);

                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// initializes the media graphics and animations that change according to scene.
        /// Also fills the side counter graphics and the array of 20 wrapper graphics.
        /// </summary>
        protected void InitGraphics(string fallingObject, string point, string bg)
        {
            _poolOfWrappers = new List<IGraphic>();

            _currentFallingObjectName = fallingObject;
            _pointCounterName = point;
                        
            switch (bg)
            {
                case "bg_coconut":
                    _sceneBackgroundStatic = InitializeGraphic("bg_coconut", isVisible: false);
                    _sceneBackgroundAnimation = null;
                    break;

                case "volcano_anim":
                    _sceneBackgroundStatic = InitializeGraphic("volcano", isVisible: false);
                    _sceneBackgroundAnimation = InitializeAnimation("volcano_anim");
                    break;

                case "waterfall_anim":
                    _sceneBackgroundStatic = InitializeGraphic("waterfall", isVisible: false);
                    _sceneBackgroundAnimation = InitializeAnimation("waterfall_anim");
                    break;

                default:
                    LoggingManager.Warning("unexpected background media name: " + bg);
                    _sceneBackgroundStatic = InitializeGraphic(bg, isVisible: false);
                    break;
            }

            // The counter uses MaxWrapperObjects (20) graphics, which equals MaxPoints, so every
            // point value from 0 to 19 has a slot.
            for (int i = 0; i < MaxWrapperObjects; i++) _sideCounterPoints.Add(InitializeGraphic(_pointCounterName, isVisible: false));

            FillWrapperPool();
        }

        /// <summary>
        /// Instead of wrapper graphics being initialized, reinitialized, and then reloaded
        /// multiple times every time an object falls, the wrapper graphics are recycled 
        /// each round, and more graphics are initialized and loaded whenever the pool gets low.
        /// This solves an issue where initializing and reinitializing graphics too often causes slow 
        /// loading times between objects falling for users.
        /// </summary>
        private void FillWrapperPool()
        {
            // The pool is refilled to 20 only when it holds 10 or fewer. It is created fresh in
            // InitGraphics and is never drained here, so this call fills it once.
            if (_poolOfWrappers.Count <= MaxWrapperObjects * 0.5f)
            {
                for (int i = _poolOfWrappers.Count; i < MaxWrapperObjects; i++) _poolOfWrappers.Add(InitializeGraphic(_currentFallingObjectName, isVisible: false));
            }
        }

        private void IncrementWrapperCounter()
        {
            _wrapperCounter++;
            if (_wrapperCounter >= MaxWrapperObjects)
            {
                _wrapperCounter = 0;
            }
        }

        /// <summary>
        /// This creates the randomness of which object falls in the activity.
        /// Also prevents the same falling object from being chosen twice in a row.
        /// </summary>
        /// <returns>the random number</returns>
        private int ChooseRandomNumber()
        {
            var randomNumber = 0;
            do
            {
                // The range is two wider than the word list, and both extra values map to the
                // current target index. With five words, Next(0, 7) makes the target come up about
                // 3 in 7 draws instead of 1 in 5.
                randomNumber = RandomFactory.Next(0, _fallingObjectNames.Length + 2);
                // The index of the target word equals _timesThrough, because the shuffled word
                // list is also the order in which rounds name their target.
                if (randomNumber >= _fallingObjectNames.Length) randomNumber = _timesThrough;
            }
            while (randomNumber == _prevChosenNumber);

            _prevChosenNumber = randomNumber;

            return randomNumber;
        }


        /// <summary>
        /// This is a timer that controls the falling object loop.
        /// 
        /// This game loop dynamically reinitializes existing graphics and objects,
        /// and recycles 15 graphics for each word.
        /// This way, no more loading, instantiating, and reusing the timers is needed.
        /// 
        /// The info from the previous falling object must be reset before the next one falls.
        /// 
        /// Additionally, the static images that cover the falling object must dynamically change
        /// when the scene changes.
        /// </summary>
        protected void GameLoopFired(object sender, ActivityTimerEventArgs e)
        {
            // The next drop delay is Next(700) + 400, a value from 400 to 1099 ms. It is set on
            // every tick, so only the first drop uses the 300 to 699 ms interval chosen in
            // Game_State.
            _gameLoopTimer.Interval = RandomFactory.Next(DropIntervalMax) + DropIntervalMax - DropIntervalMin;

            var randomNumber = ChooseRandomNumber();

            // Each word cycles through its MaxObjectsFalling (15) preloaded graphics. A graphic is
            // reused once the pointer wraps, even if it is still falling, when more than 15 of one
            // word are dropped in quick succession.
            var currentGraphicList = _initializedFallingGraphics[_fallingObjectNames[randomNumber]].InitializedGraphics;
            var currentPointer = _initializedFallingGraphics[_fallingObjectNames[randomNumber]].NextGraphicPointer;

            // Wrappers are taken round-robin from the pool of 20 and never removed, so a wrapper
            // is reused after 20 drops.
            var fallingObject = new FallingObject(currentGraphicList[currentPointer], 
                                                  _poolOfWrappers[_wrapperCounter], 
                                                  _sceneEnum, 
                                                  this.RandomFactory);

            _initializedFallingGraphics[_fallingObjectNames[randomNumber]].IncrementNextGraphicPointer(MaxObjectsFalling);
            IncrementWrapperCounter();

            // Correct must be set on every drop, because objects are recycled and the handlers
            // clear the flag when an object finishes.
            if (randomNumber == _timesThrough) fallingObject.Correct = true;
            _fallingObjects.Add(fallingObject);

            fallingObject.Pressed += FallingObject_Pressed;
            fallingObject.DropCompleted += FallingObject_DropCompleted;
            fallingObject.Enable();
            fallingObject.Drop(_fallingObjects, _sceneEnum);
        }

        /// <summary>
        /// End condition of point gathering.  If there are points, the side counter increments 
        /// in case the player loses.
        /// </summary>
        protected void NextStepFired(object sender, ActivityTimerEventArgs e)
        {
            // Points scored just before the timeout may still be shrinking, so the highest slot is
            // filled now to show the full count.
            if (_points > 0) IncrementSidePointCounterGraphics(_points - 1); 
            NextStep();
        }

        protected void NextStep()
        {
            _gameLoopTimer.Stop();
            _nextStepTimer.Stop();

            _timesThrough++;

            // _timesThrough runs 0, 1 and 2, so at most three rounds are played (TotalTimesThrough
            // + 1) before the end state.
            if (_timesThrough > TotalTimesThrough || _points >= MaxPoints)
            {
                _timesThrough = 0;
                // NextStep can run from both the shrink handler and the timer. The flag keeps the
                // state from being entered twice.
                if (!_enteredEndGameState) StateManager.GoToState(EndGameState);
            }
            else
            {
                foreach (FallingObject fallingObject in _fallingObjects)
                {
                    // Objects still on screen are recycled at once. Their graphics stay in the
                    // per-word pools for later drops.
                    fallingObject.ResetContainerSize();
                    fallingObject.Invisible();
                    fallingObject.Correct = false;
                }

                _fallingObjects.Clear();
                // The game resumes at interaction 3, which replays the instruction for the new
                // target and skips the audio and timer setup in interactions 0 to 2.
                if (!_enteredEndGameState) StateManager.GoToState(GameState, 3);
            }
        }

        /// <summary>
        /// This receives the falling object that has fallen all the way down, 
        /// and resets the correct values and container size, 
        /// and makes the object invisible again.  
        /// Pressed event is also unsubscribed for this falling object.
        /// </summary>
        protected void FallingObject_DropCompleted(object sender, EventArgs e)
        {
            FallingObject fallingObject = (FallingObject)sender;

            _fallingObjects.Remove(fallingObject);

            fallingObject.ResetContainerSize();
            fallingObject.Invisible();
            fallingObject.Correct = false;
            fallingObject.Pressed -= FallingObject_Pressed;
        }

        /// <summary>
        /// When a falling object is touched, its correct property is checked, and
        /// if it is correct, the current points are stored as the falling object's point value,
        /// it shrinks based on the scene, the counter is incremented, 
        /// and the correct/incorrect sounds and the target word are also played.
        /// </summary>
        protected void FallingObject_Pressed(object sender, PressEventArgs e)
        {
            ((FallingObject)sender).Disable();

            // The object is already cast and disabled above, so the null check here only guards
            // the scoring branch.
            FallingObject fallingObject = sender as FallingObject;
            if (fallingObject != null && fallingObject.Correct)
            {
                AudioManager.Play(new AudioSequence(_correct, _fallingObjectAudios[_timesThrough]));
                fallingObject.ShrinkCompleted += FallingObject_ShrinkCompleted;
                // The point value is captured before _points increments. It then indexes both the
                // shrink target slot and the side counter graphic filled when the shrink
                // completes.
                fallingObject.PointValue = _points;

                switch (_sceneEnum)
                {
                    case Scene.Coconut:
                    case Scene.Waterfall:
                        // Counter slots stack upward from y=569 in 25 px steps (point 0 at 569,
                        // point 19 at 94). The volcano scene uses 491 in 21 px steps. These must
                        // match IncrementSidePointCounterGraphics.
                        fallingObject.Shrink(new Point(PointX, 569 - 25 * _points), TimeToShrink);
                        break;

                    case Scene.Volcano:
                        fallingObject.Shrink(new Point(PointX, 491 - 21 * _points), TimeToShrink);
                        break;
                }
                
                _points++;

                // Presses during a shrink can push _points past 20. It is clamped so the slot
                // index stays within the 20 counter graphics.
                if (_points > MaxPoints) _points = MaxPoints;
                // When the maximum is reached, the last slot is filled at once instead of waiting
                // for the shrink.
                if (_points >= MaxPoints) IncrementSidePointCounterGraphics(fallingObject.PointValue);
            }
            else
            {
                // A wrong touch repeats the current target word after the error sound, to remind
                // the child what to look for.
                AudioManager.Play(new AudioSequence(_incorrect, _fallingObjectAudios[_timesThrough]));
            }
        }

        /// <summary>
        /// Once the falling object shrinks, the sprite is removed from the falling object list
        /// and the container size and correct values are reset.
        /// </summary>
        protected void FallingObject_ShrinkCompleted(object sender, EventArgs e)
        {
            FallingObject fallingObject = sender as FallingObject;

            if(_fallingObjects != null) _fallingObjects.Remove(fallingObject);

            if (fallingObject != null)
            {
                fallingObject.ResetContainerSize();
                fallingObject.Invisible();
                fallingObject.Correct = false;
                fallingObject.Pressed -= FallingObject_Pressed;

                IncrementSidePointCounterGraphics(fallingObject.PointValue);
            }

            // The thresholds are per round: round 0 ends once points pass 6, round 1 at 14, and
            // any round at MaxPoints (20). _points is never reset between rounds, so these are
            // cumulative totals, not per-round counts.
            if (_points >= MaxPoints || _points > 6 && _timesThrough == 0 || _points >= 14 && _timesThrough == 1)
            {
                NextStep();
            }               
        }

        /// <summary>
        /// This method updates the point counter along the side of the scene,
        /// and fills in the next point dynamically based on the scene.
        /// </summary>
        private void IncrementSidePointCounterGraphics(int pointValue)
        {
            switch (_sceneEnum)
            {
                case Scene.Volcano:
                    // Out-of-range point values are ignored instead of throwing.
                    if(pointValue < _sideCounterPoints.Count) _sideCounterPoints[pointValue].Location = new Point(PointX, 491 - 21 * pointValue);
                    break;
                case Scene.Coconut:
                case Scene.Waterfall:
                    if (pointValue < _sideCounterPoints.Count) _sideCounterPoints[pointValue].Location = new Point(PointX, 569 - 25 * pointValue);
                    break;
            }
        }
        
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct6":
                    NavBar.Highlight(NavBarButton.Instructions);
                    break;
            }

            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                case "Instruct6":
                    NavBar.Unhighlight(NavBarButton.Instructions);
                    break;
            }

            base.AudioManager_AudioStopped(sender, e);
        }

        public override void Dispose()
        {
            if (_gameLoopTimer != null)
            {
                _gameLoopTimer.Dispose();
            }
            if (_nextStepTimer != null)
            {
                _nextStepTimer.Dispose();
            }
            base.Dispose();
        }
    }
}
