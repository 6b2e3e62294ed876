/*
 * A configurable HTTP request with a URL, verb, body and headers, whose Execute returns a QuaviTix
 * task of the response.
 */
using QuaviTix.Tasks;
using ValneRex.Primitives;

namespace ValneRex.Framework
{
    public interface IRestClient
    {
        string Url { get; set; }

        HttpVerb HttpVerb { get; set; }

        byte[] RequestBody { get; set; }

        void AddHeader(string name, string value);

        /// <summary>
        /// Passing any flags replaces the whole default, so Execute(CallFlags.Retry) drops Track
        /// and ExtendedTimeout.
        /// </summary>
        Task<RestResponse> Execute(CallFlags callFlags = CallFlags.Retry | CallFlags.Track | CallFlags.ExtendedTimeout);
    }
}
