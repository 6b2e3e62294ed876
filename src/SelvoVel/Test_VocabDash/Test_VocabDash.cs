/*
 * Runs automated play of the VocabDash activity by extending it, so each state handler first runs
 * the base state and then drives input for the current interaction number. In the question state
 * it clicks correct or incorrect choices depending on the test mode. In the run state it queues
 * objects from the spawner in batches, picks one target per batch, and steers the player toward it
 * with arrow keys or simulated swipes. It also checks fruit-count changes and measures run time
 * against test_runTime. The finish state verifies the flow registered by SetFlow and posts the
 * result one step per call, tracked through _automation.State.
 */
namespace SelvoVel.Test_VocabDash {
    using SelvoVel.VocabDash;
    using Lanvania.Automation;
    using QuaviTix;
    using ValneRex;
    using ValneRex.Attributes;
    using ValneRex.Enum.Automation;
    using ValneRex.Factory;
    using ValneRex.Framework;
    using ValneRex.Sprites;
    using UnityEngine;
    using Uniject;
    using System;
    using System.Collections.Generic;
    using KeyCode = QuaviTix.KeyCode;

    [AutomationActivityTest]
    [AutomationMode(TestModes.WinEveryInteraction, true)]
    [AutomationMode(TestModes.LoseEveryInteraction, true)]
    [AutomationMode(TestModes.WinFirstTime, true)]
    public class Test_VocabDash : SelvoVel.VocabDash.VocabDash {
        /// <summary>
        /// Added to the Y of the point taken from the player's position in GetBeginPoint, so every
        /// swipe starts 200 units from the player's projected point.
        /// </summary>
        private const double OffsetY = 200d;
        /// <summary>
        /// How far a swipe's end point is moved from its begin point: along X for left and right,
        /// and subtracted from Y for up.
        /// </summary>
        private const double SwipeDistance = 5d;
        /// <summary>
        /// Tolerance above the expected run time. A measured time passes only inside [test_runTime,
        /// test_runTime + 0.5], so with an expected 30 a time of 30.4 passes while 29.9 or 30.6
        /// logs an error.
        /// </summary>
        private const float TimeBuffer = 0.5f;
        private readonly IAutomation _automation;
        private readonly ILogger _logger;
        private IGraphic _selectedAnswer;
        /// <summary>
        /// Last seen value of the spawner's _spawnCnt. A change in that counter is what triggers
        /// queueing a new batch.
        /// </summary>
        private int _spawnedCount;
        /// <summary>
        /// While true, MoveTheMonkey sends no input. It is cleared when a non-Tiki target is
        /// chosen, and set again when the lanes match or a swipe finishes.
        /// </summary>
        private bool _playerInPosition;
        /// <summary>
        /// Set by GetNextSpawnedObjectToInteractWith according to the kind of target chosen, and
        /// read by CheckIfMonkeyNeedsToJump.
        /// </summary>
        private bool _needToJump;
        /// <summary>
        /// Fruit total seen on the previous check, used to judge the size of each change in the
        /// player's _fruit.
        /// </summary>
        private int _currentFruitCount;
        private float _playerX;
        private float _objectX;
        private float _objectY;
        private float _objectZ;
        private Point _beginPoint;
        private Point _endPoint;
        private int _playersLane;
        private int _objectsLane;
        private int _spawnedTotal;
        private float _runTimer;
        private bool _runTimeChecked;
        /// <summary>
        /// Holds the interaction number read at the start of the most recent state handler call. It
        /// stays -1 until the first such call.
        /// </summary>
        private int _currentInteraction = -1;
        /// <summary>
        /// Makes SelectAnswer alternate between clicking a choice and clicking the check box.
        /// </summary>
        private bool _wasAnswerSelected = false;

