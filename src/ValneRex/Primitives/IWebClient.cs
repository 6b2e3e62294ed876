using System;
using System.Collections.Generic;
using QuaviTix.Tasks;

namespace ValneRex.Primitives
{
    /// <summary>
    /// One web request and its response, read as the type the caller needs.
    /// </summary>
    public interface IWebClient : IDisposable
    {
        event EventHandler<WebClientArgs> OnStart;

        event EventHandler<WebClientArgs> OnSuccess;

        event EventHandler<WebClientArgs> OnFailure;

        /// <summary>
        /// Whether the request has finished, with or without an error.
        /// </summary>
        bool IsDone { get; }

        /// <summary>
        /// Completes with this client when the request has finished.
        /// </summary>
        Task<IWebClient> CompletionTask { get; }

        /// <summary>
        /// The error; null when the request succeeded.
        /// </summary>
        string Error { get; }

        /// <summary>
        /// Share of the download done, from 0 to 1.
        /// </summary>
        float Progress { get; }

        ITexture2D Texture { get; }

        ITexture2D NonReadableTexture { get; }

        IAudioClip AudioClip { get; }

        IMovieTexture Movie { get; }

        string Text { get; }

        IAssetBundle AssetBundle { get; }

        byte[] Bytes { get; }

        Dictionary<string, string> ResponseHeaders { get; }
    }
}
