using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Static;
using ValneRex.UI;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix;

namespace SelvoVel.FluentReader {
	// This is an abstract module class for activity modules which run in
	//  discrete states, waiting at an interaction until all the changes
	//  that happen at one state are finished before moving on to the next state.
	abstract class BaseMultiStateActivityModule : IAutomationActivityModule {



		#region States
		// State 0 sets up the module (waits for downloads and plays the pre audio),
		//  then the module changes to state 1. Every state other than 0 and FINISH
		//  is run by InternalRun().
		// Call FinishModule() to change to the FINISH state.


		#region Repeating States

		// This state is reached when the module has finished. It plays the post audio,
		//  sets Done to true and, if DisposeOnEnd is set, disposes the module. After
		//  that every interaction is repeated.
		private const int FINISH = int.MinValue;
		#endregion

		// The interactions of a state that does its work in one step: the step, and the
		// interaction after it, where the state is done.
		protected const int STATE_BEGIN = 0;
		protected const int STATE_DONE = 1;
		#endregion

		#region Modules
		/// <summary>
		/// Set only by FinishModule and readable only once Done is true.
		/// </summary>
		private IActivityModule _nextModule;
		#endregion
		#region Audios


		private IAudio _preAudio;

		private IAudio _postAudio;

		private IAudio _repeatAudio;
		#endregion

		#region Collections
		// This is constructed when this instance is constructed to an empty IEnumerable<DownloadWaitEvent>.
		private readonly HashSet<DownloadWaitEvent> _downloadWaits;
		#endregion
		#region Managers

		// This is passed into the constructor and is not null or changed after.
		public IStateManager _stateManager;


		public IAudioManager _audioManager;


		public ITimeOutManager _timeoutManager;


		public INavBar _navbar;
		#endregion
		#region Data

		/// <summary>
		/// 0 is setup, FINISH is wrap-up, and every other value is handled by InternalRun.
		/// </summary>
		private int State;

		private string _moduleID;

		private bool _done;

		private bool _enableInputOnEnd;

		private bool _pauseOnlyOnEnable;

		private bool _disableInputOnBeginning;

		private bool _disposeOnEnd;

		private Dictionary<string, IActivityModule> _connections;
		#endregion
		#region Abstract Method Definitions
		// To implement a new activity module:
		// Write the InternalRun() method, switching on the current interaction
		//  of the state manager, and call FinishModule() when the module is done.

		///  Runs the current interaction of every state other than the
		///  beginning and finishing states.
		protected abstract void InternalRun();
		#endregion
		#region Virtual Methods
		/// <summary>
		/// This is all sprites that should be automatically highlighted on touch by the UIManager.
		/// </summary>
		public virtual IDictionary<string, ISprite> Clickables {
			get {
				return new Dictionary<string, ISprite>();
			}
		}
		#endregion

		#region Module Data
		/// <inheritdoc />
		public string ModuleID {
			get => _moduleID;
			set => _moduleID = value;
		}

		///<summary> Whether or not the modules reaches a terminating state.</summary>
		public bool Done {
			get => _done;
			private set => _done = value;
		}
		#endregion
		#region Transitions

		/// Gets the next module given to FinishModule. Will throw an exception if the module is not done.
		public IActivityModule NextModule {
			get {
				if (!Done) throw new InvalidOperationException("Can't get NextModule until the current module is done running (when Done is true).");
				return _nextModule;
			}
			private set {
				_nextModule = value;
			}
		}

		/// <summary>
		/// See EnableInputOnEnd property in Module. Default: false.
		/// </summary>
		public virtual bool EnableInputOnEnd {
			get => _enableInputOnEnd;
			set => _enableInputOnEnd = value;
		}

		/// <summary>
		/// See PauseOnlyOnEnable property in Module. Default: false.
		/// </summary>
		public virtual bool PauseOnlyOnEnable {
			get => _pauseOnlyOnEnable;
			set => _pauseOnlyOnEnable = value;
		}

		public virtual bool DisableInputOnBeginning {
			get => _disableInputOnBeginning;
			set => _disableInputOnBeginning = value;
		}

		///<summary>Whether or not to call Dispose() when reaching a terminating state.</summary>
		public bool DisposeOnEnd {
			get => _disposeOnEnd;
			set => _disposeOnEnd = value;
		}
		#endregion