        /// <summary>
        /// Spawned objects in arrival order across all batches. They are consumed batch by batch in
        /// CheckToDequeueNextSpawnedObjects.
        /// </summary>
        private readonly Queue<GameObject> _spawnedQueue = new Queue<GameObject>();
        /// <summary>
        /// One batch size per spawn-count change, consumed in order through _dequeueIndex, so each
        /// dequeue takes the same number of objects as were listed when that batch was queued.
        /// </summary>
        private readonly List<int> _numberOfSpawnedObjectsToDequeue  = new List<int>();
        private int _dequeueIndex = 0;
        private GameObject _currentObject = new GameObject();
        private List<GameObject> _spawnedList = new List<GameObject>();
        /// <summary>
        /// Starts true so the first batch can be dequeued at once. It goes false when a target is
        /// chosen, and true again once that target's z reaches the player's z.
        /// </summary>
        private bool _passedCurrentObject = true;  // Used to aggregate spawned object into a custom list
        /// <summary>
        /// Gates the extra per-object logging in the dequeue and target-selection steps.
        /// </summary>
        private bool _debug = false;

        /// <summary>
        /// The automation service is stored before SetupAutomation and SetFlow run, because both of
        /// them use it.
        /// </summary>
        public Test_VocabDash(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory,
        IKeyboard keyboard, IAutomation automation, ICameras cameras) : base(dependencies, progressDotsFactory, keyboard, cameras) {
            _automation = automation;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this);
            _automation.Verbose = true;
            SetFlow();
        }

        [State(1)]
        public void IntroState1() {
            _automation.EmptyAutomationState(Intro_State1, StateManager.State, StateManager.Interaction);
        }

