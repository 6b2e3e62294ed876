/*
 * Builds configured but not-yet-executed UnityRestClient instances that share this factory's web
 * client factory, logger and clock. The caller still has to call Execute on the result.
 */
using ValneRex.Framework;
using Assets.Plugins.Uniject.Primitives;
using System.Collections.Generic;
using QuaviTix.Extensions;
using ValneRex.Primitives;

namespace Assets.Plugins.Uniject.Cloud
{
    public class UnityRestClientFactory : IRestClientFactory
    {
        private readonly IWebClientFactory _webClientFactory;
        private readonly ILogger _logger;
        private readonly IDateTime _dateTime;

        public UnityRestClientFactory(IWebClientFactory webClientFactory, ILogger logger, IDateTime dateTime)
        {
            _webClientFactory = webClientFactory;
            _logger = logger;
            _dateTime = dateTime;
        }

        public IRestClient Create(HttpVerb httpVerb, string uri, byte[] requestBody, Dictionary<string, string> headers)
        {
            var restClient = new UnityRestClient(_webClientFactory, _logger, _dateTime)
            {
                HttpVerb = httpVerb,
                Url = uri
            };

            // A null body leaves RequestBody at its default of null.
            if (requestBody != null)
            {
                restClient.RequestBody = requestBody;
            }

            if (headers != null)
            {
                // Headers are copied entry by entry into the client's own dictionary. Changes the
                // caller makes to their dictionary after Create do not reach the client.
                foreach (var header in headers)
                {
                    restClient.AddHeader(header.Key, header.Value);
                }
            }

            return restClient;
        }
    }
}
