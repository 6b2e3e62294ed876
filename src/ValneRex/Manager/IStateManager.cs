/*
 * Drives an activity as numbered states, each holding numbered interactions, and moves between
 * them directly or after the wait events it holds have finished. It also registers actions and
 * interruptibles, relays update, move, fade and resize callbacks, reports exceptions, and times
 * the initial loading and downloading. It is pausable and disposable, and it carries the activity
 * and the clock it runs against.
 */
using System;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace ValneRex.Manager
{
    public interface IStateManager : IDisposable, IPausable, ICanWait
    {
        ITime Time { get; set; }
        IActivity Activity { get; set; }
        int State { get; }
        int Interaction { get; }
        int WaitInteraction { get; }

        bool IsWaiting { get; }

        bool IsWaitingOnDownloadsOnly { get; }
        bool AlreadyWaiting { get; set; }

        System.Collections.Generic.IEnumerable<WaitEvent> WaitEvents { get; }

        bool Enabled { get; set; }
        GameObjectBase GameObject { get; }

        /// <summary>
        /// This Start is separate from IPausable.OnStart, which this interface also inherits, so
        /// calls to the two do not stand in for each other.
        /// </summary>
        void Start();

        void CreateStateMappings();

        void ShowOrLogException(Exception exception, string exceptionInfo);

        event EventHandler<ExceptionCaughtEventArgs> ExceptionCaught;

        event EventHandler<DateTimeEventArgs> FinishedDownloadingMedia;

        void RegisterAction(Action a);

        void UnRegisterAction(Action a);

        void RegisterInterruptible(IInterruptible i);

        void UnRegisterInterruptible(IInterruptible i);

        void GoToNextInteraction();

        void GoToInteraction(int interaction);

        /// <summary>
        /// Next to RepeatState, this repeats only the current interaction, not the whole state.
        /// </summary>
        void RepeatInteraction();

        /// <summary>
        /// The interaction that runs next, once any waits have finished.
        /// </summary>
        void SetNextInteraction(int interaction);

        /// <summary>
        /// Starts the current state again at interaction 0.
        /// </summary>
        void RepeatState();

        void GoToState(int state);

        /// <summary>
        /// Unlike GoToState(int), this overload names the interaction to enter in the target state.
        /// </summary>
        void GoToState(int state, int interaction);

        void GoToNextState();

        /// <summary>
        /// Accepts any number of wait events through params, including none.
        /// </summary>
        void WaitFor(params WaitEvent[] waitEvents);

        void Interrupt();

        void ClearWaitEvents();

        void OnUpdate();

        void OnMoveCompleted();

        void OnFadeCompleted();

        void OnFadeUpdated(float currentOpacity);

        void OnResizeCompleted();

        int LoadingScreenWaitTime { get; set; }

        int InitialLoadingTime { get; }

        int InitialDownloadingTime { get; }

        void StartTimingInitialLoad();
    }
}
