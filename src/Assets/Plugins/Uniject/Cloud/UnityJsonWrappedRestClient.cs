using Assets.Plugins.Uniject.Implementation;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace Assets.Plugins.Uniject.Cloud
{
    /// <summary>
    /// Asks the server to wrap its reply in JSON (the wrapInJson query parameter) and unwraps it,
    /// so the reply's own status and error details come back even where the transport hides them.
    /// </summary>
    public class UnityJsonWrappedRestClient : IRestClient
    {
        private readonly IRestClient _restClient;

        public UnityJsonWrappedRestClient(IRestClient restClient)
        {
            _restClient = restClient;
        }

        public string Url
        {
            get { return _restClient.Url; }
            set { _restClient.Url = value.AddQueryParameter("wrapInJson", "true"); }
        }

        public HttpVerb HttpVerb
        {
            get { return _restClient.HttpVerb; }
            set { _restClient.HttpVerb = value; }
        }

        public byte[] RequestBody
        {
            get { return _restClient.RequestBody; }
            set { _restClient.RequestBody = value; }
        }

        public void AddHeader(string name, string value)
        {
            _restClient.AddHeader(name, value);
        }

        /// <summary>
        /// A reply that is not wrapped JSON is handed on as it came.
        /// </summary>
        public Task<RestResponse> Execute(CallFlags callFlags = CallFlags.Retry | CallFlags.Track | CallFlags.ExtendedTimeout)
        {
            return _restClient.Execute(callFlags).ContinueWith(task =>
            {
                var response = task.Result;
                var unwrapped = response.IsSuccess ? response.Content.ToUnwrappedRestResponse() : null;

                if (unwrapped == null)
                {
                    return response;
                }

                unwrapped.Headers = response.Headers;
                return unwrapped;
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
