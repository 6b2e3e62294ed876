namespace ValneRex.Primitives
{
    /// <summary>
    /// The engine's frame time.
    /// </summary>
    public interface ITime
    {
        /// <summary>
        /// Seconds since the last frame, scaled by <see cref="TimeScale"/>.
        /// </summary>
        float DeltaTime { get; }

        /// <summary>
        /// Real seconds since the program started, not scaled.
        /// </summary>
        float RealtimeSinceStartup { get; }

        /// <summary>
        /// The scale at which time passes; 1 is real time.
        /// </summary>
        float TimeScale { get; set; }
    }
}
