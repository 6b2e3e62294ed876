/*
 * Lets the student drag a graphic and reports when a smaller collision area inside it overlaps one
 * of a list of target rectangles. EnableDragging attaches the press handlers, and each handler
 * works from the graphic's current position. A press stores where the graphic was grabbed. Each
 * move then repositions the graphic and, only while collision is on, tests the recomputed area
 * against the targets in the order they were added. AddTarget and EnableCollision may be called
 * before or during a drag, because every move reads them afresh.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.ContextClues
{
    /// <summary>
    /// A graphic the student drags, with a collision area inside it (given relative to the
    /// graphic). While collision is on, a drag that brings the area over one of the targets raises
    /// OnCollisionWithTarget with that target.
    /// </summary>
    public class CollidableSprite
    {
        private readonly IGraphic _sprite;
        /// <summary>
        /// Offset and size relative to the graphic's top-left corner, fixed at construction.
        /// </summary>
        private readonly Rect _area;
        private readonly List<Rect> _targets = new List<Rect>();
        /// <summary>
        /// Tracks whether the press handlers are attached, so that EnableDragging never subscribes
        /// them twice.
        /// </summary>
        private bool _collisionEnabled;
        private bool _dragging;
        /// <summary>
        /// The distance from the graphic's location to the press point, kept so the graphic does
        /// not jump under the finger when a move begins.
        /// </summary>
        private Point _grabOffset;

        public CollidableSprite(IGraphic sprite, double x, double y, double width, double height)
        {
            _sprite = sprite;
            _area = new Rect(x, y, width, height);
        }

        public event EventHandler<CollisionEventArgs> OnCollisionWithTarget;

        public IGraphic Test_sprite
        {
            get { return _sprite; }
        }

        /// <summary>
        /// The collision area on the screen.
        /// </summary>
        public Rect CollidableRect
        {
            // Recomputed on every read from the graphic's current position: a graphic at (100, 50)
            // with an area of (10, 20, 30, 40) gives (110, 70, 30, 40).
            get { return new Rect(_sprite.X + _area.X, _sprite.Y + _area.Y, _area.Width, _area.Height); }
        }

        public Point Location
        {
            get { return _sprite.Location; }
            set { _sprite.Location = value; }
        }

        public int ZIndex
        {
            get { return _sprite.ZIndex; }
            set { _sprite.ZIndex = value; }
        }

        public WaitEvent SlideTo(Point point, float duration = 1000)
        {
            return _sprite.SlideTo(point, duration);
        }

        public void AddTarget(double x, double y, double width, double height)
        {
            _targets.Add(new Rect(x, y, width, height));
        }

        public void ClearTargets()
        {
            _targets.Clear();
        }

        public void EnableCollision()
        {
            _collisionEnabled = true;
        }

        public void DisableCollision()
        {
            _collisionEnabled = false;
        }

        public void EnableDragging()
        {
            if (!_dragging)
            {
                _sprite.PressBegan += SpritePressBegan;
                _sprite.PressMoved += SpritePressMoved;
                _dragging = true;
            }
            // Runs even when the handlers are already attached, so calling this again re-enables a
            // graphic that was disabled.
            _sprite.Enable();
        }

        public void DisableDragging()
        {
            // Removing a handler that is not attached has no effect in C#, so this may be called
            // without a prior EnableDragging.
            _sprite.PressBegan -= SpritePressBegan;
            _sprite.PressMoved -= SpritePressMoved;
            _dragging = false;
            _sprite.Disable();
        }

        private void SpritePressBegan(object sender, PressEventArgs e)
        {
            _grabOffset = e.Point.Subtract(_sprite.Location);
        }

        private void SpritePressMoved(object sender, PressEventArgs e)
        {
            // The graphic is moved before the collision check, so the check uses the new position.
            _sprite.Location = e.Point.Subtract(_grabOffset);
            if (!_collisionEnabled)
            {
                return;
            }
            var area = CollidableRect;
            foreach (var target in _targets)
            {
                // Edges count as touching: an area spanning x 0 to 50 and a target starting at x
                // 50 both pass the X test.
                if (area.X <= target.X + target.Width && target.X <= area.X + area.Width &&
                    area.Y <= target.Y + target.Height && target.Y <= area.Y + area.Height)
                {
                    // Copying the handler to a local keeps the null check and the call on the same
                    // delegate.
                    var handler = OnCollisionWithTarget;
                    if (handler != null)
                    {
                        handler(this, new CollisionEventArgs(target));
                    }
                    // Only the first overlapping target is reported per move, but every further
                    // move that still overlaps reports it again.
                    return;
                }
            }
        }

        /// <summary>
        /// The target the collision area reached.
        /// </summary>
        public class CollisionEventArgs : EventArgs
        {
            public CollisionEventArgs(Rect target)
            {
                Target = target;
            }

            public Rect Target { get; private set; }
        }
    }
}
