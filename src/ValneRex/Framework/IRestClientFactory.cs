/*
 * Creates a REST client from a verb, a URI, a request body and a dictionary of header names to
 * values.
 */
using System.Collections.Generic;

using ValneRex.Primitives;

namespace ValneRex.Framework
{
    public interface IRestClientFactory
    {
        IRestClient Create(HttpVerb httpVerb, string uri, byte[] requestBody, Dictionary<string, string> headers);
    }
}
