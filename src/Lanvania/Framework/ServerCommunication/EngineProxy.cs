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
    /// knows every request and response of the services.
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
            var knownTypes = KnownTypes;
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

        /// <summary>
        /// Every request and response of the services that XML can carry (none with a dictionary): a serializer is kept
        /// per root type with the known types of its first use, so each batch passes the same whole set.
        /// </summary>
        public static readonly Type[] KnownTypes = typeof(LanvaniaRequest).Assembly.GetTypes()
            .Where(x => !x.IsAbstract && !x.IsGenericTypeDefinition && (typeof(Request).IsAssignableFrom(x) || typeof(Response).IsAssignableFrom(x))
                && x.GetProperties().All(p => !typeof(System.Collections.IDictionary).IsAssignableFrom(p.PropertyType)))
            .ToArray();
    }
}
