using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.LookInTheBook
{
    /// <summary>
    /// Joins a page illustration, its narration and its text, so they can be resized and slid
    /// together.
    /// </summary>
    public class Page
    {
        public IGraphic PageBackground { get; set; }
        public IAudio PageAudio { get; set; }
        public IText PageText { get; set; }
        public Point TextLocation { get; set; }

        public IText PageNumber { get; set; }

        public Page(IGraphic pageIllustration, IAudio readingAudio, IText textToRead)
        {
            PageBackground = pageIllustration;
            PageAudio = readingAudio;
            PageText = textToRead;
            // PageText must be non-null here, and its highlight color is set right after.
            PageText.ChangeParentTo(PageBackground, false);

            PageText.SetHighlightColor(new Color { R = 252, G = 109, B = 25, A = 255 });
        }

        /// <summary>
        /// Sends these page background sprites off screen because they don't need to be moved or resized anymore.
        /// </summary>
        public void Cleanup()
        {
            // The sprites are moved far off screen rather than disposed, so they stay alive.
            // PageText is not moved here.
            PageBackground.Location = new Point(-20000, -20000);

            if (PageNumber != null) PageNumber.Location = new Point(-20000, -20000);
        }

        /// <summary>
        /// NOTE: It's assumed you're maintaining aspect ratio, otherwise it'll get skewed.
        /// </summary>
        public void SetPageSize(double width, double height, int fontSize)
        {
            // Since we're keeping the aspect ratio we need more info to maintain the most amount of one dimension.
            var originalAspect = PageBackground.Width/PageBackground.Height;
            var newAspect = (width/height);

            // The page is fitted inside the requested box while keeping its aspect ratio. For
            // example, an 800x600 page in a 1000x500 box gets width 500 * 1.333 = 667, giving
            // 667x500. If the aspects are equal, both sizes are kept.
            if (originalAspect > newAspect) // more width than height
                height = width/originalAspect;
            else if (originalAspect < newAspect) // more height than width
                width = height*originalAspect;

            _setPageSize(width, height, fontSize);
        }

        /// <summary>
        /// NOTE: It's assumed you're maintaining aspect ratio, otherwise it'll get skewed.
        /// </summary>
        public void SetPageAndTextSize(double width, double height, int fontSize, int textSize = 0)
        {
            // Since we're keeping the aspect ratio we need more info to maintain the most amount of one dimension.
            var originalAspect = PageBackground.Width/PageBackground.Height;
            var newAspect      = (width/height);
            if (originalAspect > newAspect) // more width than height
                height = width/originalAspect;
            else if (originalAspect < newAspect) // more height than width
                width = height*originalAspect;

            // The text position is read before resizing and stored as a fraction of the old page
            // size. For example, X 200 on an 800-wide page gives 0.25, which becomes X 100 on a
            // 400-wide page.
            var scaleX     = PageText.X;
            var scaleY     = PageText.Y;
            var pageWidth  = PageBackground.Width;
            var pageHeight = PageBackground.Height;

            //make sure it does not break with zero division.
            var scaleXNormalizedToChildrenBook = pageWidth == 0 ? 1 : scaleX/pageWidth;
            var scaleYNormalizedToChildrenBook = pageHeight == 0 ? 1 : scaleY/pageHeight;

            _setPageSize(width, height, fontSize);

            if (PageText != null)
            { 
                // textSize defaults to 0, which sets the text width to 0. The text height follows
                // the resized page.
                PageText.Width  = textSize;
                PageText.Height = PageBackground.Height;

                PageText.X = PageBackground.Width * scaleXNormalizedToChildrenBook;
                PageText.Y = PageBackground.Height * scaleYNormalizedToChildrenBook;
            }
        }

        private void _setPageSize(double width, double height, int fontSize)
        {
            PageBackground.Width  = width;
            PageBackground.Height = height;

            PageText.FontSize = fontSize;
        }

        public WaitEvent SlideTo(Point moveTo, int milliseconds)
        {
            PageText.SlideTo(new Point(moveTo.X, moveTo.Y), milliseconds, 0);
            // Text and page slide to the same point over the same time. Only the background's
            // WaitEvent is returned.
            return PageBackground.SlideTo(new Point(moveTo.X, moveTo.Y), milliseconds, 0);
        }
    }
}
