namespace ValneRex.Primitives
{
    /// <summary>
    /// A component of a game object that plays one audio clip.
    /// </summary>
    public interface IAudioSource
    {
        /// <summary>
        /// The clip the source plays.
        /// </summary>
        IAudioClip Clip { get; set; }

        /// <summary>
        /// Whether the clip is playing now.
        /// </summary>
        bool IsPlaying { get; }

        void Play();

        void Stop();
    }
}
