/*
 * Wraps a box graphic together with an icon and a text, which the constructor parents to the box.
 * The helper methods then center pivots and place both children on the box.
 */
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.RimasPractica
{
    class ReviewBox
    {
        public IGraphic Box { get; set; }
        public IGraphic Icon { get; set; }
        public IText Text { get; set; }

        public ReviewBox() { }

        public ReviewBox(IGraphic box, IGraphic icon, IText text)
        {
            Box = box;
            Icon = icon;
            Text = text;

            // Nest components
            Icon.ChangeParentTo(Box, false);
            // Both children are parented before any placement, so the later Location values are
            // set on objects that are already nested under the box.
            Text.ChangeParentTo(Box, false);
        }

        public void SetTextDetails()
        {
            Text.TextAlignment = TextAlignment.Center;
            Text.FontFamily = FontFamily.BubbleGum;
            Text.FontSize = 26;
            // The pivot is computed after the font settings, so it comes from the text's size at
            // that point.
            Text.RegPoint = new Point(Text.Width / 2, Text.Height / 2); // Center's the text pivot
        }

        public void CenterIconRegPoints()
        {
            Icon.RegPoint = new Point(Icon.Width / 2, Icon.Height / 2);
        }

        public void PlaceIconOnBox()
        {
            // If CenterIconRegPoints ran first, the icon's center lands on the box center rather
            // than its corner.
            Icon.Location = new Point(Box.Width / 2, Box.Height / 2);
        }

        public void PlaceTextOnBox()
        {
            Text.Location = new Point(108, 165);
        }

        /// <summary>
        /// Disposes the box and both of its children, so the wrapper must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            Box.Dispose();
            Icon.Dispose();
            Text.Dispose();
        }
    }
}
