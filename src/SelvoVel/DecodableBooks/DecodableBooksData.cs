/*
 * Loads the data for one book number at a time and answers queries about it, such as page count,
 * segment start pages, word lists and title positions. InitializeForBook must run first: every
 * data getter compares its bookNum with the loaded one and returns a fallback (empty, 0 or -1)
 * when they differ. Data comes either from an older-format JSON whose pages already hold XML, or
 * from a newer-format JSON. The newer format is converted to the older shape for the scalar fields
 * and also kept in NewDatasetData, so page XML can be built from its structured pages on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.DecodableBooks
{
	public class DecodableBooksData
	{
		readonly IDynamicDataProvider _dynamicDataProvider;

		/// <summary>
		/// Dataset in the older shape, which all getters read whichever file format it came from;
		/// it stays null until a load succeeds.
		/// </summary>
		DecodableBooksDatasetData _currentDatasetData;
		/// <summary>
		/// Book number of the last InitializeForBook call, stored even when loading failed.
		/// </summary>
		int _bookNum;
		private BookData _bookData;
		/// <summary>
		/// Newer-format data, non-null only when the book loaded from the Books folder;
		/// GetPageTextPropertiesXML prefers it over stored XML.
		/// </summary>
		public BookData NewDatasetData { get { return _bookData; } set { _bookData = value; } }

		public DecodableBooksData(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}


		public void InitializeForBook(int bookNum)
		{
			// Reloads only when nothing is loaded or the book changed; a failed load leaves the
			// dataset null, so calling again for the same book retries.
			if (_currentDatasetData == null || _bookNum != bookNum)
			{
				// Cleared first so new-format pages from the previous book are not served if this
				// book loads from the older format.
				NewDatasetData = null;
				var filename = string.Format("BookDynamicData/DecodableBooks/DecodableBooksDS{0}.json", bookNum);
				_currentDatasetData = _dynamicDataProvider.LoadJsonFile<DecodableBooksDatasetData>(filename);
				// The newer format, in a different folder, is tried only when the older file does
				// not load.
				if (_currentDatasetData == null)
				{
					filename = string.Format("BookDynamicData/Books/DecodableBooksDS{0}.json", bookNum);
					NewDatasetData = _dynamicDataProvider.LoadJsonFile<BookData>(filename);
					if (NewDatasetData != null)
					{
						_currentDatasetData = ConvertNewToOld(NewDatasetData);
					}
				}
			}
			_bookNum = bookNum;
		}

		/// <summary>
		/// Copies the fields both formats share and sets both illustrator and country-of-origin
		/// flags false. PageXmlData gets one empty string per page, so its Count, which
		/// GetPageCount returns, matches the new page count.
		/// </summary>
		DecodableBooksDatasetData ConvertNewToOld(BookData bookData)
		{
			var decodableBookData = new DecodableBooksDatasetData()
			{
				LessonNumber = bookData.LessonNumber, 
				IllustratorLoc = bookData.IllustratorLoc,
				EndStartPage = bookData.EndStartPage, 
				AuthorLoc = bookData.AuthorLoc, 
				StretchWords = bookData.StretchWords, 
				BookName = bookData.BookName, 
				SightWords = bookData.SightWords, 
				MidStartPage = bookData.MidStartPage, 
				TitleLoc = bookData.TitleLoc,
				HasCountryOfOrigin = false,
				HasIllustrator = false,
				PageXmlData = bookData.Pages.Select(page => "").ToList()
			};

			return decodableBookData;
		}

		/// <summary>
		/// Inserts a space before each capital not already preceded by a space: "TimesNewRoman"
		/// gives "Times New Roman" and "ABc" gives "A Bc". The first character is copied as is, and
		/// null or empty input gives "".
		/// </summary>
		string AddSpacesBeforeCapitals(string text)
		{
			if (string.IsNullOrEmpty(text))
				return "";

			// Twice the length covers the worst case of a space before every character.
			var newText = new StringBuilder(text.Length * 2);
			newText.Append(text[0]);
			for (int i = 1; i < text.Length; i++)
			{
				if (Char.IsUpper(text[i]) && text[i - 1] != ' ')
					newText.Append(' ');
				newText.Append(text[i]);
			}
			return newText.ToString();
		}

		/// <summary>
		/// Wraps a value in &lt;property&gt;...&lt;/property&gt;, with Color written as "R, G, B"
		/// and Point as "X, Y". A Point of 10 and 20 under "location" yields "&lt;location&gt;10,
		/// 20&lt;/location&gt;". Values go in unchanged, which lets callers nest XML they have
		/// already built.
		/// </summary>
		string GetPropertyXML(string property, object data)
		{
			object newData = data;
			if (data is Color)
			{
				var color = (Color)data;
				newData = color.R + ", " + color.G + ", " + color.B;
			}
			if(data is Point)
			{
				var point = (Point)data;
				newData = point.X + ", " + point.Y;
			}

			return "<" + property + ">" + newData + "</" + property + ">";
		}

		/// <summary>
		/// Builds one page element: the page number colour, then a boxes element with each text
		/// box's styling and numbered lines, then an optional pageInstruction element.
		/// </summary>
		string ConvertLineDataToXML(PageData page)
		{
			var pageString = "<page number=\"" + page.PageNumber + "\">";
			pageString += GetPropertyXML("pageNumberColor", page.PageNumberColor);
			var boxesString = "";
			foreach(var textbox in page.TextBoxes)
			{
				var boxString = "<box number=\"" + textbox.BoxNumber + "\">";
				boxString += GetPropertyXML("highlightColor", textbox.HighlightColor);
				boxString += GetPropertyXML("location", textbox.Location);
				// A zero or negative width leaves the width element out.
				if (textbox.Width > 0)
				{
					boxString += GetPropertyXML("width", textbox.Width);
				}
				boxString += GetPropertyXML("textColor", textbox.TextColor);
				boxString += GetPropertyXML("fontSize", textbox.FontSize);
				boxString += GetPropertyXML("fontFamily", AddSpacesBeforeCapitals(textbox.FontFamily.ToString()));
				boxString += GetPropertyXML("textAlignment", textbox.TextAlignment);
				var linesData = textbox.Lines;
				// Each line becomes <line number=...><text>...</text></line>, joined in the order
				// of Lines.
				var linesString = linesData.Select(line => "<line number=\"" + line.LineNumber + "\">" + GetPropertyXML("text", line.Text) + "</line>")
					.Aggregate("", (current, lineString) => current + lineString);
				boxesString += boxString + GetPropertyXML("lines", linesString) + "</box>";
			}

			pageString += GetPropertyXML("boxes", boxesString);

			var findWordString = "";
			// Only the first find-word instruction is written; a null or empty list omits
			// pageInstruction entirely.
			if(page.FindWordInstruction != null && page.FindWordInstruction.Any())
			{
				var instruction = page.FindWordInstruction[0];
				findWordString += GetPropertyXML("target", instruction.Target.Word);

				if(instruction.Distractors != null && instruction.Distractors.Count > 0)
				{
					var distractors = instruction.Distractors;
					var distractorString = distractors.Aggregate("", (current, distractor) => current + GetPropertyXML("distractor", distractor.Word));
					distractorString = GetPropertyXML("distractors", distractorString);
					findWordString += distractorString;
				}

				// Distractors are written only for a non-empty list, and the clue only when its
				// word is non-empty.
				if(instruction.Clue != null && !string.IsNullOrEmpty(instruction.Clue.Word))
				{
					findWordString += GetPropertyXML("clue", instruction.Clue.Word);
				}

				findWordString = GetPropertyXML("pageInstruction", findWordString);
			}
			pageString += findWordString + "</page>";

			return pageString;
		}

		/// <summary>
		/// Pages are 1-based, so page 1 reads index 0. New-format data is rendered afresh on each
		/// call; otherwise the stored XML is returned. A different book or a page past the end
		/// gives "".
		/// </summary>
		public string GetPageTextPropertiesXML(int bookNum, int page)
		{
			if (NewDatasetData != null && _bookNum == bookNum && page <= NewDatasetData.Pages.Count)
			{
				return ConvertLineDataToXML(NewDatasetData.Pages[page - 1]);
			}
			if (_currentDatasetData != null && _bookNum == bookNum && page <= _currentDatasetData.PageXmlData.Count)
			{
				return _currentDatasetData.PageXmlData[page - 1];
			}
			return "";
		}

		public int GetStartPage(int bookNum, string segment)
		{
			// The name is matched case-insensitively, so "mid" selects Mid; Enum.Parse throws for
			// a name that is not a BookSegment member.
			return GetStartPage(bookNum, (BookSegment)Enum.Parse(typeof(BookSegment), segment, true));
		}

		public int GetStartPage(int bookNum, BookSegment segment)
		{
			if (_currentDatasetData != null && _bookNum == bookNum)
			{
				// Segments other than Mid and End give 0, as does a book that is not loaded.
				switch (segment)
				{
					case BookSegment.Mid:
						return _currentDatasetData.MidStartPage;
					case BookSegment.End:
						return _currentDatasetData.EndStartPage;
				}
			}
			return 0;
		}

		public int GetPageCount(int bookNum)
		{
			// -1 rather than 0 lets callers tell an unloaded book apart from a book with no pages.
			if (_currentDatasetData != null && _bookNum == bookNum)
			{
				return _currentDatasetData.PageXmlData.Count;
			}
			return -1;
		}

		public List<string> GetStretchWords(int bookNum)
		{
			if (_currentDatasetData != null && _bookNum == bookNum)
			{
				// Returns the loaded list itself, so a caller that changes it changes the loaded
				// data.
				return _currentDatasetData.StretchWords;
			}
			return new List<string>();
		}

		public List<string> GetSightWords(int bookNum)
		{
			if (_currentDatasetData != null && _bookNum == bookNum)
			{
				return _currentDatasetData.SightWords;
			}
			return new List<string>();
		}

		public string GetBookName(int bookNum)
		{
			if (_currentDatasetData != null && _bookNum == bookNum)
			{
				return _currentDatasetData.BookName;
			}
			return "";
		}

		public bool HasIllustrator(int bookNum)
		{
			// Decided from the book number alone, not from the loaded dataset; the listed numbers
			// give false and all others true.
			switch (bookNum)
			{
				// These books do NOT have an illustrator
				case 1029:
				case 2029:
				case 1030:
				case 1039:
				case 2030:
				case 2038:
				case 3007:
				case 3008:
					return false;
				default:
					return true;
			}
		}

		public int GetLessonNumber(int bookNum)
		{
			if (_currentDatasetData != null && _bookNum == bookNum)
			{
				return _currentDatasetData.LessonNumber;
			}
			return -1;

		}

		public Point GetTitleLoc(int bookNum)
		{
			if (_currentDatasetData != null && _bookNum == bookNum)
			{
				return _currentDatasetData.TitleLoc;
			}
			return new Point();
		}

		public Point GetAuthorLoc(int bookNum)
		{
			if (_currentDatasetData != null && _bookNum == bookNum)
			{
				return _currentDatasetData.AuthorLoc;
			}
			return new Point(0, 0);
		}

		public Point GetIllustratorLoc(int bookNum)
		{
			if (_currentDatasetData != null && _bookNum == bookNum)
			{
				return _currentDatasetData.IllustratorLoc;
			}
			return new Point(0, 0);
		}

		public bool HasACountryOfOrigin(int bookNum)
		{
			// True only for book numbers 55 through 62 inclusive, regardless of loaded data.
			return bookNum >= 55 && bookNum <= 62;
		}
	}
}
