using System;
using System.Collections.Generic;
using System.Linq;
using Agatha.Common;
using Lanvania.Services.RequestsAndResponses;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace Lanvania.Framework.ServerCommunication
{
    /// <summary>
    /// Posts a batch of requests to the engine as the XML of a Request array, at
    /// http://(ServerName)/engine/requests, and reads the Response array it answers. The serializer
    /// knows the types sent and, for each XRequest, the XResponse of the same namespace.
    /// </summary>
    public class EngineProxy : IEngineProxy
    {
        private readonly IRestClientFactory _restClientFactory;
        private readonly ILogger _logger;

        public EngineProxy(IRestClientFactory restClientFactory, ILogger logger)
        {
            _restClientFactory = restClientFactory;
            _logger = logger;
        }

        public string ServerName { get; set; }

        public void ProcessRequest(Request[] requests, Action<ReceivedResponses> responsesReceived, Action<ExceptionInfo> exceptionOccurred,
            Action<ExceptionInfo, ExceptionType> exceptionAndTypeOccurred = null, Action timedOut = null)
        {
            var knownTypes = KnownTypes(requests);
            var headers = new Dictionary<string, string> { { "Content-Type", "text/xml" } };
            _restClientFactory.Create(HttpVerb.Post, EngineLogin.EngineUrl(ServerName, "requests"), Serialization.GetRequest(requests, knownTypes), headers)
                .Execute(CallFlags.Async | CallFlags.EnableLogging)
                .ContinueWith(task =>
                {
                    ExceptionInfo exception;
                    if (task.Result.IsSuccess)
                    {
                        try
                        {
                            responsesReceived(new ReceivedResponses(Serialization.HandleResponse(task.Result.Content, knownTypes)));
                            return;
                        }
                        catch (InvalidOperationException e)
                        {
                            exception = new ExceptionInfo(e);
                        }
                    }
                    else
                    {
                        exception = new ExceptionInfo(new Exception(task.Result.ErrorDetails));
                    }

                    _logger.Warning("EngineProxy: the engine at " + ServerName + " did not answer the requests: " + exception.Message);
                    exceptionOccurred(exception);
                    if (exceptionAndTypeOccurred != null)
                    {
                        exceptionAndTypeOccurred(exception, ExceptionType.None);
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
        }

        private static Type[] KnownTypes(IEnumerable<Request> requests)
        {
            var sent = requests.Select(x => x.GetType()).Distinct().ToList();
            var answers = sent.Select(x => x.Assembly.GetType(x.FullName.Substring(0, x.FullName.Length - "Request".Length) + "Response"))
                .Where(x => x != null);
            return sent.Concat(answers).ToArray();
        }
    }
}
