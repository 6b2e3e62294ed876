/*
 * Holds one book page: an illustration, its reading audio, its text parented to the illustration,
 * and a page number label assigned from outside. A page can be parked offscreen, rescaled to a
 * target width, or slid to a point, with SlideTo running one slide at a time.
 */
using QuaviTix;
using ValneRex.Sprites;
using ValneRex;
using ValneRex.Event;

namespace SelvoVel.MapItOut
{
    public class Page
    {
        private bool isSliding;
        private WaitEvent slideWaitEvent;

        public IGraphic PageBackground { get; set; }
        public IAudio PageAudio { get; set; }
        public IText PageText { get; set; }
        public Point TextLocation { get; set; }
        public IText PageNumber { get; set; }
        
        /// <summary>
        /// Base font size taken from the text at construction; setPageSize scales from it, so
        /// repeated resizes don't compound.
        /// </summary>
        private double FontSize;

        public Page(IGraphic pageIllustration, IAudio readingAudio, IText textToRead, Point TextLoc)
        {
            isSliding = false;
            PageBackground = pageIllustration;
            PageAudio = readingAudio;
            PageText = textToRead;
            PageText.ChangeParentTo(PageBackground);
            PageText.Location = TextLoc;
            TextLocation = TextLoc;
            FontSize = textToRead.FontSize;
        }

        public void Cleanup()
        {
            // Parks both sprites far offscreen; PageNumber must have been assigned before this is
            // called.
            PageBackground.Location = new Point(-20000, -20000);
            PageNumber.Location = new Point(-20000, -20000);
        }

        public void setPageSize(double Width, double Height, double FontSize)
        {
            // The scale factor comes from the target width alone and keeps the aspect ratio: an
            // 800 × 600 illustration with Width 400 gives 0.5, producing 400 × 300, a halved text
            // location and half the base font size.
            double changeSizeBy = Width / PageBackground.NaturalWidth;

            PageBackground.Width = PageBackground.NaturalWidth * changeSizeBy;
            PageBackground.Height = PageBackground.NaturalHeight * changeSizeBy;

            PageText.ChangeParentTo(PageBackground);
            PageText.Location = TextLocation.Scale(changeSizeBy);
            PageText.FontSize = this.FontSize * changeSizeBy;
        }

        public WaitEvent SlideTo(Point MoveTo, float milliseconds)
        {
            // A finished previous slide clears the flag; while one is still running, the existing
            // wait event is returned and no new slide starts.
            if (slideWaitEvent != null && slideWaitEvent.IsFinished)
            {
                isSliding = false;
            }
            if (!isSliding)
            {
                PageBackground.Disable();
                isSliding = true;
                slideWaitEvent = PageBackground.SlideTo(MoveTo, milliseconds);

                PageBackground.MoveCompleted += (param0, param1) =>
                {
                    // When the move ends, the page stays enabled only if its target X is between
                    // 75 and 525 inclusive; a target X of 600, for example, leaves it disabled.
                    if (MoveTo.X < 75 || MoveTo.X > 525)
                    {
                        PageBackground.Disable();
                    }
                    else
                    {
                        PageBackground.Enable();
                    }
                };
            }
            return slideWaitEvent;
        }
    }
}
