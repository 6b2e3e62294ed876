/*
 * Wraps one draggable word piece built around a hidden clickable rectangle. The collision
 * rectangle and the background graphic are parented to that rectangle, and the text or icon is
 * parented to it or to the background, so moving the rectangle carries them all. SetLocation
 * records a home point that MoveBack returns to, and MoveBack counts a try when the return follows
 * a wrong answer. Gray/Ungray dim or restore the visuals and toggle input. Enable/Disable toggle
 * input and dragging without changing the visuals.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.PalabrasCompuestasIntroduccion
{
    public class BrokenPlank
    {
        public IGraphic Icon;
        public IGraphic BackgroundGraphic;

        public readonly IRectangleSprite ClickableRectangle;
        public readonly IRectangleSprite CollidableRectangle;
        readonly IText _text;
        public string FullWord;
        public bool LeftSide;

        public int NumTries = 0;

        Point _prevLocation;

        public BrokenPlank(IGraphic graphic, IRectangleSprite rect, IRectangleSprite cRect, string fullWord,
            bool leftSide = true, IText text = null, IGraphic icon = null)
        {
            BackgroundGraphic = graphic;
            Icon = icon;
            ClickableRectangle = rect;
            CollidableRectangle = cRect;
            // Parenting makes the collision area follow drags; on left-side planks it sits 110
            // units to the right inside the rectangle.
            cRect.ChangeParentTo(rect);
            if (leftSide) cRect.Location = new Point(110, 0);
            _text = text;
            FullWord = fullWord;
            LeftSide = leftSide;
            if (BackgroundGraphic != null)
            {
                BackgroundGraphic.ChangeParentTo(rect);
                // The background is offset 10 left and 6 up from the rectangle's origin.
                BackgroundGraphic.Location = new Point(-10, -6);
            }
            if (_text != null)
            {
                _text.ChangeParentTo(BackgroundGraphic);
                _text.Height = 119;
                _text.VerticalContentAlignment = VerticalContentAlignment.Center;
                // With an icon, the icon sits at (19,15) and the text starts at x 95 with width
                // 133; without one, the text starts at 0 and spans 135.
                if (Icon != null)
                {
                    Icon.ChangeParentTo(BackgroundGraphic);
                    Icon.Location = new Point(19, 15);
                    _text.Location = new Point(95, 0);
                    _text.Width = 133;
                }
                else
                {
                    _text.Location = new Point(0, 0);
                    _text.Width = 135;
                }
                _text.TextAlignment = TextAlignment.Center;
            }
            else
            {
                // With no text, an icon must be supplied, since this branch uses it directly.
                Icon.ZIndex = 3;
                Icon.ChangeParentTo(rect);
                Icon.Location = new Point(0, 0);
            }
            // The rectangle starts hidden; MakeVisible later shows it at opacity 0.
            ClickableRectangle.Visible = false;
        }

        public void RemoveIcons()
        {
            if (Icon != null)
            {
                Icon.Dispose();
            }
        }

        public WaitEvent MoveTo(Point p, float millis)
        {
            return ClickableRectangle.MoveTo(p, millis, EaseType.None);
        }

        /// <summary>
        /// NumTries rises only for incorrect returns; fun returns take 500 ms with cubic easing,
        /// others 400 ms with no easing.
        /// </summary>
        public WaitEvent MoveBack(bool incorrect, bool fun = false)
        {
            if (incorrect) NumTries++;
            if (fun)
                return ClickableRectangle.MoveTo(_prevLocation, 500, EaseType.CubicInOut);
            return ClickableRectangle.MoveTo(_prevLocation, 400, EaseType.None);
        }

        public void Zindex(int z)
        {
            ClickableRectangle.ZIndex = z;        
        }

        /// <summary>
        /// Two planks match when they have the same side and the same full word, regardless of
        /// graphics or position.
        /// </summary>
        public override bool Equals(object obj)
        {
            BrokenPlank other = obj as BrokenPlank;
            if (other != null && other.LeftSide == LeftSide && other.FullWord == FullWord)
                return true;
            return false;
        }

        /// <summary>
        /// This disables the rectangle but leaves its Dragging flag as it is, unlike Disable, which
        /// turns both off.
        /// </summary>
        public void Gray()
        {
            if(BackgroundGraphic != null) BackgroundGraphic.Gray();
            Icon.Gray();
            ClickableRectangle.Disable();
        }

        public void Ungray()
        {
            if(BackgroundGraphic != null) BackgroundGraphic.Ungray();
            Icon.Ungray();
            ClickableRectangle.Enable();
        }

        public void Enable()
        {
            ClickableRectangle.Enable();
            ClickableRectangle.Dragging.IsEnabled = true;
        }

        public void Disable()
        {
            ClickableRectangle.Disable();
            ClickableRectangle.Dragging.IsEnabled = false;
        }

        /// <summary>
        /// The icon is not disposed here; RemoveIcons releases it separately.
        /// </summary>
        public void Dispose()
        {
            if(_text != null) _text.Dispose();
            if(BackgroundGraphic != null) BackgroundGraphic.Dispose();
            ClickableRectangle.Dispose();
        }

        public void Highlight()
        {
            BackgroundGraphic.Highlight();
        }

        public void Unhighlight()
        {
            BackgroundGraphic.Unhighlight();
        }
        
        /// <summary>
        /// Fades the background when there is one, otherwise the icon.
        /// </summary>
        public WaitEvent FadeOut(float millis, int delayMs = 0)
        {
            if (BackgroundGraphic != null)
                return BackgroundGraphic.FadeOut(millis, delayMs);
            return Icon.FadeOut(millis, delayMs);
        }

        public WaitEvent FadeIn(float millis, int delayMs = 0)
        {
            if (BackgroundGraphic != null)
                return BackgroundGraphic.FadeIn(millis, delayMs);
            return Icon.FadeIn(millis, delayMs);
        }

        public void SetLocation(Point p)
        {
            // Only this method updates the home point; MoveTo does not, so MoveBack returns to the
            // last point set here.
            _prevLocation = p;
            ClickableRectangle.Location = p;
        }

        public Point GetLocation()
        {
            // When a background exists, this returns its screen location, which includes its
            // (-10,-6) offset. Otherwise it returns the rectangle's Location.
            if (BackgroundGraphic != null)
            {
                return BackgroundGraphic.ScreenLocation;
            }
            return ClickableRectangle.Location;
        }

        public Point GetPreviousLocation()
        {
            return _prevLocation;
        }

        public void MakeVisible()
        {
            ClickableRectangle.Visible = true;
            ClickableRectangle.Opacity = 0;
        }

        public void MakeInvisible()
        {
            ClickableRectangle.Visible = false;
        }
    }
}
