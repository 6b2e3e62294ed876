/*
 * Draws a progress bar as a colored rectangle (_container) that grows by one segment per question,
 * with an optional full-length background rectangle as its child. The public constructor creates
 * the rectangles and stores the size, colors and per-segment length. Initialize must then be
 * called to color, hide and size them, which starts the bar at zero length. SetStatus records each
 * question's status, and UpdateStatus extends the bar but never shrinks it. Parent, AttachToNavBar
 * and the two Center methods reparent or position the container.
 */
using System;
using ValneRex.Sprites;
using ValneRex.Components;
using QuaviTix;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Factory;
using ValneRex.Enum;


namespace SelvoVel.Sprites
{
    public class ProgressBar : IProgressComponent, IProgressBar

    {
        /// <summary>
        /// Status for each question index. Indices past its end read as NEUTRAL.
        /// </summary>
        private ProgressStatus[] _statuses;

        /// <summary>
        /// Bar length per question, e.g. length 200 with 4 questions gives 50.
        /// </summary>
        private readonly double _spacingPerQuestion;
        /// <summary>
        /// Highest index the bar has grown to; -1 means the bar is empty.
        /// </summary>
        private int _currentStatusIndex;

        private readonly Orientation _orientation;
        private readonly bool _justifyCenter;
        private readonly bool _useBackgroundBar;
        private readonly Point _location;
        private readonly int _barWidth;
        private readonly int _barLength;
        private readonly int _numberOfQuestions;

        private readonly Color _backgroundColor;
        private readonly Color _foregroundColor;

        /// <summary>
        /// Created only when useBackgroundBar is true, otherwise null. Every use of it is guarded
        /// by _useBackgroundBar.
        /// </summary>
        protected IRectangleSprite _barBackground;
        protected IRectangleSprite _container;

        private ISprite _parent;

        /// <summary>
        /// Chains to the protected constructor for its defaults, then replaces _statuses with one
        /// slot per question. The container has no parent until Parent or AttachToNavBar is used. A
        /// question count of zero makes _spacingPerQuestion infinite through double division rather
        /// than throwing.
        /// </summary>
        public ProgressBar(
            IRectangleFactory rectangleFactory,
            int numberOfQuestions,
            Orientation orientation,
            Point location,
            int length,
            int width,
            Color completedColor,
            Color backgroundColor,
            bool useBackgroundBar = true)
            : this()
        {
            _numberOfQuestions = numberOfQuestions;
            _orientation = orientation;

            _container = rectangleFactory.Create(null);
            _container.ZIndex = 100;

            _useBackgroundBar = useBackgroundBar;
            if (_useBackgroundBar)
            {
                _barBackground = rectangleFactory.Create(_container);
                _barBackground.ZIndex = -1;
            }

            _barWidth = width;
            _barLength = length;
            _location = location;
            _foregroundColor = completedColor;
            _backgroundColor = backgroundColor;
            _spacingPerQuestion = (double)_barLength / (double)_numberOfQuestions;
            _statuses = new ProgressStatus[_numberOfQuestions];
        }

        /// <summary>
        /// Leaves _container, _barBackground and the dimensions unset, so Width and Height throw
        /// and any member that touches _container fails.
        /// </summary>
        protected ProgressBar()
        {
            _currentStatusIndex = -1;
            _statuses = new ProgressStatus[0];
        }

        public ProgressStatus GetStatus(int index)
        {
            // An index past the array returns NEUTRAL instead of throwing.
            if (_statuses == null ||
                index >= _statuses.Length)
            {
                return ProgressStatus.NEUTRAL;
            }
            return _statuses[index];
        }

