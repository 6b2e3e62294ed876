namespace ValneRex.Framework
{
    /// <summary>
    /// Indicates the object can be started, paused, resumed and stopped.
    /// </summary>
    public interface IPausable
    {
        /// <summary>
        /// These flags and PauseCount have public setters, so a manager can set an object's state
        /// from outside.
        /// </summary>
        bool HasStartBeenCalled { get; set; }

        bool HasOnStartedBeenCalled { get; set; }

        /// <summary>
        /// An int count, so the object can receive more than one pause at the same time.
        /// </summary>
        int PauseCount { get; set; }

        bool IsPaused { get; }

        bool IsPlaying { get; }

        void OnStart();

        void OnStop();

        void OnPause();

        void OnResume();
    }
}
