using System;
using System.Collections.Generic;
using System.Linq;

using ValneRex;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Manager;
using QuaviTix;

namespace SelvoVel.Passage
{
    /// <summary>
    /// Represents a collection of pages in the Passage activity that can be
    /// resized between a large size and a small size. For the small size,
    /// it is scaled down and moved to the side. Plays the title or paragraph
    /// audio when a page is turned or the full-size version is viewed.
    /// </summary>
    public class ResizablePassageBook : PassageBook
    {
        #region Fields
		
		/// <summary>
		/// Draw order is the background, then the page text and graphics, then the sized page, then
		/// the turn controls on top.
		/// </summary>
		private const int BOOK_ZINDEX = 28;
		private const int TEXT_AND_GRAPHICS_ZINDEX = 29;
		private const int SIZED_PAGE_ZINDEX = 30;
		private const int ARROW_ZINDEX = 40;
		/// <summary>
		/// Small size is a quarter of full size.
		/// </summary>
		private const double SMALL_SCALEFACTOR = 0.25;
		private const double LARGE_SCALEFACTOR = 1.0;

        public delegate void PageSizeChangedHandler(object sender, PageSizeChangedEventArgs args);
        private PageSizeChangedHandler _pageSizeChanged;

        public event PageSizeChangedHandler PageSizeChanged
        {
            add { _pageSizeChanged += value; }
            remove { _pageSizeChanged -= value; }
        }

        private bool _visible;
        public PageSize _sizeShowing;
        public ResizablePassageGraphics _graphics;
        public PassageData Data;
        private List<ParsablePassagePage> pages;

        private Point ZERO_ZERO = new Point(0, 0);
        private Point SMALL_PAGE_LOCATION = new Point(300, 17);
        private Point LARGE_PAGE_LOCATION = new Point(0, 0);
        private Point SMALL_LEFT_ARROW_LOCATION = new Point(191, 80);
        private Point SMALL_RIGHT_ARROW_LOCATION = new Point(547, 80);
        private Point LARGE_LEFT_CURL_LOCATION = new Point(22, 7);
        private Point LARGE_RIGHT_CURL_LOCATION = new Point(720, 7);
        private Point SHIFTED_CLOSE_BUTTON_LOCATION = new Point(713, 26);

        public bool IsInFeedbackMode = false;

		#endregion

        #region Constructor

