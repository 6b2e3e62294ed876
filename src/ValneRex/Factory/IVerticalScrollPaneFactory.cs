/*
 * Creates a vertical scroll pane of a given width and height, with optional up, down, slider and
 * scroll bar sprites.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IVerticalScrollPaneFactory
    {
        IVerticalScrollPane Create(double w, double h, ISprite up = null, ISprite down = null, ISprite slider = null,
                                   ISprite scrollBar = null, bool scaleSlider = false);

        /// <summary>
        /// Adds a mask color to the first overload's parameters; scaleSlider defaults to false in
        /// both.
        /// </summary>
        IVerticalScrollPane Create(double w, double h, Color maskcol, ISprite up = null, ISprite down = null,
                                   ISprite slider = null, ISprite scrollBar = null, bool scaleSlider = false);
    }
}
