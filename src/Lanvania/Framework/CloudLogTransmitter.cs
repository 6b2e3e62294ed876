/*
 * Uploads a batch of log entries to the logging service as one JSON POST, with only one upload in
 * flight at a time. ReadyToSend is the gate. A call made while it is false gets an already-faulted
 * task and sends nothing. Otherwise the flag is cleared before the request starts and set again
 * when the request finishes, whether or not it succeeded.
 */
using System;
using System.Collections.Generic;
using QuaviTix.Tasks;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.WireEntities;

namespace Lanvania.Framework
{
    public class CloudLogTransmitter : ILogTransmitter
    {
        private readonly ICloudUrlProvider _cloudUrlProvider;
        private readonly IRestClientFactory _restClientFactory;
        private readonly IDynamicDataProvider _dynamicDataProvider;
        /// <summary>
        /// This field is protected and not readonly, so a subclass can change the call options;
        /// unlike the student data calls, this set has no retry.
        /// </summary>
        protected CallFlags CallFlags = (CallFlags.Async | CallFlags.EnableLogging);

        public CloudLogTransmitter(ICloudUrlProvider cloudUrlProvider, 
                                   IRestClientFactory restClientFactory, 
                                   IDynamicDataProvider dynamicDataProvider) {
            _cloudUrlProvider = cloudUrlProvider;
            _restClientFactory = restClientFactory;
            _dynamicDataProvider = dynamicDataProvider;
            ReadyToSend = true;
        }

        public Task TransmitLogEntries(IEnumerable<LogEntry> logEntries) {
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
            if (!ReadyToSend) {
                tcs.SetException(new InvalidOperationException("ReadyToSend is false"));
            } else { 
                Uri url = new Uri(_cloudUrlProvider.LogApi, "/v0.2/logs");
                string logEntriesJson = _dynamicDataProvider.GetJson(logEntries);
                IRestClient restClient = _restClientFactory.Create(HttpVerb.POST, url.ToString(), logEntriesJson, new Dictionary<string, string> {{"Content-Type", "application/json"}});
                ReadyToSend = false;
                restClient.Execute(CallFlags).ContinueWith((task) => {
                    // On failure the returned task is faulted with the server's error details,
                    // rather than completing with a status.
                    if (task.Result.IsSuccess)
                        tcs.SetResult(null);
                    else 
                        tcs.SetException(new Exception("Failed to upload logs: " + task.Result.ErrorDetails));

                    ReadyToSend = true;
                }, TaskContinuationOptions.ExecuteSynchronously);
            }
            return tcs.Task;
        }

        public bool ReadyToSend { get; private set; }
    }
}
