/*
 * Presents a reading passage as a book whose pages turn two at a time, built from PassageData
 * whose page strings become ReadablePassagePage objects with footers taken from title tags.
 * CurrentRightPage, the index of the right-hand page of the visible spread, is the shared state:
 * it starts at 0, moves by 2 on each turn, and decides which pages are shown, hidden, marked
 * visited, counted for words and voiced. Presses on the corner curls turn pages and send the
 * activity's state manager to numbered states. Run the constructor, then Initialize, then
 * SetUpEvents, because Initialize hides the right curl that SetUpEvents makes visible.
 */
using ValneRex.Sprites;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Manager;
using QuaviTix;
using ValneRex.Enum;
using System.Collections.Generic;
using System;
namespace SelvoVel.Passage
{
    public class ReadablePassageBook : PassageBook
    {
        #region Members
        #region Constants
        /// <summary>
        /// Layering: backgrounds at 1 sit under the corner curls at 2, which sit under page text
        /// and graphics at 10.
        /// </summary>
        private const int BOOK_ZINDEX = 1;

        private const int CORNER_ZINDEX = 2;

        private const int TEXT_AND_GRAPHICS_ZINDEX = 10;
        #endregion
        #region CachedMethods

        #endregion
        #region Fields
        public PassageData Data;

        public ReadablePassageGlossary Glossary;

        private readonly ReadablePassageGraphics _graphics;

        private readonly IAudio _questionAudio;
        #endregion
        #region Properties
        public bool IsOnFirstPage
        {
            get
            {
                // The bounds check makes a CurrentRightPage past the last page read as false
                // instead of throwing.
                if (Pages.Count > CurrentRightPage)
                    return Pages[CurrentRightPage].IsFirstPage;
                return false;
            }
        }

        /// <summary>
        /// The constructor fills this with ReadablePassagePage objects only, and the casts in
        /// HighlightQuestion and the bold-word methods rely on that.
        /// </summary>
        public List<ParsablePassagePage> Pages { get; set; }

        public ReadablePassageGraphics PageGraphics
        {
            get { return _graphics; }
        }
        #endregion
        #endregion
        #region Constructor
		private readonly Point ZERO_ZERO = new Point(0,0);
        #endregion

        #region Public Methods
        public ReadablePassageBook (Activity activity, ReadablePassageGraphics graphics, GlossaryBoxPassageGraphics glossaryGraphics, PassageData data, AudioSequence firstTimeOutAudio, AudioSequence timeOutAudio)
			: base(activity)
		{
			Glossary = new ReadablePassageGlossary(activity, this, data, glossaryGraphics);

			Pages = new List<ParsablePassagePage>();
			_graphics = graphics;
			
			Data = data;

			CurrentRightPage = 0;
			

			// ExtractTitle needs FooterTitle1 to start with the title tag and to contain the
			// closing tag, or Substring throws.
			string passageTitle = ExtractTitle(data.FooterTitle1.Trim());

			for (int i = 0; i < data.PageInfo.Count; ++i)
			{
				// A page carrying its own title tag switches the footer for that page and every
				// later one to FooterTitle2, or to the title in the page's own text when
				// FooterTitle2 is null or empty.
				if (data.PageInfo[i].Contains("<title>"))
				{
					passageTitle = ExtractTitle(String.IsNullOrEmpty(data.FooterTitle2) ? data.PageInfo[i] : data.FooterTitle2.Trim());
				}
				string footer = passageTitle;
				// For data sets 1006 and 1007 the page at index 2 gets an empty footer, and later
				// pages go back to the title.
				if ((data.DataSet == 1006 || data.DataSet == 1007) && i == 2)
				{
					footer = "";
				}
				// Page numbers are 1-based (i + 1), index 0 is flagged as the first page, and odd
				// indexes get the i % 2 == 1 flag.
				Pages.Add(new ReadablePassagePage(activity, timeOutAudio, this, footer, i + 1, i == 0, i % 2 == 1, data.PageHasText[i], data.PageInfo[i], TEXT_AND_GRAPHICS_ZINDEX));
				Pages[i].SetUpPage();
			}

			// Question audio is loaded for every data set, while title and paragraph audio are
			// loaded only below data set 1000.
			_questionAudio = Activity.InitializeAudio("questionAudio", AudioType.FX, AudioRequirement.Optional, true);

			if (Data.DataSet < 1000 && !Data.OmitTitle)
			{
				TitleAudio = Activity.InitializeAudio("titleAudio", AudioType.FX, AudioRequirement.Optional, true);
			}
			if (Data.DataSet < 1000)
			{
				ParagraphAudios = new List<IAudio>();
				// Loads "paragraph1" through "paragraphN", so list index k holds paragraph k + 1,
				// and a count of 0 leaves the list empty.
				for (int i = 1; i <= Data.NumParagraphAudios; ++i)
				{
					ParagraphAudios.Add(Activity.InitializeAudio("paragraph" + i, AudioType.FX, AudioRequirement.Optional, true));
				}
			}
		}
		public override void Initialize()
		{
			// INITIALIZE THE GRAPHICS
			_graphics.FirstPageBkgd.Location = ZERO_ZERO;
			// The book starts on the single-page background with both curls hidden, and
			// UpdateBackground swaps to the two-page background once the reader leaves spread 0.
			_graphics.FirstPageBkgd.ZIndex = BOOK_ZINDEX;
			_graphics.FirstPageBkgd.Visible = true;

			_graphics.LeftCornerCurl.Location = new Point(17.0, 7.0);
			_graphics.LeftCornerCurl.ZIndex = CORNER_ZINDEX;
			_graphics.LeftCornerCurl.Visible = false;

			_graphics.RightCornerCurl.Location = new Point(711.0, 3.0);
			_graphics.RightCornerCurl.ZIndex = CORNER_ZINDEX;
			_graphics.RightCornerCurl.Visible = false;

			_graphics.TwoPageBkgd.Location = ZERO_ZERO;
			_graphics.TwoPageBkgd.ZIndex = BOOK_ZINDEX;
			_graphics.TwoPageBkgd.Visible = false;

			foreach (ParsablePassagePage page in Pages)
			{
				page.Initialize();
			}

			Glossary.Initialize();
		}

