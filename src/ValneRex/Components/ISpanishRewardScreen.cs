using ValneRex.Sprites;
using System;
using System.Linq;
using ValneRex.Media;

namespace ValneRex.Components
{
    /// <summary>
    /// Ending reward screen. The reward screen shows how many questions were attempted by the
    /// user on the first try, displays a star for each attempt correct on the first try, plays a song,
    /// and then asks if the user would like to play again or quit.
    /// </summary>
    public interface ISpanishRewardScreen: IDownloadable, IDisposable
    {
        /// <summary>
        /// Show the reward screen.
        /// </summary>
        void Show();

        /// <summary>
        /// Play the audio drawn from the audio resources.
        /// </summary>
        AudioSequence PlayAudio();

        /// <summary>
        /// [TESTING ONLY] Check how many points were awarded by the reward screen.
        /// </summary>
        int test_pointsCorrect { get; }

        /// <summary>
        /// [TESTING ONLY] Check how many points were awarded by the reward screen.
        /// </summary>
        int test_starsShowing { get; }

        
    }
}
