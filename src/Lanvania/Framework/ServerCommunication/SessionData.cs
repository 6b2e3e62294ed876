/*
 * Holds mutable per-session state: student, activity, product, level and sequence identifiers, the
 * session id, and two info objects that are owned by this class and reset in place.
 */
using System;
using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    public class SessionData : ISessionData
    {
        public SessionData()
        {
            MediaServerInfo = new MediaServerInfo();
            EndOfSessionInfo = new EndOfSessionInfo();
        }

        public string StudentName { get; set; }

        public string Activity { get; set; }

        public int DataSetNum { get; set; }

        public Interface.Enum.Product Product { get; set; }

        public int TimesThrough { get; set; }

        public bool PrintingEnabled { get; set; }

        /// <summary>
        /// The private setters keep the same MediaServerInfo and EndOfSessionInfo instances for the
        /// object's lifetime, and Reset clears their contents.
        /// </summary>
        public MediaServerInfo MediaServerInfo { get; private set; }

        public EndOfSessionInfo EndOfSessionInfo { get; private set; }

        public bool FromReviewMenu { get; set; }

        public string LevelIdentifier { get; set; }
        
        public bool LevelCompleted { get; set; }

        public string SequenceIdentifier { get; set; }

        public Guid SessionId { get; set; }

        public DateTime LastGetNextActivityTime { get; set; }

        /// <summary>
        /// Resets values in data class.
        /// </summary>
        public void Reset()
        {
            // SessionId is not cleared here. LastGetNextActivityTime becomes DateTime.MinValue,
            // and Product becomes Invalid rather than its default.
            StudentName = null;
            Activity = null;
            DataSetNum = 0;
            Product = Interface.Enum.Product.Invalid;
            TimesThrough = 0;
            PrintingEnabled = false;
            MediaServerInfo.Reset();
            EndOfSessionInfo.Reset();
            FromReviewMenu = false;
            LevelIdentifier = null;
            LevelCompleted = false;
            SequenceIdentifier = null;
            LastGetNextActivityTime = new DateTime();
        }
    }
}
