/*
 * Builds and posts a heartbeat for the current session to the student data service. Optional
 * fields are filled only when the caller passes something other than their default markers, and
 * the dynamic data provider serialises the body as JSON. Heartbeats that carry an ending status
 * are sent with extra execution flags.
 */
using System;
using System.Collections.Generic;
using QuaviTix.Tasks;
using ValneRex;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.WireEntities;
using Lanvania.Framework.ServerCommunication;

namespace Lanvania.Framework
{
    public class Heartbeat : IHeartbeat
    {
        private readonly IRestClientFactory _restClientFactory;
        private readonly ICloudUrlProvider _cloudUrlProvider;
        private readonly ISessionData _sessionData;
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ILogger _logger;

        public Heartbeat(IRestClientFactory restClientFactory,
                         ICloudUrlProvider cloudUrlProvider,
                         ISessionData sessionData, 
                         IDynamicDataProvider dynamicDataProvider,
                         ILogger logger)
        {
            _restClientFactory = restClientFactory;
            _cloudUrlProvider = cloudUrlProvider;
            _sessionData = sessionData;
            _dynamicDataProvider = dynamicDataProvider;
            _logger = logger;
        }

        public Task<RestResponse> SendHeartbeat(int sessionTime, SessionEndingStatus? status = null, DateTime startTime = default(DateTime), DateTime endTime = default(DateTime), int prescribedSessionTime = -1, string productTag = "")
        {
            // Without a session id nothing is sent; the caller gets an already-completed task
            // holding an empty RestResponse.
            if (_sessionData.SessionId == Guid.Empty)
            {
                _logger.Debug("No session ID set, not sending heartbeat");
                return Task.FromResult(new RestResponse());
            }

            var heartbeatData = new HeartbeatData {SessionTime = sessionTime};

            // default(DateTime) means not given; a given time is written in the ISO 8601
            // round-trip format.
            if (startTime != default(DateTime))
                heartbeatData.StartTime = startTime.ToString("o");

            // -1 marks an unset prescribed time, so 0 is still sent.
            if (prescribedSessionTime != -1)
                heartbeatData.PrescribedSessionTime = prescribedSessionTime;

            // Only the empty string is skipped; a null tag is assigned as null.
            if (productTag != string.Empty)
                heartbeatData.ProductTag = productTag;

            if (status != null)
            {
                // Add the status to the heartbeat data
                string statusStr = string.Empty;
                if (status != null)
                {
                    // Enum values other than these three leave the status as an empty string.
                    switch (status)
                    {
                        case SessionEndingStatus.Normal:
                            statusStr = "normal";
                            break;
                        case SessionEndingStatus.Forced:
                            statusStr = "forced";
                            break;
                        case SessionEndingStatus.UserForced:
                            statusStr = "userforced";
                            break;
                    }
                }

                heartbeatData.Status = statusStr;

                // EndTime is only reported together with a status.
                if (endTime != default(DateTime))
                    heartbeatData.EndTime = endTime.ToString("o");
            }

            _logger.Info("Sending heartbeat for session: " + _sessionData.SessionId + "\nHeartbeatData: " + heartbeatData, true);
            var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
            var client = _restClientFactory.Create(HttpVerb.POST, GetStudentDataUri(), _dynamicDataProvider.GetJson(heartbeatData), headers);

            // With a status, execution uses the cache-fallback and retry flags; without one, the
            // default Execute is used.
            return status != null ? client.Execute(CallFlags.CacheFallback | CallFlags.RetryOnFailure | CallFlags.RetryUntilSuccess) : client.Execute();
        }

        public string GetStudentDataUri()
        {
            // The relative path is resolved against StudentDataApi by standard Uri rules: a base
            // ending in "/api/" yields .../api/v0.1/session/<id>, while a base without the
            // trailing slash has its last segment replaced.
            return new Uri(_cloudUrlProvider.StudentDataApi, "v0.1/session/" + _sessionData.SessionId).ToString();
        }
    }
}
