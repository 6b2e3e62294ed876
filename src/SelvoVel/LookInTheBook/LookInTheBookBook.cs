/*
 * Shows one page at a time from a page array inside a fixed rectangle, adding a black "n/total"
 * label at the bottom-right corner and playing the page's audio. The constructor creates the
 * labels and then sets Location, and the Location setter moves the shown page and its label once
 * ReadPage has picked a page. ReadPage cleans up the previous page, lays out the background, text
 * and label, and returns the audio wait event. ReturnCopyOfPages builds new pages from the same
 * media, audio and text settings.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.LookInTheBook
{
	public class LookInTheBookBook
	{
        private readonly Activity _activity;
        /// <summary>
        /// -1 means no page has been read yet, so the Location setter and ReadPage skip the current
        /// page.
        /// </summary>
        private int _pageNum = -1;
        private Point _location;
        public Point Location { get { return _location; } set { _location = value;
		        if (_pageNum >= 0)
				{
					Pages[_pageNum].PageBackground.Location = _location;
                    // Puts the label's bottom-right corner on the book's bottom-right corner:
                    // location (100,50), size 400x300 and a 40x20 label give (460,330).
                    Pages[_pageNum].PageNumber.Location = new Point(_location.X + Width - Pages[_pageNum].PageNumber.Width, _location.Y + Height - Pages[_pageNum].PageNumber.Height);
                }
            } }
        public Page[] Pages { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int PageZindex { get; set; }

        public LookInTheBookBook(Activity activity, Point location, int width, int height, Page[] pages, int zindex = 0)
        {
            _activity = activity;
            PageZindex = zindex;
            Width = width;
            Height = height;
            Pages = pages;

            for (int i = 0; i < pages.Length; i++)
            {
				// Labels count from 1, so with 3 pages index 0 reads "1/3".
				Pages[i].PageNumber = activity.InitializeText(string.Concat(i + 1, "/", pages.Length));
				Pages[i].PageNumber.SetColor(0, 0, 0, 255);
            }

            // Set through the property after the labels exist, while _pageNum is still -1, so the
            // setter only stores the point.
            Location = location;
        }

        public AudioWaitEvent ReadPage(int pageNum)
        {
            // Reading the same index twice cleans that page up and then lays it out again.
            if (_pageNum >= 0) Pages[_pageNum].Cleanup();
            _pageNum = pageNum;

            Pages[pageNum].PageBackground.Location = Location;
            Pages[pageNum].PageBackground.Width = Width;
            Pages[pageNum].PageBackground.Height = Height;

            // The text is parented to the background before it is sized to fill the book.
            Pages[pageNum].PageText.ChangeParentTo(Pages[pageNum].PageBackground);
            Pages[pageNum].PageText.ZIndex = PageZindex;
            Pages[pageNum].PageText.Height = Height;
            Pages[pageNum].PageText.Width = Width;
            Pages[pageNum].PageText.Location = new Point(0, 0);

            Pages[pageNum].PageNumber.ZIndex = PageZindex;
            Pages[pageNum].PageNumber.Location = new Point(Location.X + Pages[pageNum].PageBackground.Width - Pages[pageNum].PageNumber.Width,
                                                            Location.Y + Pages[pageNum].PageBackground.Height - Pages[pageNum].PageNumber.Height);

            // Callers can wait on the returned event until the new page's audio ends.
            return _activity.AudioManager.Play(Pages[_pageNum].PageAudio);
        }

        public Page[]  ReturnCopyOfPages()
        {
            var pages = new Page[Pages.Length];
            for (int i = 0; i < Pages.Length; i++)
            {
				// Each copy is rebuilt from the media name, the audio name and type, and the text
				// content, font size and wrap setting; only the page label's colour is set again.
				pages[i] = new Page(_activity.InitializeGraphic(Pages[i].PageBackground.MediaName), 
									                                     _activity.InitializeAudio(Pages[i].PageAudio.AudioName, 
									                                                               Pages[i].PageAudio.AudioType),
				                                                         _activity.InitializeText(Pages[i].PageText.GetText(),
				                                                                                  Pages[i].PageText.FontSize,
                                                                                                  Pages[i].PageText.WordWrap));
				pages[i].PageNumber = _activity.InitializeText(string.Concat(i + 1, "/", Pages.Length));
				pages[i].PageNumber.SetColor(0, 0, 0, 255);
            }

            return pages;
        }
	}
}
