/*
 * Shows one page at a time from an array of Page objects inside a fixed box. readPage moves the
 * previous page offscreen, sizes and positions the chosen page, and puts its number label in the
 * bottom-right corner. It then starts that page's audio and returns the audio manager's wait
 * event. The current page index is shared state, and the Location setter uses it to reposition the
 * shown page when the book moves. returnCopyOfPages builds a separate set of pages from the same
 * media.
 */
using QuaviTix;
using ValneRex.Sprites;
using ValneRex;
using ValneRex.Event;

namespace SelvoVel.MapItOut
{
    public class MapItOutBook
    {
        /// <summary>
        /// -1 means no page has been read yet; the Location setter and readPage both check for it
        /// before touching a current page.
        /// </summary>
        private int _PageNum = -1;

        private Activity _activity;

        public Page[] _pages { get; set; }

        public int Width { get; set; }
        public int Height { get; set; }

        private Point _Location;
        public Point Location
        {
            get
            {
                return _Location;
            }
            set
            {
                _Location = value;

                if (_PageNum >= 0)
                {
                    _pages[_PageNum].PageBackground.Location = _Location;
                    _pages[_PageNum].PageNumber.Location = new Point(_Location.X + Width, _Location.Y + Height);
                }
            }
        }
        public int _PageZindex { get; set; }

        public MapItOutBook(Activity activity, Point Location, int Width, int Height, Page[] pages, int Zindex = 0)
        {
            this._activity = activity;
            this._PageZindex = Zindex;

            this._pages = pages;

            this.Width = Width;
            this.Height = Height;

            //Initialize Page Numbers
            for (int i = 0; i < pages.Length; i++)
            {
                // Labels read (i + 1) / total, so index 0 of a four-page book shows "1/4".
                _pages[i].PageNumber = _activity.InitializeText((i + 1) + "/" + pages.Length);
                _pages[i].PageNumber.SetColor(0, 0, 0, 255); //black
            }
            // Assigned last, while _PageNum is still -1, so the setter only stores the point and
            // moves no page.
            this.Location = Location;
        }

        public AudioWaitEvent readPage(int PageNum)
        {
            if (_PageNum >= 0)
            {
                // The previous page is moved offscreen before the index changes, leaving only the
                // new page in place.
                _pages[_PageNum].Cleanup();
            }
            _PageNum = PageNum;

            //Display New Page
            _pages[PageNum].PageBackground.Location = Location;
            _pages[PageNum].PageBackground.Width = Width;
            _pages[PageNum].PageBackground.Height = Height;
            _pages[PageNum].PageText.ChangeParentTo(_pages[PageNum].PageBackground);

            //Location of text on page
            _pages[PageNum].PageText.ZIndex = _PageZindex;
            _pages[PageNum].PageText.Height = Height;
            _pages[PageNum].PageText.Width = Width;
            _pages[PageNum].PageText.Location = _pages[PageNum].TextLocation;

            _pages[PageNum].PageNumber.ZIndex = _PageZindex;
            // Bottom-right corner inside the page: with Location (100, 50), a 400-wide background
            // and a 30-wide label, X is 100 + 400 - 30 = 470; Y is worked out the same way from
            // the heights.
            _pages[PageNum].PageNumber.Location = new Point(Location.X + _pages[PageNum].PageBackground.Width - _pages[PageNum].PageNumber.Width, Location.Y 
            + _pages[PageNum].PageBackground.Height - _pages[PageNum].PageNumber.Height);

            return _activity.AudioManager.Play(_pages[_PageNum].PageAudio);
        }

        public Page[] returnCopyOfPages()
        {
            Page[] copyOfPages = new Page[_pages.Length];
            for (int i = 0; i < _pages.Length; i++)
            {
                // Each copy gets a newly initialized graphic, audio and text built from the
                // original's media name, audio name and type, text and font size, plus a fresh
                // page number label, instead of sharing sprites with this book.
                copyOfPages[i] = new Page(
                    _activity.InitializeGraphic(_pages[i].PageBackground.MediaName),
                    _activity.InitializeAudio(_pages[i].PageAudio.AudioName, _pages[i].PageAudio.AudioType),
                     _activity.InitializeText(_pages[i].PageText.GetText(), _pages[i].PageText.FontSize),
                     _pages[i].TextLocation);

                copyOfPages[i].PageNumber = _activity.InitializeText((i + 1) + "/" + _pages.Length);
                copyOfPages[i].PageNumber.SetColor(0, 0, 0, 255); //black
            }
            return copyOfPages;
        }
    }
}
