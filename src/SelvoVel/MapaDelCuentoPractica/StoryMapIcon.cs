/*
 * Groups a frame, a picture and an optional caption into one story-map icon. The picture is a
 * child of the frame, offset by 3, and the caption is a child of the picture, so placing the frame
 * moves all three. Visibility and disposal are applied to each part separately.
 */
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.MapaDelCuentoPractica
{
    internal class StoryMapIcon
    {
        private const int PictureOffset = 3;

        private const double TextXCoord = -20;
        /// <summary>
        /// The caption starts 20 to the left of the picture and 117 below its top, measured in the
        /// picture's space.
        /// </summary>
        private const double TextYCoord = 105 + 12;

        private readonly IText _storyMapText;

        private readonly IGraphic _storyMapPicture;

        private readonly IGraphic _frame;

       public StoryMapIcon(IGraphic frame, IGraphic icon, Point location, IText text = null, bool isSolucion = false)
        {
            _frame = frame;
            _storyMapPicture = icon;
            _storyMapText = text;

            _storyMapPicture.ChangeParentTo(_frame);
            _frame.Location = location;
            _storyMapPicture.Location = new Point(PictureOffset, PictureOffset);

            if (_storyMapText != null)
            {
                _storyMapText.ChangeParentTo(_storyMapPicture);
                _storyMapText.X = TextXCoord;
                _storyMapText.Y = TextYCoord;
                _storyMapText.TextAlignment = TextAlignment.Center;
                _storyMapText.WordWrap = true;
                // The caption box is 140 wide for solution icons and 145 wide otherwise, with
                // centered, wrapped text.
                _storyMapText.Width = isSolucion ? 140 : 145;
            }
        }

        public void MakeVisible()
        {
            _frame.Visible = true;
            _storyMapPicture.Visible = true;

            if (_storyMapText != null)
            {
                _storyMapText.Visible = true;
            }
        }

        public void MakeInvisible()
        {
            _frame.Visible = false;
            _storyMapPicture.Visible = false;
            if (_storyMapText != null)
            {
                _storyMapText.Visible = false;
            }
        }

        public void Dispose()
        {
            _frame.Dispose();
            _storyMapPicture.Dispose();
            if (_storyMapText != null)
            {
                _storyMapText.Dispose();
            }
        }
    }
}
