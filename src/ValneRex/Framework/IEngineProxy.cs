using System;
using Agatha.Common;

namespace ValneRex.Framework
{
    /// <summary>
    /// Sends batches of requests to the engine server named by ServerName and hands back its
    /// responses, or the exception that stopped them, through callbacks.
    /// </summary>
    public interface IEngineProxy
    {
        /// <summary>
        /// The engine address the requests go to.
        /// </summary>
        string ServerName { get; set; }

        /// <summary>
        /// Sends the requests in one batch. Exactly one of the first two callbacks runs; the
        /// optional ones are for callers that want the exception's kind as well, or hear of a
        /// request that timed out.
        /// </summary>
        void ProcessRequest(Request[] requests, Action<ReceivedResponses> responsesReceived, Action<ExceptionInfo> exceptionOccurred,
            Action<ExceptionInfo, ExceptionType> exceptionAndTypeOccurred = null, Action timedOut = null);
    }
}
