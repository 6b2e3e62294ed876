/*
 * Builds an audio player from a media set, a named audio and the sprite names for its container,
 * slider, backdrop and play-pause buttons. The highlight and gray variants default to empty
 * strings, the start location to the default point, and the timer interval to 500.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Media;

namespace ValneRex.Factory
{
    public interface IAudioPlayerFactory
    {
        IAudioPlayer CreateWithMediaset(

			IMediaSet mediaSet,
			string audioName,
			string containerSpriteName,
			string sliderName,
			string sliderBackdropName,
			string playPauseButtonName,
			string playPauseHighlightButtonName,
			string sliderNameHi = "",
			string sliderBackdropNameHi = "",
		    string playButtonNameHi = "",
            string pauseButtonNameHi = "",
            string sliderNameGray = "",
			string sliderBackdropNameGray = "",
		    string playButtonNameGray = "",
            string pauseButtonNameGray = "",
            Point startLocation = default(Point),
			int timerInterval = 500
		);
    }
}