		public override void SetUpEvents ()
		{
			_graphics.LeftCornerCurl.HighlightSprite = _graphics.LeftCornerHighlight;
			// The left curl turns backward and the right curl forward, and each curl gets its
			// highlight sprite before the handlers that use it.
			InitializeCornerMouseEvents(_graphics.LeftCornerCurl, false);

			_graphics.RightCornerCurl.HighlightSprite = _graphics.RightCornerHighlight;
			InitializeCornerMouseEvents(_graphics.RightCornerCurl, true);
			_graphics.RightCornerCurl.Visible = true;
			// This is a one-shot handler: the first right-curl press also goes to state 5 and then
			// unsubscribes, while the page-turn handler stays.
			_graphics.RightCornerCurl.Pressed += GoToCorrectState;
			Glossary.SetUpEvents();
		}

        #endregion

		/// <summary>
		/// Each call adds anonymous handlers that are never removed, so each corner is wired only
		/// once.
		/// </summary>
		private void InitializeCornerMouseEvents(IGraphic corner, bool forward)
		{
			corner.PressBegan += (s,e) => corner.Highlight();
			corner.PressEnded += (s,e) => corner.Unhighlight();
            // A press stops both curls flashing, not just the one pressed, before the page turns.
            corner.Pressed += (s,e) => {
                _graphics.LeftCornerCurl.StopFlashing();
                _graphics.RightCornerCurl.StopFlashing();
                PageTurn(forward);
            };
		}

        private void GoToCorrectState(object sender, PressEventArgs e)
        {
            Activity.StateManager.GoToState(5);
            _graphics.RightCornerCurl.Pressed -= GoToCorrectState;
        }

        #region Passage Method Implementations
        public override void Enable()
		{
			base.Enable();
			Activity.EnableUserInput(15000, false);
			EnablePageCurls();
		}

		public override void Disable ()
		{
			base.Disable();
			Activity.DisableUserInput(true);
			DisablePageCurls();
		}

		public void EnablePageCurls()
		{
			// The left curl is enabled only past spread 0, where there is a page to go back to.
			if(CurrentRightPage > 0)
				_graphics.LeftCornerCurl.Enable ();
			_graphics.RightCornerCurl.Enable ();
		}
		public void DisablePageCurls()
		{
			_graphics.RightCornerCurl.Disable ();
			_graphics.LeftCornerCurl.Disable ();
		}

		/// <summary>
		/// Sums the right page and the page to its left: at 0 only page 0 counts, and at 2 pages 1
		/// and 2 count.
		/// </summary>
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

