using System;
using System.Collections.Generic;
using System.Linq;

using ValneRex.Manager;
using ValneRex.Event;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.Passage
{
    public class SimplePassageBook : PassageBook, IDisposable
    {
        /// <summary>
        /// The corner curl is drawn above both backgrounds, which share this layer.
        /// </summary>
        private const int BOOK_ZINDEX = 1;
        private const int CORNER_ZINDEX = 2;
        private readonly Point ZERO_ZERO = new Point(0, 0);
        private readonly SimplePassageGraphics _graphics;
        private List<PassagePage> _pages;
        public List<PassagePage> Pages
        {
            get { return _pages; }
            set { _pages = value; }
        }
        public bool IsOnFirstPage
        {
            get 
            {
                // Guards the case where the right index has run past the end after the final
                // forward turn.
                if (Pages.Count > CurrentRightPage)
                    return Pages[CurrentRightPage].IsFirstPage;
                else
                    return false; 
            }
        }
        public bool IsOnLastPage
        {
            // Right indexes step 0, 2, 4 and so on. With 8 pages, index 6 is not last, but the
            // next turn to 8 is, because 8 >= 7.
            get { return CurrentRightPage >= (Pages.Count - 1); }
        }
        public int CurrentLeftPage
        {
            get { return CurrentRightPage - 1; }
        }
        public SimplePassageGraphics PageGraphics
        {
            get { return _graphics; }
        }
        public SimplePassageBook(Activity activity, string bookTitle, List<PassagePage> pages,
            IAudio titleAudio, List<IAudio> pageAudios, SimplePassageGraphics graphics)
            : base (activity)
        {
            _pages = pages;
            _graphics = graphics;

            // The book always opens on the cover.
            CurrentRightPage = 0;

            ///
            /// Set up the text for these pages.
            ///
            foreach (PassagePage page in pages)
            {
                // The title is assigned before SetUpPage so that the page text set up there can
                // use it.
                page.PassageTitle = bookTitle;
                page.SetUpPage();
            }

            TitleAudio = titleAudio;
            ParagraphAudios = pageAudios;
        }

        public override void Initialize()
        {
            _graphics.FirstPageBkgd.Location = ZERO_ZERO;
            _graphics.FirstPageBkgd.ZIndex = BOOK_ZINDEX;
            _graphics.FirstPageBkgd.Visible = true;
            
            // Fixed position of the curl at the top right of the spread.
            _graphics.RightCornerCurl.Location = new Point(711, 3);
            _graphics.RightCornerCurl.ZIndex = CORNER_ZINDEX;
            // The curl stays hidden until a spread other than the last is shown.
            _graphics.RightCornerCurl.Visible = false;

            _graphics.TwoPageBkgd.Location = ZERO_ZERO;
            _graphics.TwoPageBkgd.ZIndex = BOOK_ZINDEX;
            _graphics.TwoPageBkgd.Visible = false;

            foreach (PassagePage page in Pages)
            {
                page.Initialize();
            }

        }

        public override void SetUpEvents()
        {
            // Only a forward curl exists, so only forward turning is wired.
            InitializeCornerMouseEvents(_graphics.RightCornerCurl, true);
        }

        private void InitializeCornerMouseEvents(IGraphic corner, bool forward)
        {
            // Press feedback only. The turn itself is not triggered here.
            corner.PressBegan += (s, e) => corner.Highlight();
			corner.PressEnded += (s, e) => corner.Unhighlight();
        }

        public override void Enable()
        {
            // Base state is enabled before the curl and pages, and Disable keeps the same order.
            base.Enable();
            EnablePageCurls();
            foreach (PassagePage page in Pages)
            {
                page.Enable();
            }            
        }

        public override void Disable()
        {
            base.Disable();
            DisablePageCurls();
            foreach (PassagePage page in Pages)
            {
                page.Disable();
            }
        }

        public void EnablePageCurls()
        {
            _graphics.RightCornerCurl.Enable();
        }

        public void DisablePageCurls()
        {
            _graphics.RightCornerCurl.Disable();
        }

        /// <summary>
        /// Gets the sum of the number of words on the current two pages shown.
        /// </summary>
        /// <returns>The sum of the number of words on the current two pages shown.</returns>
        public int GetCurrentPageWordCount()
        {
            int wordCount = 0;
            if (CurrentRightPage < Pages.Count)
            {
                wordCount += Pages[CurrentRightPage].GetWordCount();
            }
            if (CurrentRightPage - 1 >= 0)
            {
                wordCount += Pages[CurrentRightPage - 1].GetWordCount();
            }
            return wordCount;
        }

        public void StartFlashingRightCorner()
        {
            _graphics.RightCornerCurl.StartFlashing();
        }

        public void StopFlashingRightCorner()
        {
            _graphics.RightCornerCurl.StopFlashing();
        }

        /// <summary>
        /// On the last spread no turn reaches the base class in either direction, but audio is
        /// still interrupted and the corner still stops flashing.
        /// </summary>
        public override void PageTurn(bool forward)
        {
            ///
            /// Immediately interrupt any audio to prevent extending the 
            /// duration of an audio component.
            ///
			Activity.AudioManager.InterruptAllAudio();
            StopFlashingRightCorner();
            // We shouldn't be able to go forward if we're on the last page
            if (!IsOnLastPage)
            {
                base.PageTurn(forward);
            }
        }

        /// <summary>
        /// Marks the newly shown spread as visited and returns true only when nothing was newly
        /// marked, meaning the spread had already been seen.
        /// </summary>
        protected override bool UpdateCurrentPageVisited()
        {
            //
            // Set the new page to be visited and remove mask if both new pages are false -- otherwise, remove the mask from the new page.
            // The complicated section happens when we're on the final page.  There are 3 cases
            // Case 1: It's page 0 and depends on order to make sure the good pages are marked but this is general
            // Case 2: When it's page 2 (CouldProd with 8 pages) we have to worry about Page[3] being null
            // Case 3: If Page[3] is not null, then a normal case  (two false)
            //
            if ((Pages.Count > CurrentRightPage) && (Pages[CurrentRightPage] != null) && (Pages[CurrentRightPage - 1] != null) && !Pages[CurrentRightPage].Visited)
            {
                Pages[CurrentRightPage].Visited = true;
                Pages[CurrentRightPage - 1].Visited = true;
                return false;
            }
            else if ((Pages.Count > CurrentRightPage) && (Pages[CurrentRightPage] != null) && !Pages[CurrentRightPage].Visited)
            {
                Pages[CurrentRightPage].Visited = true;
                return false;
            }
            else if ((Pages.Count > CurrentRightPage - 1) && (Pages[CurrentRightPage - 1] != null) && !Pages[CurrentRightPage - 1].Visited)
            {
                Pages[CurrentRightPage - 1].Visited = true;
                return false;
            }
            return true;
        }

        protected override void HidePreviousPages(int previousPage)
        {
            // previousPage is a right index and may be one past the end, so each page of the
            // spread is bounds-checked on its own.
            if (previousPage >= 0 && previousPage < Pages.Count)
            {
                Pages[previousPage].Hide();
            }
            if (previousPage - 1 >= 0 && previousPage - 1 < Pages.Count)
            {
                Pages[previousPage - 1].Hide();
            }
        }

        protected override void UpdateCurrentRightPageIndex(bool forward)
        {
            //
            // Turn pages
            //
            if (forward)
            {
                // Page 0 is the cover shown alone. Every later spread is an odd left page and an
                // even right page, so a turn moves by two.
                CurrentRightPage += 2; // Go forward on page index
            }
            else
            {
                CurrentRightPage -= 2; // Go back on page index
                // Clamps at the cover, so turning back from spread 1/2 lands on 0 rather than -2.
                if (CurrentRightPage < 0)
                    CurrentRightPage = 0;
            }
        }

        protected override void ShowCurrentPages(int currentPage)
        {
            if (currentPage >= 0 && currentPage < Pages.Count)
            {
                Pages[currentPage].Show();
            }
            if (currentPage - 1 >= 0 && currentPage - 1 < Pages.Count)
            {
                Pages[currentPage - 1].Show();
            }
            // The curl is hidden and disabled only when the right index lands exactly on the last
            // page. With 7 pages the spreads end at right page 6, so page 6 hides it.
            if (currentPage == Pages.Count - 1)
            {
                DisablePageCurls();
                _graphics.RightCornerCurl.Visible = false;
            }
            else
            {
                EnablePageCurls();
                _graphics.RightCornerCurl.Visible = true;
            }
        }

        /// <summary>
        /// The swap happens only when leaving the cover. Nothing here switches back to the
        /// single-page background.
        /// </summary>
        protected override void UpdateBackground(int previousPage, bool forward)
        {
            if (previousPage == 0)
            {   //
                //Change from one page to two pages
                //
                _graphics.FirstPageBkgd.Visible = false;
                _graphics.TwoPageBkgd.Visible = true;
            }
        }

        public override AudioWaitEvent PlayParagraphs()
        {
            // Narration is indexed one below the right page. Right page 2 plays
            // ParagraphAudios[1], and the cover, page 0, plays none here. The title has its own
            // TitleAudio.
            if (ParagraphAudios.Count > 0 && 
                CurrentRightPage > 0 && 
                CurrentRightPage <= ParagraphAudios.Count)
            {
                return Activity.AudioManager.Play(
                    ParagraphAudios[CurrentRightPage - 1], false);
            }
            // Callers get null when no narration applies, not an event to wait on.
            return null;
        }

        /// <summary>
        /// Disposes every graphic and every page. The book must not be shown again afterwards.
        /// </summary>
        public void Dispose()
        {
            // Dispose graphics
            _graphics.FirstPageBkgd.Dispose();
            _graphics.TwoPageBkgd.Dispose();
            _graphics.RightCornerCurl.Dispose();

            foreach (PassagePage page in Pages)
            {
                page.Dispose();
            }
        }
    }
}
