/*
 * Declares a disposable slider component built from four settable graphics: an image, a slider
 * background, a slider bar and the slider. StDev exposes an integer value, and BlurChanged signals
 * changes to it. SetPercentageOfSliderDraggable takes a double, and Download returns WaitEvent
 * objects.
 */
using System;
using ValneRex.Event;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IBlurSlider : IDisposable
    {
        void Layout();

        IGraphic Image { get; set; }

        IGraphic SliderBackground { get; set; }

        IGraphic SliderBar { get; set; }

        IGraphic Slider { get; set; }

        WaitEvent[] Download();

        void Enable();

        void Disable();

        void SetPercentageOfSliderDraggable(double percentageDraggable);

        bool IsEnabled { get; }

        int StDev { get; }

        bool Visible { get; set; }

        event EventHandler BlurChanged;
    }
}
