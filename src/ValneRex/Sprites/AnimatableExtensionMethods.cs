namespace ValneRex.Sprites
{
    /// <summary>
    /// Helper methods to determine if the animation should play.
    /// </summary>
    public static class AnimatableExtensionMethods
    {  
        /// <summary>
        /// Check to see if the passed in animatable can play. 
        /// </summary>
        /// <param name="animatable">Animation to check if it can play.</param>
        /// <returns></returns>
        public static bool CanPlay(this IAnimatable animatable)
        {
            // Play needs a nonzero SpeedRatio, FrameRate and TotalFrames, plus a frame direction
            // that can still reach LastFrame. Looping always passes the direction test. Without
            // looping, forward play needs CurrentFrame <= LastFrame (Current 5, Last 10 plays;
            // Current 10, Last 5 does not). Backward play needs LastFrame <= CurrentFrame (Last 5,
            // Current 10 plays).
            bool canPlay = true;
            if (animatable.SpeedRatio != 0 && animatable.FrameRate != 0 && animatable.TotalFrames != 0)
            {
                if (
                    (animatable.LastFrame <= animatable.CurrentFrame || animatable.PlaySequenceForward || animatable.Loop) 
                    && (!(animatable.LastFrame < animatable.CurrentFrame && animatable.PlaySequenceForward) || animatable.Loop)
                )
                {
                }
                else
                {
                    canPlay = false;
                }
            }
            else
            {
                canPlay = false;
            }


            // Refuses play when the product of rate and speed is zero, independent of the checks
            // above.
            if (animatable.FrameRate * animatable.SpeedRatio == 0) { canPlay = false; }
            return canPlay;
        }

        /// <summary>
        /// Check to see fi the animation can play, and if it can play it.
        /// </summary>
        /// <param name="animatable">Animation to check to see if it can play.</param>
        public static void StartAnimating(this IAnimatable animatable)
        {
            // PlayHasBeenCalled is set only when playback actually started, so a refused call
            // leaves it untouched.
            if (animatable.CanPlay())
            {
                animatable._StartAnimating();
                animatable.PlayHasBeenCalled = true;
            }
        }

    }
}
