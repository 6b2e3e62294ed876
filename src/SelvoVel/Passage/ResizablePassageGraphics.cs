/*
 * Creates and holds the sprites of a paged passage view. It has an 800 × 600 parent rectangle that
 * carries two page backgrounds, plus two arrows, two page curls and a close button. Each graphic
 * is paired with a "_hi" highlight graphic built from the same media name. The constructor only
 * creates the sprites. Initialize then mirrors the left-hand pieces, and shrinks, hides and places
 * the close button. IsDownloaded and the wait event from Download let callers tell when every
 * graphic's media has arrived.
 */
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Passage
{
    public class ResizablePassageGraphics : IDownloadable
    {
        /// <summary>
        /// Position the close button is moved to in Initialize.
        /// </summary>
        public readonly Point CLOSE_BUTTON_LOCATION = new Point(645, 26);

        public IRectangleSprite ParentRectangle;
        public IGraphic FirstPageBkgd;
        public IGraphic TwoPageBkgd;
        public IGraphic LeftArrow;
        public IGraphic RightArrow;
        public IGraphic CloseButton;
        public IGraphic RightCurl;
        public IGraphic LeftCurl;

        IMediaElementLoader mediaElementLoader;

        readonly string firstPageMediaName = "endpage";
        readonly string twoPageMediaName = "book";        
        readonly string rightArrowMediaName = "right_arrow";
        readonly string closeButtonMediaName = "close_glossary";
        readonly string rightPageCurlMediaName = "page_curl_right";

        public ResizablePassageGraphics(IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IMediaSet mediaSet)
        {
            ParentRectangle = rectangleFactory.Create(null);
            // The parent is placed at (800, 0), and its color has all four components set to zero.
            ParentRectangle.Location = new Point(800, 0);
            ParentRectangle.Width = 800;
            ParentRectangle.Height = 600;            
            ParentRectangle.SetColor(new Color(0,0,0,0));

            // Only the two backgrounds take the parent rectangle as their parent. The arrows,
            // curls and close button are created without one, and each highlight takes its base
            // graphic as its parent.
            FirstPageBkgd = graphicFactory.Create(mediaSet, firstPageMediaName, ParentRectangle, false);            
            FirstPageBkgd.HighlightSprite = graphicFactory.Create(mediaSet, firstPageMediaName + "_hi", FirstPageBkgd, false);

            TwoPageBkgd = graphicFactory.Create(mediaSet, twoPageMediaName, ParentRectangle, false);
            TwoPageBkgd.HighlightSprite = graphicFactory.Create(mediaSet, twoPageMediaName + "_hi", TwoPageBkgd, false);           

            RightArrow = graphicFactory.Create(mediaSet, rightArrowMediaName, null, false);
            RightArrow.HighlightSprite = graphicFactory.Create(mediaSet, rightArrowMediaName + "_hi", RightArrow, false);
            
            // The left arrow reuses the right-arrow media, and Initialize flips it and its
            // highlight horizontally. The left curl is built the same way from the right-curl
            // media.
            LeftArrow = graphicFactory.Create(mediaSet, rightArrowMediaName, null, false);
            LeftArrow.HighlightSprite = graphicFactory.Create(mediaSet, rightArrowMediaName + "_hi", LeftArrow, false);
            
            CloseButton = graphicFactory.Create(mediaSet, closeButtonMediaName, null, false);
            CloseButton.HighlightSprite = graphicFactory.Create(mediaSet, closeButtonMediaName + "_hi", CloseButton, false);

            RightCurl = graphicFactory.Create(mediaSet, rightPageCurlMediaName, null, false);
            RightCurl.HighlightSprite = graphicFactory.Create(mediaSet, rightPageCurlMediaName + "_hi", RightCurl, false);

            LeftCurl = graphicFactory.Create(mediaSet, rightPageCurlMediaName, null, false);
            LeftCurl.HighlightSprite = graphicFactory.Create(mediaSet, rightPageCurlMediaName + "_hi", LeftCurl, false);
        }

        public void Initialize()
        {
            LeftArrow.FlipHorizontally();
            LeftArrow.HighlightSprite.FlipHorizontally();

            LeftCurl.FlipHorizontally();
            LeftCurl.HighlightSprite.FlipHorizontally();

            // Shrunk to 0.67 of its size and hidden, so Initialize leaves the close button
            // invisible.
            CloseButton.Resize(0.67, true);
            CloseButton.Visible = false;
            CloseButton.Location = CLOSE_BUTTON_LOCATION;
        }

        public bool IsDownloaded
        {
            get
            {
                // True only once every listed graphic reports itself downloaded.
                return 
                    FirstPageBkgd.IsDownloaded && TwoPageBkgd.IsDownloaded &&            
                    RightArrow.IsDownloaded && RightArrow.HighlightSprite.IsDownloaded &&
                    LeftArrow.IsDownloaded && LeftArrow.HighlightSprite.IsDownloaded &&
                    CloseButton.IsDownloaded && CloseButton.HighlightSprite.IsDownloaded &&
                    RightCurl.IsDownloaded && RightCurl.HighlightSprite.IsDownloaded &&
                    LeftCurl.IsDownloaded && LeftCurl.HighlightSprite.IsDownloaded;
            }
        }

        public DownloadWaitEvent Download()
        {
            // Passes this instance, an IDownloadable, to the wait event.
            return new DownloadWaitEvent(this);
        }

        public IMediaElementLoader MediaElementLoader
        {
            get { return mediaElementLoader; }

            private set { mediaElementLoader = value; }
        }
    }
}
