using System;

namespace ValneRex.Primitives
{
    /// <summary>
    /// Runs actions after a delay, on the game loop.
    /// </summary>
    public interface IDelayHandler : IDisposable
    {
        /// <summary>
        /// Whether an enqueued action is still waiting for its time.
        /// </summary>
        bool WaitingOnDelay { get; }

        /// <summary>
        /// Runs the action once, delaySeconds seconds from now.
        /// </summary>
        void EnqueueAction(Action action, float delaySeconds);
    }
}
