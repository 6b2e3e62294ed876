using System.Collections.Generic;

namespace ValneRex.Primitives
{
    /// <summary>
    /// Creates web clients for GET and POST requests.
    /// </summary>
    public interface IWebClientFactory
    {
        IWebClient Create(string url, CallFlags callFlags = CallFlags.None);

        IWebClient Create(string url, byte[] postData, Dictionary<string, string> headers, CallFlags extraActions = CallFlags.None);
    }
}
