/*
 * Splits newline-separated text into pages that fit a given height, measuring each candidate page
 * on the IText sprite itself, then shows one page at a time on that sprite. The constructor builds
 * every page and shows page 0. PageForward and PageBackward stay within range and stop any
 * flashing, while GoToPage sets the page without a check. Dispose disposes the sprite it was
 * given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValneRex.Sprites;
using QuaviTix;

namespace SelvoVel.PreAndPlacementTest
{
    internal class PagedText : IDisposable
    {
        public int CurrentPage { get; private set; }
        private readonly IText _page;
        private readonly List<string> _pageStrings;
        private readonly double _height;

        public bool CanPageForward
        {
            get
            {
                // The last valid page index is Count - 1.
                return (CurrentPage < _pageStrings.Count() - 1);
            }
        }

        public bool CanPageBackward
        {
            get
            {
                return (CurrentPage > 0);
            }
        }

        public PagedText(IText page, string textString, int height, Color highlightColor)
        {
            _page = page;
            _height = height;
            _pageStrings = new List<string>();
            CurrentPage = 0;
            // All pages are built before page 0 is shown; an empty string makes no pages, so
            // indexing page 0 then throws.
            MakeTextPages(textString);
            _page.SetText(_pageStrings[0]);
            _page.SetHighlightColor(highlightColor);
        }

        private void MakeTextPages(string text)
        {
            // Each pass cuts one page off the front of the text and drops the leading newlines
            // left at the break, which also drops blank lines at the start of a page.
            while (text.Length > 0)
            {
                string pageString = GetPageStringFromText(text);
                _pageStrings.Add(pageString);
                // Clears the sprite so the next page's height check starts from an empty sprite,
                // not from the page just measured.
                _page.SetText("");
                text = text.Substring(pageString.Length);
                text = text.TrimStart('\n');
            }
        }

        private string GetPageStringFromText(string text)
        {
            // The split is on '\n', so each "word" is a whole line.
            string[] words = text.Split('\n');
            int wordIndex = 0;
            var pageBuilder = new StringBuilder();

            // Lines are added until the sprite reaches the height; a line that reaches it is taken
            // back out, so it starts the next page, unless it is the first line of the page.
            while (_page.Height <= _height)
            {
                if (wordIndex >= words.Count()) return pageBuilder.ToString();
                if (pageBuilder.ToString() != string.Empty) pageBuilder.Append("\n");
                pageBuilder.Append(words[wordIndex]);
                _page.SetText(pageBuilder.ToString());

                if (_page.Height >= _height && wordIndex > 0)
                {
                    // Only the line is removed; the "\n" before it stays, and the length used in
                    // MakeTextPages includes it. For example, if "a\nb" fits but "a\nb\nc" does
                    // not, the page is "a\nb\n" and the next page starts at "c". A first line that
                    // alone reaches the height is kept, so every page takes at least one line.
                    pageBuilder.Remove(pageBuilder.Length - words[wordIndex].Length, words[wordIndex].Length);
                }
                wordIndex++;
            }

            return pageBuilder.ToString();
        }

        public void PageForward()
        {
            if (_page.IsFlashing) _page.StopFlashing();
            // On the last page the index stays the same, and the current page text is set again.
            if (CanPageForward) CurrentPage++;
            _page.SetText(_pageStrings[CurrentPage]);
        }

        public void PageBackward()
        {
            if (_page.IsFlashing) _page.StopFlashing();
            if (CanPageBackward) CurrentPage--;
            _page.SetText(_pageStrings[CurrentPage]);
        }

        public void GoToPage(int page)
        {
            // There is no range check; a page outside 0 to Count - 1 throws from the indexer.
            CurrentPage = page;
            _page.SetText(_pageStrings[CurrentPage]);
        }

        public void Dispose()
        {
            // The sprite passed to the constructor is disposed here, so this object owns it.
            _page.Dispose();
        }

        public void StartFlashing()
        {
            _page.StartFlashing();
        }

        public void StopFlashing()
        {
            _page.StopFlashing();
        }
    }
}
