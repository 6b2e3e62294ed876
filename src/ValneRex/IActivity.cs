using System;
using System.Collections.Generic;

namespace ValneRex
{
    /// <summary>
    /// Interface that should be implemented by all activities.
    /// </summary>
    public interface IActivity : IDisposable
    {
        /// <summary>
        /// Starts the activity's work; callers subscribe to Ended before calling this so the ending
        /// is not missed.
        /// </summary>
        void StartActivityProcessing();

        /// <summary>
        /// The name of the activity
        /// </summary>
        string ActivityName { get; }

        /// <summary>
        /// Dataset downloaded from the server as part of the sequence.
        /// </summary>
        int DataSet { get; }

        /// <summary>
        /// Activity Specific NVP parameters downloaded from the server as part of the sequence.
        /// </summary>
        Dictionary<string, string> ActivitySpecific { get; }

        /// <summary>
        /// Event to be raised when this activity has finished processing.
        /// </summary>
        event EventHandler<ActivityEndedEventArgs> Ended;
        /// <summary>
        /// Raised during play to persist partial progress; Ended reports the final result.
        /// </summary>
        event EventHandler<SaveActivityProgressEventArgs> OnSaveActivityProgress;
    }
}
