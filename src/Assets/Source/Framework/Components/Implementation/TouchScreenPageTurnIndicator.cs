/*
 * Serves as the touch-screen page-turn indicator: it animates a swipe icon across the page instead
 * of showing or blinking arrows. Both icons are parked off screen at construction. Starting the
 * forward blink runs the forward icon through two identical right-to-left slides, chained through
 * MoveCompleted handlers, and then parks it again. Stopping detaches the handlers, halts movement
 * and parks the icon. The show, hide and back-blink overrides do nothing.
 */
using System;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    public class TouchScreenPageTurnIndicator : PageTurnIndicator
    {
        private bool _iconIsSwiping;
        private IGraphic _slidingIcon;
        private double _pageWidth;
        private double _pageHeight;
        private readonly QuaviTix.Point _offScreenLocation;

        public TouchScreenPageTurnIndicator(IGraphic forwardSwipe, IGraphic backSwipe, int zIndex, double pageWidth, double pageHight)
            : base(forwardSwipe, backSwipe, zIndex)
        {
            _pageWidth = pageWidth;
            _pageHeight = pageHight;
            // Places the icon 500 units beyond its own width to the left, so a 120-wide icon sits
            // at x = -620.
            _offScreenLocation = new QuaviTix.Point(-forwardSwipe.Width - 500, 0);

            forwardSwipe.Location = _offScreenLocation;
            backSwipe.Location = _offScreenLocation;
        }

        public override void ShowForwardPageTurnIndicator()
        {
            
        }

        public override void HideForwardPageTurnIndicator()
        {
            
        }

        public override void ShowBackPageTurnIndicator()
        {
            
        }

        public override void HideBackPageTurnIndicator()
        {
           
        }

        public override void StartBlinkingForwardPageTurnIndicator()
        {
            SlideFingerIcon(ForwardIndicator);
        }

        public override void StopBlinkingForwardPageTurnIndicator()
        {
            StopFingerSlide();
        }

        public override void StartBlinkingBackPageTurnIndicator()
        {
           
        }

        public override void StopBlinkingBackPageTurnIndicator()
        {
           
        }

        public override void Scale(double scalar)
        {
            // Scaling is applied once, so a second call cannot multiply the page size again.
            if (IsScaled)
            {
                return;
            }

            _pageWidth = _pageWidth*scalar;
            _pageHeight = _pageHeight*scalar;

            IsScaled = true;
        }

        private void SlideFingerIcon(IGraphic icon)
        {
            _slidingIcon = icon;

            // While a swipe is running, a second start only swaps the icon reference and does not
            // start a new swipe.
            if (!_iconIsSwiping)
            {
                // Example: on a 1000 by 800 page, a 100 by 100 icon starts at (900, 350) and eases
                // left to x = 750 over 1500.
                _slidingIcon.Location = new QuaviTix.Point(_pageWidth - _slidingIcon.Width, (_pageHeight - icon.Height)/2);
                _slidingIcon.MoveCompleted += FirstFingerMoveCompleted;
                _slidingIcon.MoveTo(new QuaviTix.Point(_pageWidth*.75, _slidingIcon.Y), 1500, EaseType.ECubicEaseIn, 0);
                _iconIsSwiping = true;

            }
        }

        private void FirstFingerMoveCompleted(object sender, EventArgs e)
        {
            // Swapping the handlers makes the next completion end the sequence instead of starting
            // a third slide.
            _slidingIcon.MoveCompleted -= FirstFingerMoveCompleted;
            _slidingIcon.MoveCompleted += SecondFingerMoveCompleted;
            _slidingIcon.Location = new QuaviTix.Point(_pageWidth - _slidingIcon.Width, (_pageHeight - _slidingIcon.Height)/2 );
            _slidingIcon.MoveTo(new QuaviTix.Point(_pageWidth * .75, _slidingIcon.Y), 1500, EaseType.ECubicEaseIn, 0);
        }

        private void SecondFingerMoveCompleted(object sender, EventArgs e)
        {
            // Parks the icon and clears the flag, so a new swipe can start.
            _slidingIcon.Location = _offScreenLocation;
            _slidingIcon.MoveCompleted -= SecondFingerMoveCompleted;
            _iconIsSwiping = false;
        }

        private void StopFingerSlide()
        {
            // Removing a handler that is not attached has no effect, so the stop works at either
            // stage of the sequence.
            _slidingIcon.MoveCompleted -= FirstFingerMoveCompleted;
            _slidingIcon.MoveCompleted -= SecondFingerMoveCompleted;
            _slidingIcon.StopMovement();
            _slidingIcon.Location = _offScreenLocation;
            _iconIsSwiping = false;
        }
    }
}
