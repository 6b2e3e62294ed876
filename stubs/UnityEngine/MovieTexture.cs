// Stand-in for Unity 5's UnityEngine.MovieTexture: a video with its sound track; both blank, and a blank movie lasts no time, so a played movie stops at once.
namespace UnityEngine
{
    public sealed class MovieTexture : Texture
    {
        private MovieTexture()
        {
            audioClip = AudioClip.Placeholder();
        }

        internal static MovieTexture Placeholder()
        {
            return new MovieTexture();
        }

        public AudioClip audioClip { get; private set; }

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float duration
        {
            get { return 0f; }
        }

        public bool isPlaying
        {
            get { return false; }
        }

        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }
    }
}
