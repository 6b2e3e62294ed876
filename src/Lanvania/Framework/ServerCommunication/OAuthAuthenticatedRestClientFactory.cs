/*
 * Decorates a REST client factory to attach the current OAuth access token. When a token exists,
 * web player and Chromebook builds get it as an access_token query parameter; all others get an
 * Authorization bearer header.
 */
using System.Collections.Generic;
using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    public class OAuthAuthenticatedRestClientFactory : IRestClientFactory
    {
        private readonly IRestClientFactory _restClientFactory;
        private readonly IOAuthTokenInfo _authInfo;
        private readonly IApplication _application;

        public OAuthAuthenticatedRestClientFactory(IRestClientFactory restClientFactory, IOAuthTokenInfo authInfo, IApplication application)
        {
            _restClientFactory = restClientFactory;
            _authInfo = authInfo;
            _application = application;
        }

        public IRestClient Create(HttpVerb httpVerb, string uri, byte[] requestBody, Dictionary<string, string> headers)
        {
            // Copies the caller's headers into a new dictionary so the token is never added to
            // theirs; null becomes an empty dictionary.
            var headersWithAuthToken = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);

            if (!string.IsNullOrEmpty(_authInfo.AccessToken))
            {
                if (_application.IsWebPlayer || _application.IsChromeBook)
                {
                    // With token T, "a/b" becomes "a/b?access_token=T" and "a/b?x=1" becomes
                    // "a/b?x=1&access_token=T".
                    uri += uri.Contains("?") ? "&" : "?";
                    uri += "access_token=" + _authInfo.AccessToken;
                }
                else
                {
                    // Dictionary.Add throws if the caller has already supplied an Authorization
                    // key.
                    headersWithAuthToken.Add("Authorization", "bearer " + _authInfo.AccessToken);
                }
            }

            return _restClientFactory.Create(httpVerb, uri, requestBody, headersWithAuthToken);
        }
    }
}