        public ISprite Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                _container.ChangeParentTo(_parent);
                CenterOnParent();
            }
        }

        /// <summary>
        /// Must run after construction and before the bar is shown or updated. It positions, hides
        /// and colors the container, gives the background its full size, and sets the container to
        /// zero length so that progress starts empty. It resets _currentStatusIndex but keeps the
        /// recorded statuses.
        /// </summary>
        public void Initialize()
        {
            _container.Location = GetStartLocation();

            _container.Visible = false;
            _container.SetColor(_foregroundColor);
            
            if (_useBackgroundBar)
            {
                _barBackground.SetColor(_backgroundColor);
                _barBackground.Width = GetBarWidth(true);
                _barBackground.Height = GetBarHeight(true);

                OrientBackgroundBar();
            }

            // With returnMax false the growing dimension is 0. Portrait gives width 0 and height
            // _barWidth; landscape gives width _barWidth and height 0.
            _container.Width = GetBarWidth(false);
            _container.Height = GetBarHeight(false);

            _currentStatusIndex = -1;
        }

        /// <summary>
        /// In landscape the width is the fixed thickness _barWidth and the bar grows in height.
        /// Otherwise width is the growing axis, with _barLength at full size.
        /// </summary>
        public int GetBarWidth(bool returnMax)
        {
            if (_orientation == Orientation.LANDSCAPE)
            {
                return _barWidth;
            }
            else if (returnMax)
            {
                return _barLength;
            }

            return 0;
        }

        /// <summary>
        /// Mirrors GetBarWidth: portrait fixes the height at _barWidth, and other orientations grow
        /// along the height.
        /// </summary>
        public int GetBarHeight(bool returnMax)
        {
            if (_orientation == Orientation.PORTRAIT)
            {
                return _barWidth;
            }
            else if (returnMax)
            {
                return _barLength;
            }

            return 0;
        }

        private void OrientBackgroundBar()
        {
            if (_useBackgroundBar)
            {
                if (_orientation == Orientation.LANDSCAPE)
                {
                    // In landscape the background starts at the negative full length, e.g. 200
                    // becomes -200. UpdateStatus later adds each height change to it.
                    _barBackground.Height *= -1;
                }
            }
        }

        private Point GetStartLocation()
        {
            if (_orientation == Orientation.PORTRAIT)
            {
                // Portrait starts _barLength below the given location; landscape starts at the
                // location itself.
                return _location.AddY(_barLength);
            }
            return _location;
        }

        /// <summary>
        /// An index beyond the status array is not stored, but it still reaches UpdateStatus, where
        /// it fills the bar to full length.
        /// </summary>
        public virtual void SetStatus(ProgressStatus itemStatus, int index)
        {
            if (index < _statuses.Length)
            {
                _statuses[index] = itemStatus;
            }

            UpdateStatus(index);
        }

        private void UpdateStatus(int statusIndex)
        {
            // Progress only grows. A status for the current or an earlier index changes _statuses
            // but not the bar.
            if (statusIndex <= _currentStatusIndex)
            {
                return;
            }

            _currentStatusIndex = statusIndex;
            // Cumulative length through this segment, truncated to int. With length 200 and 4
            // questions, index 1 gives (1 + 1) * 50 = 100.
            int newLength = (int)((_currentStatusIndex + 1) * _spacingPerQuestion);

            // The last segment is set to exactly _barLength, so truncation in the product above
            // can't leave the bar short of full.
            if (_currentStatusIndex + 1 >= _numberOfQuestions)
            {
                newLength = _barLength;
            }

            if (_orientation == Orientation.PORTRAIT)
            {
                // Portrait grows along the width only, and the location stays where it is.
                _container.Width = newLength;
            }
            else
            {
                // Landscape grows upward. Moving the top up by the height gain keeps Y + Height
                // constant, so the bottom edge stays put. Going from height 50 to 100 moves
                // Location.Y up by 50.
                int heightDiff = (int)(newLength - _container.Height);
                _container.Location = _container.Location.AddY(heightDiff * -1);
                _container.Height = newLength;

                if (_useBackgroundBar)
                {
                    // The background's height changes by the same difference, starting from the
                    // negative value set by OrientBackgroundBar.
                    _barBackground.Height += heightDiff;
                }
            }
        }

        public Point Location
        {
            get
            {
                return _container.Location;
            }
            set
            {
                _container.Location = value;
            }
        }

        public double Width
        {
            get
            {
                // _container is null only for instances made through the protected constructor.
                if (_container != null)
                {
                    return _container.Width;
                }
                throw new NullReferenceException("_container is not initialized."+
                    " Call Initialize() before getting Width.");
            }
        }

        public double Height
        {
            get
            {
                if (_container != null)
                {
                    return _container.Height;
                }
                throw new NullReferenceException("_container is not initialized." +
                    " Call Initialize() before getting Height.");
            }
        }

        public void Hide()
        {
            _container.Visible = false;
        }

        public void Show()
        {
            _container.Visible = true;
        }

        /// <summary>
        /// Reparents the container to the nav bar, stores it as the parent and centers on it.
        /// Always returns true.
        /// </summary>
        public bool AttachToNavBar(ISprite navbar)
        {
            _container.ChangeParentTo(navbar);
            _parent = navbar;
            CenterOnParent();

            return true;
        }

        /// <summary>
        /// Centers within the parent's size using the container's current size. A parent of 800 x
        /// 100 and a bar of 300 x 20 give (250, 40). Does nothing when there is no parent.
        /// </summary>
        public void CenterOnParent()
        {
            if (_parent == null)
                return;

            var parentWidth = _parent.Width;
            var thisWidth = _container.Width;
            var leftAfterCentered = (parentWidth - thisWidth) / 2;
            var parentHeight = _parent.Height;
            var thisHeight = _container.Height;
            var topAfterCentered = (parentHeight - thisHeight) / 2;

            _container.Location = new Point(leftAfterCentered, topAfterCentered);
        }

        /// <summary>
        /// Uses fixed screen values. Portrait with length 400, width 20 and centerAt 50 gives (200,
        /// 40); landscape with the same values gives (40, 500). Integer division drops halves.
        /// </summary>
        public void CenterOnOrientation(int centerAt)
        {
            int x, y;

            if (_orientation == Orientation.PORTRAIT)
            {
                x = (800 - _barLength) / 2;
                y = centerAt - _barWidth / 2;
            }
            else
            {
                x = centerAt - _barWidth / 2;
                y = 300 + _barLength / 2;
            }

            _container.Location = new Point(x, y);
        }

        public void Dispose()
        {
        }

        public int NumSegments
        {
            get { return _numberOfQuestions; }
            set { }
        }
    }
}
