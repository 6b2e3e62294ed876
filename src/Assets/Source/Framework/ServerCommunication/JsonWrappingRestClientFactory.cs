/*
 * Decorates another IRestClientFactory: each Create call is forwarded with the same verb, URI,
 * body and headers, and the client it returns is wrapped in a UnityJsonWrappedRestClient before
 * being handed back.
 */
using System.Collections.Generic;
using Assets.Plugins.Uniject.Cloud;
using ValneRex.Framework;

namespace Assets.Source.Framework.ServerCommunication
{
    public class JsonWrappingRestClientFactory : IRestClientFactory
    {
        private readonly IRestClientFactory _restClientFactory;
        
        public JsonWrappingRestClientFactory(IRestClientFactory restClientFactory)
        {
            _restClientFactory = restClientFactory;
        }
        
        public IRestClient Create(HttpVerb httpVerb, string uri, byte[] requestBody, Dictionary<string, string> headers)
        {
            var restClient = _restClientFactory.Create(httpVerb, uri, requestBody, headers);
            return new UnityJsonWrappedRestClient(restClient);
        }
    }
}
