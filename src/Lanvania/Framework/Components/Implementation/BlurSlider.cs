/*
 * Drives a blur effect on an image from a horizontal drag slider. The constructor creates the
 * image with a blur effect, a background as its child, and a bar and thumb as children of the
 * background, then makes the thumb draggable and maps each drag to a whole-number StDev between
 * the minimum and maximum range. Layout must run once the graphics have sizes: it centres the
 * thumb on the bar, limits dragging to the bar's length, records the thumb's X limits and applies
 * the blur. Replacing the image, bar or thumb through their properties runs Layout again.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    public class BlurSlider : IDisposable, IBlurSlider
    {
        public event EventHandler BlurChanged;

        private IGraphic _image;
        private IGraphic _slider;
        private IGraphic _sliderBar;
        private IGraphic _sliderBackground;
        private readonly int _rangeMax;
        private readonly int _rangeMin;

        private double _sliderMin;
        private double _sliderMax;
        private Point  _sliderOriginLocation;
        private bool _isVisible = true;

        public BlurSlider(IMediaSet mediaSet,
                          IGraphicFactory graphicFactory,
                          string imageName, Point imageLocation,
                          string sliderName, string sliderBarName, string sliderBackgroundName, Point sliderLocation,
                          Point sliderBarLocation,
                          int rangeMin, int rangeMax)
        {
            // StDev starts at the minimum range value, so the blur begins at its lowest setting.
            StDev = _rangeMin = rangeMin;
            _rangeMax = rangeMax;
            _image = graphicFactory.Create(mediaSet, imageName, null, false);
            _image.HighlightEffect = new BlurEffect();
            _image.Location = imageLocation;
            _sliderBackground = graphicFactory.Create(mediaSet, sliderBackgroundName, _image, false);
            _sliderBackground.Location = sliderLocation;
            _sliderBar = graphicFactory.Create(mediaSet, sliderBarName, _sliderBackground, false);
            _sliderBar.Location = sliderBarLocation;
            _slider = graphicFactory.Create(mediaSet, sliderName, _sliderBackground, false);
            _slider.Enable();
            _slider.Dragging.IsEnabled = true;
            _slider.PressMoved += OnSliderMoved;
        }

        private void OnSliderMoved(object sender, PressEventArgs locationArgs)
        {
            // Linear map from thumb X to the range, truncated toward zero. With thumb limits 10
            // and 210, range 0 to 20 and X 110: (110-10)*20/200+0 = 10.
            StDev = ((int) (((_slider.X) - _sliderMin) * (_rangeMax - _rangeMin) / (_sliderMax - _sliderMin) +
                            _rangeMin));
            Blur();
        }

        public void Dispose()
        {
            _image.Dispose();
            _sliderBackground.Dispose();
            _sliderBar.Dispose();
            _slider.Dispose();
            _slider.PressMoved -= OnSliderMoved;
        }

        public void Layout()
        {
            var sliderCenterY = _sliderBar.Height/2.0;
            var sliderCenterLocation = _sliderBar.Location;
            sliderCenterY += sliderCenterLocation.Y;

            var sliderHeightOffset = _slider.Height/2.0;

            // The thumb is vertically centred on the bar: a bar at Y 50 with height 20 has its
            // centre at 60, so a thumb of height 10 is placed at Y 55.
            _slider.Location = _sliderOriginLocation = new Point(_sliderBar.Location.X, sliderCenterY - sliderHeightOffset);
            // Zero height keeps dragging horizontal, and a width of bar minus thumb keeps the
            // thumb inside the bar.
            _slider.Dragging.Rect = new Rect(_sliderOriginLocation.X,
                _sliderOriginLocation.Y, _sliderBar.Width - _slider.Width, 0);

            // These limits come from the full drag rectangle; SetPercentageOfSliderDraggable later
            // narrows the rectangle but not these limits, so the mapping keeps the full scale.
            _sliderMin = _slider.Dragging.Rect.Left;
            _sliderMax = _slider.Dragging.Rect.Right;
            Blur();
        }

        public IGraphic Image
        {
            get { return _image; }

            set
            {
                _image = value;
                Layout();
            }
        }

        public IGraphic SliderBackground
        {
            get { return _sliderBackground; }

            set { _sliderBackground = value;
            }
        }

        public IGraphic SliderBar
        {
            get { return _sliderBar; }

            set { _sliderBar = value;
                Layout();
            }
        }


        public IGraphic Slider
        {
            get { return _slider; }

            // The move handler shifts from the old thumb to the new one so only the current thumb
            // drives the blur.
            set { _slider.PressMoved -= OnSliderMoved;
                _slider = value;
                _slider.Dragging.IsEnabled = true;
                _slider.PressMoved += OnSliderMoved;
                Layout();
            }
        }

        public WaitEvent[] Download()
        {
            // Gathers the wait events of all four graphics so a caller can wait for every
            // download.
            var events = new List<WaitEvent>{_image.Download(), _slider.Download(), _sliderBar.Download(), _sliderBackground.Download()};
            return events.ToArray();
        }

        public void Enable()
        {
            _slider.Enable();
        }

        public void Disable()
        {
            _slider.Disable();

        }

        public bool IsEnabled { get { return _slider.IsEnabled;} }

        public int StDev { get; private set; }


       /// <summary>
       /// Showing or hiding applies to the image, thumb, bar and background together.
       /// </summary>
       public bool Visible { 
           get { return _isVisible; }
           set 
           {
               _isVisible = value;
               _image.Visible = value;
               _slider.Visible = value;
               _sliderBar.Visible = value;
               _sliderBackground.Visible = value; 
           }
       }

        /// <summary>
        /// Writes StDev into the image's blur effect and reapplies the highlight so the new amount
        /// is shown.
        /// </summary>
        private void Blur()
        {
            ((BlurEffect)_image.HighlightEffect).BlurAmount = StDev;
            _image._Highlight();
        }

        public void SetPercentageOfSliderDraggable(double percentageDraggable)
        {
            // Both 0 and 1 are accepted; anything outside that range throws.
            if(percentageDraggable < 0 || percentageDraggable > 1)
            {
                throw new ArgumentException("Value must be between 0-1");
            }
            // With a bar 220 wide and a thumb 20 wide, 0.5 allows 100 of the full 200, so with a
            // range of 0 to 20 the thumb can reach about 10 at most.
            var rectWidth = (_sliderBar.Width - _slider.Width)*percentageDraggable;
            _slider.Dragging.Rect = new Rect(_sliderOriginLocation.X, _sliderOriginLocation.Y, rectWidth, 0);
        }
    }
}
