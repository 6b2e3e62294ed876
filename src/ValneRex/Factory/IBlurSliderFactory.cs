/*
 * Builds a blur slider from a media set, an image and its location, slider graphics and their
 * locations, and an integer range from rangeMin to rangeMax.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Media;

namespace ValneRex.Factory
{
    public interface IBlurSliderFactory
    {
        IBlurSlider CreateWithMediaset(

			// Required parameters
			IMediaSet mediaSet, 
			string imageName,
			Point imageLocation,
			string sliderName,
			string sliderBarName,
			string sliderBackgroundName,
			Point sliderLocation,
			Point sliderBarLocation,
			int rangeMin, 
			int rangeMax
        );
    }
}
