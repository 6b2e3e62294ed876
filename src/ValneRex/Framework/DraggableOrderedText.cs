/*
 * Wraps a draggable rectangle sprite that holds a line of text, a hidden order number and hidden
 * correct and incorrect marks, and adds a static helper that converts between top-left, y-down
 * points and centred, y-up engine vectors and angles. The constructor creates every child sprite
 * against the rectangle. Callers then position the item, call LayoutFeedback to place the marks,
 * and switch feedback with the Display methods. Press and move events from the rectangle are
 * raised again with the item as sender, so handlers can compare items directly.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    public class DraggableOrderedText : IDisposable
    {
        /// <summary>
        /// Offset and side of the square feedback area. LayoutFeedback makes the rectangle at least
        /// RectSize + 2 * RectBuffer = 30 tall.
        /// </summary>
        private const int RectBuffer = 5;
        private const int RectSize = 20;
        /// <summary>
        /// Left margin kept for the feedback square: the text starts at x = 25 and gets the rest of
        /// the width, so a width of 300 leaves 275 for text.
        /// </summary>
        private const int TextXLocation = 25;
        
        private readonly IRectangleSprite _rectangle;
        private readonly IText _text;
        private readonly IText _orderLabel;
        private readonly IGraphic _correctMark;
        private readonly IGraphic _incorrectMark;
        
        /// <summary>
        /// The constructor sets this to (5, 5, 20, 20), and only LayoutFeedback reads it.
        /// </summary>
        private Rect _feedbackRect;
        private bool _orderIsFixed;

        /// <summary>
        /// Backing delegates for the public events, raised from the rectangle handlers with this
        /// item as sender.
        /// </summary>
        private event EventHandler _pressBegan;
        private event EventHandler _pressEnded;
        private event EventHandler _moveCompleted;

        public IText test_text
        {
            get
            {
                return _text;
            }
        }

        /// <summary>
        /// Zero-based target position; the order label shows this value plus one.
        /// </summary>
        public int CorrectIndex { get; private set; }

        /// <summary>
        /// Write-only; the text, label and marks were all created as children of this rectangle.
        /// </summary>
        public bool Visible
        {
            set { _rectangle.Visible = value; }
        }

        public string Text
        {
            get { return _text.GetText(); }
        }

        public IText OrderLabel
        {
            get
            {
                return _orderLabel;
            }
        }

        public IGraphic CorrectMarkGraphic
        {
            get
            {
                return _correctMark;
            }
        }

        public IGraphic IncorrectMarkGraphic
        {
            get
            {
                return _incorrectMark;
            }
        }

        /// <summary>
        /// Puts both marks and the order label in the same 20 by 20 square at (5, 5). The
        /// constructor sets no location or size for them, so call this before showing feedback.
        /// </summary>
        public void LayoutFeedback()
        {
            _correctMark.Location = _feedbackRect.TopLeft;
            _correctMark.Resize(_feedbackRect.Width, _feedbackRect.Height);

            _incorrectMark.Location = _feedbackRect.TopLeft;
            _incorrectMark.Resize(_feedbackRect.Width, _feedbackRect.Height);

            _orderLabel.Location = _feedbackRect.TopLeft;
            _orderLabel.Width = _feedbackRect.Width;
            _orderLabel.FitTextToHeight(_feedbackRect.Height);

            // Grows the rectangle when the square plus equal space above and below would not fit.
            // Example: text height 24 is less than 20 + 2 * 5 = 30, so the rectangle becomes 30
            // tall; a height of 40 is kept.
            if (_rectangle.Height < (_feedbackRect.Height + (_feedbackRect.Y * 2)))
            {
                _rectangle.Height = _feedbackRect.Height + (_feedbackRect.Y * 2);
            }
        }

        public Point Location
        {
            get { return _rectangle.Location; }
            set { _rectangle.Location = value; }
        }

        public string MediaName
        {
            get { return _rectangle.MediaName; }
        }

        /// <summary>
        /// Fixing the order turns dragging off for this item, and unfixing turns it back on.
        /// </summary>
        public bool OrderIsFixed
        {
            get
            {
                return _orderIsFixed;
            }
            set
            {
                _orderIsFixed = value;
                _rectangle.Dragging.IsEnabled = !value;
            }
        }

        /// <summary>
        /// Can be larger than the text height after LayoutFeedback.
        /// </summary>
        public double Height { get { return _rectangle.Height; } }

        /// <summary>
        /// Write-only bounds for the rectangle's dragging.
        /// </summary>
        public Rect DraggingRectBounds
        {
            set { _rectangle.Dragging.Rect = value; }
        }

        public int ZIndex
        {
            get { return _rectangle.ZIndex; }
            set { _rectangle.ZIndex = value; }
        }

        /// <summary>
        /// Handlers receive this item as sender, not the inner rectangle, along with the original
        /// PressEventArgs.
        /// </summary>
        public event EventHandler PressBegan
        {
            add
            {
                _pressBegan += value;
            }
            remove
            {
                _pressBegan -= value;
            }
        }

        public event EventHandler PressEnded
        {
            add
            {
                _pressEnded += value;
            }
            remove
            {
                _pressEnded -= value;
            }
        }

        public event EventHandler MoveCompleted
        {
            add
            {
                _moveCompleted += value;
            }
            remove
            {
                _moveCompleted -= value;
            }
        }

        /// <summary>
        /// The rectangle is created first because the text, order label and marks are all created
        /// as its children. The rectangle height is read from the text only after its font and
        /// width are set. Both marks are downloaded at once but stay hidden until a Display method
        /// shows them.
        /// </summary>
        public DraggableOrderedText(IRectangleFactory rectangleFactory, ITextFactory textFactory, IMediaSet mediaSet, IGraphicFactory graphicFactory, string text, int correctIndex, double width, string correctMarkName, string incorrectMarkName, double fontsize = 24, FontFamily fontFamily = FontFamily.DEFAULT)
        {
            _rectangle = rectangleFactory.Create(null);
            _rectangle.Dragging.IsEnabled = true;
            _rectangle.PressBegan += Rectangle_PressBegan;
            _rectangle.PressEnded += Rectangle_PressEnded;
            _rectangle.MoveCompleted += RectangleOnMoveCompleted;
            _rectangle.Width = width;

            _text = textFactory.Create(text, _rectangle);
            _text.FontSize = fontsize;
            _text.FontFamily = fontFamily;
            _text.Location = new Point(TextXLocation,0);
            _text.Width = width - TextXLocation;
            _rectangle.Height = _text.Height;

            // string.Concat on an int gives its decimal text, so correctIndex 2 shows "3".
            _orderLabel = textFactory.Create(string.Concat(correctIndex + 1), _rectangle);
            _orderLabel.FontSize = fontsize - 2;
            _orderLabel.FontFamily = fontFamily;
            _orderLabel.Visible = false;

            _feedbackRect = new Rect(RectBuffer, RectBuffer, RectSize, RectSize);
            _correctMark = graphicFactory.Create(mediaSet, correctMarkName, _rectangle, false);
            _correctMark.Download();
            _correctMark.Visible = false;

            _incorrectMark = graphicFactory.Create(mediaSet, incorrectMarkName, _rectangle, false);
            _incorrectMark.Download();
            _incorrectMark.Visible = false;

            CorrectIndex = correctIndex;
        }

        /// <summary>
        /// Raised again with this item as sender so listeners never get the inner rectangle.
        /// </summary>
        private void RectangleOnMoveCompleted(object sender, EventArgs eventArgs)
        {
            _moveCompleted.RaiseEvent(this, eventArgs);
        }

        private void Rectangle_PressBegan(object sender, PressEventArgs e)
        {
            _pressBegan.RaiseEvent(this, e);
        }

        private void Rectangle_PressEnded(object sender, PressEventArgs e)
        {
            _pressEnded.RaiseEvent(this, e);
        }

        public WaitEvent MoveTo(Point point, float milliseconds, EaseType easeType = EaseType.Linear, int delayMs = 0)
        {
            return _rectangle.MoveTo(point, milliseconds, easeType, delayMs);
        }

        /// <summary>
        /// Only the two inner rectangles are compared.
        /// </summary>
        public bool IsCollidingWith(DraggableOrderedText other)
        {
            return _rectangle.IsCollidingWith(other._rectangle);
        }

        /// <summary>
        /// Each of these four feedback methods sets all three indicators, so at most one is visible
        /// at a time.
        /// </summary>
        public void HideFeedback()
        {
            _correctMark.Visible = false;
            _incorrectMark.Visible = false;
            _orderLabel.Visible = false;
        }

        public void DisplayCorrectFeedback()
        {
            _correctMark.Visible = true;
            _incorrectMark.Visible = false;
            _orderLabel.Visible = false;
        }

        public void DisplayIncorrectFeedback()
        {
            _correctMark.Visible = false;
            _incorrectMark.Visible = true;
            _orderLabel.Visible = false;
        }

        public void DisplayOrderFeedback()
        {
            _correctMark.Visible = false;
            _incorrectMark.Visible = false;
            _orderLabel.Visible = true;
        }

        public void SetBackgroudColor(Color color)
        {
            _rectangle.SetColor(color);
        }

        public void SetFontColor(Color color)
        {
            _text.SetColor(color);
        }

        public void Enable()
        {
            _rectangle.Enable();
        }

        public void Disable()
        {
            _rectangle.Disable();
        }

        public bool IsEnabled { get { return _rectangle.IsEnabled; } }

        /// <summary>
        /// Disposes only the rectangle, which is the parent of the text, label and marks.
        /// </summary>
        public void Dispose()
        {
            _rectangle.Dispose();
        }

        public void ChangeParentTo(ISprite parent)
        {
            _rectangle.ChangeParentTo(parent, false);
        }
    }

    /// <summary>
    /// Points have a top-left origin with y growing downward, while engine vectors are centred with
    /// y growing upward. Root conversions shift by 400 and 300, and conversions under a parent only
    /// flip the sign of y.
    /// </summary>
    public static class Translator
    {
        /// <summary>
        /// Example: (0, 0) becomes (-400, 300), and (400, 300) becomes (0, 0).
        /// </summary>
        public static UnityEngine.Vector2 PointToVector(Common.Point point) 
        {
            return new UnityEngine.Vector2((float)(-400 + point.X), (float)(300 - point.Y));
        }

        public static UnityEngine.Vector2 ToVector(this Common.Point point)
        {
            return PointToVector(point);
        }

        /// <summary>
        /// With noParent this reverses PointToVector, so (-400, 300) gives (0, 0). Under a parent
        /// only y is negated, so (10, 20) gives (10, -20).
        /// </summary>
        public static Point VectorToPoint(UnityEngine.Vector2 vector, bool noParent = true)
        {
            if (noParent)
                return new Point(vector.x + 400, 300 - vector.y);
            else
                return new Point(vector.x, -1 * vector.y);
        }

        /// <summary>
        /// Same mapping for a Vector3; z is dropped.
        /// </summary>
        public static Point VectorToPoint(UnityEngine.Vector3 vector, bool noParent = true)
        {
            if (noParent)
                return new Point(vector.x + 400, 300 - vector.y);
            else
                return new Point(vector.x, -1 * vector.y);
        }

        public static Point Vector2ToPoint(this UnityEngine.Vector2 vector, bool noParent = true)
        {
            return VectorToPoint(vector, noParent);
        }

        public static Point ToPoint(this UnityEngine.Vector3 vector, bool noParent = true)
        {
            return VectorToPoint(vector, noParent);
        }

        /// <summary>
        /// Subtracts the registration point during conversion. Example without a parent: point
        /// (100, 50) with regPoint (10, 10) gives (-310, 260, zPos). With a parent the same input
        /// gives (90, -40, zPos).
        /// </summary>
        public static UnityEngine.Vector3 LocationToNative(Common.Point point, Common.Point regPoint, float zPos, ISprite parentSprite = null)
        {
            if(parentSprite == null)
                return new UnityEngine.Vector3((float)(-400 + point.X - regPoint.X), (float)(300 - point.Y + regPoint.Y), zPos);
            else
                return new UnityEngine.Vector3((float)point.X - (float)regPoint.X, (float)(-1 * point.Y + regPoint.Y), zPos);
        }

        /// <summary>
        /// Example: a click at (120, 80) on a sprite at (100, 50) gives (20, 30).
        /// </summary>
        public static Point GlobalPointToImagePoint(this Point clickedPoint, Point spriteLocation)
        {
            return new Point(clickedPoint.X - spriteLocation.X, clickedPoint.Y - spriteLocation.Y);
        }

        /// <summary>
        /// Returns the counterclockwise angle in degrees from the positive x axis, in the range 0
        /// up to but not including 360. For (1, 1), Angle gives -45, whose absolute value is 45.
        /// For (1, -1), Angle gives 45, and because Y is negative the result becomes 360 - 45 =
        /// 315.
        /// </summary>
        public static double ComputeAngleOnCartesianPlane(double XPos, double YPos)
        {
            bool isNeg = YPos < 0;

            double angle = Angle(new Point(0, 0), new Point( XPos, YPos));
            angle = Math.Abs(angle);
            if (isNeg)
                angle = 360 - angle;

            return angle;
        }

        /// <summary>
        /// Takes y as growing downward, so an end at (1, -1) from a start at (0, 0), which is above
        /// and to the right, gives 45 degrees.
        /// </summary>
        public static double Angle(Point start, Point end)
        {
            double rad2Deg = 180 / Math.PI;
            return Math.Atan2(start.Y - end.Y, end.X - start.X) * rad2Deg;
        }

        /// <summary>
        /// Reflects the angle about 45 degrees: 0 becomes 90, 90 becomes 0 and 180 becomes 270.
        /// Applying it twice gives back any input from 0 up to but not including 360, so the
        /// reverse conversion below can reuse it unchanged.
        /// </summary>
        public static double ConvertCartesianAngleToUnityAngle(double angle)
        {
            if (angle <= 90)
                return 90 - angle;
            else
                return 360 - (angle - 90);
        }

        public static double ConvertUnityAngleToCartesianAngle(double angle)
        {
            return ConvertCartesianAngleToUnityAngle(angle);
        }

        /// <summary>
        /// Subtracting y from 600 undoes itself, so both directions share one body: (10, 100)
        /// becomes (10, 500) and back again.
        /// </summary>
        public static Point ConvertILCoordinatesToCartesian(this Point point)
        {
            return ConvertCartesianCoordinatesToIL(point);
        }

        public static Point ConvertCartesianCoordinatesToIL(Point point)
        {
            return new Point(point.X, 600 - point.Y);
        }
    }
}
