/*
 * Drives a background graphic and an optional foreground picture as one moving item: visibility,
 * opacity, z-order, graying, disabling and disposal are applied to both, with the foreground
 * skipped while it is null. StartMoving places the background at the start point of the given
 * track, moves it to that track's end point, and stores the index of the next track.
 * SetForegroundImage parents the picture to the background and wires the press handlers. Reset
 * unhooks those handlers and drops the picture. DropCompleted clears IsMoving when the
 * background's move finishes.
 */
using System;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.JuegoDePalabras
{
    public class MovingItem : IDisposable
    {
        /// <summary>
        /// Parallel arrays: a start point and the end point at the same index form one track, so
        /// _endingPoints needs an entry for every index used in _startingPoints.
        /// </summary>
        private readonly Point[] _startingPoints;
        private readonly Point[] _endingPoints;
        private float _opacity;
        private int _zindex;

        public IGraphic BackgroundImage;
        public IGraphic ForegroundImage;

        /// <summary>
        /// StartMoving puts the foreground at this fixed point rather than at the track's start.
        /// </summary>
        private double _xForegroundOffset = 0;
        private double _yForegroundOffset = 30;

        public bool IsMoving = false;
        public bool IsCorrect = false;
        public bool AlreadyMoved = false;

        /// <summary>
        /// Passed as the second argument to MoveTo; SetSpeed replaces it.
        /// </summary>
        private int _speed = 10000;
        /// <summary>
        /// Before StartMoving reads it, this is the track to use; afterwards it holds the next
        /// track's index.
        /// </summary>
        private int _index = 0;

        public MovingItem(IGraphic background, Point[] startPoints, Point[] endPoints, double yOffset = 0)
        {
            BackgroundImage = background;
            _startingPoints = startPoints;
            _endingPoints = endPoints;
            // The constructor always assigns this, so the initializer value of 30 never survives.
            _yForegroundOffset = yOffset;
        }

        public int ZIndex
        {
            get { return _zindex; }

            set
            {
                _zindex = value;
                // The foreground may still be null here; SetForegroundImage copies _zindex onto it
                // when it is attached.
                BackgroundImage.ZIndex = _zindex;
                if (ForegroundImage != null)
                    ForegroundImage.ZIndex = _zindex;
            }
        }

        public float Opacity
        {
            get { return _opacity; }

            set
            {
                _opacity = value;
                BackgroundImage.Opacity = _opacity;
                if (ForegroundImage != null)
                    ForegroundImage.Opacity = Opacity;
            }
        }

        public Point GetLocation()
        {
            return BackgroundImage.Location;
        }

        public void SetSpeed(int gameSpeed)
        {
            _speed = gameSpeed;
        }

        /// <summary>
        /// After StartMoving this is the next track's index, which can be passed back into
        /// StartMoving.
        /// </summary>
        public int GetStartPointIndex()
        {
            return _index;
        }

        public void FadeTo(float milliseconds, float opacity)
        {
            if (ForegroundImage != null)
                ForegroundImage.FadeTo(milliseconds, opacity);
            BackgroundImage.FadeTo(milliseconds, opacity);
        }

        public void Visible(bool v = true)
        {
            if (ForegroundImage != null)
                ForegroundImage.Visible = v;
            BackgroundImage.Visible = v;
        }

        public void Location(Point p)
        {
            if (ForegroundImage != null)
                ForegroundImage.Location = p;
            BackgroundImage.Location = p;
        }

        public void Gray()
        {
            if (ForegroundImage != null)
                ForegroundImage.Gray();
            BackgroundImage.Gray();
        }

        public void Disable()
        {
            if (ForegroundImage != null)
                ForegroundImage.Disable();
            BackgroundImage.Disable();
        }

        public void Dispose()
        {
            if (ForegroundImage != null)
                ForegroundImage.Dispose();
            BackgroundImage.Dispose();
        }

        public void StartMoving(int prevIndex)
        {
            _index = prevIndex;
            Visible();
            if (ForegroundImage != null)
                ForegroundImage.Ungray();
            BackgroundImage.Ungray();
            IsMoving = true;
            var from = _startingPoints[_index];
            var to = _endingPoints[_index];

            // The index steps by two and then wraps to the other parity. With 6 tracks the order
            // is 0, 2, 4, 1, 3, 5, and then back to 0: at 4, 4+2 ≥ 6 and 4 is even, so it becomes
            // 1.
            if (_index + 2 >= _startingPoints.Length)
                _index = _index % 2 == 0 ? 1 : 0;
            else _index += 2;

            BackgroundImage.Location = from;
            BackgroundImage.Enable();

            if (ForegroundImage != null)
            {
                ForegroundImage.Location = new Point(_xForegroundOffset, _yForegroundOffset);
                ForegroundImage.Enable();
            }

            // DropCompleted clears IsMoving once the background reaches the end point.
            BackgroundImage.MoveCompleted += DropCompleted;

            //DO NOT CHANGE THIS MOVET OBACKGROUND. IT IS CORRECT.
            BackgroundImage.MoveTo(to, _speed);
            // Set as soon as the move starts, not when it finishes; StopMoving leaves it set.
            AlreadyMoved = true;
        }

        /// <summary>
        /// Puts this stage's picture on the item: it rides on the background, a press on the
        /// background is a press on the picture, and a press on it takes the item away when it is
        /// the target's picture (IsCorrect) or grays it when not.
        /// </summary>
        public void SetForegroundImage(IGraphic foreground, string targetMediaName)
        {
            ForegroundImage = foreground;
            // The match is an exact, case-sensitive string comparison of media names.
            IsCorrect = foreground.MediaName == targetMediaName;
            ForegroundImage.ChangeParentTo(BackgroundImage);
            // The background forwards its presses to the picture, so only the picture's handler
            // decides correct or wrong.
            BackgroundImage.Pressed += BackgroundOnPressed;
            ForegroundImage.ZIndex = _zindex;
            ForegroundImage.Opacity = BackgroundImage.Opacity;
            if (IsCorrect)
            {
                ForegroundImage.Pressed += CorrectOnPressed;
            }
            else
            {
                ForegroundImage.Pressed += WrongOnPressed;
            }
        }

        /// <summary>
        /// Takes the stage's picture off the item and readies it for the next stage: not moving,
        /// back on its first track, hidden at full opacity until it starts again.
        /// </summary>
        public void Reset()
        {
            BackgroundImage.Pressed -= BackgroundOnPressed;
            if (ForegroundImage != null)
            {
                ForegroundImage.Pressed -= CorrectOnPressed;
                ForegroundImage.Pressed -= WrongOnPressed;
                ForegroundImage.ChangeParentTo();
                ForegroundImage.Visible = false;
                ForegroundImage = null;
            }
            BackgroundImage.Visible = false;
            // This runs after ForegroundImage is nulled, so the setter reaches only the
            // background.
            Opacity = 1;
            IsMoving = false;
            IsCorrect = false;
            AlreadyMoved = false;
            _index = 0;
        }

        public void StopMoving()
        {
            if (ForegroundImage != null)
                ForegroundImage.StopMovement();
            BackgroundImage.StopMovement();
            // Only IsMoving changes; the track index and AlreadyMoved are kept.
            IsMoving = false;
        }

        //The item is pressed where its picture does not cover it
        private void BackgroundOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // ForegroundImage is non-null here because this handler is attached only in
            // SetForegroundImage and removed in Reset before the picture is dropped.
            ForegroundImage.FirePressed(ForegroundImage, pressEventArgs);
        }

        //When the correct item is pressed
        private void CorrectOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // The item stays disabled and hidden until StartMoving enables it and shows it again.
            Disable();
            Visible(false);
        }

        //When any wrong item is pressed
        private void WrongOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            Disable();
            Gray();
        }

        private void DropCompleted(object sender, EventArgs eventArgs)
        {
            IsMoving = false;
        }
    }
}