		/// <summary>
		/// Example: in "&lt;title&gt; Foo &lt;/title&gt;" the closing tag is at 12, so Substring(7,
		/// 5) gives " Foo " and Trim returns "Foo". The fixed offset 7 is the length of
		/// "&lt;title&gt;", so the tag must open the string.
		/// </summary>
		private string ExtractTitle(string title)
		{
			int endOfTitle = title.IndexOf("</title>");
			title = title.Substring(7, endOfTitle - 7);
			title = title.Trim();
			return title;
		}
        public void PlayQuestionAudio ()
		{
			// The question highlight follows the audio's start and stop events, and the state
			// manager waits on the play result.
			_questionAudio.Started += (sender, args) => HighlightQuestion();
			_questionAudio.Stopped += (sender, args) => UnhighlightQuestion();
			Activity.StateManager.WaitFor(Activity.AudioManager.Play(_questionAudio, false));
		}
		public void HighlightQuestion()
		{
			((ReadablePassagePage)Pages[0]).HighlightQuestion();
		}
		public void UnhighlightQuestion()
		{
			((ReadablePassagePage)Pages[0]).UnhighlightQuestion();
		}
		public void StartFlashingRightCorner ()
		{
			_graphics.RightCornerCurl.StartFlashing();
		}
		public void StartFlashingLeftCorner ()
		{
			_graphics.LeftCornerCurl.StartFlashing();
		}
		/// <summary>
		/// Only enabled curls flash, so on spread 0 the disabled left curl stays still.
		/// </summary>
		public void StartFlashingEnabledCorners()
		{
			if (_graphics.LeftCornerCurl.IsEnabled)
				_graphics.LeftCornerCurl.StartFlashing();
			if (_graphics.RightCornerCurl.IsEnabled)
				_graphics.RightCornerCurl.StartFlashing();
		}

		public void StopFlashingRightCorner ()
		{
			_graphics.RightCornerCurl.StopFlashing();
		}
		public void StopFlashingLeftCorner ()
		{
			_graphics.LeftCornerCurl.StopFlashing();
		}
		public void StopFlashingEnabledCorners()
		{
			if (_graphics.LeftCornerCurl.IsEnabled)
				_graphics.LeftCornerCurl.StopFlashing();
			if (_graphics.RightCornerCurl.IsEnabled)
				_graphics.RightCornerCurl.StopFlashing();
		}

        public void StartFlashingBoldWords()
        {
            // Pages 1 and 2 are indexed directly, so the book needs at least three pages or the
            // list indexer throws; the null checks cover only null entries.
            if (Pages[1] != null)
            {
                ((ReadablePassagePage)Pages[1]).StartBlinkingGlossWord();
            }
            if (Pages[2] != null && Pages[2].HasText)
            {
                ((ReadablePassagePage)Pages[2]).StartBlinkingGlossWord();
            }
        }
        public void StopFlashingBoldWords()
        {
            if (Pages[1] != null)
            {
                ((ReadablePassagePage)Pages[1]).StopBlinkingGlossWords();
            }
            if (Pages[2] != null && Pages[2].HasText)
            {
                ((ReadablePassagePage)Pages[2]).StopBlinkingGlossWords();
            }
        }
		public override void PageTurn (bool forward)
		{
			Activity.AudioManager.InterruptAudioSequence();
			// This equals CurrentRightPage + 1 >= Pages.Count: the next spread has no left page,
			// so the book goes to state 9 instead of turning. With 5 pages, spread 2 turns to 4,
			// and at 4 the check 6 >= 6 sends it to state 9.
			if(forward && CurrentRightPage+2 >= Pages.Count+1)
				Activity.StateManager.GoToState(9);
			else
			{
				StopFlashingEnabledCorners();
				base.PageTurn (forward);
			    // For spreads 0 and 2 the short-circuit skips UpdateCurrentPageVisited and state
			    // 12 follows. Past 2, state 10 means the turn reached an unvisited page and state
			    // 12 means both pages were already visited.
			    if (CurrentRightPage > 2 && !UpdateCurrentPageVisited())
			        Activity.StateManager.GoToState(10);
			    else
			        Activity.StateManager.GoToState(12);
				// Spread 2 is still marked visited, without affecting the state chosen above.
				if(CurrentRightPage == 2)
					UpdateCurrentPageVisited();
			}
		}
	
