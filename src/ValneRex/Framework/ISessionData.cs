/*
 * Holds settable facts about the current session, such as the student name, activity, product,
 * times through, session id and the level and sequence identifiers. It also has read-only media
 * server and end-of-session info and a Reset method.
 */
using System;

using ValneRex.Enum;
using ValneRex.WireEntities;

namespace ValneRex.Framework
{
    public interface ISessionData
    {
        string StudentName { get; set; }

        string Activity { get; set; }

        int DataSetNum { get; set; }

        Product Product { get; set; }

        int TimesThrough { get; set; }

        bool PrintingEnabled { get; set; }

        /// <summary>
        /// These two have getters only, so callers change their contents through the returned
        /// objects rather than by replacing them.
        /// </summary>
        MediaServerInfo MediaServerInfo { get; }

        EndOfSessionInfo EndOfSessionInfo { get; }

        bool FromReviewMenu { get; set; }

        Guid SessionId { get; set; }

        DateTime LastGetNextActivityTime { get; set; }

        string LevelIdentifier { get; set; }

        bool LevelCompleted { get; set; }

        string SequenceIdentifier { get; set; }

        void Reset();
    }
}
