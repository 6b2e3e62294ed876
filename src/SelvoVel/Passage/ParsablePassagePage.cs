/*
 * Builds one page of a passage reader from a tagged text string and sets up its text, title,
 * paragraph-number, bullet and flourish sprites. The parsers walk the string one tag or character
 * at a time, gathering text for a pending box and committing that box to TextBoxes when the next
 * block starts; each new box is then placed below the last committed one. SetUpPage runs the
 * parsing and must come before Initialize, which positions the illustration, page number and
 * flourish and sets which page starts visible. Show, Hide and Scale apply one change to every
 * sprite list the page holds, all of which share the constructor's z-index and parent rectangle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.Passage
{
	public class ParsablePassagePage : PassagePage
	{
		#region Private

		#region Variables
		/// <summary>
		/// Horizontal offset of a bullet from the page's text edge; item text sits at INDENT_SIZE,
		/// so each bullet falls 13 units left of its item.
		/// </summary>
		private const int INDENT_BULLET = 12;
		private const int INDENT_SIZE = 25;

		/// <summary>
		/// Created on the first "&lt;omit&gt;" block; while it is null, vertical layout stacks on
		/// TextBoxes alone.
		/// </summary>
		private List <IGraphic> _omitHeadingBoxes;
		private List <IText> _paragraphNumbers;
		/// <summary>
		/// Created by the "&lt;ul&gt;" branch of ParseText, which AddNewBullet relies on.
		/// </summary>
		private List <IText> _bullets;

		private IText _pageNumberText;
		#endregion

		#endregion

		#region Public

		public ParsablePassagePage(Activity activity, PassageData data, string passageTitle, int pageNumber, bool isFirstPage,
			bool isLeftPage, bool hasText, string info, int textAndGraphicZindex, IRectangleSprite parentRectangle = null)
			: base(activity, data, passageTitle, pageNumber, isFirstPage, isLeftPage, hasText, info, textAndGraphicZindex, parentRectangle)
		{
			ScaleFactor = 1;
			_pageNumber = pageNumber;
			PassageTitle = passageTitle;
			_parentRectangle = parentRectangle;
			// Any grade other than 1 gets 20-point body text and 30-unit paragraph gaps instead of
			// 18 and 20.
			_hasLargeSpacing = data.Grade != 1;

			IsFirstPage = isFirstPage;
			IsLeftPage = isLeftPage;
			HasText = hasText;

			_data = data;
			_activity = activity;
			// Cleaned once here; the parsers and the "n/a" and "<title>" checks all read
			// _infoString.
			_infoString = RemoveEscapedQuotes(info);
			_zIndex = textAndGraphicZindex;
			if (_parentRectangle != null)
				_parentRectangle.ZIndex = textAndGraphicZindex;

			// Only the first page starts out visited, matching Initialize, which shows it and
			// hides every other page.
			Visited = IsFirstPage;
		}

		/// <summary>
		/// Text pages pick their parser by page position; the first page uses a smaller tag set and
		/// takes its title from the passage data.
		/// </summary>
		public override void SetUpPage()
		{
			if (HasText)
			{
				if (IsFirstPage)
					ParseFirstPageText();
				else
					ParseText();
			}
			else
			{
				InitializeGraphic();
			}
		}

		public override void Initialize()
		{
			if (Illustration != null)
			{
				Illustration.ZIndex = _zIndex;
				Illustration.Location = IsLeftPage ? LEFT_GRAPHIC_LOCATION : RIGHT_GRAPHIC_LOCATION;
			}
			if (_infoString != "n/a")
				InitializePageNumberText();

			if (Flourish != null)
			{
				Flourish.ZIndex = _zIndex;

				// With the title omitted a fixed line at 209 is used; otherwise the lower edge of
				// the last title box, so a subtitle pushes the flourish down. When the title is
				// not omitted, TitleBoxes must already hold at least one box.
				var bottom = _data.OmitTitle ? 209 : TitleBoxes[TitleBoxes.Count - 1].Location.Y + TitleBoxes[TitleBoxes.Count - 1].Height;

				// 154 is half the 308-unit title width, so x is the horizontal centre of the title
				// column.
				var x = (IsLeftPage ? LEFT_PAGE_POINT.X : RIGHT_PAGE_POINT.X) + 154;

				//Center flourish horizontally on page
				Flourish.Location = new Point(x - (Flourish.NaturalWidth / 2),
					//center flourish vertically on last title
					bottom - (Flourish.NaturalHeight / 2) + 30);

				if (TextBoxes.Count > 0)
				{
					// Example: flourish at y 250 with height 30 puts the first text box at 320.
					// Only that box is kept; the rest are hidden and dropped, so any page with a
					// flourish, which includes every first page, ends up with one body box.
					TextBoxes[0].Location = new Point(IsLeftPage ? LEFT_PAGE_POINT.X : RIGHT_PAGE_POINT.X, Flourish.Location.Y + Flourish.Height + 40);

					for (var i = 1; i < TextBoxes.Count; i++)
					{
						TextBoxes[i].Visible = false;
					}
					TextBoxes.RemoveRange(1, TextBoxes.Count - 1);
				}
			}

			if (IsFirstPage)
				Show();
			else
				Hide();

			if (_parentRectangle != null)
				_parentRectangle.Visible = true;
		}

		private void InitializePageNumberText()
		{
			string text;

			// The number stands alone when the page's own text holds a title, on the first page,
			// or when the passage omits its title.
			bool omitTitle = (_infoString.Contains("<title>") || IsFirstPage) || _data.OmitTitle;
			if (omitTitle)
			{
				text = _pageNumber.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				// Example: page 4 of "Rivers" reads "4 • Rivers" on a left page and "Rivers • 4"
				// on a right page, keeping the number on the outer edge.
				text = IsLeftPage ? _pageNumber + " • " + PassageTitle : PassageTitle + " • " + _pageNumber;
			}

			var alignment = IsLeftPage ? TextAlignment.Left : TextAlignment.Right;

			//13 point font is optimal, don't increase it
			_pageNumberText = _activity.InitializeText(text, 13, _parentRectangle);
			_pageNumberText.FontFamily = FontFamily.Lato;
			_pageNumberText.TextAlignment = alignment;

			// A right-page label is shifted left by its own width so that its right edge ends at
			// RIGHT_PAGE_NUMBER_POINT.X.
			_pageNumberText.Location = IsLeftPage ? LEFT_PAGE_NUMBER_POINT : new Point(RIGHT_PAGE_NUMBER_POINT.X - _pageNumberText.Width, RIGHT_PAGE_NUMBER_POINT.Y);

			_pageNumberText.ZIndex = _zIndex;
		}

		public override void Show()
		{
			if (_parentRectangle != null)
				_parentRectangle.Visible = true;
			if (Illustration != null)
				Illustration.Visible = true;
			if (_pageNumberText != null)
				_pageNumberText.Visible = true;
			if (TextBoxes != null)
				foreach (var text in TextBoxes)
					text.Visible = true;
			if (_omitHeadingBoxes != null)
				foreach (var box in _omitHeadingBoxes)
					box.Visible = true;
			if (_paragraphNumbers != null)
				foreach (IText number in _paragraphNumbers)
					number.Visible = true;
			if (_bullets != null)
				foreach (IText bullet in _bullets)
					bullet.Visible = true;
			if (TitleBoxes != null)
				foreach (var text in TitleBoxes)
					text.Visible = true;
			if (Flourish != null)
				Flourish.Visible = true;
		}

		public override void Hide()
		{
			if (_parentRectangle != null)
				_parentRectangle.Visible = false;
			if (Illustration != null)
				Illustration.Visible = false;
			if (_pageNumberText != null)
				_pageNumberText.Visible = false;
			if (TextBoxes != null)
				foreach (var text in TextBoxes)
					text.Visible = false;
			if (_omitHeadingBoxes != null)
				foreach (var box in _omitHeadingBoxes)
					box.Visible = false;
			if (_paragraphNumbers != null)
				foreach (var number in _paragraphNumbers)
					number.Visible = false;
			if (_bullets != null)
				foreach (var bullet in _bullets)
					bullet.Visible = false;
			if (TitleBoxes != null)
				foreach (var text in TitleBoxes)
					text.Visible = false;
			if (Flourish != null)
				Flourish.Visible = false;
		}

		public override void Scale(double newScaleFactor)
		{
			var oldScaleFactor = ScaleFactor;
			ScaleFactor = newScaleFactor;

			// The old factor is read before ScaleFactor is updated, so a repeat call with the same
			// factor does nothing.
			if (oldScaleFactor != newScaleFactor)
			{
				// Base page size is 800 by 600; a factor of 0.5 gives 400 by 300. This line needs
				// a parent rectangle.
				_parentRectangle.Resize(800 * newScaleFactor, 600 * newScaleFactor);

				ScaleSprite(Illustration, newScaleFactor, oldScaleFactor);
				ScaleSprite(_pageNumberText, newScaleFactor, oldScaleFactor);

				ScaleSprites(TextBoxes, newScaleFactor, oldScaleFactor);
				ScaleSprites(_omitHeadingBoxes, newScaleFactor, oldScaleFactor);
				ScaleSprites(_paragraphNumbers, newScaleFactor, oldScaleFactor);
				ScaleSprites(_bullets, newScaleFactor, oldScaleFactor);
				ScaleSprites(TitleBoxes, newScaleFactor, oldScaleFactor);

				ScaleSprite(Flourish, newScaleFactor, oldScaleFactor);
			}
		}

		private void ScaleSprites(List<IGraphic> sprites, double scalar, double oldScalar)
		{
			// Lists that were never created, such as bullets on a page without "<ul>", are
			// skipped.
			if (sprites != null)
				for (int i = 0; i < sprites.Count; i++)
				{
					ScaleSprite(sprites[i], scalar, oldScalar);
				}
		}
		#endregion

		#region Protected
		protected void AddTextBox(IText oldTextBox, StringBuilder text)
		{
			// A null pending box means nothing is committed and the gathered text is not shown, as
			// after "<el>" or before the first block tag.
			if (oldTextBox != null)
			{
				// "<omit>" is not a tag the parsers consume, so it arrives here as the literal
				// start of the gathered text. The box is swapped for a heading graphic at the same
				// spot, and later boxes and numbers stack 25 units below that graphic's top.
				if (text.ToString().StartsWith("<omit>"))
				{
					if (_omitHeadingBoxes == null)
						_omitHeadingBoxes = new List <IGraphic>();

					_omitHeadingBoxes.Add(_activity.InitializeGraphic("omit_headingbox", _parentRectangle, false, true));
					_omitHeadingBoxes[_omitHeadingBoxes.Count - 1].Location = oldTextBox.Location;
					_omitHeadingBoxes[_omitHeadingBoxes.Count - 1].ZIndex = _zIndex;

					oldTextBox.Dispose();
				}
				else
				{
					oldTextBox.SetText(text.ToString());
					// Vars["IsIndented"] is set by CreateNewTextBox, so committed boxes must come
					// from it. The 283 width plus the 25-unit indent equals the 308 width used for
					// titles.
					oldTextBox.Width = (bool)oldTextBox.Vars["IsIndented"] ? 283 : MAIN_TEXT_BLOCK_WIDTH;
					oldTextBox.SetHighlightColor(HIGHLIGHT_COLOR);
					// Placement of the next box reads the last entry here, so a box must be
					// committed before the next one is created.
					TextBoxes.Add(oldTextBox);
				}
			}
		}

		/// <summary>
		/// Header boxes use 23-point Comic Sans and body boxes 20 or 18 point by spacing mode. The
		/// first box on a page sits at the page point, and later ones sit below the lowest
		/// committed box or omit heading.
		/// </summary>
		protected IText CreateNewTextBox(ParagraphParsingVariables style)
		{
			var location = IsLeftPage ? LEFT_PAGE_POINT : RIGHT_PAGE_POINT;

			var text = _activity.InitializeText("", style.IsHeader ? 23 : (_hasLargeSpacing ? 20 : 18), true, _parentRectangle);
			text.FontFamily = FontFamily.Lato;
			if (style.IsHeader)
			{
				text.FontFamily = FontFamily.ComicSans;
			}
			text.Vars["IsIndented"] = style.IsIndented;

			text.ZIndex = _zIndex;
			if (TextBoxes.Count == 0)
			{
				if (_omitHeadingBoxes == null)
				{
					text.Location = location;
				}
				else
				{
					// First box after an omit heading starts 25 units below the heading graphic's
					// top.
					text.Location = new Point(location.X, _omitHeadingBoxes[_omitHeadingBoxes.Count - 1].Location.Y + 25);
				}
			}
			else
			{
				double y;
				if (_omitHeadingBoxes == null)
				{
					y = TextBoxes[TextBoxes.Count - 1].Location.Y;
					y += TextBoxes[TextBoxes.Count - 1].Height;
				}
				else
				{

					var box1 = TextBoxes[TextBoxes.Count - 1].Location.Y + TextBoxes[TextBoxes.Count - 1].Height;
					var box2 = _omitHeadingBoxes[_omitHeadingBoxes.Count - 1].Location.Y + 25;

					// Whichever of the last text box's bottom and the omit heading's reserved
					// space reaches lower wins.
					y = Math.Max(box1, box2);
				}
				if (style.IsIndented)
				{
					// Indented boxes, such as list items, follow the previous box with only
					// ExtraSpacing between them and are shifted right by 25.
					var spacing = 0 + style.ExtraSpacing;
					var yLocation = y + spacing;
					text.Location = new Point(location.X + INDENT_SIZE, yLocation);
				}
				else
				{
					// Example: previous box at y 100 with height 50, large spacing, not after a
					// header, ExtraSpacing 0 gives 150 + 30 - 10 = 170. After a header the gap
					// drops to 20, giving 160.
					var newlineSpacing = _hasLargeSpacing && !style.IsParagraphFollowingHeader ? 30 : 20;
					var yLocation = y + newlineSpacing + style.ExtraSpacing - 10;
					text.Location = new Point(location.X, yLocation);
				}
			}
			return text;
		}

		private void CreateNewNumber(ParagraphParsingVariables parsingVariables, int numberLength)
		{
			// Digits are read from the tag still at the front of Remainder, e.g. "<12>" with
			// length 2 gives "12", shown as "(12)". The call must therefore come before the tag is
			// removed.
			var paragraphNumber = parsingVariables.Remainder.ToString().Substring(1, numberLength);

			var location = IsLeftPage ? LEFT_PARAGRAPH_NUMBER_POINT : RIGHT_PARAGRAPH_NUMBER_POINT;

			var text = _activity.InitializeText("(" + paragraphNumber + ")", 12, true, _parentRectangle);
			text.FontFamily = FontFamily.Lato;
			text.ZIndex = _zIndex;

			if (TextBoxes.Count == 0)
			{
				if (_omitHeadingBoxes == null)
					text.Location = new Point(location.X, location.Y + 5);
				else
					text.Location = new Point(location.X, _omitHeadingBoxes[_omitHeadingBoxes.Count - 1].Location.Y + 25 + 5);
			}
			else
			{
				double y;
				if (_omitHeadingBoxes == null)
				{
					y = TextBoxes[TextBoxes.Count - 1].Location.Y;
					y += TextBoxes[TextBoxes.Count - 1].Height;
				}
				else
				{

					var box1 = TextBoxes[TextBoxes.Count - 1].Location.Y + TextBoxes[TextBoxes.Count - 1].Height;
					var box2 = _omitHeadingBoxes[_omitHeadingBoxes.Count - 1].Location.Y + 25;

					y = Math.Max(box1, box2);
				}

				// Same vertical rule as an unindented text box, moved down 5 more units.
				var newlineSpacing = _hasLargeSpacing && !parsingVariables.IsParagraphFollowingHeader ? 30 : 20;
				var yLocation = y + newlineSpacing + parsingVariables.ExtraSpacing - 10;
				text.Location = new Point(location.X, yLocation + 5);
			}

			if (_paragraphNumbers == null)
				_paragraphNumbers = new List <IText>();

			_paragraphNumbers.Add(text);
		}

		private string ToUnicodeSuperScript(string number)
		{
			// A single digit maps to its superscript character; any other input is returned
			// unchanged.
			switch (number)
			{
				case "0":
					return "⁰";
				case "1":
					return "¹";
				case "2":
					return "²";
				case "3":
					return "³";
				case "4":
					return "⁴";
				case "5":
					return "⁵";
				case "6":
					return "⁶";
				case "7":
					return "⁷";
				case "8":
					return "⁸";
				case "9":
					return "⁹";
				default:
					return number;
			}
		}

		private void AddNewBullet(int extraSpacing = 0)
		{
			var location = IsLeftPage ? LEFT_PAGE_POINT : RIGHT_PAGE_POINT;
			var text = _activity.InitializeText("*", _hasLargeSpacing ? 20 : 18, true, _parentRectangle);
			text.ZIndex = _zIndex;

			// The bullet lines up with the bottom of the last committed box plus 3, so TextBoxes
			// must be non-empty.
			var yTemp = TextBoxes[TextBoxes.Count - 1].Location.Y + TextBoxes[TextBoxes.Count - 1].Height;
			var y = yTemp + extraSpacing + 3;

			text.Location = new Point(location.X + INDENT_BULLET, y);
			_bullets.Add(text);
		}

		private void HandleParagraph(ref ParagraphParsingVariables parsingVariables, int numberLength)
		{
			// The previous paragraph is committed first so that the new box and number are placed
			// below it.
			AddTextBox(parsingVariables.CurrentTextBox, parsingVariables.CurrentString);
			// The first line of each numbered paragraph starts with a tab and four spaces.
			parsingVariables.CurrentString = new StringBuilder("\t    ");
			// A header just before this paragraph turns into IsParagraphFollowingHeader, which
			// narrows the gap above it to 20.
			parsingVariables.IsParagraphFollowingHeader = parsingVariables.IsHeader;
			parsingVariables.IsHeader = false;
			parsingVariables.ExtraSpacing = 0;
			parsingVariables.CurrentTextBox = CreateNewTextBox(parsingVariables);
			// Paragraph numbers are drawn only when DataSet is below 2000.
			if (_activity.DataSet < 2000)
				CreateNewNumber(parsingVariables, numberLength);
			// The tag is removed last: "<7>" drops 3 characters, "<12>" drops 4.
			parsingVariables.Remainder.Remove(0, (numberLength + 2));
		}


		private void HandleSuperscript(ref ParagraphParsingVariables parsingVariables)
		{
			// Drops "<superscript>" (13 characters), converts each following character until
			// "</superscript", then drops the 14-character closing tag. The closing tag must be
			// present.
			parsingVariables.Remainder.Remove(0, 13);
			while (!parsingVariables.Remainder.ToString().StartsWith("</superscript"))
			{
				parsingVariables.CurrentString.Append(ToUnicodeSuperScript(parsingVariables.Remainder.ToString().Substring(0, 1)));
				parsingVariables.Remainder.Remove(0, 1);
			}

			parsingVariables.Remainder.Remove(0, 14);
		}

		protected virtual void ParseText()
		{
			//no text
			if (_infoString == "n/a")
				return;

			TextBoxes = new List <IText>();
			var parsingVariables = new ParagraphParsingVariables(_infoString);

			while (parsingVariables.Remainder.Length != 0)
			{
				var remainderString = parsingVariables.Remainder.ToString();

				// Each pattern is tested on a slice exactly its own length, so only a whole tag at
				// the front matches. The length guards keep Substring in range, and one-digit tags
				// are tested before two-digit ones.
				if (parsingVariables.Remainder.Length > 2 && Regex.IsMatch(parsingVariables.Remainder.ToString().Substring(0, 3), "<[0-9]>"))
				{
					HandleParagraph(ref parsingVariables, 1);
				}
				else if (parsingVariables.Remainder.Length > 3 && Regex.IsMatch(parsingVariables.Remainder.ToString().Substring(0, 4), "<[0-9][0-9]>"))
				{
					HandleParagraph(ref parsingVariables, 2);
				}
				else if (parsingVariables.Remainder.Length > 3 && Regex.IsMatch(parsingVariables.Remainder.ToString().Substring(0, 4), "</[0-9]>"))
				{
					// Closing paragraph tags are simply dropped; a paragraph is committed only
					// when the next block begins.
					parsingVariables.Remainder.Remove(0, 4);
				}
				else if (parsingVariables.Remainder.Length > 4 && Regex.IsMatch(parsingVariables.Remainder.ToString().Substring(0, 5), "</[0-9][0-9]>"))
				{
					parsingVariables.Remainder.Remove(0, 5);
				}
				else
				{
					// This is a plain if, not part of the else chain. After a superscript is
					// handled, the pass ends so the tag checks below see the updated remainder
					// on the next pass.
					if (parsingVariables.Remainder.Length > 12 && remainderString.Substring(0, 13).StartsWith("<superscript>"))
					{
						HandleSuperscript(ref parsingVariables);
						continue;
					}
					if (parsingVariables.Remainder.Length > 2 && remainderString.Substring(0, 3).StartsWith("<p>"))
					{
						//toggle indent off
						parsingVariables.IsIndented = false;

						parsingVariables.Remainder = new StringBuilder(parsingVariables.Remainder.ToString().Trim());
						parsingVariables.Remainder.Remove(0, 3);
					}
					else if (parsingVariables.Remainder.Length > 3 && remainderString.Substring(0, 4).StartsWith("<pc>"))
					{
						parsingVariables.Remainder.Remove(0, 4);
						parsingVariables.Remainder = new StringBuilder(parsingVariables.Remainder.ToString().Trim());
						parsingVariables.IsIndented = false;
						var newBoxCheck = parsingVariables.CurrentString.ToString();
						// The pending box is committed only when its gathered text has
						// non-whitespace content; otherwise it is replaced by the new box without
						// being added.
						if (!string.IsNullOrEmpty(newBoxCheck) && newBoxCheck.Trim().Length != 0)
						{
							AddTextBox(parsingVariables.CurrentTextBox, parsingVariables.CurrentString);
						}
						parsingVariables.IsParagraphFollowingHeader = false;
						parsingVariables.CurrentString = new StringBuilder("");
						parsingVariables.CurrentTextBox = CreateNewTextBox(parsingVariables);
					}
					else if (parsingVariables.Remainder.Length > 3 && remainderString.Substring(0, 4).StartsWith("<ul>"))
					{
						if (_bullets == null)
							_bullets = new List <IText>();
						parsingVariables.Remainder.Remove(0, 4);
						// Bullets are set up here, and each following "<li>" draws one.
						parsingVariables.ExtraSpacing = -5;
					}
					else if (parsingVariables.Remainder.Length > 3 && remainderString.Substring(0, 4).StartsWith("<li>"))
					{
						parsingVariables.Remainder.Remove(0, 4);
						parsingVariables.Remainder = new StringBuilder(parsingVariables.Remainder.ToString().Trim());

						//Toggle indent on
						parsingVariables.IsIndented = true;

						AddTextBox(parsingVariables.CurrentTextBox, parsingVariables.CurrentString);
						parsingVariables.CurrentString = new StringBuilder("");
						parsingVariables.ExtraSpacing = 0;
						// The bullet is placed against the box committed just above, and the
						// item's own box is then created indented.
						AddNewBullet(parsingVariables.ExtraSpacing);
						parsingVariables.IsParagraphFollowingHeader = false;
						parsingVariables.CurrentTextBox = CreateNewTextBox(parsingVariables);
						parsingVariables.IsHeader = false;
						parsingVariables.ExtraSpacing = 0;
					}
					else if (parsingVariables.Remainder.Length > 3 && remainderString.Substring(0, 4).StartsWith("<el>"))
					{
						//toggle indent off
						parsingVariables.IsIndented = false;

						AddTextBox(parsingVariables.CurrentTextBox, parsingVariables.CurrentString);
						parsingVariables.CurrentString = new StringBuilder("");
						parsingVariables.Remainder.Remove(0, 4);
						// With CurrentTextBox null, commits do nothing until a later tag opens a
						// box. That box gets 15 units of extra spacing in grade 1 mode and none
						// otherwise.
						parsingVariables.ExtraSpacing = _hasLargeSpacing ? 0 : 15;
						parsingVariables.CurrentTextBox = null;
					}
					else if (parsingVariables.Remainder.Length > 6 && remainderString.Substring(0, 7).StartsWith("<title>"))
					{
						parsingVariables.Remainder.Remove(0, 7);
						parsingVariables.Remainder = new StringBuilder(parsingVariables.Remainder.ToString().Trim());
						// ParseTitle gets a copy of the text, replaces TitleBoxes, and its boxes
						// later make ParseText create a flourish.
						ParseTitle(parsingVariables.Remainder.ToString());
					}
					else if (parsingVariables.Remainder.Length > 3 && remainderString.Substring(0, 4).StartsWith("<h1>"))
					{
						parsingVariables.Remainder.Remove(0, 4);
						parsingVariables.Remainder = new StringBuilder(parsingVariables.Remainder.ToString().Trim());
						parsingVariables.IsHeader = true; //large font
						parsingVariables.IsParagraphFollowingHeader = false;
						// No commit happens here: the pending box is replaced, and the text
						// gathered so far carries into the header box.
						parsingVariables.CurrentTextBox = CreateNewTextBox(parsingVariables);
					}
					else
					{
						// Any other character, including tags not listed above, is copied into the
						// pending text one at a time.
						parsingVariables.CurrentString.Append(parsingVariables.Remainder.ToString().Substring(0, 1));
						parsingVariables.Remainder.Remove(0, 1);
					}
				}
			}

			// Commits the last block, which has no following tag to trigger it.
			AddTextBox(parsingVariables.CurrentTextBox, parsingVariables.CurrentString);

			if (TitleBoxes != null && TitleBoxes.Count >= 1)
			{
				Flourish = _activity.InitializeGraphic("flourish", _parentRectangle, false, true);
			}
		}

		protected void ParseTitle(string remainder)
		{
			TitleBoxes = new List <IText>();
			var text = "";
			// Text is gathered up to "</title>", which makes a 42-point centred line; "<sub>" and
			// "<el>" are skipped.
			while (remainder != "")
			{
				if (remainder.StartsWith("</title>"))
				{
					remainder = remainder.Substring(8);
					var textBox = _activity.InitializeText(text, 42, true, _parentRectangle);
					textBox.TextAlignment = TextAlignment.Center;
					textBox.Width = 308;
					// Every title line gets this same point, 20 units above the page's text point.
					textBox.Location = new Point(IsLeftPage ? LEFT_PAGE_POINT.X : RIGHT_PAGE_POINT.X, IsLeftPage ? LEFT_PAGE_POINT.Y - 20 : RIGHT_PAGE_POINT.Y - 20);
					textBox.ZIndex = _zIndex;
					textBox.SetHighlightColor(HIGHLIGHT_COLOR);
					TitleBoxes.Add(textBox);
					text = "";
				}
				else if (remainder.StartsWith("<sub>"))
				{
					remainder = remainder.Substring(5);
				}
				else if (remainder.StartsWith("<el>")) //end last
				{
					remainder = remainder.Substring(4);
				}
				else
				{
					if (remainder.StartsWith("</sub>"))
					{
						// "</sub>" makes a 24-point subtitle under the first title box and ends
						// parsing, so a "</title>" must come before it and any later text is
						// ignored.
						var textBox = _activity.InitializeText(text, 24, true, _parentRectangle);
						textBox.TextAlignment = TextAlignment.Center;
						textBox.Width = 308;
						textBox.Location = new Point(TitleBoxes[0].Location.X, TitleBoxes[0].Location.Y + TitleBoxes[0].Height);
						textBox.ZIndex = _zIndex;
						textBox.SetHighlightColor(HIGHLIGHT_COLOR);
						TitleBoxes.Add(textBox);
						return;
					}
					text += remainder.Substring(0, 1);
					remainder = remainder.Substring(1);
				}
			}
		}

		private void ParseFirstPageText()
		{
			TextBoxes = new List <IText>();

			if (!_data.OmitTitle)
			{
				// Skips the first seven characters, the length of a leading "<title>" tag, leaving
				// the text and its closing tag for ParseTitle.
				var titleString = _data.Title.Substring(7);
				ParseTitle(titleString);
			}

			// Every first page gets a flourish, so Initialize keeps only its first text box.
			Flourish = _activity.InitializeGraphic("flourish", _parentRectangle, false, true);

			var parsingVariables = new ParagraphParsingVariables(_infoString);

			while (parsingVariables.Remainder.Length != 0)
			{
				//begin new paragraph
				if (parsingVariables.Remainder.ToString().StartsWith("<p>"))
				{
					parsingVariables.Remainder.Remove(0, 3);
					parsingVariables.IsIndented = false;
					AddTextBox(parsingVariables.CurrentTextBox, parsingVariables.CurrentString);
					parsingVariables.CurrentString = new StringBuilder("");
					parsingVariables.CurrentTextBox = CreateNewTextBox(parsingVariables);
				}
				//Indent new paragraph
				else if (parsingVariables.Remainder.ToString().StartsWith("<blockquote>"))
				{
					parsingVariables.Remainder.Remove(0, 12);
					parsingVariables.IsIndented = true;
					AddTextBox(parsingVariables.CurrentTextBox, parsingVariables.CurrentString);
					parsingVariables.CurrentString = new StringBuilder("");
					parsingVariables.CurrentTextBox = CreateNewTextBox(parsingVariables);
				}
				else if (parsingVariables.Remainder.ToString().StartsWith("<br>"))
				{
					parsingVariables.Remainder.Remove(0, 4);
					// "<br>" starts an indented block just as "<blockquote>" does.
					parsingVariables.IsIndented = true;
					AddTextBox(parsingVariables.CurrentTextBox, parsingVariables.CurrentString);
					parsingVariables.CurrentString = new StringBuilder("");
					parsingVariables.CurrentTextBox = CreateNewTextBox(parsingVariables);
				}
				else
				{
					parsingVariables.CurrentString.Append(parsingVariables.Remainder.ToString().Substring(0, 1));
					parsingVariables.Remainder.Remove(0, 1);
				}
			}
			AddTextBox(parsingVariables.CurrentTextBox, parsingVariables.CurrentString);
		}


		/// <summary>
		/// Parsing state shared by ParseText and its helpers; they receive it by ref and replace
		/// its StringBuilders and pending box as blocks are committed.
		/// </summary>
		protected class ParagraphParsingVariables
		{
			internal bool IsIndented;
			/// <summary>
			/// Carried into IsParagraphFollowingHeader by HandleParagraph, then cleared.
			/// </summary>
			internal bool IsHeader; //Used to set the bigger headline text in one after another paragraph lists

			internal bool IsParagraphFollowingHeader;

			//spacing in workspace
			internal int ExtraSpacing;

			//remaining text to be parsed
			internal StringBuilder Remainder;

			//Text in popping open text box currently
			internal StringBuilder CurrentString;

			//The popping open text box
			internal IText CurrentTextBox;

			internal ParagraphParsingVariables(string stringToParse)
			{
				IsIndented = false;
				IsHeader = false;
				IsParagraphFollowingHeader = false;
				ExtraSpacing = 0;
				Remainder = new StringBuilder(stringToParse);
				CurrentString = new StringBuilder("");
				CurrentTextBox = null;
			}
		}

		#endregion
	}
}
