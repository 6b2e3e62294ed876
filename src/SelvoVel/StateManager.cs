using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;

namespace SelvoVel
{
    /// <summary>
    /// Runs the current activity's [State] methods, one step a frame: the current state's method
    /// is called once for the current interaction and switches on Interaction. After it returns, a
    /// queued GoToState moves to that state at interaction 0 (or the one given), otherwise
    /// RepeatInteraction keeps the interaction, otherwise an interaction set by GoToInteraction
    /// stands, otherwise the interaction goes up by one. WaitFor does not block: the next step runs
    /// only once every event it was given has finished, and a step that waits moves on after its
    /// wait even if it also asked to repeat (a test's default case repeating its activity's step).
    /// </summary>
    public class StateManager : ComponentBase, IStateManager
    {
        private readonly ILogger _logger;

        /// <summary>
        /// State number to the method that runs it, bound to the current activity.
        /// </summary>
        private readonly Dictionary<int, Action> _states = new Dictionary<int, Action>();
        private readonly Dictionary<int, string> _stateNames = new Dictionary<int, string>();

        private readonly List<WaitEvent> _waitEvents = new List<WaitEvent>();
        private readonly List<Action> _actions = new List<Action>();
        private readonly List<IInterruptible> _interruptibles = new List<IInterruptible>();

        private int _state = Framework.State.Begin;
        private int _interaction;
        private int _waitInteraction;

        /// <summary>
        /// True while a state method runs. GoToState is then queued until it returns; outside a
        /// step (press handlers, timers) it takes effect at once.
        /// </summary>
        private bool _inStep;
        private bool _stateQueued;
        private int _queuedState;
        private int _queuedInteraction;
        private bool _repeatInteraction;
        private bool _interactionSet;

        /// <summary>
        /// Goes up on every Start and Dispose, so a step that ends the activity (and perhaps starts
        /// the next one) leaves the new run's position alone.
        /// </summary>
        private int _run;

        private bool _timingInitialLoad;
        private float _initialLoadStart;

        public StateManager(GameObjectBase gameObject, ILogger logger, ITime time, IPauseManager pauseManager) : base(gameObject)
        {
            _logger = logger;
            Time = time;
            InitialDownloadingTime = -1;
            pauseManager.Add(this);
        }

        #region Events

        public event EventHandler<ExceptionCaughtEventArgs> ExceptionCaught;

        /// <summary>
        /// Raised when a set of waits that held downloads has finished.
        /// </summary>
        public event EventHandler<DateTimeEventArgs> FinishedDownloadingMedia;

        #endregion

        #region Properties

        public ITime Time { get; set; }

        public IActivity Activity { get; set; }

        public int State
        {
            get { return _state; }
        }

        public int Interaction
        {
            get { return _interaction; }
        }

        /// <summary>
        /// The interaction of the last step run, which is the step being waited on while IsWaiting.
        /// </summary>
        public int WaitInteraction
        {
            get { return _waitInteraction; }
        }

