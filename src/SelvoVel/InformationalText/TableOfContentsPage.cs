/*
 * Builds a right-side table-of-contents page from a map of section names to page numbers: a
 * centered title, a fixed subtitle and one row per section, with the heading at the left and its
 * page number near the right edge. Each text is kept as a text/audio pair. The constructor routes
 * the texts' press events into this page's own events, which carry the title, subtitle, heading
 * text or page number. Headings and page numbers sit in two lists at matching indexes and also
 * point to each other through their Vars entries. Enable, Disable, flashing and Play calls then
 * act on these lists, by 1-based section number, page number or text.
 */
using System.Globalization;
using ValneRex.Sprites;
using QuaviTix.Extensions;
using ValneRex.Manager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.InformationalText
{
	using QuaviTix;

	public class TableOfContentsPage : TextBookPage, IDisposable
	{
		#region Constants

		/// <summary>
		/// Font sizes go to InitializeText as fontSize; a section row uses SECTION_FONT_SIZE for
		/// both its heading and its page number.
		/// </summary>
		const		int							TITLE_FONT_SIZE = 36;
		const		int							SUBTITLE_FONT_SIZE = 24;
		const		int							SECTION_FONT_SIZE = 18;
		const		double						FONT_TO_PIXEL_RATIO = 1.6666666666666667;
		const		string						SUBTITLE = "Table Of Contents";
		/// <summary>
		/// Only the title gets this font; the subtitle and rows keep the default that
		/// InitializeText gives them.
		/// </summary>
		const		FontFamily					BOLD_ITALIC_FONT = FontFamily.MarkerFelt;

		#endregion
		
		#region Properties
		
		/// <summary>
		/// The constructor fills only Item1 of these pairs and leaves Item2 null.
		/// </summary>
		internal	Tuple<IText, IAudio>		Title;
		internal 	Tuple<IText, IAudio>		SubTitle;
		/// <summary>
		/// Both lists are filled in the same loop pass, so index i of each belongs to the same
		/// section; the per-section methods rely on that pairing.
		/// </summary>
		public		List<Tuple<IText, IAudio>>	SectionHeadings;
		public		List<Tuple<IText, IAudio>>	PageNumbers;

		#endregion

		#region Internal Methods

		/// <summary>
		/// Passes Side.Right and no content to the base page; every text here is parented to
		/// Background and sized from its width.
		/// </summary>
		internal TableOfContentsPage(
			Activity							activity,
			TextBook							parentBook,
			string								title,
			Dictionary<string, int>				sections,
			double								width = 355,
			double								height = 547)
			:
			base(activity, parentBook, Side.Right, null, width, height)
		{
			Type = ContentType.TableOfContents;

			// The texts of this page are made with the framework's fontSize (the first commit wrote size
			// and an isFloating flag that no InitializeText takes; the flag is left out).
			Title = new Tuple<IText, IAudio>(Activity.InitializeText(
				title,
				width: Background.Width,
				height: 60,
				location: new Point(0, 37),
				parent: Background,
				fontSize: TITLE_FONT_SIZE),
				null);
			// The handlers capture the title parameter, so the title events carry the string given
			// to the constructor, not text read back from the control.
			var Title2 = Title.Item1;
			Title2.FontFamily = BOLD_ITALIC_FONT;
			Title2.PressBegan += (s, e) => _TitlePressBegan.RaiseEvent(s, new TitleEventArgs
				{
					Title = title
				});
			Title2.PressEnded += (s, e) => _TitlePressEnded.RaiseEvent(s, new TitleEventArgs
				{
					Title = title
				});
			Title2.Pressed += (s, e) => _TitlePressed.RaiseEvent(s, new TitleEventArgs
				{
					Title = title
				});
			Title2.TextAlignment = TextAlignment.Center;
			Title2.SetHighlightColor(PageDefaults.TEXT_COLOR);

			SubTitle = new Tuple<IText, IAudio>(Activity.InitializeText(
				SUBTITLE,
				width: Background.Width,
				height: 40,
				location: new Point(0, 130),
				parent: Background,
				fontSize: SUBTITLE_FONT_SIZE),
				null);
			var SubTitle2 = SubTitle.Item1;
			// Subtitle events always carry the constant SUBTITLE.
			SubTitle2.PressBegan += (s, e) => _SubTitlePressBegan.RaiseEvent(s, new SubTitleEventArgs
				{
					SubTitle = SUBTITLE
				});
			SubTitle2.PressEnded += (s, e) => _SubTitlePressEnded.RaiseEvent(s, new SubTitleEventArgs
				{
					SubTitle = SUBTITLE
				});
			SubTitle2.Pressed += (s, e) => _SubTitlePressed.RaiseEvent(s, new SubTitleEventArgs
				{
					SubTitle = SUBTITLE
				});
			SubTitle2.TextAlignment = TextAlignment.Center;
			SubTitle2.SetHighlightColor(PageDefaults.TEXT_COLOR);

			// Sections
			int i = 0;
			// Counts the 30-pixel rows used so far; a heading longer than 34 characters uses two.
			int extraRows = 0;
			// Right edge of the page-number column; headings stop 20 pixels before it.
			double widthPadding = Background.Width - 12; // Accomodate for padding issues

			SectionHeadings = new List<Tuple<IText, IAudio>>(); // for sound effects purposes.
			PageNumbers = new List<Tuple<IText, IAudio>>();
			foreach (var section in sections.Keys)
			{
				// Rows start at y = 185. If the first heading is short its row ends at 215; if it
				// wraps, extraRows becomes 2 and the next row starts at 245.
				double yLoc = 185 + (extraRows * 30);
				PageNumbers.Add(
					new Tuple<IText, IAudio>(
						Activity.InitializeText(
							sections[section].ToString(),
							parent: Background,
							fontSize: SECTION_FONT_SIZE),
						null));
				// i is the index of the entry just added, which is also where the matching heading
				// is added below.
				var currentPage = PageNumbers[i].Item1;
				// Copies the key into its own variable so each section's handlers keep their own
				// key.
				var sectionClosure = section;
				SetupPageNumberEvents(sections, currentPage, sectionClosure);
				// The x position uses the width before widening, so the number's original right
				// edge meets widthPadding; widening afterwards leaves Location as it is.
				currentPage.Location = new Point(widthPadding - currentPage.Width, yLoc);
				currentPage.Width *= 4;
				currentPage.SetHighlightColor(PageDefaults.TEXT_COLOR);

				SectionHeadings.Add(new Tuple<IText, IAudio>(
					Activity.InitializeText(
						section,
						width: widthPadding - 20, // for padding around page #
						height: 30,
						location: new Point(0, yLoc),
						parent: Background,
						fontSize: SECTION_FONT_SIZE),
						null));
				var curSectionHeading = SectionHeadings[i].Item1;
				SetupSectionHeadingEvents(curSectionHeading);
				curSectionHeading.TextAlignment = TextAlignment.Left;
				curSectionHeading.SetHighlightColor(PageDefaults.TEXT_COLOR);
				// Cross-links the pair so either text can reach the other through the Get...Text
				// methods without searching the lists.
				currentPage.Vars["SectionHeading"] = curSectionHeading;
				curSectionHeading.Vars["PageNumber"] = currentPage;

				var sectionText = curSectionHeading.GetText();
				// Long headings wrap onto a second line, so the heading and its number both double
				// in height and the next row moves down one extra step.
				if (sectionText.Length > 34)
				{
					curSectionHeading.WordWrap = true;
					curSectionHeading.Height *= 2;
					currentPage.Height *= 2;
					extraRows++;
				}
				extraRows++;

				i++;
			}
		}

		/// <summary>
		/// This can be used to change the color upon activation.
		/// </summary>
		/// <param name="sectionHeadingText">The corresponding IText to have events attached to.</param>
		private void SetupSectionHeadingEvents(IText sectionHeadingText)
		{
			// The event args read the heading's text when the event is raised, so they reflect any
			// later change to the displayed text.
			sectionHeadingText.PressBegan += (s, e) => _SectionHeadingPressBegan.RaiseEvent(s, new SectionHeadingEventArgs
				{
					SectionHeading = sectionHeadingText.GetText()
				});
			sectionHeadingText.PressEnded += (s, e) => _SectionHeadingPressEnded.RaiseEvent(s, new SectionHeadingEventArgs
				{
					SectionHeading = sectionHeadingText.GetText()
				});
			// Unlike the other two, this passes the sender through "as IText", which gives null
			// for a sender that is not an IText.
			sectionHeadingText.Pressed += (s, e) => _SectionHeadingPressed.RaiseEvent(s as IText, new SectionHeadingEventArgs
				{
					SectionHeading = sectionHeadingText.GetText()
				});
		}

		/// <summary>
		/// This can be used to change the color upon activation.
		/// </summary>
		/// <param name="pageNumberText">The corresponding IText to have events attached to.</param>
		/// <param name="sectionClosure">The closure holding onto the section</param>
		private void SetupPageNumberEvents(Dictionary<string, int> sections, IText pageNumberText, string sectionClosure)
		{
			// Looks up the page number in the caller's dictionary at raise time, so later changes
			// to that dictionary show up in the event, and a removed key makes the lookup throw
			// KeyNotFoundException.
			pageNumberText.PressBegan += (s, e) => _PageNumberPressBegan.RaiseEvent(s, new PageNumberEventArgs
				{
					PageNumber = sections[sectionClosure]
				});
			pageNumberText.PressEnded += (s, e) => _PageNumberPressEnded.RaiseEvent(s, new PageNumberEventArgs
				{
					PageNumber = sections[sectionClosure]
				});
			pageNumberText.Pressed += (s, e) => _PageNumberPressed.RaiseEvent(s, new PageNumberEventArgs
				{
					PageNumber = sections[sectionClosure]
				});
		}

		public IText GetTextByPageNumber(int pageNumber)
		{
			// Compares each displayed text with the invariant-culture string of the number; Single
			// throws if no entry or more than one entry matches, for example when two sections
			// share a page.
			return PageNumbers.Single(tuple => tuple.Item1.GetText() == pageNumber.ToString(CultureInfo.InvariantCulture)).Item1;
		}
		public IAudio GetAudioByPageNumber(int pageNumber)
		{
			return PageNumbers.Single(tuple => tuple.Item1.GetText() == pageNumber.ToString(CultureInfo.InvariantCulture)).Item2;
		}
		public IText GetSectionHeadingByPageNumberText(IText pageNumberText)
		{
			// Relies on the Vars link set in the constructor, so the argument must be one of this
			// page's page-number texts.
			return (IText)pageNumberText.Vars["SectionHeading"];
		}
		public IText GetPageNumberBySectionHeadingText(IText sectionHeadingText)
		{
			return (IText)sectionHeadingText.Vars["PageNumber"];
		}

		/// <summary>
		/// Enables the title and subtitle, then every heading, then every page number; Disable goes
		/// in the same order.
		/// </summary>
		public override void Enable()
		{
			EnableTitle();
			EnableSectionTitles();
			EnablePageNumbers();
		}

		public override void Disable()
		{
			DisableTitle();
			DisableSectionTitles();
			DisablePageNumbers();
		}

		public void EnableTitle()
		{
			Title.Item1.Enable();
			SubTitle.Item1.Enable();
		}

		public void DisableTitle()
		{
			Title.Item1.Disable();
			SubTitle.Item1.Disable();
		}

		public void EnableSectionTitles()
		{
			SectionHeadings.ForEach(tuple => tuple.Item1.Enable());
		}
		public void DisableSectionTitles()
		{
			SectionHeadings.ForEach(tuple => tuple.Item1.Disable());
		}

		public void EnableSectionTitle(int sectionNumber)
		{
			// Section numbers are 1-based: section 1 is index 0, and 0 or a number above the
			// section count throws ArgumentOutOfRangeException.
			SectionHeadings[sectionNumber - 1].Item1.Enable();
		}

		public void DisableSectionTitle(int sectionNumber)
		{
			SectionHeadings[sectionNumber - 1].Item1.Disable();
		}

		public void EnablePageNumber(int sectionNumber)
		{
			PageNumbers[sectionNumber - 1].Item1.Enable();
		}

		public void DisablePageNumber(int sectionNumber)
		{
			PageNumbers[sectionNumber - 1].Item1.Disable();
		}
		public void EnablePageNumbers()
		{
			PageNumbers.ForEach(tuple => tuple.Item1.Enable());
		}
		public void DisablePageNumbers()
		{
			PageNumbers.ForEach(tuple => tuple.Item1.Disable());
		}

		public void PlayTitle()
		{
			Activity.AudioManager.Play(Title.Item2, false);
		}

		public void PlaySubTitle()
		{
			Activity.AudioManager.Play(SubTitle.Item2, false);
		}

		public void PlaySectionHeading(IText sectionHeading)
		{
			// Matches by reference, so the argument must be an element of SectionHeadings itself;
			// Single throws if it is not.
			Activity.AudioManager.Play(SectionHeadings.Single(tuple => tuple.Item1 == sectionHeading).Item2, false);
		}

		public void PlayPageNumber(int pageNumber)
		{
			// Finds the audio through the displayed page-number text, so the duplicate and
			// missing-number rules of GetTextByPageNumber apply here too.
			Activity.AudioManager.Play(GetAudioByPageNumber(pageNumber), false);
		}
		public void StartFlashingSectionHeading(int sectionNumber)
		{
			// Flashes the whole row, heading and page number, while StartFlashingPageNumber
			// flashes only the number.
			SectionHeadings[sectionNumber - 1].Item1.StartFlashing();
			PageNumbers[sectionNumber - 1].Item1.StartFlashing();
		}
		public void StopFlashingSectionHeading(int sectionNumber)
		{
			SectionHeadings[sectionNumber - 1].Item1.StopFlashing();
			// Stops both texts of the row, so a number flashing on its own through
			// StartFlashingPageNumber stops too.
			PageNumbers[sectionNumber - 1].Item1.StopFlashing();
		}
		public void StartFlashingPageNumber(int sectionNumber)
		{
			PageNumbers[sectionNumber - 1].Item1.StartFlashing();
		}
		public void StopFlashingPageNumber(int sectionNumber)
		{
			PageNumbers[sectionNumber - 1].Item1.StopFlashing();
		}
		public void Dispose()
		{
			// Disposes only the IText of each pair; the audio items are not touched here.
			Title.Item1.Dispose();
			SubTitle.Item1.Dispose();
			foreach (var item in SectionHeadings)
			{
				item.Item1.Dispose();
			}
			foreach (var item in PageNumbers)
			{
				item.Item1.Dispose();
			}
		}	
		#endregion
		
		#region Events
		
		/// <summary>
		/// Each public event stores its handlers in a private field like this one, because the
		/// constructor's lambdas raise the field directly through RaiseEvent.
		/// </summary>
		private EventHandler<TitleEventArgs> _TitlePressBegan;
		public event EventHandler<TitleEventArgs> TitlePressBegan
		{
			add { _TitlePressBegan += value; }
			remove { _TitlePressBegan -= value; }
		}

		private EventHandler<TitleEventArgs> _TitlePressEnded;
		public event EventHandler<TitleEventArgs> TitlePressEnded
		{
			add { _TitlePressEnded += value; }
			remove { _TitlePressEnded -= value; }
		}

		private EventHandler<TitleEventArgs> _TitlePressed;
		public event EventHandler<TitleEventArgs> TitlePressed
		{
			add { _TitlePressed += value; }
			remove { _TitlePressed -= value; }
		}

		private EventHandler<SubTitleEventArgs> _SubTitlePressBegan;
		public event EventHandler<SubTitleEventArgs> SubTitlePressBegan
		{
			add { _SubTitlePressBegan += value; }
			remove { _SubTitlePressBegan -= value; }
		}

		private EventHandler<SubTitleEventArgs> _SubTitlePressEnded;
		public event EventHandler<SubTitleEventArgs> SubTitlePressEnded
		{
			add { _SubTitlePressEnded += value; }
			remove { _SubTitlePressEnded -= value; }
		}

		private EventHandler<SubTitleEventArgs> _SubTitlePressed;
		public event EventHandler<SubTitleEventArgs> SubTitlePressed
		{
			add { _SubTitlePressed += value; }
			remove { _SubTitlePressed -= value; }
		}

		private EventHandler<SectionHeadingEventArgs> _SectionHeadingPressBegan;
		public event EventHandler<SectionHeadingEventArgs> SectionHeadingPressBegan
		{
			add { _SectionHeadingPressBegan += value; }
			remove { _SectionHeadingPressBegan -= value; }
		}

		private EventHandler<SectionHeadingEventArgs> _SectionHeadingPressEnded;
		public event EventHandler<SectionHeadingEventArgs> SectionHeadingPressEnded
		{
			add { _SectionHeadingPressEnded += value; }
			remove { _SectionHeadingPressEnded -= value; }
		}

		private EventHandler<SectionHeadingEventArgs> _SectionHeadingPressed;
		public event EventHandler<SectionHeadingEventArgs> SectionHeadingPressed
		{
			add { _SectionHeadingPressed += value; }
			remove { _SectionHeadingPressed -= value; }
		}

		private EventHandler<PageNumberEventArgs> _PageNumberPressBegan;
		public event EventHandler<PageNumberEventArgs> PageNumberPressBegan
		{
			add { _PageNumberPressBegan += value; }
			remove { _PageNumberPressBegan -= value; }
		}

		private EventHandler<PageNumberEventArgs> _PageNumberPressEnded;
		public event EventHandler<PageNumberEventArgs> PageNumberPressEnded
		{
			add { _PageNumberPressEnded += value; }
			remove { _PageNumberPressEnded -= value; }
		}

		private EventHandler<PageNumberEventArgs> _PageNumberPressed;
		/// <summary>
		/// The page-number events carry the int from the sections dictionary, not the displayed
		/// text.
		/// </summary>
		public event EventHandler<PageNumberEventArgs> PageNumberPressed
		{
			add { _PageNumberPressed += value; }
			remove { _PageNumberPressed -= value; }
		}
		#endregion
	}
}
