using ValneRex.Primitives;

namespace Uniject.ActivityFramework
{
    /// <summary>
    /// Shows a frame animation from a sheet bitmap and its frame data, with an optional sound
    /// that starts on a given frame.
    /// </summary>
    public interface IAnimationController : IImageController
    {
        double FrameRate { get; }

        int TotalFrames { get; }

        double HorizontalScale { get; set; }

        double VerticalScale { get; set; }

        /// <summary>
        /// Reads the frame data (JSON). Comes before InitializeAnimation.
        /// </summary>
        void InitializeAnimationInfo(string json);

        void InitializeAnimation();

        void InitializeAnimationAudio(IAudioClip audioClip);

        /// <summary>
        /// Shows the frame; returns the frame shown.
        /// </summary>
        int Update(int frameNum);

        /// <summary>
        /// Plays the sound when the frame is the one it starts on.
        /// </summary>
        void PlayAudio(int frameNum);
    }
}