        public bool IsWaiting
        {
            get
            {
                // A copy, because IsFinished getters may change the waits or registered actions.
                foreach (var waitEvent in _waitEvents.ToArray())
                {
                    if (!waitEvent.IsFinished)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsWaitingOnDownloadsOnly
        {
            get
            {
                var unfinished = _waitEvents.ToArray().Where(w => !w.IsFinished).ToList();
                return unfinished.Count > 0 && unfinished.All(w => w is DownloadWaitEvent);
            }
        }

        /// <summary>
        /// Set by WaitFor and cleared when the waits are cleared.
        /// </summary>
        public bool AlreadyWaiting { get; set; }

        public IEnumerable<WaitEvent> WaitEvents
        {
            get { return _waitEvents; }
        }

        public WaitState WaitState
        {
            get
            {
                if (Activity == null || !HasStartBeenCalled)
                {
                    return WaitState.Inactive;
                }
                if (IsPaused)
                {
                    return WaitState.InteractionBlocked;
                }
                return IsWaitingOnDownloadsOnly ? WaitState.Loading : WaitState.Interacting;
            }
        }

        /// <summary>
        /// Milliseconds; activities set it before a long load.
        /// </summary>
        public int LoadingScreenWaitTime { get; set; }

        /// <summary>
        /// Milliseconds from StartTimingInitialLoad to the first state step.
        /// </summary>
        public int InitialLoadingTime { get; private set; }

        /// <summary>
        /// Milliseconds from StartTimingInitialLoad until the first downloads finished; -1 until
        /// then.
        /// </summary>
        public int InitialDownloadingTime { get; private set; }

        #endregion

        #region IPausable

        public bool HasStartBeenCalled { get; set; }

        public bool HasOnStartedBeenCalled { get; set; }

        public int PauseCount { get; set; }

        public bool IsPaused
        {
            get { return PauseCount > 0; }
        }

        /// <summary>
        /// Steps run only while this is true.
        /// </summary>
        public bool IsPlaying
        {
            get { return HasStartBeenCalled && !IsPaused; }
        }

        public void OnStart()
        {
        }

        public void OnStop()
        {
        }

        public void OnPause()
        {
            _logger.Debug("StateManager: Paused at " + Position);
        }

        public void OnResume()
        {
            _logger.Debug("StateManager: Resumed at " + Position);
        }

        #endregion

        #region Run

        /// <summary>
        /// Maps the activity's [State] methods by number. Base types are read first, so a method
        /// of a more derived type (a new or override one) wins for the same number.
        /// </summary>
        public void CreateStateMappings()
        {
            _states.Clear();
            _stateNames.Clear();

            var types = new List<Type>();
            for (var type = Activity.GetType(); type != null; type = type.BaseType)
            {
                types.Insert(0, type);
            }

            foreach (var type in types)
            {
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    foreach (StateAttribute attribute in method.GetCustomAttributes(typeof(StateAttribute), true))
                    {
                        _states[attribute.State] = (Action)Delegate.CreateDelegate(typeof(Action), Activity, method);
                        _stateNames[attribute.State] = method.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the activity at its lowest non-negative state, interaction 0. Waits added before
        /// (from the activity's constructor or Init) hold back that first step.
        /// </summary>
        public void Start()
        {
            this.Stop();
            _run++;

            // Activities start at 1 or at their lowest number (10, 100, ...); negative numbers
            // such as the reward state -9999 are only reached through GoToState.
            var states = _states.Keys.ToList();
            int first = Framework.State.Begin;
            if (states.Any(s => s >= 0))
            {
                first = states.Where(s => s >= 0).Min();
            }
            else if (states.Count > 0)
            {
                first = states.Min();
            }

            _logger.Info(string.Format("StateManager: Starting {0} (dataset {1})", Activity.ActivityName, Activity.DataSet));
            ChangeState(first, 0);

            this._internal_Start();
        }

        protected override void Update()
        {
            if (Activity == null || !IsPlaying)
            {
                return;
            }

            // A copy, because an action may unregister itself.
            foreach (var action in _actions.ToArray())
            {
                action();
            }

            if (_waitEvents.Count > 0)
            {
                if (IsWaiting)
                {
                    return;
                }
                FinishWaits();
            }

            RunStep();
        }

        private void FinishWaits()
        {
            bool downloads = _waitEvents.Any(w => w is DownloadWaitEvent);
            ClearWaitEvents();

            if (downloads)
            {
                if (_timingInitialLoad && InitialDownloadingTime < 0)
                {
                    InitialDownloadingTime = MillisecondsSinceInitialLoad();
                }
                FinishedDownloadingMedia.RaiseEvent(this, new DateTimeEventArgs(DateTime.Now));
            }
        }

        private void RunStep()
        {
            Action stateMethod;
            if (!_states.TryGetValue(_state, out stateMethod))
            {
                return;
            }

            if (_timingInitialLoad)
            {
                InitialLoadingTime = MillisecondsSinceInitialLoad();
                _timingInitialLoad = false;
            }

            int run = _run;
            int interaction = _interaction;
            _waitInteraction = interaction;
            _stateQueued = false;
            _repeatInteraction = false;
            _interactionSet = false;
            _inStep = true;

            try
            {
                stateMethod();
            }
            catch (Exception exception)
            {
                ShowOrLogException(exception, string.Format("StateManager: {0} threw in {1}", Activity != null ? Activity.ActivityName : "activity", Position));
            }

            _inStep = false;

            // The step ended the activity, and perhaps started the next one: what it queued after
            // that belongs to the old run.
            if (run != _run)
            {
                return;
            }

            if (_stateQueued)
            {
                ChangeState(_queuedState, _queuedInteraction);
            }
            else if (!_interactionSet && (!_repeatInteraction || _waitEvents.Count > 0))
            {
                // A repeated interaction runs again; one the step moved to (even a step that also
                // asked to repeat, or waited) runs next.
                _interaction = interaction + 1;
            }
        }

        private void ChangeState(int state, int interaction)
        {
            string name;
            _stateNames.TryGetValue(state, out name);
            if (name == null)
            {
                _logger.Warning(string.Format("StateManager: {0} has no [State({1})] method", Activity != null ? Activity.ActivityName : "No activity", state));
            }
            _logger.Info(string.Format("StateManager: State {0} -> {1} ({2}) at interaction {3}", _state, state, name, interaction));

            _state = state;
            _interaction = interaction;
        }

        private string Position
        {
            get
            {
                string name;
                _stateNames.TryGetValue(_state, out name);
                return string.Format("state {0} ({1}), interaction {2}", _state, name, _interaction);
            }
        }

        public void ShowOrLogException(Exception exception, string exceptionInfo)
        {
            _logger.Error(exceptionInfo);
            _logger.Exception(exception);
            ExceptionCaught.RaiseEvent(this, new ExceptionCaughtEventArgs { Exception = exception, ExceptionInfo = exceptionInfo });
        }

        #endregion

        #region Position

        public void GoToNextInteraction()
        {
            GoToInteraction(_interaction + 1);
        }

        /// <summary>
        /// Takes effect at once, so Interaction reads the new value straight after.
        /// </summary>
        public void GoToInteraction(int interaction)
        {
            _interaction = interaction;
            // After a GoToState queued in the same step, the interaction is where that state starts.
            _queuedInteraction = interaction;
            _interactionSet = true;
        }

        /// <summary>
        /// The interaction that runs next, once any waits have finished.
        /// </summary>
        public void SetNextInteraction(int interaction)
        {
            GoToInteraction(interaction);
        }

        public void RepeatInteraction()
        {
            _repeatInteraction = true;
        }

        /// <summary>
        /// Starts the current state again at interaction 0.
        /// </summary>
        public void RepeatState()
        {
            GoToState(_state);
        }

        public void GoToState(int state)
        {
            GoToState(state, 0);
        }

        /// <summary>
        /// Inside a step this is queued and the rest of the state method still runs; from a press
        /// handler or timer it moves at once and drops the waits of the old position.
        /// </summary>
        public void GoToState(int state, int interaction)
        {
            if (_inStep)
            {
                _stateQueued = true;
                _queuedState = state;
                _queuedInteraction = interaction;
                return;
            }

            ClearWaitEvents();
            ChangeState(state, interaction);
        }

        /// <summary>
        /// Goes to the lowest registered state above the current one.
        /// </summary>
        public void GoToNextState()
        {
            var next = _states.Keys.Where(s => s > _state).DefaultIfEmpty(_state).Min();
            GoToState(next);
        }

        #endregion

        #region Waits

        /// <summary>
        /// Adds the events to the pending set; null entries are skipped. The current step still
        /// runs to its end, and several calls in one step add up.
        /// </summary>
        public void WaitFor(params WaitEvent[] waitEvents)
        {
            if (waitEvents == null)
            {
                return;
            }

            foreach (var waitEvent in waitEvents)
            {
                if (waitEvent != null)
                {
                    _waitEvents.Add(waitEvent);
                    AlreadyWaiting = true;
                }
            }
        }

        public void ClearWaitEvents()
        {
            _waitEvents.Clear();
            AlreadyWaiting = false;
        }

        /// <summary>
        /// Interrupts the pending waits and the registered interruptibles.
        /// </summary>
        public void Interrupt()
        {
            _logger.Debug("StateManager: Interrupt at " + Position);

            foreach (var waitEvent in _waitEvents.ToArray())
            {
                waitEvent.Interrupt();
            }
            foreach (var interruptible in _interruptibles.ToArray())
            {
                interruptible.Interrupt();
            }
        }

        public void StartTimingInitialLoad()
        {
            _timingInitialLoad = true;
            _initialLoadStart = Time.RealtimeSinceStartup;
            InitialLoadingTime = 0;
            InitialDownloadingTime = -1;
        }

        private int MillisecondsSinceInitialLoad()
        {
            return (int)((Time.RealtimeSinceStartup - _initialLoadStart) * 1000);
        }

        #endregion

        #region Registrations

        /// <summary>
        /// The action runs every frame while the manager runs, waiting or not.
        /// </summary>
        public void RegisterAction(Action a)
        {
            _actions.Add(a);
        }

        public void UnRegisterAction(Action a)
        {
            _actions.Remove(a);
        }

        public void RegisterInterruptible(IInterruptible i)
        {
            _interruptibles.Add(i);
        }

        public void UnRegisterInterruptible(IInterruptible i)
        {
            _interruptibles.Remove(i);
        }

        #endregion

        /// <summary>
        /// Ends the current run: the activity, its states, waits, actions and interruptibles are
        /// dropped. Start runs the next activity on the same manager.
        /// </summary>
        public override void Dispose()
        {
            _run++;
            _states.Clear();
            _stateNames.Clear();
            _actions.Clear();
            _interruptibles.Clear();
            ClearWaitEvents();
            Activity = null;
            _state = Framework.State.Begin;
            _interaction = 0;
            PauseCount = 0;
            this.Stop();
        }
    }
}
