namespace ValneRex.Sprites
{
    /// <summary>
    /// Frame sequence settings that AnimatableExtensionMethods checks before it starts playback.
    /// </summary>
    public interface IAnimatable
    {
        double SpeedRatio { get; set; }

        double FrameRate { get; }

        int TotalFrames { get; }

        int LastFrame { get; }

        int CurrentFrame { get; }

        bool PlaySequenceForward { get; }

        bool Loop { get; set; }

        bool PlayHasBeenCalled { get; set; }

        void _StartAnimating();
    }
}
