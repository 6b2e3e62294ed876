/*
 * Convenience overloads over IRestClientFactory.Create that fill an omitted body or omitted
 * headers with null and encode a string body as UTF-8 before the factory call.
 */
using System.Collections.Generic;
using System.Text;

namespace ValneRex.Framework
{
    public static class IRestClientFactoryExtensions
    {

        public static IRestClient Create(this IRestClientFactory factory, HttpVerb httpVerb, string uri)
        {
            return factory.Create(httpVerb, uri, null, null);
        }

        public static IRestClient Create(this IRestClientFactory factory, HttpVerb httpVerb, string uri, string requestBody)
        {
            // The cast makes this call bind to the string-body-plus-headers overload below, which
            // does the encoding.
            return factory.Create(httpVerb, uri, requestBody, (Dictionary<string, string>)null);
        }

        public static IRestClient Create(this IRestClientFactory factory, HttpVerb httpVerb, string uri, Dictionary<string, string> headers)
        {
            return factory.Create(httpVerb, uri, null, headers);
        }

        public static IRestClient Create(this IRestClientFactory factory, HttpVerb httpVerb, string uri, string requestBody, Dictionary<string, string> headers)
        {
            // A null body stays null; any other string is encoded, so an empty string gives a
            // zero-length array.
            return factory.Create(httpVerb, uri, requestBody == null ? null : Encoding.UTF8.GetBytes(requestBody), headers);
        }
    }
}