		/// <summary>
		/// Returns false when it newly marks a page visited and true when nothing new is found. It
		/// needs CurrentRightPage &gt;= 1, because the first branch reads index CurrentRightPage -
		/// 1 whenever the right page exists; PageTurn calls it only at 2 or above.
		/// </summary>
		protected override bool UpdateCurrentPageVisited ()
		{
			if (Pages.Count > CurrentRightPage && 
				Pages[CurrentRightPage] != null && Pages[CurrentRightPage-1] != null && !Pages[CurrentRightPage].Visited)
			{
				Pages[CurrentRightPage].Visited = true;
				Pages[CurrentRightPage-1].Visited = true;
				return false;
			}
			else if (Pages.Count > CurrentRightPage && 
				     Pages[CurrentRightPage] != null && !Pages[CurrentRightPage].Visited)
			{
				// This is reached when the left page is null, and only the right page is marked.
				Pages[CurrentRightPage].Visited = true;
				return false;
			}
			else if (Pages.Count > CurrentRightPage-1 && 
						Pages[CurrentRightPage-1] != null && !Pages[CurrentRightPage-1].Visited)
			{
				// This covers a last spread with no right page, or a visited right page next to an
				// unvisited left one. With 4 pages at spread 4, only page 3 is marked.
				Pages[CurrentRightPage-1].Visited = true;
				return false;
			}
			return true;
		}

		protected override void HidePreviousPages (int previousPage)
		{
			// The bounds checks let spread 0 hold only page 0 and the last spread hold only a left
			// page.
			if (previousPage >= 0 && previousPage < Pages.Count)
			{
				Pages[previousPage].Hide();
			}
			if (previousPage - 1 >= 0 && previousPage - 1 < Pages.Count)
			{
				Pages[previousPage - 1].Hide();
			}
		}

		protected override void UpdateCurrentRightPageIndex (bool forward)
		{
			if (forward)
			{
				CurrentRightPage += 2;
			}
			else
			{
				CurrentRightPage -= 2;
				// Going back clamps at 0. Forward has no bound here, but PageTurn turns forward
				// only while CurrentRightPage + 1 < Pages.Count, so the new index is at most
				// Pages.Count.
				if (CurrentRightPage < 0)
				{
					CurrentRightPage = 0;
				}
			}
		}

		protected override void ShowCurrentPages (int currentPage)
		{
			if (currentPage >= 0 && currentPage < Pages.Count)
			{
				Pages[currentPage].Show();
			}
			if (currentPage - 1 >= 0 && currentPage - 1 < Pages.Count)
			{
				Pages[currentPage - 1].Show();
			}
		}

		protected override void UpdateBackground (int previousPage, bool forward)
		{
			// Leaving spread 0 switches to the two-page background with the left curl shown;
			// returning from spread 2 to 0 restores the single-page look.
			if (previousPage == 0)
			{
				_graphics.FirstPageBkgd.Visible = false;
				_graphics.TwoPageBkgd.Visible = true;
				_graphics.LeftCornerCurl.Visible = true;
				_graphics.LeftCornerCurl.Enable();
			}
			if (previousPage == 2 && !forward)
			{
				_graphics.FirstPageBkgd.Visible = true;
				_graphics.TwoPageBkgd.Visible = false;
				_graphics.LeftCornerCurl.Visible = false;
				_graphics.LeftCornerCurl.Disable();
			}
		}

		public override AudioWaitEvent PlayTitleAudio()
		{
			// This uses the same condition as the constructor, so TitleAudio plays only when it
			// was created, and callers get null otherwise.
			if(Data.DataSet < 1000 && !Data.OmitTitle)
			{
				return Activity.AudioManager.Play(TitleAudio, false);
			}
			return null;
		}

		public override AudioWaitEvent PlayParagraphs ()
		{
			if (Activity.DataSet < 1000)
			{
				// Spread 2 uses range entry 0 and spread 4 uses entry 1, while spread 0 would give
				// -1 and throw, so this needs CurrentRightPage >= 2.
				int PageIndex = (CurrentRightPage / 2) - 1;
				int startParagraph = Data.StartingParagraphNums[PageIndex];
				int endParagraph = Data.EndingParagraphNums[PageIndex];
				
				// The end number is exclusive: start 3 and end 6 copy ParagraphAudios[3] to [5],
				// which are "paragraph4" to "paragraph6". Equal numbers give an empty sequence,
				// and an end below the start makes a negative array length, which throws.
				IAudio[] paragraphAudios = new IAudio[endParagraph - startParagraph];
				for(int i = startParagraph; i<endParagraph; i++)
				{
					paragraphAudios[i - startParagraph] = ParagraphAudios[i];
				}
				
				return Activity.AudioManager.Play(new AudioSequence(paragraphAudios), false);
			}
			return null;
		}
		#endregion
	}
}
