using System;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// A movie and its sound. takeOwnership makes Dispose destroy both; isAsset marks a movie loaded
    /// from Resources.
    /// </summary>
    public class UnityMovieTexture : UnityTexture, IMovieTexture, IDisposable
    {
        public UnityMovieTexture(MovieTexture movieTexture, AudioClip audioClip, bool takeOwnership, bool isAsset)
            : base(movieTexture)
        {
            WeOwnTexture = takeOwnership;
            AudioClip = new UnityAudioClip(audioClip, isAsset);
        }

        public MovieTexture Movie
        {
            get { return (MovieTexture)Texture; }
        }

        public UnityAudioClip AudioClip { get; private set; }

        public new void Dispose()
        {
            if (WeOwnTexture)
            {
                AudioClip.Dispose();
            }

            base.Dispose();
        }
    }
}
