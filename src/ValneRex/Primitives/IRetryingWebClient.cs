using System;

namespace ValneRex.Primitives
{
    /// <summary>
    /// A web client that repeats a failed request; OnRetry is raised before each new attempt.
    /// </summary>
    public interface IRetryingWebClient : IWebClient
    {
        event EventHandler<WebClientArgs> OnRetry;
    }
}