		#region Audios
		/// <summary>
		/// Audio that is played before the activity starts.
		/// </summary>
		public IAudio PreAudio {
			get {
				return _preAudio;
			}
			set {
				// The old audio's wait is removed only when no other audio slot shares it, so a
				// shared download is still waited on.
				if (_preAudio != null && (_postAudio != _preAudio) && (_repeatAudio != _preAudio)) _downloadWaits.Remove(_preAudio.Download());
				_preAudio = value;
				if (value != null) AddDownloadable(_preAudio);
			}
		}

		/// <summary>
		/// Audio that is played when the module finishes.
		/// </summary>
		public IAudio PostAudio {
			get {
				return _postAudio;
			}
			set {
				if (_postAudio != null && (_preAudio != _postAudio) && (_repeatAudio != _postAudio)) _downloadWaits.Remove(_postAudio.Download());
				_postAudio = value;
				if (value != null) AddDownloadable(_postAudio);
			}
		}

		public IAudio RepeatAudio {
			get {
				return _repeatAudio;
			}
			set {
				if (_repeatAudio != null && (_preAudio != _repeatAudio) && (_postAudio != _repeatAudio)) _downloadWaits.Remove(_repeatAudio.Download());
				_repeatAudio = value;
				if (value != null) AddDownloadable(_repeatAudio);
			}
		}
		#endregion

		#region Connections
		/// <inheritdoc />
		public Dictionary<string, IActivityModule> Connections {
			get => _connections;
			private set => _connections = value;
		}

		#endregion

		#region Constructor
		protected BaseMultiStateActivityModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar) {
			_stateManager = stateManager;
			_audioManager = audioManager;
			_timeoutManager = timeoutManager;
			_navbar = navbar;
			_downloadWaits = new HashSet<DownloadWaitEvent>();
			Done = false;
			NextModule = null;
			State = 0;
			Connections = new Dictionary<string, IActivityModule>();
		}
		#endregion

		/// <summary>
		/// Called once per interaction by the state manager; the current State chooses which
		/// handler runs.
		/// </summary>
		public void Run() {
			// run and use an switch state to see if the code controlling
			//  the beginning and ending of the module is done
			switch (State) {
			case 0:
				SetupModule();
				break;
			case FINISH:
				WrapupModule();
				break;
			default:
				InternalRun();
				break;
			}
		}

		/// <summary>
		/// Controls the beginning state of the module.
		/// </summary>
		private void SetupModule() {
			switch (_stateManager.Interaction) {
			// Downloads are awaited before any audio plays, so the pre audio is ready when
			// interaction 1 starts.
			case 0:
				if (DisableInputOnBeginning) DisableUserInput();
				WaitForDownloads();
				break;
			case 1:
				if (PreAudio != null)
					_stateManager.WaitFor(_audioManager.Play(PreAudio, false));
				if (RepeatAudio != null) _audioManager.SetLastInstruction(RepeatAudio);
				break;

			case 2:
				// Changing to state 1 also resets the interaction to 0, so InternalRun starts at
				// its first interaction.
				ChangeState(1);
				break;
			
			default:
				_stateManager.RepeatInteraction();
				break;
			}
		}

		/// <summary>
		/// Controls the ending of the module.
		/// </summary>
		private void WrapupModule() {
			switch (_stateManager.Interaction) {
			case 0:
				if (PostAudio != null)
					_stateManager.WaitFor(_audioManager.Play(PostAudio, false));
				break;
			case 1:
				if (EnableInputOnEnd) EnableUserInput();
				// Done is set only after the post audio has ended, so NextModule becomes readable
				// at that point.
				Done = true;
				break;
			case 2:
				if (DisposeOnEnd) Dispose();
				// don't advance (so the state is stuck here) to so that the program is never stuck waiting at interaction 0 of a new state
				break;
			// Once wrap-up is complete the module repeats its last interaction indefinitely rather
			// than advancing.
			default:
				_stateManager.RepeatInteraction();
				break;
			}
		}

