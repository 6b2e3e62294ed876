/*
 * Logs and broadcasts the start and the end of an activity to whoever has subscribed. A caller
 * builds it with a logger, and subscribers attach to ActivityStarted or ActivityFinished. The
 * owner then calls the matching Fire method, which first writes a debug line and then invokes the
 * handlers with a new args object. The sender is always passed as null, so handlers must take the
 * activity's name, dataset and extra data from the args.
 */
using System;
using System.Collections.Generic;

namespace ValneRex.Framework {

    /// <summary>
    /// Provides events raised when activities start and finish.
    /// </summary>
    public class ApplicationGeneralEvents
    {
        public delegate void ActivityEventHandler(object sender, ActivityEventArgs e);
        public event ActivityEventHandler ActivityStarted;
        public event ActivityEventHandler ActivityFinished;

        /// <summary>
        /// Both Fire methods call Debug on this logger before checking for subscribers, so it must
        /// be set for either method to work.
        /// </summary>
        private ILogger _logger;

		/// <summary>
		/// Provides information gathered when an event is triggered related to an activity.
        /// </summary>
		public class ActivityEventArgs : EventArgs
		{
			private string name;
            private int dataset;
            /// <summary>
            /// Holds the caller's dictionary itself rather than a copy, so a change one handler
            /// makes is seen by later handlers and by the caller.
            /// </summary>
            private Dictionary<string, string> activitySpecificData;

            public string Name
			{
                get { return name; }
                set { name = value; }
            }

            public int Dataset
            {
                get { return dataset; }
                set { dataset = value; }
            }

            public Dictionary<string, string> ActivitySpecificData
			{
                get { return activitySpecificData; }
                set { activitySpecificData = value; }
            }

            public ActivityEventArgs(string name, int dataset, Dictionary<string, string> activitySpecificData)
			{
                Name = name;
                Dataset = dataset;
                ActivitySpecificData = activitySpecificData;
            }
        }

        public ApplicationGeneralEvents(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Used when an activity is started.
        /// </summary>
        public void FireActivityStarted(string name, int dataset, Dictionary<string, string> activitySpecificData)
        {
            // For a name of "Reading" and a dataset of 3, this logs "Activity started Reading:3".
            _logger.Debug("Activity started " + name + ":" + dataset);
            // Reads the delegate once into a local, so the null check and the call use the same
            // invocation list even if handlers are removed in between.
            ActivityEventHandler handler = ActivityStarted;
            // With no subscribers, only the log line is produced.
            if (handler != null)
                handler(null, new ActivityEventArgs(name, dataset, activitySpecificData));
        }

        /// <summary>
        /// Used when an activity is finished.
        /// </summary>
        public void FireActivityFinished(string name, int dataset, Dictionary<string, string> activitySpecificData)
        {
            // Uses "ended" rather than "finished" in the log text, so for "Reading" and 3 this
            // logs "Activity ended Reading:3".
            _logger.Debug("Activity ended " + name + ":" + dataset);
            ActivityEventHandler handler = ActivityFinished;
            if (handler != null)
                handler(null, new ActivityEventArgs(name, dataset, activitySpecificData));
        }
    }

}