        /// <summary>
        /// The constructor uses the passage data to create a ParsablePassagePage
        /// for each page of content and initializes the title and paragraph audio.
        /// </summary>
        /// <param name="activity">The Activity that this PassageBook belongs to</param>
        /// <param name="graphics">The graphics used by the book</param>
        /// <param name="data">The passage data containing the content of each page</param>
        public ResizablePassageBook(Activity activity, ResizablePassageGraphics graphics, PassageData data)
            : base(activity)
        {
            IsInitialized = false;
            _sizeShowing = PageSize.Large;
            _graphics = graphics;
            // Its z-index is set to 1000 here and later lowered to ARROW_ZINDEX by
            // InitializeArrowsAndCloseButton.
            _graphics.CloseButton.ZIndex = 1000;
            pages = new List<ParsablePassagePage>();
            Activity = activity;
            this.Data = data;
            CurrentRightPage = 0;
            // The first footer title comes from FooterTitle1. Each page whose info contains
            // "<title>" replaces it for that page and every later one. FooterTitle2 is preferred
            // when it is set.
            string title = ExtractTitle(data.FooterTitle1.Trim());
            for (int i = 0; i < data.PageInfo.Count; i++)
            {
                if (data.PageInfo[i].Contains("<title>"))
                {
                    title = ExtractTitle(
                            string.IsNullOrEmpty(data.FooterTitle2) ? 
                            data.PageInfo[i] : 
                            data.FooterTitle2.Trim()); 
                }

                string footerTitle = title;
                // In data sets 1006 and 1007 the third page (index 2) gets an empty footer title.
                // Every other page carries the running title.
                if ((data.DataSet == 1006 || data.DataSet == 1007) && i == 2)
                    footerTitle = "";
                // The page number is one-based. Index 0 is the first page, and odd indices are
                // flagged as the second page of a spread. PageHasText must have at least as many
                // entries as PageInfo.
                pages.Add(new ParsablePassagePage(activity, 
                    this.Data, 
                    footerTitle, 
                    i + 1, 
                    i == 0, 
                    i % 2 == 1, 
                    data.PageHasText[i], 
                    data.PageInfo[i], 
                    TEXT_AND_GRAPHICS_ZINDEX, 
                    _graphics.ParentRectangle));
                pages[i].SetUpPage();
            }
            // Only data sets below 1000 have narration. Title audio is also skipped when OmitTitle
            // is set, and PlayTitleAudio checks the same conditions before using it.
            if (Data.DataSet < 1000 && !Data.OmitTitle)
                TitleAudio = this.Activity.InitializeAudio("titleAudio", AudioType.Voiceover, AudioRequirement.NonBlocking, true);
            if (Data.DataSet < 1000)
            {
                ParagraphAudios = new List<IAudio>();
                // Paragraph audios are named "paragraph1" upward but stored from index 0. So the
                // StartingParagraphNums and EndingParagraphNums used in PlayParagraphs are
                // zero-based indices into this list.
                for (int i = 1; i <= Data.NumParagraphAudios; i++)
                {
                    ParagraphAudios.Add(this.Activity.InitializeAudio("paragraph" + i, AudioType.Voiceover, AudioRequirement.NonBlocking, true));
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
		/// Returns the pages in the PassageBook
		/// </summary>
        public List<ParsablePassagePage> Pages
        {
            get { return pages; }
			set { pages = value;}
        }

        /// <summary>
		/// Returns or sets whether the PassageBook is visible
		/// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                _graphics.LeftArrow.Visible = value;
                _graphics.RightArrow.Visible = value;
                if (value)
                {
                    // Showing or hiding affects only the current spread and its background. Both
                    // arrows follow the new value, whatever the size.
                    ShowCurrentPages(CurrentRightPage);
                    ShowBackground();
                }
                else
                {
                    HidePreviousPages(CurrentRightPage);
                    HideBackground();
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes the pages
        /// </summary>
        public override void Initialize()
        {
            _graphics.FirstPageBkgd.Location = ZERO_ZERO;
            _graphics.FirstPageBkgd.ZIndex = BOOK_ZINDEX;
            _graphics.FirstPageBkgd.Visible = true;
			
			_graphics.TwoPageBkgd.Location = ZERO_ZERO;
            _graphics.TwoPageBkgd.ZIndex = BOOK_ZINDEX;
            _graphics.TwoPageBkgd.Visible = false;

            foreach (ParsablePassagePage p in pages)
            {
                p.Initialize();
            }
        }

        public void InitializeArrowsAndCloseButton()
        {
            _graphics.LeftArrow.Location = SMALL_LEFT_ARROW_LOCATION;
            _graphics.LeftArrow.ZIndex = ARROW_ZINDEX;
            _graphics.LeftArrow.Visible = true;

            _graphics.RightArrow.Location = SMALL_RIGHT_ARROW_LOCATION;
            _graphics.RightArrow.ZIndex = ARROW_ZINDEX;
            _graphics.RightArrow.Visible = true;

            _graphics.CloseButton.Location = _graphics.CLOSE_BUTTON_LOCATION;
            _graphics.CloseButton.ZIndex = ARROW_ZINDEX;
            _graphics.CloseButton.Visible = false;

            _graphics.LeftCurl.Location = LARGE_LEFT_CURL_LOCATION;
            _graphics.LeftCurl.ZIndex = ARROW_ZINDEX;
            _graphics.LeftCurl.Visible = false;

            _graphics.RightCurl.Location = LARGE_RIGHT_CURL_LOCATION;
            _graphics.RightCurl.ZIndex = ARROW_ZINDEX;
            _graphics.RightCurl.Visible = false;
        }

        /// <summary>
        /// Sets up the event handlers for the graphics components
        /// </summary>
        public override void SetUpEvents()
        {
            _graphics.FirstPageBkgd.Pressed += new EventHandler<PressEventArgs>(Page_Pressed);
			_graphics.TwoPageBkgd.Pressed += new EventHandler<PressEventArgs>(Page_Pressed);
			
            _graphics.LeftArrow.PressBegan += new EventHandler<PressEventArgs>(Arrow_PressBegan);
            _graphics.LeftArrow.PressEnded += new EventHandler<PressEventArgs>(Arrow_PressEnded);
            _graphics.LeftArrow.Pressed += new EventHandler<PressEventArgs>(LeftArrow_Pressed);
            // The book opens on the title page, so turning back starts disabled and turning
            // forward starts enabled.
            _graphics.LeftArrow.Disable();

            _graphics.RightArrow.PressBegan += new EventHandler<PressEventArgs>(Arrow_PressBegan);
            _graphics.RightArrow.PressEnded += new EventHandler<PressEventArgs>(Arrow_PressEnded);
            _graphics.RightArrow.Pressed += new EventHandler<PressEventArgs>(RightArrow_Pressed);
            _graphics.RightArrow.Enable();

            _graphics.LeftCurl.PressBegan += new EventHandler<PressEventArgs>(Arrow_PressBegan);
            _graphics.LeftCurl.PressEnded += new EventHandler<PressEventArgs>(Arrow_PressEnded);
            // The curls are the large-size turn controls and share handlers with the small-size
            // arrows.
            _graphics.LeftCurl.Pressed += new EventHandler<PressEventArgs>(LeftArrow_Pressed);
            _graphics.LeftCurl.Disable();

            _graphics.RightCurl.PressBegan += new EventHandler<PressEventArgs>(Arrow_PressBegan);
            _graphics.RightCurl.PressEnded += new EventHandler<PressEventArgs>(Arrow_PressEnded);
            _graphics.RightCurl.Pressed += new EventHandler<PressEventArgs>(RightArrow_Pressed);
            _graphics.RightCurl.Enable();

            _graphics.CloseButton.PressBegan += new EventHandler<PressEventArgs>(CloseButton_PressBegan);
            _graphics.CloseButton.PressEnded += new EventHandler<PressEventArgs>(CloseButton_PressEnded);
            _graphics.CloseButton.Pressed += new EventHandler<PressEventArgs>(CloseButton_Pressed);
            _graphics.CloseButton.Enable();
        }

        /// <summary>
        /// Helper method to extract only the title, not the opening and closing markers
        /// </summary>
        private string ExtractTitle(string title)
        {
            int closingTagStartIndex = title.IndexOf("</title>");
            // Skips the seven characters of the opening "<title>" marker and keeps everything up
            // to "</title>", then trims. The input must start with that marker and contain the
            // closing one, or Substring throws.
            title = title.Substring(7, closingTagStartIndex - 7);
            title = title.Trim();
            return title;
        }

        public void HidePageTurnGraphicsAndCloseButton()
        {
            _graphics.RightArrow.Visible = false;
            _graphics.LeftArrow.Visible = false;
            _graphics.CloseButton.Visible = false;
            _graphics.LeftCurl.Visible = false;
            _graphics.RightCurl.Visible = false;
        }

        public void ShowPageTurnGraphicsAndCloseButton()
        {
            ShowPageTurnGraphics();
            ShowCloseButton();
        }

        public void ShowPageTurnGraphics()
        {
            ShowAndEnableRightTurnGraphics();
            ShowAndEnableLeftTurnGraphics();
            // Index 0 is the title page on its own, so there is nothing to turn back to.
            if (CurrentRightPage <= 0)
                HideLeftTurnGraphics();
            // The right turn is hidden once the next spread would start past the last page. For
            // example, with 5 pages, right-page index 4 gives 6 >= 6, so it is hidden.
            if (CurrentRightPage + 2 >= pages.Count + 1)
                HideRightTurnGraphics();
        }

        public void ShowCloseButton()
        {
            _graphics.CloseButton.Visible = true;
        }

        public void HideCloseButton()
        {
            _graphics.CloseButton.Visible = false;
        }


        public void ShiftCloseButtonRight()
        {
            _graphics.CloseButton.Location = SHIFTED_CLOSE_BUTTON_LOCATION;
        }

        public void ShiftCloseButtonLeft()
        {
            _graphics.CloseButton.Location = _graphics.CLOSE_BUTTON_LOCATION;
        }

        /// <summary>
        /// Starts flashing the visible background
        /// </summary>
        public void StartFlashing()
        {
            if (CurrentRightPage == 0)
                _graphics.FirstPageBkgd.StartFlashing();
            else
                _graphics.TwoPageBkgd.StartFlashing();
        }

        /// <summary>
        /// Stops flashing the visible background
        /// </summary>
        public void StopFlashing()
        {
            if (CurrentRightPage == 0)
                _graphics.FirstPageBkgd.StopFlashing();
            else
                _graphics.TwoPageBkgd.StopFlashing();
        }

        public void HighlightText(string textToHighlight, int pageNumber, bool includeHeaders = true)
        {
            // pageNumber is one-based.
            pages[pageNumber - 1].HighlightText(textToHighlight, includeHeaders);
        }

        public void UnhighlightText(int pageNumber)
        {
            pages[pageNumber - 1].UnhighlightText();
        }

        /// <summary>
        /// Event handler for when the user presses a page - used to enlarge the PassageBook
        /// </summary>
        /// <param name="e">Any relevant arguments for the pressing of the page (GraphicObject, TouchLocation, Source)</param>
        private void Page_Pressed(object sender, PressEventArgs e)
        {
            // Any press on the small book enlarges it. Presses on the large book do nothing.
            if (this._sizeShowing != PageSize.Large)
                this.ChangeSize(PageSize.Large);
        }

        /// <summary>
        /// Event handler for when the user presses down on the CloseButton - updates the highlight of the CloseButton
        /// </summary>
        /// <param name="sender">The CloseButton sprite itself</param>
        /// <param name="e">Any relevant arguments for the pressing of the CloseButton (GraphicObject, TouchLocation, Source)</param>
        private void CloseButton_PressBegan(object sender, PressEventArgs e)
        {
            IGraphic closeButton = sender as IGraphic;
            closeButton.Highlight();
        }

        /// <summary>
        /// Event handler for when the user stops pressing down on the CloseButton - updates the highlight of the CloseButton
        /// </summary>
        /// <param name="sender">The CloseButton sprite itself</param>
        /// <param name="e">Any relevant arguments for the no longer pressing of the CloseButton (GraphicObject, TouchLocation, Source)</param>
        private void CloseButton_PressEnded(object sender, PressEventArgs e)
        {
            IGraphic closeButton = sender as IGraphic;
            closeButton.Unhighlight();
        }

        /// <summary>
        /// Event handler for when the user presses the CloseButton - used to shrink the PassageBook
        /// </summary>
        /// <param name="e">Any relevant arguments for the pressing of the CloseButton (GraphicObject, TouchLocation, Source)</param>
        private void CloseButton_Pressed(object sender, PressEventArgs e)
        {
            // The book cannot be shrunk while feedback is being given.
            if (!IsInFeedbackMode)
                this.ChangeSize(PageSize.Small);
        }

        /// <summary>
        /// Event handler for when the user presses down on a turn arrow
        /// </summary>
        /// <param name="e">Any relevant arguments for the pressing of the arrow (GraphicObject, TouchLocation, Source)</param>
        private void Arrow_PressBegan(object sender, PressEventArgs e)
        {
            IGraphic arrow = sender as IGraphic;
            arrow.Highlight();
        }

        /// <summary>
        /// Event handler for when the user takes their finger off of the turn arrow
        /// </summary>
        /// <param name="e">Any relevant arguments for the no longer pressing of the arrow (GraphicObject, TouchLocation, Source)</param>
        private void Arrow_PressEnded(object sender, PressEventArgs e)
        {
            IGraphic arrow = sender as IGraphic;
            arrow.Unhighlight();
        }

        /// <summary>
        /// Event handler for when the user presses the left turn arrow
        /// </summary>
        /// <param name="e">Any relevant arguments for the pressing of the arrow (GraphicObject, TouchLocation, Source)</param>
		private void LeftArrow_Pressed(object sender, PressEventArgs e)
        {
            // Page turns by the user are ignored during feedback. TurnToPage still calls PageTurn
            // directly.
            if (!IsInFeedbackMode)
                this.PageTurn(false);
        }
		
		/// <summary>
        /// Event handler for when the user presses the right turn arrow
        /// </summary>
        /// <param name="e">Any relevant arguments for the pressing of the arrow (GraphicObject, TouchLocation, Source)</param>
		private void RightArrow_Pressed(object sender, PressEventArgs e)
        {
            if (!IsInFeedbackMode)
                this.PageTurn(true);
        }

        /// <summary>
        /// Helper function to scale the "current" pages to the correct size
        /// </summary>
        /// <param name="currentPage">The integer of the page that is currently on the right</param>
        /// <param name="scaleFactor">The value that is used to scale the pages to the correct size</param>
        protected void ScaleCurrentPages(int currentPage, double scaleFactor)
        {
            if (currentPage >= 0 && currentPage < pages.Count)
            {
                pages[currentPage].Scale(scaleFactor);
            }
            if ((currentPage - 1) >= 0 && (currentPage - 1) < pages.Count)
            {
                pages[currentPage - 1].Scale(scaleFactor);
            }
        }

        public void ShowFirstPageSmall()
        {
            _sizeShowing = PageSize.Small;
            // Only the rectangle's location is set here, and ShowBackground then moves it to the
            // small location.
            _graphics.ParentRectangle.Location = LARGE_PAGE_LOCATION;
            ScaleBackground(SMALL_SCALEFACTOR);
            ShowBackground();
            ScaleCurrentPages(CurrentRightPage, SMALL_SCALEFACTOR);
            ShowCurrentPages(CurrentRightPage);
            ShowPageTurnGraphics();
            // Narration in ChangeSize and PageTurn starts only after this point.
            IsInitialized = true;
        }

        /// <summary>
        /// Changes the size of the PassageBook from large to small or vice versa
        /// (large is full-size, small is shrunk, moved, and less-clickable)
        /// </summary>
        /// <param name="newSize">The new size to change the PassageBook to</param>
        public void ChangeSize(PageSize newSize)
        {
            // Asking for the size already showing does nothing. No event is raised and audio is
            // not interrupted.
            if (newSize != _sizeShowing)
            {
                // inform the activity that the size of the page is changing
                _pageSizeChanged(this, new PageSizeChangedEventArgs(_sizeShowing, newSize));

                // interrupt all audio
                this.Activity.AudioManager.InterruptAllAudio();

                // stop flashing the background
                this.StopFlashing();

                _sizeShowing = newSize;
                switch (newSize)
                {
					case PageSize.Small:
						// to prepare for scaling down, currently large
						ScaleBackground(SMALL_SCALEFACTOR);
						ScaleCurrentPages(CurrentRightPage, SMALL_SCALEFACTOR);
                        this.HideCloseButton();
		                break;
					case PageSize.Large :
						// to prepare for scaling up, currently small
						this.ShowCloseButton();
						ScaleBackground(LARGE_SCALEFACTOR);
						ScaleCurrentPages(CurrentRightPage, LARGE_SCALEFACTOR);
						// Narration is held back until ShowFirstPageSmall has marked the book
						// initialized. An enlargement before then stays silent.
						if (IsInitialized)
						{
							if (CurrentRightPage == 0)
								PlayTitleAudio();
							else
								PlayParagraphs();
						}
						break;
                }
                // Showing runs after _sizeShowing is updated, because ShowCurrentPages and
                // ShowBackground pick the scale and location from it.
                ShowCurrentPages(CurrentRightPage);
                ShowBackground();
                ShowPageTurnGraphics();
            }
        }

        public void TurnToPage(int page)
        {
            page--;
            // Converts a one-based page number to the right-page index of its spread, which is
            // always even. Page 1 gives 0, page 2 gives 2 and page 3 gives 2.
            page = (page % 2 == 0) ? page : page + 1;
            // Turns one spread at a time so that each turn runs the base turn logic and updates
            // the visited flags. In large size, each turn also restarts narration.
            if (CurrentRightPage > page)
            {
                while (CurrentRightPage > page)
                    PageTurn(false);
            }
            else if (CurrentRightPage < page)
            {
                while (CurrentRightPage < page)
                    PageTurn(true);
            }
            else
            {
                // The target spread is already showing, so only its background is re-enabled in
                // large size.
                if (_sizeShowing == PageSize.Large)
                    this.EnableBackground();
            }
        }

        /// <summary>
        /// Helper function to hide the turn graphics for the left page
        /// </summary>
        private void HideLeftTurnGraphics()
        {
            _graphics.LeftArrow.Visible = false;
            _graphics.LeftCurl.Visible = false;
        }

        /// <summary>
        /// Helper function to hide the turn graphics for the right page
        /// </summary>
        private void HideRightTurnGraphics()
        {
            _graphics.RightArrow.Visible = false;
            _graphics.RightCurl.Visible = false;
        }

        /// <summary>
        /// Helper function to show and enable the turn graphics for the right page
        /// </summary>
        public void ShowAndEnableRightTurnGraphics()
        {
            if (_sizeShowing == PageSize.Small)
            {
                _graphics.RightCurl.Visible = false;
                _graphics.RightArrow.Visible = true;
                _graphics.RightArrow.Enable();
            }
            else // Large
            {
                _graphics.RightArrow.Visible = false;
                _graphics.RightCurl.Visible = true;
                _graphics.RightCurl.Enable();
            }
        }

        /// <summary>
        /// Helper function to show and enable the turn graphics for the left page
        /// </summary>
        public void ShowAndEnableLeftTurnGraphics()
        {
            if (_sizeShowing == PageSize.Small)
            {
                _graphics.LeftCurl.Visible = false;
                _graphics.LeftArrow.Visible = true;
                _graphics.LeftArrow.Enable();
            }
            else // Large
            {
                _graphics.LeftArrow.Visible = false;
                _graphics.LeftCurl.Visible = true;
                _graphics.LeftCurl.Enable();
            }
        }

        /// <summary>
        /// Turns the page
        /// </summary>
        /// <param name="forward">Whether the page should be turned forwards (right) or backwards (left)</param>
        public override void PageTurn(bool forward)
        {
            // interrupt all audio
            this.Activity.AudioManager.InterruptAllAudio();

            // stop flashing the background
            this.StopFlashing();

            base.PageTurn(forward);

            if (_sizeShowing == PageSize.Large)
            {
                // Disable then Enable is applied to whichever background is current after the
                // turn, so the newly visible background ends up pressable.
                DisableBackground();
                EnableBackground();
                if (IsInitialized)
                {
                    if (CurrentRightPage == 0)
                        PlayTitleAudio();
                    else
                        PlayParagraphs();
                }
            }
            // In feedback mode the turn graphics stay as they are. This keeps them hidden if
            // feedback hid them.
            if (!IsInFeedbackMode)
                ShowPageTurnGraphics();
        }

        /// <summary>
        /// Updates the pages being shown as Visited, so that if later they are turned back to or switched to a smaller view, the arrow is updated accordingly.
        /// </summary>
        /// <returns>Whether or not the pages had been seen before</returns>
        protected override bool UpdateCurrentPageVisited()
        {
            // The first branch marks both pages of the spread. CurrentRightPage - 1 is -1 at the
            // title page, so this check relies on CurrentRightPage being at least 1 whenever it
            // gets that far.
            if (pages.Count > CurrentRightPage && pages[CurrentRightPage] != null && pages[CurrentRightPage - 1] != null && !pages[CurrentRightPage].Visited)
            {
                pages[CurrentRightPage].Visited = true;
                pages[CurrentRightPage - 1].Visited = true;
                return false;
            }
            else if (pages.Count > CurrentRightPage && pages[CurrentRightPage] != null && !pages[CurrentRightPage].Visited)
            {
                pages[CurrentRightPage].Visited = true;
                return false;
            }
            else if (pages.Count > CurrentRightPage - 1 && pages[CurrentRightPage - 1] != null && !pages[CurrentRightPage - 1].Visited)
            {
                pages[CurrentRightPage - 1].Visited = true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hides the given page and its back (2nd shown page). The back is used to make sure the whole PassagePage object is hidden (since each PassagePage object spans 2 pages/1 page-turn)
        /// </summary>
        /// <param name="previousPage">The integer of the current right-page (page to hide itself and its back)</param>
        protected override void HidePreviousPages(int previousPage)
        {
            if (previousPage >= 0 && previousPage < pages.Count)
            {
                pages[previousPage].Hide();
            }
            if ((previousPage - 1) >= 0 && (previousPage - 1) < pages.Count)
            {
                pages[previousPage - 1].Hide();
            }
        }

        /// <summary>
        /// Updates the current right-page to the next appropriate page by either adding or subtracting 2 (one page-turn)
        /// </summary>
        /// <param name="forward">Whether or not the passage book is going forwards or backwards</param>
        protected override void UpdateCurrentRightPageIndex(bool forward)
        {
            if (forward)
            {
                CurrentRightPage += 2;
            }
            else
            {
                CurrentRightPage -= 2;
                // Going back from the title spread is clamped at 0. Going forward has no upper
                // clamp here.
                if (CurrentRightPage < 0)
                {
                    CurrentRightPage = 0;
                }
            }
        }

        /// <summary>
        /// Helper function to update the background to the proper background (for 2-page spreads vs. only show left (page 1))
        /// </summary>
        /// <param name="previousPage">The integer representing the right-page that the passage book is going to or from</param>
        /// <param name="forward">Whether or not the passage book is going forwards or backwards</param>
        protected override void UpdateBackground(int previousPage, bool forward)
        {
            // Leaving the title page in either direction switches to the two-page background.
            // Going back from right-page index 2 restores the single first-page background.
            if (previousPage == 0)
            {
                _graphics.FirstPageBkgd.Visible = false;
                _graphics.TwoPageBkgd.Visible = true;
            }
            if (previousPage == 2 && !forward)
            {
                _graphics.FirstPageBkgd.Visible = true;
                _graphics.TwoPageBkgd.Visible = false;
            }
        }

        /// <summary>
        /// Helper function to show the pages for the given page/right-page index, after scaling them
        /// </summary>
        /// <param name="currentPage">The integer of the page that is currently on the right</param>
        protected override void ShowCurrentPages(int currentPage)
        {
            // Pages are rescaled before they are shown so that they appear at the size now in
            // effect.
            double scale = (_sizeShowing == PageSize.Large ? LARGE_SCALEFACTOR : SMALL_SCALEFACTOR);
            if (currentPage >= 0 && currentPage < pages.Count)
            {
                pages[currentPage].Scale(scale);
            }
            if ((currentPage - 1) >= 0 && (currentPage - 1) < pages.Count)
            {
                pages[currentPage - 1].Scale(scale);
            }
            if (currentPage >= 0 && currentPage < pages.Count)
            {
                pages[currentPage].Show();
            }
            if ((currentPage - 1) >= 0 && (currentPage - 1) < pages.Count)
            {
                pages[currentPage - 1].Show();
            }
        }

        protected void HideBackground()
        {
            if (CurrentRightPage == 0)
                _graphics.FirstPageBkgd.Visible = false;
            else
                _graphics.TwoPageBkgd.Visible = false;
        }

        protected void ShowBackground()
        {
            // Right-page index 0 shows the single title page, and every other index shows the
            // two-page spread. Only the chosen background is made visible, and the other one is
            // left as it was.
            IGraphic bkgd = (CurrentRightPage == 0 ? _graphics.FirstPageBkgd : _graphics.TwoPageBkgd);
            bkgd.Visible = true;
            // Small size moves the book to the side. The page parent rectangle is the anchor that
            // positions the pages.
            _graphics.ParentRectangle.Location = (_sizeShowing == PageSize.Large ? LARGE_PAGE_LOCATION : SMALL_PAGE_LOCATION);
        }

        protected void ScaleBackground(double scaleFactor)
        {   
            _graphics.FirstPageBkgd.Resize(scaleFactor, true);
            _graphics.TwoPageBkgd.Resize(scaleFactor, true);
        }

        protected void DisableBackground()
        {
            if (CurrentRightPage == 0)
                _graphics.FirstPageBkgd.Disable();
            else
                _graphics.TwoPageBkgd.Disable();
        }

        protected void EnableBackground()
        {
            if (CurrentRightPage == 0)
                _graphics.FirstPageBkgd.Enable();
            else
                _graphics.TwoPageBkgd.Enable();
        }
		
		/// <summary>
		/// Disable all of the images in the content
		/// </summary>
		public override void Disable()
		{
            _graphics.FirstPageBkgd.Disable();
            _graphics.TwoPageBkgd.Disable();
			
            _graphics.LeftArrow.Disable();
            _graphics.RightArrow.Disable();
            _graphics.LeftCurl.Disable();
            _graphics.RightCurl.Disable();
            _graphics.CloseButton.Disable();
            base.Disable();
		}
		
		/// <summary>
		/// Enables all of the images in the content
		/// </summary>
		public override void Enable()
		{
            _graphics.FirstPageBkgd.Enable();
            _graphics.TwoPageBkgd.Enable();
			
            _graphics.LeftArrow.Enable();
            _graphics.RightArrow.Enable();
            _graphics.LeftCurl.Enable();
            _graphics.RightCurl.Enable();
            _graphics.CloseButton.Enable();
            base.Enable();
		}

        // plays the title audio unless in feedback mode
        // (override for different behavior)
        public override AudioWaitEvent PlayTitleAudio()
        {
            if (Data.DataSet < 1000 && !Data.OmitTitle && !IsInFeedbackMode)
                return Activity.AudioManager.Play(TitleAudio, false);
            return null;
        }

        // plays the paragraph audios on the pages showing unless in feedback mode
        // (override for different behavior)
        public override AudioWaitEvent PlayParagraphs()
        {
            // This checks the activity's DataSet, while PlayTitleAudio and the constructor check
            // Data.DataSet.
            if (Activity.DataSet < 1000 && !IsInFeedbackMode)
            {
                // Right-page index 2 is the first spread after the title page, so it maps to entry
                // 0. Index 4 maps to 1, and so on. Index 0 never reaches here, because callers
                // play the title instead.
                int idx = CurrentRightPage / 2 - 1;
                int start = Data.StartingParagraphNums[idx];
                int end = Data.EndingParagraphNums[idx];
                // The range is half-open. For example, start 2 and end 5 play ParagraphAudios[2],
                // [3] and [4] in sequence. When start equals end, an empty sequence is played.
                IAudio[] p = new IAudio[end - start];
                for (int i = start; i < end; i++)
                {
                    p[i - start] = ParagraphAudios[i];
                }
                return Activity.AudioManager.Play(new AudioSequence(p), false);
            }
            return null;
        }
		#endregion
    }
}
