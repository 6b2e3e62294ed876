/*
 * Groups the sprites, text, icon and audio of one slingshot target under a transparent rectangle
 * anchor, so they move, layer, enable, gray and dispose together. The constructor reparents each
 * part that is present onto the anchor at its origin with fixed z-indexes. Text goes onto the word
 * box instead when there is one. Presses on the parts are forwarded through the target's own
 * events with the target as sender. Setting IsHit swaps which of the before-hit and after-hit
 * sprites is visible, and on a hit it also disables input and plays the after-hit sprite when it
 * is an animation.
 */
using System;
using QuaviTix.Extensions;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Factory;

// ReSharper disable once CheckNamespace
namespace SelvoVel.SlingshotTemplate
{
    public class SlingshotTarget : IDisposable
    {
        /// <summary>
        /// Invisible parent rectangle sized from the before-hit sprite's screen rect; Location and
        /// ZIndex read and write it, so changing them moves or relayers every child together.
        /// </summary>
        private IRectangleSprite _anchor;
        private bool _isHit;

        public ISprite BeforeHitSprite { get; private set; }
        public ISprite AfterHitSprite { get; private set; }
        /// <summary>
        /// Null when there is no after-hit sprite or it is not an IAnimation; PlayAnimation then
        /// does nothing.
        /// </summary>
        public IAnimation HitAnimation { get { return AfterHitSprite as IAnimation; } }
        public ISprite WordBox { get; private set; }
        public IText Text { get; private set; }
        public IGraphic IconGraphic { get; private set; }
        public IAudio TargetAudio { get; private set; }
        public short ResponseNum { get; set; }
        public Point Location
        {
            get { return _anchor.Location; }
            set { _anchor.Location = value; }
        }
        public int ZIndex
        {
            get { return _anchor.ZIndex; }
            set { _anchor.ZIndex = value; }
        }
        public Point HitPoint { get; set; }
        public Point[] MissPoints { get; set; }
        public Rect? HitArea { get; set; }
        /// <summary>
        /// The getter reads only the before-hit sprite, while the setter enables or disables every
        /// part that is present.
        /// </summary>
        public bool IsEnabled { get { return BeforeHitSprite.IsEnabled; }
            set { if (value) Enable(); else Disable(); }
        }

        public bool IsHit
        {
            get { return _isHit; }
            set
            {
                // Visibility is updated first, then a hit disables input and plays the animation;
                // setting false only restores visibility and does not re-enable input, so call
                // Enable for that.
                _isHit = value;
                if (AfterHitSprite != null) AfterHitSprite.Visible = value;
                BeforeHitSprite.Visible = !value;
                if (!value) return;
                Disable();
                PlayAnimation();
            }
        }
        public bool IsCorrect { get; set; }

        private event EventHandler<PressEventArgs> _targetPressed;
        public virtual event EventHandler<PressEventArgs> TargetPressed
        {
            add { _targetPressed += value; }
            // Guarded so removing a handler when none is attached leaves the event untouched.
            remove { if (_targetPressed != null) _targetPressed -= value; }
        }
        private event EventHandler<PressEventArgs> _targetPressMoved;
        public virtual event EventHandler<PressEventArgs> TargetPressMoved
        {
            add { _targetPressMoved += value; }
            remove { if (_targetPressMoved != null) _targetPressMoved -= value; }
        }
        
