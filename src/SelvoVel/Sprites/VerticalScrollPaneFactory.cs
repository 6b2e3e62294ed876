/*
 * Builds vertical scroll panes, handing each one its rectangle factory so the pane can make the
 * parts the caller leaves out.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// Scroll parts not given are plain rectangles.
    /// </summary>
    public class VerticalScrollPaneFactory : IVerticalScrollPaneFactory
    {
        private readonly IRectangleFactory _rectangleFactory;

        public VerticalScrollPaneFactory(IRectangleFactory rectangleFactory)
        {
            _rectangleFactory = rectangleFactory;
        }

        public IVerticalScrollPane Create(double w, double h, ISprite up = null, ISprite down = null, ISprite slider = null, ISprite scrollBar = null, bool scaleSlider = false)
        {
            // Without a mask colour the pane receives null for it; the other overload passes the
            // colour given, and both pass every other argument through unchanged.
            return new VerticalScrollPane(_rectangleFactory, w, h, null, up, down, slider, scrollBar, scaleSlider);
        }

        public IVerticalScrollPane Create(double w, double h, Color maskcol, ISprite up = null, ISprite down = null, ISprite slider = null, ISprite scrollBar = null, bool scaleSlider = false)
        {
            return new VerticalScrollPane(_rectangleFactory, w, h, maskcol, up, down, slider, scrollBar, scaleSlider);
        }
    }
}
