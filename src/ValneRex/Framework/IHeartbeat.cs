/*
 * Sends a session heartbeat and returns a Task of RestResponse. By default status is null, the
 * start and end times are DateTime.MinValue and the prescribed session time is -1.
 */
using QuaviTix.Tasks;
using Lanvania.Framework.ServerCommunication;
using System;

namespace ValneRex.Framework
{
    public interface IHeartbeat
    {
        Task<RestResponse> SendHeartbeat(int sessionTime, SessionEndingStatus? status = null, DateTime startTime = new DateTime(), DateTime endTime = new DateTime(), int prescribedSessionTime = -1, string productTag = "");
    }
}
