/*
 * Lays out a set of pages as a row of thumbnails, any one of which can be enlarged to the centre
 * of an 800x600 area over a dark overlay with a border and a close button. _maximizedPageNumber
 * holds the enlarged page, or -1 when none is, and MinimizePage and MaximizePage both key off it.
 * Pressing a thumbnail enlarges it, and pressing the overlay or the close button shrinks it again.
 * ReadPage opens a page and hands its text and one audio clip to a caller-supplied highlight
 * routine, and FinishedReading shrinks the page afterwards.
 */
using System;
using QuaviTix;
using ValneRex;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.IntroToMainIdea
{
    public class IntroToMainIdeaBook : IDisposable
    {
        /// <summary>
        /// Draw order: thumbnails use their index as ZIndex, under the overlay (5), border (6),
        /// enlarged page (10) and close button (11).
        /// </summary>
        readonly IRectangleSprite _dim;
        readonly IRectangleSprite _border;
        readonly IButtonSprite _closeButton;
        private readonly Page[] _pages;

        /// <summary>
        /// Index of the enlarged page, or -1 for none; every MinimizePage call that gets past its
        /// guard resets it to -1.
        /// </summary>
        private int _maximizedPageNumber;

        public IntroToMainIdeaBook(ITextFactory textFactory, IRectangleFactory rectangleFactory, IButtonSprite closeButton,
            Page[] pages)
        {
            _closeButton = closeButton;
            _pages = pages;

            _dim = rectangleFactory.Create(null);
            _dim.SetColor(new Color(0, 0, 0, 175));
            _dim.Width = 800;
            _dim.Height = 600;
            _dim.Location = new Point(0, 0);
            _dim.ZIndex = 5;
            _dim.Visible = false;
            _dim.Pressed += (s, e) => MinimizePage(_maximizedPageNumber);
            _dim.Enable();
            
            _border = rectangleFactory.Create(null);
            _border.SetColor(new Color(70, 179, 186));
            _border.Width = 654;
            _border.Height = 491.5;
            // The border is the enlarged page grown by 2 on each side: the page is 650x487.5 at
            // (75, 56.25), so the border is 654x491.5 at (73, 54.25).
            _border.Location = new Point(75, 56.25) + new Point(-2, -2);
            _border.ZIndex = 6;
            _border.Visible = false;
            
            _closeButton.Location = new Point(722, 59.25);
            _closeButton.ZIndex = 11;
            _closeButton.Visible = false;
            _closeButton.Pressed += (s, e) => MinimizePage(_maximizedPageNumber);
            _closeButton.Enable();

            for (int i = 0; i < pages.Length; i++)
            {
                // Copy of the loop index, so each Pressed lambda captures its own page number
                // rather than the shared loop variable.
                var pageNumber = i;
                var page = _pages[pageNumber];
                // Label such as "2/3" for the second of three pages, parented to that page's
                // background.
                page.PageNumberText = textFactory.Create(pageNumber + 1 + "/" + _pages.Length, page.Background);
                page.PageNumberText.SetColor(255, 255, 255, 255);
                
                page.Background.Pressed += (s, e) => MaximizePage(pageNumber);
                page.Background.Enable();
                
                // MinimizePage acts only on the page currently marked enlarged, so the page is
                // marked first to force the thumbnail layout; the call then resets the mark to -1.
                _maximizedPageNumber = pageNumber;
                MinimizePage(i);
            }
        }

        private void MinimizePage(int pageNumber)
        {
            // The -1 check turns the call into a no-op when no page is enlarged, instead of
            // indexing _pages with -1.
            if (_maximizedPageNumber != pageNumber || pageNumber == -1) return;

            var page = _pages[pageNumber];
            page.Background.Resize(200, 150);
            // Thumbnails are 200 wide with a 25 gap: page 0 at x=75, page 1 at x=300, page 2 at
            // x=525.
            page.Background.Location = new Point(75 + pageNumber * 225, 25);
            page.Background.ZIndex = pageNumber;
            
            page.IText.FontSize = 4; 
            // Dividing by 3.25 matches the background shrinking from 650x487.5 to 200x150, so the
            // text keeps its place relative to the page.
            page.IText.Width = page.OriginalTextWidth / 3.25;
            page.IText.Location = page.OriginalTextLoc.Scale(1 / 3.25);
            
            page.PageNumberText.FontSize = 4;
            // Insets the label from the page's bottom-right corner by twice its own width and
            // height, measured after the font size change.
            page.PageNumberText.Location = new Point(page.Background.Width - 2 * page.PageNumberText.Width,
                page.Background.Height - 2 * page.PageNumberText.Height);
            
            _dim.Visible = false;
            _border.Visible = false;
            _closeButton.Visible = false;

            _maximizedPageNumber = -1;
        }

        private void MaximizePage(int pageNumber)
        {
            // This method does not shrink another page that is already enlarged; ReadPage does
            // that before calling it.
            if (_maximizedPageNumber == pageNumber)
                return;

            var page = _pages[pageNumber];
            page.Background.Resize(650, 487.5);
            // Centres the page: (800-650)/2 = 75 and (600-487.5)/2 = 56.25.
            page.Background.Location = new Point((800 - page.Background.Width) / 2, (600 - page.Background.Height) / 2);
            page.Background.ZIndex = 10;

            page.IText.FontSize = 16;
            page.IText.Width = page.OriginalTextWidth;
            page.IText.Location = page.OriginalTextLoc;
            
            page.PageNumberText.FontSize = 16;
            page.PageNumberText.Location = new Point(page.Background.Width - 2 * page.PageNumberText.Width,
                page.Background.Height - 2 * page.PageNumberText.Height);
            
            _dim.Visible = true;
            _border.Visible = true;
            _closeButton.Visible = true;

            _maximizedPageNumber = pageNumber;
        }

        public AudioWaitEvent ReadPage(int pageNumber, int audioNumber, Func<IText, IAudio, bool, AudioWaitEvent> syncHighlight)
        {
            var page = _pages[pageNumber];
            // Repeated reads of a page that is already open keep its layout and pass false to
            // syncHighlight.
            bool firstTime = _maximizedPageNumber != pageNumber;
            if (firstTime)
            {
                if (_maximizedPageNumber != -1)
                    MinimizePage(_maximizedPageNumber);
                MaximizePage(pageNumber);
                // Hides the close button that MaximizePage just showed; the overlay stays visible
                // and pressable.
                _closeButton.Visible = false;
            }
            // Audios is indexed directly, so audioNumber has to be within this page's audio array.
            return syncHighlight(page.IText, page.Audios[audioNumber], firstTime);
        }

        public void FinishedReading()
        {
            MinimizePage(_maximizedPageNumber);
        }

        /// <summary>
        /// Only the overlay and border are created here; the close button and pages come from the
        /// caller and are not disposed.
        /// </summary>
        public void Dispose()
        {
            _dim.Dispose();
            _border.Dispose();
        }
    }

    /// <summary>
    /// One page's background, text and audio clips, plus the full-size text width and location that
    /// the book scales down for thumbnails; the book assigns PageNumberText.
    /// </summary>
    public class Page
    {
        public IGraphic Background { get; private set; }
        public IAudio[] Audios { get; private set; }
        public IText IText { get; private set; }
        public IText PageNumberText { get; set; }
        public Point OriginalTextLoc { get; private set; }
        public int OriginalTextWidth { get; private set; }
        
        public Page(IGraphic background, IAudio[] audios, IText text, Point textLoc, int textWidth)
        {
            Background = background;
            Audios = audios;
            IText = text;
            // Parenting the text to the background is what lets the book place it in page-relative
            // coordinates.
            IText.ChangeParentTo(Background, false);
            IText.WordWrap = true;
            IText.SetColor(255, 255, 255, 255);
            IText.SetHighlightColor(252, 109, 25);

            OriginalTextWidth = textWidth;
            OriginalTextLoc = textLoc;
        }
    }
}
