/*
 * Holds a forward and a back page-turn graphic and shows, hides or blinks each one on request. The
 * constructor pins both to the top edge, lets input pass through them, gives them one z-index and
 * starts them hidden. Subclasses can override every operation, and the base Scale only records
 * that scaling happened.
 */
using ValneRex.Enum;
using ValneRex.Sprites;
using QuaviTix;

namespace Assets.Source.Framework.Components.Implementation
{
    public class PageTurnIndicator
    {
        protected readonly IGraphic ForwardIndicator;
        protected readonly IGraphic BackIndicator;
        /// <summary>
        /// Set by Scale and never cleared here; subclasses can read it.
        /// </summary>
        protected bool IsScaled { get; set; }

        public PageTurnIndicator(IGraphic forwardIndicator, IGraphic backIndicator, int zIndex)
        {
            ForwardIndicator = forwardIndicator;
            BackIndicator = backIndicator;

            ForwardIndicator.PassthroughEvents = true;
            BackIndicator.PassthroughEvents = true;

            // The forward graphic's right edge lands at x 800, so a graphic 64 wide sits at (736,
            // 0); the back graphic sits at the origin.
            ForwardIndicator.Location = new Point(800 - ForwardIndicator.Width, 0);
            BackIndicator.Location = Point.Origin;
            
            ForwardIndicator.ZIndex = zIndex;
            BackIndicator.ZIndex = zIndex;

            HideForwardPageTurnIndicator();
            HideBackPageTurnIndicator();
        }

        public virtual void ShowForwardPageTurnIndicator()
        {
            ForwardIndicator.Visible = true;
        }

        public virtual void HideForwardPageTurnIndicator()
        {
            ForwardIndicator.Visible = false;
        }

        public virtual void ShowBackPageTurnIndicator()
        {
            BackIndicator.Visible = true;
        }

        public virtual void HideBackPageTurnIndicator()
        {
            BackIndicator.Visible = false;
        }

        public virtual void StartBlinkingForwardPageTurnIndicator()
        {   
            ForwardIndicator.StartBlinking();
        }

        public virtual void StopBlinkingForwardPageTurnIndicator()
        {
            ForwardIndicator.StopBlinking();
        }

        public virtual void StartBlinkingBackPageTurnIndicator()
        {
            BackIndicator.StartBlinking();
        }

        public virtual void StopBlinkingBackPageTurnIndicator()
        {
            BackIndicator.StopBlinking();
        }

        /// <summary>
        /// The scalar is ignored in this base version, and no graphic is resized or moved.
        /// </summary>
        public virtual void Scale(double scalar)
        {
            IsScaled = true;
        }
    }
}