        public SlingshotTarget(ISprite beforeHit, ISprite afterHit, ISprite box, IText text, IGraphic iconGraphic, 
            IAudio audio, IRectangleFactory rectFactory)
        {
            // The before-hit sprite is the only required part; every other part may be null and is
            // checked before each use.
            if (beforeHit == null)
                throw new ArgumentNullException("beforeHit");
            _anchor = rectFactory.Create(beforeHit.ScreenRect, null);
            _anchor.SetColor(Colors.Transparent);
            BeforeHitSprite = beforeHit;
            AfterHitSprite = afterHit;
            WordBox = box;
            Text = text;
            IconGraphic = iconGraphic;
            TargetAudio = audio;
            BeforeHitSprite.ChangeParentTo(_anchor, false);
            BeforeHitSprite.Location = Point.Origin;
            // Z-indexes within the anchor are icon 2, word box 3, text 4 and both hit sprites 6.
            BeforeHitSprite.ZIndex = 6;
            BeforeHitSprite.Pressed += OnTargetPressed;
            // Only the before-hit sprite feeds TargetPressMoved; the after-hit sprite has no press
            // handlers at all.
            BeforeHitSprite.PressMoved += OnTargetPressMoved;
            //If there is an Image, line it up with the hitsprite
            if (AfterHitSprite != null)
            {
                AfterHitSprite.ChangeParentTo(_anchor, false);
                AfterHitSprite.Location = Point.Origin;
                AfterHitSprite.ZIndex = 6;
            }
            //If there is a word box, line it up with the hitSprite
            if (WordBox != null)
            {
                WordBox.ChangeParentTo(_anchor, false);
                WordBox.Location = Point.Origin;
                WordBox.ZIndex = 3;
                WordBox.Pressed += OnTargetPressed;
            }
            //If there is text, line it up with the word box if there is one, otherwise use the hitSprite as a parent
            if (Text != null)
            {
                // When a word box exists, the text's parent is the box, so its origin and
                // CenterText are relative to the box rather than the anchor.
                Text.ChangeParentTo(WordBox ?? _anchor, false);
                Text.Location = Point.Origin;
                Text.ZIndex = 4;
                Text.Pressed += OnTargetPressed;
            }

            //If there is an icongraphic, line it up with the hitSprite
            if (IconGraphic != null)
            {
                IconGraphic.ChangeParentTo(_anchor, false);
                IconGraphic.Location = Point.Origin;
                IconGraphic.ZIndex = 2;
                IconGraphic.Pressed += OnTargetPressed;
            }
            // Shows the before-hit sprite and hides the after-hit one; because the value is false,
            // the setter returns before disabling or animating.
            IsHit = false;
        }

        public void Gray()
        {
            // Sprites are cast to IGrayable and come out null if they don't implement it; nulls,
            // including absent parts, are skipped.
            var items = new[] { BeforeHitSprite as IGrayable, AfterHitSprite as IGrayable, WordBox as IGrayable, Text, IconGraphic };
            foreach (var item in items)
            {
                if (item != null) item.Gray();
            }
        }

        public void Ungray()
        {
            var items = new[] { BeforeHitSprite as IGrayable, AfterHitSprite as IGrayable, WordBox as IGrayable, Text, IconGraphic };
            foreach (var item in items)
            {
                if (item != null) item.Ungray();
            }
        }

        public void CenterIcon()
        {
            if (IconGraphic == null) return;
            // Centers relative to the before-hit sprite, which sits at the anchor origin; for
            // example a 200-wide sprite and a 50-wide icon give an x of 75.
            IconGraphic.Location = new Point((BeforeHitSprite.Width - IconGraphic.Width) / 2, 
                (BeforeHitSprite.Height - IconGraphic.Height) / 2);
        }

        public void CenterWordBox()
        {
            if (WordBox == null) return;
            WordBox.Location = new Point((BeforeHitSprite.Width - WordBox.Width) / 2, 
                (BeforeHitSprite.Height - WordBox.Height) / 2);
        }

        public void CenterText()
        {
            if (Text == null) return;
            // Uses the text's actual parent, the word box or the anchor, as set in the
            // constructor.
            Text.Location = new Point((Text.ParentSprite.Width - Text.Width) / 2, 
                (Text.ParentSprite.Height - Text.Height) / 2);
        }

        public void Enable()
        {
            BeforeHitSprite.Enable();
            if (IconGraphic != null) IconGraphic.Enable();
            if (WordBox != null) WordBox.Enable();
            if (Text != null) Text.Enable();
        }

        public void Disable()
        {
            BeforeHitSprite.Disable();
            if (IconGraphic != null) IconGraphic.Disable();
            if (WordBox != null) WordBox.Disable();
            if (Text != null) Text.Disable();
        }

        public bool IsOverlapping(Point p)
        {
            // An explicit HitArea replaces hit-testing the parts entirely.
            if (HitArea.HasValue)
                return HitArea.Value.Contains(p);
            return BeforeHitSprite.HitTest(p) || (IconGraphic != null && IconGraphic.HitTest(p))
                || (WordBox != null && WordBox.HitTest(p)) || (Text != null && Text.HitTest(p));
        }

        private void OnTargetPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Re-raises with this target as sender, whichever part was pressed.
            _targetPressed.RaiseEvent(this, pressEventArgs);
        }

        private void OnTargetPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            _targetPressMoved.RaiseEvent(this, pressEventArgs);
        }

        private void PlayAnimation()
        {
            if (HitAnimation == null) return;
            HitAnimation.Play(true, -1, -1);
        }

        public void Dispose()
        {
            // The anchor is disposed last, after the parts that were parented to it.
            BeforeHitSprite.SafeDispose();
            AfterHitSprite.SafeDispose();
            WordBox.SafeDispose();
            Text.SafeDispose();
            IconGraphic.SafeDispose();
            _anchor.SafeDispose();
        }
    }
}