        [State(2)]
        public void QuestionState2() {
            // Once the automation reports the activity should end, LetsGo is called instead of
            // running the state.
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    // The interaction is captured before the base state runs, so the switch below
                    // acts on the value seen at entry even if the base state advances it.
                    _currentInteraction = StateManager.Interaction;

                    // The inner try logs base-state failures as activity errors and still lets the
                    // automation switch below run. Failures in the automation code reach the outer
                    // catch instead.
                    try {
                        Question_State2();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            // Reset so the first SelectAnswer call for this question clicks a
                            // choice rather than the check box.
                            _wasAnswerSelected = false;
                            break;

                        case 1:
                            // Verify that the actual run time matches the expected run time
                            if (!_runTimeChecked) {
                                // Checked once per run: the timer is accumulated in RunState3, and
                                // this flag is cleared there at interaction 0.
                                if ((_runTimer > test_runTime + TimeBuffer) || (_runTimer < test_runTime)) {
                                    _logger.Error(string.Format("Actual run time {0}, did not match expected run time {1}", _runTimer, test_runTime));
                                }
                                else {
                                    _logger.Info(string.Format("@@@@@@@@ INFO @@@@@@@@ - Run time PASSED! Actual: {0}, Expected: {1}", _runTimer, test_runTime));
                                }
                                _runTimeChecked = true;
                            }
                            break;

                        case 4:
                            // Check to see if there is an active mouse click from a previous test
                            if (_automation.Controller.IsProcessingClick) {
                                _automation.Controller.ReleaseMouseButton(0, true);
                            }
                            else {
                                switch (_automation.TestMode) {
                                    case TestModes.WinEveryInteraction:
                                        _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer");
                                        SelectAnswer(test_correctChoice);
                                        break;

                                    case TestModes.WinFirstTime:
                                        // In order to be able to test possible automation mode changes, make the decision based on test_timesIncorrect
                                        _selectedAnswer = (test_timesIncorrect < 2) ? GetNextIncorrectAnswer() : test_correctChoice;
                                        _logger.Info((_selectedAnswer == test_correctChoice) ?
                                            "@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer" : "@@@@@@@@ INFO @@@@@@@@ - Selecting an incorrect answer");
                                        SelectAnswer(_selectedAnswer);
                                        break;

                                    case TestModes.Auto:
                                        // In Auto mode, the automation's answer for the current
                                        // test_timesThru value decides whether to go right.
                                        // Otherwise it uses the same two-wrong-then-right rule as
                                        // WinFirstTime.
                                        if (_automation.GetAnswer(test_timesThru.ToString())) {
                                            _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer");
                                            SelectAnswer(test_correctChoice);
                                        }
                                        else {
                                            // In order to be able to test possible automation mode changes, make the decision based on test_timesIncorrect
                                            _selectedAnswer = (test_timesIncorrect < 2) ? GetNextIncorrectAnswer() : test_correctChoice;
                                            _logger.Info((_selectedAnswer == test_correctChoice) ?
                                                "@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer" : "@@@@@@@@ INFO @@@@@@@@ - Selecting an incorrect answer");
                                            SelectAnswer(_selectedAnswer);
                                        }
                                        break;

                                    case TestModes.LoseEveryInteraction:
                                        // Only one incorrect pick happens here, while
                                        // test_timesIncorrect is 0; after that the correct choice
                                        // is used.
                                        _selectedAnswer = (test_timesIncorrect < 1) ? GetNextIncorrectAnswer() : test_correctChoice;
                                        _logger.Info((_selectedAnswer == test_correctChoice) ?
                                            "@@@@@@@@ INFO @@@@@@@@ - Selecting the correct answer" : "@@@@@@@@ INFO @@@@@@@@ - Selecting an incorrect answer");
                                        SelectAnswer(_selectedAnswer);
                                        break;

                                    // Normal mode sends no input, leaving the question to be
                                    // answered by other means.
                                    case TestModes.Normal:
                                        break;
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        /// <summary>
        /// Calls alternate between a choice click and a check-box click. After a choice is clicked,
        /// the next call clicks test_checkBox and clears the flag, so the call after that picks a
        /// choice again. A disabled choice also leads to the check-box click.
        /// </summary>
        private void SelectAnswer(IGraphic answer) {
            if (answer == null) answer = test_correctChoice;
            if (!_wasAnswerSelected && answer.IsEnabled) {
                _automation.Controller.ClickOnSprite(answer, true);
                _wasAnswerSelected = true;
            }
            else {
                // We've already tried the most recent choice, re-try the question
                _automation.Controller.ClickOnSprite(test_checkBox, true);
                _wasAnswerSelected = false;
            }
        }

        private IGraphic GetNextIncorrectAnswer() {
            // Returns null when every other choice is disabled, and SelectAnswer then uses
            // the correct choice instead.
            IGraphic nextIncorrect = null;

            // Buttons are scanned in array order, so repeated calls return the same lowest-index
            // wrong button for as long as it stays enabled.
            for (var i = 0; i < test_choiceButtons.Length; i++) {
                if (test_choiceButtons[i] != test_correctChoice && test_choiceButtons[i].IsEnabled) {
                    nextIncorrect = test_choiceButtons[i];
                    break;
                }
            }
            return nextIncorrect;
        }

        [State(3)]
        public void RunState3() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;

                    try {
                        Run_State3();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);

                            _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Initialize variables");
                            // The swipe origin is taken from the player's starting position before
                            // any movement input is sent.
                            GetBeginPoint();

                            // Initialize variables
                            _passedCurrentObject = true;
                            _playerInPosition = true;
                            _needToJump = false;
                            _spawnedCount = 0;
                            _spawnedQueue.Clear();
                            _numberOfSpawnedObjectsToDequeue.Clear();
                            _dequeueIndex = 0;
                            _currentFruitCount = 0;
                            // The starting lane comes from the player's current x, so the first
                            // comparison in MoveTheMonkey is made against the lane actually
                            // occupied.
                            _playersLane = GetLane(test_myPlayer.transform.position.x);
                            _runTimer = 0f;
                            _runTimeChecked = false;
                            break;

                        case 4:
                        case 5:
                            // Only interaction 4 adds frame time to the run timer, while
                            // interaction 5 keeps steering without timing.
                            if (_currentInteraction == 4) _runTimer += Time.deltaTime;

                            // The fruit change is judged before new targets are picked. New spawns
                            // are queued before dequeuing so a batch from this call can be taken
                            // at once. The pass check runs last and frees the next batch for a
                            // later call.
                            CheckFruitCount();
                            CheckToQueueNewSpawnedObjects();
                            CheckToDequeueNextSpawnedObjects();
                            MoveTheMonkey();
                            CheckIfMonkeyNeedsToJump();
                            CheckIfMonkeyHasPassedCurrentObject();
                            break;
                    }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        private void CheckFruitCount() {
            // No change means nothing to check. A drop is checked only when the previous count was
            // at least 3: 7 to 4 passes, 7 to 5 logs an error, and 2 to 0 is not checked. A rise
            // must be exactly 5 when _vocabHit is set, so 3 to 8 passes. A rise without _vocabHit
            // is not checked. Either way, the stored count is synced afterwards.
            if (_currentFruitCount == test_myPlayer._fruit) return;
            if (test_myPlayer._fruit < _currentFruitCount) {
                if (_currentFruitCount >= 3 && (_currentFruitCount - test_myPlayer._fruit) != 3) {
                    _logger.Error(string.Format("Fruit count did not decrease by 3 when hitting object: Player={0}, Automation Count={1}",
                            test_myPlayer._fruit, _currentFruitCount));
                }
            }
            else if (test_myPlayer._vocabHit) {
                if (!((test_myPlayer._fruit - _currentFruitCount) == 5)) {
                    _logger.Error(string.Format("Fruit count did not increase by 5 when hitting Vocab word: Player={0}, Automation Count={1}",
                            test_myPlayer._fruit, _currentFruitCount));
                }
            }
            _currentFruitCount = test_myPlayer._fruit;
        }

        private int GetLane(float xPosition) {
            // Lanes are split at ±1.5 on x: x 0 gives lane 1, -3 gives lane 0, and 3 or exactly
            // 1.5 gives lane 2.
            if (xPosition > -1.5 && xPosition < 1.5) {
                return 1;
            }
            if (xPosition < -1.5) {
                return 0;
            }
            return 2;
        }

        private void CheckIfMonkeyHasPassedCurrentObject() {
            // The target counts as passed when its z lies in (0, player z], meaning it has reached
            // or gone past the player. A null target always counts as passed, so dequeuing can
            // continue.
            if (_currentObject != null) {
                if (_currentObject.transform.position.z > 0 && _currentObject.transform.position.z <= test_myPlayer.transform.position.z) {
                    _passedCurrentObject = true;
                }
            }
            else {
                _passedCurrentObject = true;
            }
        }

        private void CheckIfMonkeyNeedsToJump() {
            if (_currentObject == null) return;

            // A jump is sent only for targets flagged by GetNextSpawnedObjectToInteractWith, and
            // never while a jump is already in progress.
            if (!_needToJump || test_myPlayer.IsJumping) return;
            // The jump input fires while the target's z is in [10, 20), so it may be sent on
            // several calls until IsJumping becomes true.
            if (_currentObject.transform.position.z >= 10 && _currentObject.transform.position.z < 20) {
                if (Application.IsTouchScreen) {
                    SwipePlayer(2);
                }
                else {
                    _automation.Controller.SendKey(KeyCode.UpArrow, KeyboardEvent.Changed);
                }

                // For a Vocab target, the fruit count is checked again right after the jump input,
                // not only at the start of the run loop.
                if (_currentObject.ToString().Contains("Vocab")) {
                    CheckFruitCount();
                }
            }
        }

        private void MoveTheMonkey() {
            // Steering happens only after a target has cleared _playerInPosition, and never while
            // the player is still moving between lanes.
            if (_playerInPosition) return;

            // make sure not currently in motion
            if (test_myPlayer.IsMoving) return;

            _playerX = test_myPlayer.transform.position.x;
            _playersLane = GetLane(_playerX);

            // The direction comes from comparing the target's x with the player's x. When the
            // lanes match, the player is marked in position. On touch screens, a finished swipe
            // also sets that flag inside SwipePlayer.
            if (_objectX < _playerX && _playersLane != _objectsLane) {
                if (Application.IsTouchScreen) {
                    SwipePlayer(0);
                }
                else {
                    _automation.Controller.SendKey(KeyCode.LeftArrow, KeyboardEvent.Changed);
                }
            }
            else if (_objectX > _playerX && _playersLane != _objectsLane) {
                if (Application.IsTouchScreen) {
                    SwipePlayer(1);
                }
                else {
                    _automation.Controller.SendKey(KeyCode.RightArrow, KeyboardEvent.Changed);
                }
            }
            else {
                _playerInPosition = true;
            }
        }

        private void CheckToDequeueNextSpawnedObjects() {
            // A new batch is taken only when objects are queued and the current target has been
            // passed.
            if (_spawnedQueue.Count <= 0 || !_passedCurrentObject) return;

            // Clear local list
            _spawnedList.Clear();

            if (_numberOfSpawnedObjectsToDequeue.Count > 0) {
                if (_debug) _logger.Info("@@@@@@@@ INFO @@@@@@@@ - Dequeue next objects");
                // The next recorded batch size decides how many queued objects form this batch,
                // and the index moves past it even if fewer objects come out.
                _spawnedList = DequeueNextObjects(_numberOfSpawnedObjectsToDequeue[_dequeueIndex]);
                _dequeueIndex++;
                // For an empty batch, the target and the passed flag are left as they were, so the
                // following call moves on to the next recorded batch.
                if (_spawnedList.Count <= 0) return;

                if (_debug) {
                    foreach (var gameObject in _spawnedList) {
                        _logger.Info(string.Format("@@@@@@@@ INFO @@@@@@@@ -    {0}", gameObject));
                    }
                }

                // Setup information about current object
                _currentObject = GetNextSpawnedObjectToInteractWith(_spawnedList);
                if (_currentObject != null) {
                    _objectX = _currentObject.transform.position.x;
                    _objectY = _currentObject.transform.position.y;
                    _objectZ = _currentObject.transform.position.z;
                    _objectsLane = GetLane(_objectX);

                    _passedCurrentObject = false;
                    // A Tiki target needs no lane change, so it is marked in position. Any other
                    // target, including obstacles, makes MoveTheMonkey steer toward its lane.
                    _playerInPosition = GetCurrentObjectName(_currentObject).Equals("Tiki");  //Should only need to swipe for Vocab and Fruit

                    if (_debug) {
                        _logger.Info(string.Format("@@@@@@@@ INFO @@@@@@@@ - Current Object: {0} X, Y, Z = {1},{2},{3}",
                            GetCurrentObjectName(_currentObject), _objectX, _objectY, _objectZ));
                        _logger.Info(string.Format("@@@@@@@@ INFO @@@@@@@@ - Player X = {0}", test_myPlayer.transform.position.x));
                    }
                }
            }
        }

        private void CheckToQueueNewSpawnedObjects() {
            // Queueing happens only when the spawner's counter has changed since the last call, so
            // one spawn event is queued once.
            if (_spawnedCount == test_mySpawner._spawnCnt) return;

            _spawnedCount = test_mySpawner._spawnCnt;
            // Null entries in the spawner's list are skipped when enqueuing, while the recorded
            // batch size is the list's full count.
            foreach (var obj in test_mySpawner.spawnedObjects) {
                if (obj == null) {
                    continue;
                }
                _spawnedQueue.Enqueue(obj);
            }

            _spawnedTotal = test_mySpawner.spawnedObjects.Count;
            _numberOfSpawnedObjectsToDequeue.Add(_spawnedTotal);
        }

        /// <summary>
        /// Objects are matched by substring of their ToString text. The first Vocab (jump) or Tiki
        /// (no jump) in list order is returned at once. A Fruit is remembered and clears the jump
        /// flag, with the last fruit seen winning. Any other object is taken as a jump target only
        /// if no fruit has been seen yet. For example, [Rock, Fruit] gives Fruit with no jump,
        /// [Rock, Vocab] gives Vocab with a jump, and [Stump] gives Stump with a jump.
        /// </summary>
        private GameObject GetNextSpawnedObjectToInteractWith(List<GameObject> currentSpawnedObjects) {
            GameObject spawnedObject;
            var isFruitAvailable = false;
            if (_debug) {
                _logger.Info("@@@@@@@@ INFO @@@@@@@@");
                _logger.Info(string.Format("@@@@@@@@ INFO @@@@@@@@ - List of {0} next spawned object", currentSpawnedObjects.Count));
                foreach (var gameObject in currentSpawnedObjects) {
                    spawnedObject = gameObject;
                    _logger.Info(string.Format("@@@@@@@@ INFO @@@@@@@@ -    {0}", spawnedObject));
                }
            }

            var obstacle = new GameObject();
            foreach (var gameObject in currentSpawnedObjects) {
                spawnedObject = gameObject;
                if (spawnedObject.ToString().Contains("Vocab")) {
                    _needToJump = true;
                    return spawnedObject;
                }
                if (spawnedObject.ToString().Contains("Tiki")) {
                    _needToJump = false;
                    return spawnedObject;
                }
                if (spawnedObject.ToString().Contains("Fruit")) {
                    _needToJump = false;
                    obstacle = spawnedObject;
                    isFruitAvailable = true;
                    continue;
                }
                if (!isFruitAvailable) {
                    _needToJump = true;
                    obstacle = spawnedObject;
                }
            }
            return obstacle;
        }

        /// <summary>
        /// Takes up to nextSpawnedTotal objects from the front of the queue, stopping early if the
        /// queue empties. For example, asking for 4 with 2 queued returns 2.
        /// </summary>
        private List<GameObject> DequeueNextObjects(int nextSpawnedTotal) {
            var spawnedTimeList = new List<GameObject>();
            for (var i = 0; i < nextSpawnedTotal; i++) {
                if (_spawnedQueue.Count > 0) {
                    spawnedTimeList.Add(_spawnedQueue.Dequeue());
                }
            }
            return spawnedTimeList;
        }

        private void SwipePlayer(int direction) {
            // A swipe spans several calls. The first call sets the end point and presses at the
            // begin point. Later calls walk the held press toward the end point, and once
            // WalkToPoint reports arrival the button is released, the player is marked in position
            // and a new begin point is taken. The direction argument is ignored while a press is
            // active.
            if (_automation.Controller.IsProcessingClick) {
                if (_automation.Controller.WalkToPoint(ref _beginPoint, _endPoint)) {
                    _automation.Controller.ReleaseMouseButton(0, true);
                    _playerInPosition = true;
                    GetBeginPoint();
                }
            }
            else {
                // 0 - Left, 1 - Right, 2 - Up
                switch (direction) {
                    case 0:
                        _endPoint = _beginPoint;
                        _endPoint.X -= SwipeDistance;
                        break;
                    case 1:
                        _endPoint = _beginPoint;
                        _endPoint.X += SwipeDistance;
                        break;
                    case 2:
                        _endPoint = _beginPoint;
                        _endPoint.Y -= SwipeDistance;
                        break;
                }
                _automation.Controller.ClickOnPoint(_beginPoint, null, 0);
            }
        }

        private void GetBeginPoint() {
            // The swipe origin is the player's position converted to a point, then shifted by
            // OffsetY on Y.
            _beginPoint = test_myPlayer.transform.position.ToPoint();
            _beginPoint.Y += OffsetY;
        }

        private string GetCurrentObjectName(GameObject currentObject) {
            // Names are tested in a fixed order, so an object whose text contains both Fruit and
            // Vocab is named Fruit. Anything unmatched returns its full text after "Unknown: ".
            if (currentObject.ToString().Contains("Fruit")) {
                return "Fruit";
            }
            if (currentObject.ToString().Contains("Vocab")) {
                return "Vocab";
            }
            if (currentObject.ToString().Contains("Stump")) {
                return "Stump";
            }
            if (currentObject.ToString().Contains("Rock")) {
                return "Rock";
            }
            if (currentObject.ToString().Contains("Tiki")) {
                return "Tiki";
            }
            return "Unknown: " + currentObject;
        }


        [State(4)]
        public void CheckState4() {
            // Passes the base check state to EmptyAutomationState with the current state and
            // interaction, adding no test input.
            _automation.EmptyAutomationState(Check_State4, StateManager.State, StateManager.Interaction);
        }

        [State(5)]
        public void FinishState5() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            }
            else {
                try {
                    _currentInteraction = StateManager.Interaction;

                    try {
                        Fin_State5();
                    }
                    catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                    }

                    switch (_currentInteraction) {
                        case 0:
                            _automation.VerifyFlow(StateManager.State, _currentInteraction);
                            break;

                        case 4:
                            // Interaction 4 advances one step per call: verify flow, log the
                            // result, post it, then mark it posted. The call after that hands
                            // control back with AutomationLetsGo, so at least five calls are
                            // needed.
                            if (!_posted) {
                                switch (_automation.State) {
                                    case 0:
                                        // The final pass flag is replaced by whatever
                                        // VerifyFlowAtEnd returns for the current value.
                                        _passed = _automation.VerifyFlowAtEnd(_passed);
                                        _automation.State++;
                                        break;
                                    case 1:
                                        _logger.Info(string.Format("Final result: {0}, TestMode: {1}, Dataset: {2}", _passed, _automation.TestMode, DataSet));
                                        _automation.State++;
                                        break;
                                    case 2:
                                        _automation.PostFinalResult(_passed);
                                        _automation.State++;
                                        break;
                                    case 3:
                                        _posted = true;
                                        break;
                                }
                            }
                            else {
                                _automation.AutomationLetsGo(this);
                            }
                            break;
                    }
                }
                catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                }
            }
        }

        [State(-9999)]   //Reward screen state
        public void RewardScreenState() {
            if (_automation.CheckToEndActivity()) {
                LetsGo();
            } else {
                try {
                    _currentInteraction = StateManager.Interaction;

                    try {
                        base.RewardScreenState();
                    } catch (Exception ex) {
                        _automation.LogActivityError(ex, StateManager.State, StateManager.Interaction);
                        _automation.PostFinalResult(false);
                    }

                    switch (_currentInteraction) {
                        case 53:
                            _automation.AutomationLetsGo(this);
                            break;
                    }
                } catch (Exception ex) {
                    _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
                    _automation.PostFinalResult(false);
                }
            }
        }

        private void SetFlow() {
            // Registers flow keys "1.0" through "5.0", one per state at interaction 0, each with
            // the value false.
            _automation.Flow.Add(string.Format("{0}.0", 1), false);
            _automation.Flow.Add(string.Format("{0}.0", 2), false);
            _automation.Flow.Add(string.Format("{0}.0", 3), false);
            _automation.Flow.Add(string.Format("{0}.0", 4), false);
            _automation.Flow.Add(string.Format("{0}.0", 5), false);
        }

        /// <summary>
        /// Becomes true after the final result has been posted, which switches FinishState5 to
        /// handing control back.
        /// </summary>
        private bool _posted = false;
        /// <summary>
        /// Starts true and is then set from VerifyFlowAtEnd before it is logged and posted.
        /// </summary>
        private bool _passed = true;
    }
}