		public virtual void Dispose() { }
		#region Static State Changes
		/// <summary>
		///  Sets this activity state to the given state and
		///  tells the state manager to immediately go to interaction 0.
		/// </summary>
		/// <param name="state"> The state to change to. </param>
		protected void ChangeState(int state) {
			// The state is set before the jump to interaction 0 so the next Run call goes to the
			// new state's handler.
			State = state;
			_stateManager.GoToInteraction(0);
		}
		#endregion

		#region Internal Protected methods
		/// <summary>
		/// Used to add a downloadable to be waited upon before starting the activity.
		/// </summary>
		/// <param name="downloadable"> The IDownloadable to be added. </param>
		protected void AddDownloadable(IDownloadable downloadable) {
			// The highlight and gray sprites of a graphic are awaited as well, so every look of
			// the graphic is ready before the module starts.
			_downloadWaits.Add(downloadable.Download());
			IGraphic graphic = downloadable as IGraphic;
			if (graphic == null) return;
			var highlight = graphic.HighlightSprite as IDownloadable;
			if (highlight != null) _downloadWaits.Add(highlight.Download());
			var gray = graphic.GraySprite as IDownloadable;
			if (gray != null) _downloadWaits.Add(gray.Download());
		}

		/// <summary>
		/// Used to wait for all of the added downloads to complete.
		/// </summary>
		protected void WaitForDownloads() {
			// Waits on every download added so far; anything added after setup's interaction 0 is
			// not awaited.
			_stateManager.WaitFor(_downloadWaits.Cast<WaitEvent>().ToArray());
		}

		/// <summary>
		/// Finishes the module and sets the module that follows it.
		/// </summary>
		/// <param name="transition"> The module that follows when the module has finished. </param>
		protected void FinishModule(IActivityModule transition) {
			NextModule = transition;
			ChangeState(FINISH);
		}

		/// <summary>
		/// Adds a ms delay by waiting at a wait event.
		/// </summary>
		/// <param name="interval"> How many ms to wait. Must be non-zero. </param>
		/// <param name="timerFactory"> The factory that creates the timer. </param>
		protected void WaitForDelay(int interval, IActivityTimerFactory timerFactory) {
			// The true flag is passed on to TimerWaitEvent together with the interval.
			_stateManager.WaitFor(new TimerWaitEvent(timerFactory, interval, true));
		}

		/// <summary>
		/// Adds a connection with the given name and no module.
		/// </summary>
		/// <param name="connection"></param>
		protected void AddConnection(string connection) {
			// Registers the name with a null module, so reading the connection returns null until
			// a module is assigned.
			Connections[connection] = null;
		}
		#endregion 

		#region Private Helper Methods
		/// <summary>
        ///  Enables the user input, starts the timeout and shows the nav bar.
        /// </summary>
		protected void EnableUserInput() {
			UserInput.Enable();
            // The timeout is restarted with 15000 ms, that is 15 seconds, each time input is
            // enabled.
            _timeoutManager.Start(15000);
            _navbar.LegacyShow(false, PauseOnlyOnEnable);
        }

        /// <summary>
        ///  Disables the user input, stops the timeout and hides the nav bar.
        /// </summary>
        protected void DisableUserInput() {
            UserInput.Disable();
            _timeoutManager.Stop();
            _navbar.LegacyHide(false);
        }

        /// <summary>
        /// Highlights sender if it is highlightable when the UIManager
        /// triggers the onPressBegan event
        /// </summary>
        /// <param name="sender"> The object that preseed the button. </param>
        /// <param name="pressEventArgs"> The pressEventArgs that accompanies the trigger. </param>
        protected void HighlightableOnPressBegan(object sender, PressEventArgs pressEventArgs){
        	IHighlightable button = sender as IHighlightable;
        	if (button == null) return;
        	button.Highlight();
        }

        /// <summary>
        /// Unighlights sender if it is highlightable when the UIManager
        /// triggers the onPressEnded event
        /// </summary>
        /// <param name="sender"> The object that preseed the button. </param>
        /// <param name="pressEventArgs"> The pressEventArgs that accompanies the trigger. </param>
        protected void HighlightableOnPressEnded(object sender, PressEventArgs pressEventArgs){
        	IHighlightable button = sender as IHighlightable;
        	if (button == null) return;
        	button.Unhighlight();
        }
        #endregion
    }
}
