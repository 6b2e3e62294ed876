/*
 * Builds blur slider components from a media set, image and slider sprite names, their locations
 * and an integer range. The only stored dependency is the graphic factory, which each BlurSlider
 * receives alongside the caller's arguments.
 */
using ValneRex.Components;
using ValneRex.Media;
using QuaviTix;
using System;
using ValneRex.Factory;
using Lanvania.Framework.Components.Implementation;

namespace Assets.Source.Framework.Components.Factory
{
    public class BlurSliderFactory : IBlurSliderFactory
    {
        protected readonly IGraphicFactory GraphicFactory;

        public BlurSliderFactory(
            IGraphicFactory graphicFactory
            )
        {
            GraphicFactory = graphicFactory;
        }

        /// <summary>
        /// Only imageName, sliderName and sliderBackgroundName are checked; sliderBarName, the
        /// three locations and rangeMin and rangeMax are forwarded as given.
        /// </summary>
        public IBlurSlider CreateWithMediaset(
           IMediaSet mediaSet,
           string imageName,
           Point imageLocation,
           string sliderName,
           string sliderBarName,
           string sliderBackgroundName,
           Point sliderLocation,
           Point sliderBarLocation,
           int rangeMin,
           int rangeMax)
        {
            // A null media set or a null or empty checked name throws ArgumentException before any
            // slider exists.
            if (mediaSet == null ||
                String.IsNullOrEmpty(imageName) ||
                String.IsNullOrEmpty(sliderName) ||
                String.IsNullOrEmpty(sliderBackgroundName))
            {
                throw new ArgumentException("The MediaSet and all media names must be non-null and non-empty to use this factory method.");
            }

            return new BlurSlider(
                mediaSet,
                GraphicFactory,
                    imageName,
                    imageLocation,
                    sliderName,
                    sliderBarName,
                    sliderBackgroundName,
                    sliderLocation,
                    sliderBarLocation,
                    rangeMin,
                    rangeMax);
        }
    }
}
