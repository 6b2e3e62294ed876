/*
 * Base class for one page of a two-page passage book. It holds the sprites drawn on a left or
 * right page (an illustration, title boxes, text boxes and a decorative flourish) and shows,
 * hides, scales, highlights and disposes them as a group. SetUpPage is virtual and empty, so a
 * derived class fills the sprite lists. Initialize then positions the flourish from the last title
 * box and shows only the first page. Glossary words in the text boxes can be wired to press
 * handlers that open the glossary on a large book or forward the press on a small one, and word
 * lookups map a phrase to boxes or screen rectangles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Passage
{
	public class PassagePage : IDisposable
	{
		#region Constants

		/// <summary>
		/// Top-left origins of the two pages: the left page starts at x 61 and the right page at x
		/// 441, both at y 66.
		/// </summary>
		protected const int TOP = 66;
		protected const int LEFT = 61;
		protected const int RIGHT = 441;

		/// <summary>
		/// Paragraph numbers sit 20 px left of the page edge and 5 px lower, in 12 pt text.
		/// </summary>
		protected const int NUMBER_X_OFFSET = -20;
		protected const int NUMBER_Y_OFFSET = 5;
		protected const int NUMBER_TEXT_SIZE = 12;

		/// <summary>
		/// The text block is 308 by 450; HALF_WIDTH and HALF_HEIGHT are exactly half of it and are
		/// used to find page centres.
		/// </summary>
		protected const int MAIN_TEXT_BLOCK_WIDTH = 308;
 		protected const int MAIN_TEXT_BLOCK_HEIGHT = 450;

		protected const int HALF_WIDTH = 154;
		protected const int HALF_HEIGHT = 225;

		/// <summary>
		/// Initialize uses this y for the flourish when the passage omits its title.
		/// </summary>
		protected const int OMIT_TITLE_LOWER_Y = 209;
		protected const int OMIT_HEADING_HEIGHT = 25;

        // our 30, indesign's 54
        protected const int LARGE_PARAGRAPH_BREAK = 30;
        
        // our 20, indesign's 36
        protected const int PARAGRAPH_BREAK = 20;
        
        // our 0, indesign's 18
        protected const int LINE_BREAK = 0;

        /// <summary>
        /// Font sizes; HeaderCheck treats TEXT_SIZE and SMALL_TEXT_SIZE as body text and anything
        /// else, such as HEADER_SIZE, as a heading.
        /// </summary>
        protected const int TITLE_SIZE = 42;
        protected const int SUB_TITLE_SIZE = 24;
        protected const int HEADER_SIZE = 23;
        protected const int SMALL_TEXT_SIZE = 18;
        protected const int TEXT_SIZE = 20;
        protected const int PAGE_NUMBER_TEXT_SIZE = 13;

		protected const string SUPERSCRIPT = "superscript";

		#endregion

		protected Point LEFT_PAGE_POINT = new Point(LEFT, TOP);
		protected Point LEFT_PARAGRAPH_NUMBER_POINT = new Point(LEFT + NUMBER_X_OFFSET, TOP);
		/// <summary>
		/// Page centre: (61 + 154, 66 + 225) = (215, 291) for the left page.
		/// </summary>
		protected Point LEFT_CENTER_POINT = new Point(LEFT + HALF_WIDTH, TOP + HALF_HEIGHT);
		protected Point LEFT_PAGE_NUMBER_POINT = new Point(LEFT, 536);

		protected Point RIGHT_PAGE_POINT = new Point(RIGHT, TOP);
		protected Point RIGHT_PARAGRAPH_NUMBER_POINT = new Point(RIGHT + NUMBER_X_OFFSET, TOP);
		protected Point RIGHT_CENTER_POINT = new Point(RIGHT + HALF_WIDTH, TOP + HALF_HEIGHT);
		/// <summary>
		/// The right page number sits at x 441 + 308 = 749, the right edge of the right text block,
		/// while the left one sits at the left edge.
		/// </summary>
		protected Point RIGHT_PAGE_NUMBER_POINT = new Point(RIGHT + HALF_WIDTH + HALF_WIDTH, 536);

		protected Point ZERO_ZERO = new Point(0, 0);
		protected Point LEFT_GRAPHIC_LOCATION = new Point(LEFT, TOP);
		protected Point RIGHT_GRAPHIC_LOCATION = new Point(RIGHT, TOP);

		protected Color HIGHLIGHT_COLOR = new Color(227, 108, 9, 255);

		/// <summary>
		/// Only stores state; no sprites are created here. Any grade other than 1 gets large
		/// spacing, and the parent rectangle takes the shared text-and-graphic z-index.
		/// </summary>
		public PassagePage(Activity activity, PassageData data, string passageTitle, int pageNumber, bool isFirstPage, bool isLeftPage, bool hasText, string info, int textAndGraphicZindex, IRectangleSprite parentRectangle = null)
		{
            ScaleFactor = 1;

			_pageNumber = pageNumber;
			_parentRectangle = parentRectangle;

			_hasLargeSpacing = data.Grade != 1;

			PassageTitle = passageTitle;
			IsFirstPage = isFirstPage;
			IsLeftPage = isLeftPage;
			HasText = hasText;
			_data = data;
			_activity = activity;
			// Throws if info is null, because RemoveEscapedQuotes calls Replace on it.
			_infoString = RemoveEscapedQuotes(info);
			_zIndex = textAndGraphicZindex;

			if (_parentRectangle != null)
			{
				_parentRectangle.ZIndex = textAndGraphicZindex;
			}

			// Only the first page starts as visited.
			Visited = IsFirstPage;
		}

		/// <summary>
		/// Turns each backslash-quote pair into a bare quote, so the text say \"hi\" becomes say
		/// "hi".
		/// </summary>
		protected string RemoveEscapedQuotes(string info)
		{
			return info.Replace("\\\"", "\"");
		}

		/// <summary>
		/// For every text box that bolds a glossary word, attaches press handlers and enables the
		/// box. A box holding several glossary words gets one set of handlers per word. Returns
		/// quietly when TextBoxes is null, so it must run after the boxes exist.
		/// </summary>
		public void EnableBoldWords(Activities.AnswerOnYourOwn.Glossary glossary,
		                            Dictionary<String, Common.DynamicDataPOCOs.GlossaryWord> glossaryWords,
		                            ResizablePassageBook resizablePassageBook)
	    {
	        if (TextBoxes == null) return;
		    foreach (var text in TextBoxes)
		    {
		        foreach (var pair in glossaryWords)
		        {
		            var word = pair.Value;
                    if (text.IsBolded(word.WordInTextString))
                    {
                        // Capture t in a local variable to ensure that the closure is unique to each t.  Otherwise all closures would share the same value of IText, which would be whatever the final value is.
                        IText text1 = text;

                        // Wire up the event handlers for this text box.  The words therein will be set to bold, but it is the whole text box that will be interactive.
                        // Attempting to handle the events on individual boldable words within the text box is more complicated than it's worth.
                        text1.Pressed += (sender, args) =>
                                             {
                                                 if (!text1.Visible) return;
                                                 // On a large book, the glossary opens for this word
                                                 // only when it is not already open; the book is
                                                 // disabled before the state change.
                                                 if (resizablePassageBook._sizeShowing == PageSize.Large)
                                                 {
                                                     if (!glossary.IsOpen())
                                                     {
                                                         resizablePassageBook.Disable();
                                                         glossary.SetWord(word.WordString);

                                                         // look up the word and show it in the glossary part of this literal text box
                                                         _activity.StateManager.GoToState(State.AnswerOnYourOwn.UsingGlossaryPaused);
                                                     }
                                                 } else
                                                 {
                                                     // if we are in a small page, just go back to a large page.
                                                     resizablePassageBook._graphics.FirstPageBkgd.FirePressed(
                                                         resizablePassageBook,
                                                         args);
                                                 }
                                             };

                        // While a press is held on a large book with the glossary closed, the box
                        // is unhighlighted and then only this word is highlighted; PressEnded
                        // clears it again.
                        text1.PressBegan += (sender, args) =>
                                              {
                                                  if (!text1.Visible) return;
                                                  if (resizablePassageBook._sizeShowing == PageSize.Small) return;
                                                  if (glossary.IsOpen()) return;
                                                  text1.Unhighlight();
                                                  text1.HighlightText(word.WordInTextString, 1, false, true, true);
                                              };

                        text1.PressEnded += (sender, args) =>
                                              {
                                                  if (!text1.Visible) return;
                                                  if (resizablePassageBook._sizeShowing == PageSize.Small) return;
                                                  if (glossary.IsOpen()) return;
                                                  text1.UnHighlightText(word.WordInTextString);
                                              };
                        text1.Enable();
                    }
		        }
		    }
		}

        /// <summary>
        /// Null entries are skipped, but a null TextBoxes list throws here, unlike in Show, Hide
        /// and EnableBoldWords.
        /// </summary>
        public void Enable()
        {
            foreach (var text in TextBoxes.Where(text => text != null))
            {
                text.Enable();
            }
        }

        public void Disable()
        {
            foreach (var text in TextBoxes.Where(text => text != null))
            {
                text.Disable();
            }
        }

        public virtual void SetUpPage()
        { }

		/// <summary>
		/// The flourish is centred horizontally on the page and vertically on either the fixed
		/// omitted-title y or the bottom of the last title box, then moved 30 px down. For example,
		/// on the left page x = 61 + 154 = 215, so a flourish 100 wide gets left edge 165. When the
		/// title is not omitted, TitleBoxes must hold at least one box.
		/// </summary>
		public virtual void Initialize()
		{
			if (Flourish != null)
			{
				Flourish.ZIndex = _zIndex;
			    double y = _data.OmitTitle
			                   ? OMIT_TITLE_LOWER_Y
			                   : TitleBoxes[TitleBoxes.Count - 1].Location.Y +
			                     TitleBoxes[TitleBoxes.Count - 1].Height;
			    double x = (IsLeftPage ? LEFT_PAGE_POINT.X : RIGHT_PAGE_POINT.X) + HALF_WIDTH;

				Flourish.Location = new Point(x - Flourish.NaturalWidth / 2, y - Flourish.NaturalHeight / 2 + 30);
			}

			if (IsFirstPage)
			{
				Show();
			}
			else
			{
				Hide();
			}

			// This runs after Hide, so the parent rectangle stays visible even on pages that are
			// not the first.
			if (_parentRectangle != null)
			{
				_parentRectangle.Visible = true;
			}
		}

        /// <summary>
        /// Makes each present sprite visible; null sprites and null lists are skipped.
        /// </summary>
        public virtual void Show()
        {
            if (_parentRectangle != null)
            {
                _parentRectangle.Visible = true;
            }

            if (Illustration != null)
            {
                Illustration.Visible = true;
            }

            if (TextBoxes != null)
            {
                foreach (var text in TextBoxes)
                {
                    text.Visible = true;
                }
            }

            if (TitleBoxes != null)
            {
                foreach (var text in TitleBoxes)
                {
                    text.Visible = true;
                }
            }

            if (Flourish != null)
            {
                Flourish.Visible = true;
            }
        }

        /// <summary>
        /// Mirror of Show: hides each present sprite.
        /// </summary>
        public virtual void Hide()
        {
            if (_parentRectangle != null)
            {
                _parentRectangle.Visible = false;
            }

            if (Illustration != null)
            {
                Illustration.Visible = false;
            }

            if (TextBoxes != null)
            {
                foreach (var text in TextBoxes)
                {
                    text.Visible = false;
                }
            }

            if (TitleBoxes != null)
            {
                foreach (var text in TitleBoxes)
                {
                    text.Visible = false;
                }
            }

            if (Flourish != null)
            {
                Flourish.Visible = false;
            }
        }

        public IGraphic Illustration { get; set; }
        public List<IText> TitleBoxes { get; set; }
        public List<IText> TextBoxes { get; set; }
        public IGraphic Flourish { get; set; }

        public string PassageTitle { get; set; }

        public bool IsFirstPage { get; set; }
        public bool IsLeftPage { get; set; }
	    public bool HasText { get; set; }

        public bool Visited { get; set; }

        /// <summary>
        /// Starts at 1 in the constructor; Scale compares against it to compute the ratio between
        /// old and new sizes.
        /// </summary>
        public double ScaleFactor { get; protected set; }
        /// <summary>
        /// Does nothing when the factor is unchanged. Otherwise the parent rectangle is resized to
        /// 800 by 600 times the factor, and each sprite location is scaled by new over old. For
        /// example, going from 1 to 0.5 moves a sprite at (430, 120) to (215, 60).
        /// </summary>
        public virtual void Scale(double newScaleFactor)
        {
            double oldScaleFactor = ScaleFactor;
            ScaleFactor = newScaleFactor;
            if (oldScaleFactor != newScaleFactor)
            {
                _parentRectangle.Resize(800 * newScaleFactor, 600 * newScaleFactor);

                ScaleSprite(Illustration, newScaleFactor, oldScaleFactor);
                ScaleSprites(TextBoxes, newScaleFactor, oldScaleFactor);
                ScaleSprites(TitleBoxes, newScaleFactor, oldScaleFactor);
                ScaleSprite(Flourish, newScaleFactor, oldScaleFactor);
            }
        }

        protected void ScaleSprites(List<IText> sprites, double scalar, double oldScalar)
        {
            if (sprites != null)
            {
                for (int i = 0; i < sprites.Count; i++)
                {
                    ScaleSprite(sprites[i], scalar, oldScalar);
                }
            }
        }

        /// <summary>
        /// Text sprites take the absolute factor through their Scale property, while other sprites
        /// are resized by it. Both have their location scaled by the ratio. A null sprite is
        /// ignored.
        /// </summary>
        protected void ScaleSprite(ISprite sprite, double scalar, double oldScalar)
        {
            if (sprite is IText)
            {
                IText textSprite = sprite as IText;
                textSprite.Scale = scalar;
                textSprite.Location = textSprite.Location.Scale(scalar / oldScalar);
            }
            else if (sprite != null)
            {
                sprite.Resize(scalar);
                sprite.Location = sprite.Location.Scale(scalar / oldScalar);
            }
        }

		/// <summary>
		/// Counts spaces plus one for each box, so "the red fox" (11 chars, 9 without spaces) adds
		/// 3. Every box adds at least 1, and each extra space adds another word.
		/// </summary>
		public int GetWordCount()
		{
			int wordCount = 0;
			if (TextBoxes != null)
			{
				foreach (var text in TextBoxes)
				{
					wordCount += text.GetText().Length - text.GetText().Replace(" ", "").Length + 1;
				}
			}

			if (TitleBoxes != null)
			{
				foreach (var text in TitleBoxes)
				{
					wordCount += text.GetText().Length - text.GetText().Replace(" ", "").Length + 1;
				}
			}

			return wordCount;
		}

		/// <summary>
		/// The instance is 1-based and counted across all text boxes in list order. Matching is
		/// case-insensitive on text with HTML formatting stripped, using whole-word search. When no
		/// match is found, a single default Rect is returned rather than an empty array.
		/// </summary>
		public QuaviTix.Rect[] GetWordRects(string word, int instance = 1)
		{
			int wordInstance = 0;
			int loc = 0;
			if (TextBoxes != null)
			{
				foreach (var text in TextBoxes)
				{
					string textString = text.GetText().ToLower().StripHtmlFormatting();
					// Quick substring test before the whole-word scan; a box can pass it and still
					// have no whole-word match.
					if (textString.Contains(word.ToLower()))
					{
						int currentWordInstanceLoc = 0;
						loc = 0;
						while ((loc = textString.WholeWordIndexOf(word.ToLower(), loc)) != -1)
						{
							currentWordInstanceLoc ++;
							// Example: with instance 3 and two matches in the first box, the first
							// match in the second box is returned. GetTextRects then receives that
							// box's own occurrence number 1 and the character index.
							if (++wordInstance == instance)
							{
								Common.Rect[] wordRects = text.GetTextRects(word.ToLower(), currentWordInstanceLoc, loc);
								for (int i = 0; i < wordRects.Length; i++)
								{
									// The box-relative rectangles are shifted into screen
									// coordinates.
									wordRects[i].X += text.ScreenX;
									wordRects[i].Y += text.ScreenY;
								}

								return wordRects;
							}
							// Skipping past the match keeps the search moving; loc restarts at 0
							// for each box.
							loc += word.Length;
						}
					}
				}
			}

			return new QuaviTix.Rect[] {new QuaviTix.Rect()};
		}

		/// <summary>
		/// If the page has any title boxes, all of them are highlighted and the text argument is
		/// not used. Otherwise the first text box that passes HeaderCheck and accepts the highlight
		/// wins. When none does, the phrase is tried across consecutive boxes.
		/// </summary>
		public void HighlightText(string text, bool includeHeaders = true)
		{
			if (TitleBoxes != null && TitleBoxes.Count > 0)
			{
				foreach (var textBox in TitleBoxes)
				{
					textBox.Highlight();
				}
			}
			else if (TextBoxes != null && TextBoxes.Count > 0)
			{
				bool found = false;
				for (int i = 0; i < TextBoxes.Count; i++)
				{
                    if (HeaderCheck(includeHeaders, i) && TextBoxes[i].HighlightText(text))
                    {
                        found = true;
                        break;
                    }
				}

				if (!found)
				{
					// Highlight split text
					HighlightSplitText(text);
				}
			}
		}

        /// <summary>
        /// With includeHeaders false, only boxes in body font sizes (20 or 18) are searched.
        /// </summary>
        private bool HeaderCheck(bool includeHeaders, int i)
        {
            return includeHeaders || TextBoxes[i].FontSize == TEXT_SIZE || TextBoxes[i].FontSize == SMALL_TEXT_SIZE;
        }

	    /// <summary>
	    /// Handles a phrase split over consecutive boxes. It finds the first box whose trimmed
	    /// lowercase text is a prefix of the phrase, then highlights boxes in order while each is a
	    /// prefix of what remains. For example, "big red dog" with boxes "big" and "red dog"
	    /// highlights both. It stops at the first box that does not match, and HeaderCheck is not
	    /// applied here.
	    /// </summary>
	    private void HighlightSplitText(string text)
	    {
	        int textIndex = -1;
	        text = text.Trim().ToLower();
            for (int i = 0; i < TextBoxes.Count; i++)
            {
                string word = TextBoxes[i].GetText().ToLower().Trim();

                if (text.StartsWith(word))
                {
                    // found beginning word, need to highlight until text is empty
                    textIndex = i;
                    break;
                }
            }
            while(textIndex > -1 && textIndex < TextBoxes.Count && text.Length > 0)
            {
                string word = TextBoxes[textIndex].GetText().ToLower().Trim();
                if (text.StartsWith(word))
                {
                    TextBoxes[textIndex].Highlight();
                    text = text.Substring(word.Length).Trim();
                    textIndex++;
                }
                else
                {
                    // break the loop because we didn't find the rest of the text in the same area so don't highlight it
                    return;
                }
            }
	    }

		/// <summary>
		/// Follows the same choice as HighlightText: title boxes when any exist, otherwise text
		/// boxes.
		/// </summary>
		public void UnhighlightText()
		{
			if (TitleBoxes != null && TitleBoxes.Count > 0)
			{
				foreach (var text in TitleBoxes)
				{
					text.Unhighlight();
				}
			}
			else if (TextBoxes != null && TextBoxes.Count > 0)
			{
				foreach (var text in TextBoxes)
				{
					text.Unhighlight();
				}
			}
		}

		/// <summary>
		/// Builds the illustration from the stored info string on the parent rectangle.
		/// </summary>
		protected void InitializeGraphic()
		{
			Illustration = _activity.InitializeGraphic(_infoString, _parentRectangle, false, true);
		}

		protected bool _hasLargeSpacing;
		protected string _infoString;
		protected int _zIndex;
		protected int _pageNumber;
		protected PassageData _data;
		protected Activity _activity;
		/// <summary>
		/// May be null; Initialize, Show and Hide check it before use.
		/// </summary>
		protected IRectangleSprite _parentRectangle;

		/// <summary>
		/// Disposes the page's sprites, skipping null ones; the parent rectangle is not disposed
		/// here.
		/// </summary>
		public void Dispose()
		{
			if (Illustration != null)
			{
				Illustration.Dispose();
			}

			if (Flourish != null)
			{
				Flourish.Dispose();
			}

			if (TitleBoxes != null)
			{
				foreach (var text in TitleBoxes.Where(text => text != null))
				{
					text.Dispose();
				}
			}

			if (TextBoxes != null)
			{
				foreach (var text in TextBoxes.Where(text => text != null))
				{
					text.Dispose();
				}
			}
		}
	}
}
