using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using SelvoVel.InformationalText;

using QuaviTix;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Sprites;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Manager;
using ValneRex.Attributes;

namespace SelvoVel.TextExplorer
{
	using TextBook = SelvoVel.InformationalText.TextBook;
	[ActivityVisibility(ReleaseLevel.NorthCarolina)]
	[ProductFeature(Product.UTK)]
	public class TextExplorer : Activity
	{
		private static readonly Point ORIGIN = new Point(0, 0);
		private static readonly Point HIGHLIGHT_REGPOINT = new Point(10, 10);

		/// <summary>
		/// Placeholder {0} receives the title text below a "Title" label and a blank line.
		/// </summary>
		private const string TITLE_STICKY_FORMAT = "Title\n\n{0}";
		private const string HEADING_STICKY_FORMAT = "Heading\n\n{0}";

		private int _clickedGlossaryWords = 0;

		/// <summary>
		/// This field is static, so each new activity instance replaces it with a provider for its
		/// own dynamic data.
		/// </summary>
		private static TextExplorerDataProvider _dataProvider;

		private TextExplorerData _data;

		private List<States> _completedStates;

		private Point _oldLocation;
		private Int32 _oldZIndex;
		private ISprite _oldParentSprite;
		private String _oldText, _pageHeadingText;

		#region Media

		private enum Layers { Book, CrumpledPaper };

		#region State 1

		private IVideo _intro;
		private IGraphic _bookcase;
		private IGraphic _textbookCover, _textbookCoverHi;
		private IAudio _instruct1, _clickHere, _textbookTitle;

		#endregion

		#region Book Media

		private TextBook _book;
		private IGraphic _background;
		private IGraphic _backArrow, _backArrowHi;

		private IGraphic _tocTab, _tocTabFlipped;

		private IGraphic _glossTab, _glossTabFlipped;

		private IGraphic _indexTab, _indexTabFlipped;

		private IGraphic _sidebar;

		#endregion

		#region State 2

		private StickyNote _tableOfContentsStickyNote;
		private IGraphic _tocStickyNoteImage;
		private List<IGraphic> _leftPageVisAids, _rightPageVisAids;
		private IGraphic _chart;
		private IAudio _instruct3, _instruct4, _instruct5, _clickSection1, _sectionTitle;
		private Int32 _oldState;

		#endregion

		#region State 3

		private IAudio _instruct6, _instruct7, _instruct8, _instruct35, _instruct9,
			_instruct10, _instruct11, _instruct12, _instruct37;

		#endregion

		#region State 4

		private StickyNote _titleStickyNote;
		private IGraphic _titleStickyNoteImage;
		private IAudio _instruct13, _instruct14, _instruct15;
		private AudioSequence _instruct14And15;

		private IAudio _correctSfx;

		#endregion

		#region State 7

		private StickyNote _headingStickyNote;
		private IGraphic _headingStickyNoteImage;
		private IText _clickedHeading;
		private IAudio _instruct17, _instruct18;
		private AudioSequence _instruct18And15;
		private IAudio _theseAreHeadings;

		#endregion

		#region State 10

		private IAudio _instruct21;
		private StickyNote _visualAidStickyNote;
		private IGraphic _visualAidStickyNoteImage;

		#endregion

		#region State 11

		private IAudio _instruct22, _instruct23;
		private StickyNote _boldWordStickyNote;
		private IGraphic _boldWordStickyNoteImage;

		#endregion

		#region State 12

		private StickyNote _sidebarStickyNote;
		private IGraphic _sidebarStickyNoteImage;
		private IAudio _instruct24, _instruct25, _instruct26, _instruct27;

		#endregion

		#region State 13

		private StickyNote _glossaryStickyNote;
		private IGraphic _glossaryStickyNoteImage;
		private IText _clickedGlossaryWord;
		private IAudio _instruct36;

		#endregion

		#region State 14

		private StickyNote _indexStickyNote;
		private IGraphic _indexStickyNoteImage;
		private IAudio _instruct28, _instruct29, _instruct30, _instruct31, _instruct32, _instruct33;

		#endregion

		#region State 16
		private IAudio _moveOn;

		protected IGraphic Test_TextbookCover
		{
			get
			{
				return _textbookCover;
			}
		}

		protected TextBook Test_Book
		{
			get
			{
				return _book;
			} 
		}

		protected List<IGraphic> Test_LeftPageVisAids
		{
			get
			{
				return _leftPageVisAids;
			}
		}

		protected List<IGraphic> Test_RightPageVisAids
		{
			get
			{
				return _rightPageVisAids;
			}
		}

		protected IGraphic Test_Sidebar
		{
			get
			{
				return _sidebar;
			}
		}

		protected IGraphic Test_BackArrow
		{
			get
			{
				return _backArrow;
			}
		}

		protected IGraphic Test_GlossTab
		{
			get
			{
				return _glossTab;
			}
		}

		protected IGraphic Test_TocTab
		{
			get
			{
				return _tocTab;
			}
		}

		protected IGraphic Test_IndexTab
		{
			get
			{
				return _indexTab;
			}
		}

		protected StickyNote Test_TitleStickyNote
		{
			get
			{
				return _titleStickyNote;
			}
		}

		protected IGraphic Test_TitleStickyNoteImage
		{
			get
			{
				return _titleStickyNoteImage;
			}
		}

		protected StickyNote Test_HeadingStickyNote
		{
			get
			{
				return _headingStickyNote;
			}
		}

		protected IGraphic Test_HeadingStickyNoteImage
		{
			get
			{
				return _headingStickyNoteImage;
			}
		}

		#endregion

		#endregion

		public TextExplorer(ActivityDependencies dependencies) : base(dependencies)
		{
			_dataProvider = new TextExplorerDataProvider(DynamicDataProvider);
		}

		protected override void Init()
		{
			// Data is bound to the current DataSet here. The completed-state list starts empty on
			// each Init.
			_data = new TextExplorerData(DataSet, _dataProvider);
			_completedStates = new List<States>();
		}

		#region State 1 - intro
		[State((int)States.Intro)]
		public void State1_Intro()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.Intro);
					_intro = InitializeVideo("Intro", null, true);
					_bookcase = InitializeGraphic("Bookcase", null, false, true);
					
					_textbookCover = InitializeGraphic("TextbookCover", null, false, true);
					_textbookCoverHi = InitializeGraphic("TextbookBorderHi", _textbookCover, false, true);
					_textbookCoverHi.Visible = false;

					//83	INFORMATIONAL-MODEL-1
					//"This is a textbook.
					//Textbooks have important information in them.
					//You can click on the textbook to open it.
					//Once you click on it, we'll start learning some things about how to use the textbook to get
					//the information you need to answer your questions."
					_instruct1 = InitializeAudio("Instruct1", AudioType.SFX, AudioRequirement.Required, true);
															
					//379	INSTRUCTIONAL-EVENT-1
					//"Click here to open the textbook."
					_clickHere = InitializeAudio("ClickHere", AudioType.SFX, AudioRequirement.Required, true);

					//275	TEXTBOOK-TITLE-DS1
					//"How Things Work"
					_textbookTitle = InitializeAudio("TextbookTitle", AudioType.SFX, AudioRequirement.Required, true);
					InitializeBookMedia();
					break;
				case 1:
					_intro.Location = ORIGIN;
					_intro.ZIndex = 100;

					// The book is built from media loaded in interaction 0, so InitializeBookMedia
					// must already have run.
					_book = new TextBook(this, _data,
						_background, _leftPageVisAids, _rightPageVisAids, _chart, _sidebar);
					_book.Background.ZIndex = (int)Layers.Book;
					_book.Background.Location = ORIGIN;
					break;
				case 2:
					StateManager.WaitFor(_intro.Play());
					break;
				case 3:
					_intro.Dispose();

					_bookcase.ZIndex = 1;
					_bookcase.Location = ORIGIN;

					InitializeBookCover();

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
					break;
				case 4:
					// Tabs are built before any page, and BuildAllPages follows in the next
					// interaction.
					_book.BuildTabs(_tocTab, _glossTab, _indexTab, _tocTabFlipped, _glossTabFlipped, _indexTabFlipped);
					_book.ToCTab.Highlight();
					_textbookCover.Highlight();

					StateManager.WaitFor(AudioManager.PlayInstruction(
					InitializeAudioSequence(_clickHere, _textbookTitle)));
					break;
				case 5:
					_book.BuildAllPages();
					_textbookCover.StartFlashing();

					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void InitializeBookCover()
		{
			// The cover's highlight sprite is offset from the cover to line up with its border.
			_textbookCoverHi.RegPoint = new Point(9, -1);

			_textbookCover.ZIndex = 2;
			_textbookCover.HighlightSprite = _textbookCoverHi;
			_textbookCover.Location = new Point(345, 340);
			_textbookCoverHi.Location = ORIGIN;

			//isn't in initialize because its ZIndex wouldn't be set
			_textbookCover.Pressed +=
				(s, e) =>
				{
					_textbookCover.StopFlashing();
					StateManager.GoToState((int)States.TableOfContents);
				};
			_textbookCover.Enable();
		}
		#endregion

		#region State 2 - table of contents
		[State((int)States.TableOfContents)]
		public void State2_TableOfContents()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.TableOfContents);
					DisableUserInput(true);
					HideState1();
					_tocStickyNoteImage = InitializeGraphic("YellowPaper", null, false, true);
					//210	INFORMATIONAL-MODEL-3
					//"The first page of the book is called the Contents Page.
					//This page lists what topics are in each section of the book and gives their page numbers.
					//This information helps you know where to look in the book to find the answer to your questions."
					_instruct3 = InitializeAudio("Instruct3", AudioType.SFX, AudioRequirement.Required, true);
					
					//211	INFORMATIONAL-MODEL-4
					//"Different books usually have different sections.
					//For example, one section of the book tells you how the thing in the book works and another section tells you how to care for it."
					_instruct4 = InitializeAudio("Instruct4", AudioType.SFX, AudioRequirement.Required, true);

					//212	INFORMATIONAL-MODEL-5
					//"Common book sections are called chapters, but this book doesn't use chapters for its sections."
					_instruct5 = InitializeAudio("Instruct5", AudioType.SFX, AudioRequirement.Required, true);
					
					//213	INFORMATIONAL-EVENT-7
					//"Click on "How Things Work" to go to that section of the book."
					_clickSection1 = InitializeAudio("ClickSection1", AudioType.SFX, AudioRequirement.Required, true);

					//446	GENERIC-WORD-SECTIONTITLE
					//"Section Title"
					_sectionTitle = InitializeAudio("SectionTitle", AudioType.SFX, AudioRequirement.Required, true);
					break;
				case 1:
					break;
				case 2:
					_tableOfContentsStickyNote = new StickyNote(this, _tocStickyNoteImage,
						"Table of Contents", "Found at the beginning of the book.\n\nLists topics and page numbers.\n\nHelps you know where to look in the book to find answers to your questions.");
					_tocStickyNoteImage.Location = _data.ToCStickyNoteLocation;
					_tocStickyNoteImage.ZIndex = (int)Layers.CrumpledPaper;
					break;
				case 3:
					_book.TurnTo(ContentType.TableOfContents);
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
					break;
				case 5:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
					break;
				case 6:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct5));
					break;
				case 7:
					StateManager.WaitFor(AudioManager.PlayInstruction(_clickSection1));
					_book.ToC.StartFlashingSectionHeading(1);
					_book.ToC.StartFlashingPageNumber(1);

					// A press on either the section heading or its page number opens the section
					// page.
					_book.ToC.SectionHeadingPressed += (s, e) => this.StateManager.GoToState((int)States.HomePage);
					_book.ToC.PageNumberPressed += (s, e) => this.StateManager.GoToState((int)States.HomePage);

					_book.ToC.EnableSectionTitle(1);
					_book.ToC.EnablePageNumber(1);
					break;

				case 8:
					// This value is recorded so HomePage can tell that it was reached from the
					// table of contents and stop the ToC flashing and sticky note.
					_oldState = (int)States.TableOfContents;

					EnableUserInput(15000, false);

					AudioManager.PlayInstruction(_sectionTitle);
					break;
				case 9:
					// After the first play, a repeat request replays the click prompt together
					// with the section title.
					AudioManager.SetLastInstruction(
						InitializeAudioSequence(_clickSection1, _sectionTitle));
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void InitializeBookMedia()
		{
			_background = InitializeGraphic("Background", null, false, true);

			_backArrow = InitializeGraphic("BackArrow", null, false, true);
			_backArrowHi = InitializeGraphic("BackArrowHi", _backArrow, false, true);
		
			_tocTab = InitializeGraphic("ToCYellow", null, false, true);
			_tocTabFlipped = InitializeGraphic("ToCFlipped", null, false, true);
			_tocTabFlipped.HighlightSprite = InitializeGraphic("ToCFlippedHi", null, false, true);
			_tocTabFlipped.HighlightSprite.RegPoint = new Point(9, 17);
			_tocTabFlipped.HighlightSprite.Visible = false;

			// Index tab graphics are loaded only for data sets that have an index. Otherwise
			// _indexTab stays null, and later code relies on that null.
			if (HasIndex(DataSet))
			{
				_indexTab = InitializeGraphic("Index", null, false, true);
				_indexTab.HighlightSprite = InitializeGraphic("IndexHi", null, false, true);
				_indexTab.HighlightSprite.Visible = false;

				_indexTabFlipped = InitializeGraphic("IndexFlipped", null, false, true);
				_indexTabFlipped.HighlightSprite = InitializeGraphic("IndexFlippedHi", null, false, true);
				_indexTabFlipped.HighlightSprite.Visible = false;
			}

			_glossTab = InitializeGraphic("Glossary", null, false, true);
			_glossTab.HighlightSprite = InitializeGraphic("GlossaryHi", null, false, true);
			_glossTab.HighlightSprite.Visible = false;

			_glossTabFlipped = InitializeGraphic("GlossaryFlipped", null, false, true);
			_glossTabFlipped.HighlightSprite = InitializeGraphic("GlossaryFlippedHi", null, false, true);
			_glossTabFlipped.HighlightSprite.Visible = false;

			// Sidebar graphics load only when the data has sidebar text. The sidebar stays hidden
			// until the book shows it.
			if (_data.SidebarText != null)
			{
				_sidebar = InitializeGraphic("Sidebar", null, false, true);
				_sidebar.HighlightSprite = InitializeGraphic("SidebarHi", _sidebar, false, true);
				_sidebar.HighlightSprite.RegPoint = HIGHLIGHT_REGPOINT;
				_sidebar.Visible = false;
			}

			//these visAids are generically named based on which page they are on
			_rightPageVisAids = new List<IGraphic>();
			if (_data.RightPageCaptions != null)
			{
				// Sprite names are numbered from 1 up to the caption count. For example, 3
				// captions load RightVisAid1 to RightVisAid3, each with a matching "Hi" sprite.
				for (Int32 i = 1; i <= _data.RightPageCaptions.Count; i++)
				{
					IGraphic visAid = InitializeGraphic("RightVisAid" + i, null, false, true);
					visAid.ZIndex = 1;
					visAid.HighlightSprite = InitializeGraphic("RightVisAid" + i + "Hi", visAid, false, true);
					visAid.HighlightSprite.RegPoint = HIGHLIGHT_REGPOINT;

					_rightPageVisAids.Add(visAid);
				}
			}

			_leftPageVisAids = new List<IGraphic>();
			if (_data.LeftPageCaptions != null)
			{
				for (Int32 i = 1; i <= _data.LeftPageCaptions.Count; i++)
				{
					IGraphic visAid = InitializeGraphic("LeftVisAid" + i, null, false, true);
					visAid.ZIndex = 1;
					visAid.HighlightSprite = InitializeGraphic("LeftVisAid" + i + "Hi", visAid, false, true);
					visAid.HighlightSprite.RegPoint = HIGHLIGHT_REGPOINT;

					_leftPageVisAids.Add(visAid);
				}
			}

			// The chart shares the index condition, so _chart is null for data set 1 and TextBook
			// receives null there.
			if (HasIndex(DataSet))
			{
				_chart = InitializeGraphic("Chart", null, false, true);
				_chart.HighlightSprite = InitializeGraphic("ChartHi", _chart, false, true);
				_chart.HighlightSprite.RegPoint = HIGHLIGHT_REGPOINT;
				_chart.Visible = false;
			}
		}

		private void HideState1()
		{
			_bookcase.Visible = false;

			_textbookCover.Visible = false;
			_textbookCoverHi.Visible = false;
		}
		#endregion

		#region State 3 - From ToC to page
		[State((int)States.HomePage)]
		public void State3_HomePage()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.HomePage);
					DisableUserInput(true);

					// ToC clean-up runs only when arriving from the table of contents. Returns
					// through RestartOrFinish enter at interaction 9 and skip this case entirely.
					if (_oldState == (int)States.TableOfContents)
					{
						AudioManager.InterruptAllAudio();

						_book.ToC.StopFlashingSectionHeading(1);
						_book.ToCTab.Unhighlight();
						_tableOfContentsStickyNote.Visible = false;
					}

					_book.TurnTo(ContentType.Section);

					//212	INFORMATIONAL-MODEL-5
					//"Common book sections are called chapters, but this book doesn't use chapters for its sections."
					_instruct6 = InitializeAudio("Instruct6", AudioType.SFX, AudioRequirement.Required, true);

					//214	INFORMATIONAL-MODEL-6
					//"On this part of the book, the words at the top of the page tell us what this section of the book is about.
					//The big title tells the main topic.
					//Because this section is about the parts that make a toy car work, the top of the page tells us this is the toy car section of the book.
					//The name of a section is called the title."
					_instruct7 = InitializeAudio("Instruct7", AudioType.SFX, AudioRequirement.Required, true);

					//215	INFORMATIONAL-MODEL-7
					//"A page in a book may also have other titles or words at the top like chapter titles, sections titles, or subtitles.
					//The title in the corner can change after each page is read."
					_instruct8 = InitializeAudio("Instruct8", AudioType.SFX, AudioRequirement.Required, true);

					//224	POET-1        N.A.
					//"Glossary, Index, Sidebar."
					//only matters for big table of contents
					_instruct35 = InitializeAudio("Instruct35", AudioType.SFX, AudioRequirement.Required, true);

					//216	INFORMATIONAL-MODEL-8
					//"The body of the page is the long text in the middle of the page.
					//Headings are the topic headers and help you know what part of the text has answers to your questions.
					//Can you find the heading that tells you the topic of the first paragraph?
					//A page might have an area on the side called a sidebar.
					//A sidebar usually has information related to the main topic of the page.
					//A page may also have pictures, maps, graphs, or other visual aids.
					//Textbooks sometimes have important words in bold type.
					//Click on each kind of page part to think about or read about what it does."
					_instruct9 = InitializeAudio("Instruct9", AudioType.SFX, AudioRequirement.Required, true);

					//221	INFORMATIONAL-EVENT-12
					//"The glossary is just like a dictionary. Click on the Glossary tab to learn how to use it."
					_instruct10 = InitializeAudio("Instruct10", AudioType.SFX, AudioRequirement.Required, true);

					//222	INFORMATIONAL-EVENT-13
					//"The index is just like a glossary of subjects, but in this book the index also has charts.
					//A chart shows lots of information and often has a title. Let's learn about charts.
					//Click on the Index tab to find out more."
					_instruct11 = InitializeAudio("Instruct11", AudioType.SFX, AudioRequirement.Required, true);

					//223	INFORMATIONAL-EVENT-14
					//"If you see a sidebar, click on it to see what it tells you about the main topic of the page."
					_instruct12 = InitializeAudio("Instruct12", AudioType.SFX, AudioRequirement.Required, true);

					//381	INSTRUCTIONAL-EVENT-4
					//"Explore the book."
					_instruct37 = InitializeAudio("Instruct37", AudioType.SFX, AudioRequirement.Required, true);
					break;
				case 1:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct6));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));

					_book.ReadablePages.ToList().ForEach(
						(page) =>
						{
							page.HighlightPageHeading();
							page.HighlightSectionHeadings();
							page.HighlightGlossaryWords(_data.GlossaryWords.Keys.ToList());
						});
					break;
				case 3:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct8));

					_book.ReadablePages.ToList().ForEach(
						(page) =>
						{
							page.UnhighlightPageHeading();
							page.UnhighlightSectionHeadings();
							page.UnhighlightGlossaryWords(_data.GlossaryWords.Keys.ToList());
							page.HighlightImages();
							page.HighlightCaptions();
						});
					break;
				case 4:
					_book.ReadablePages.ToList().ForEach(
						(page) =>
						{
							page.UnhighlightCaptions();
							page.UnhighlightImages();
						});

					if (DataSet == 1)
					{
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct35));
						_book.GlossaryTab.Highlight();
					}
					break;
				case 5:
					if (DataSet == 1) { _book.GlossaryTab.Unhighlight(); }

					if (HasIndex(DataSet))
					{
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9));
						_book.ReadablePages.ToList().ForEach((page) => page.HighlightChart());
					}					
					break;
				case 6:
					if (HasIndex(DataSet))
					{
						_book.ReadablePages.ToList().ForEach((page) => page.UnhighlightChart());

						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10));
						_book.IndexTab.Highlight();
					}
					break;

				case 7:
					if (HasIndex(DataSet)) { _book.IndexTab.Unhighlight(); }

					if (HasSidebar(DataSet))
					{
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11));
						_book.ReadablePages.ToList().ForEach((page) => page.HighlightSidebar(true));
					}
					break;
				case 8:
					if (HasSidebar(DataSet)) { _book.ReadablePages.ToList().ForEach((page) => page.UnhighlightSidebar(false)); }

					WireBookEvents();
					break;
				case 9:
					EnableRemainingBookParts();

					// HomePage is already recorded as complete at this point. More than one
					// remaining part plays the sidebar hint; otherwise the shorter "Explore the
					// book" line plays.
					if (UnclickedItems() > 1)
					{
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct12));
					}
					else
					{
						StateManager.WaitFor(AudioManager.PlayInstruction(_instruct37));
					}

					DisableUserInput(true);
					break;
				case 10:
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private static Boolean HasIndex(Int32 dataSet)
		{
			// Index, index tab and chart media exist only for data sets 2 through 6, inclusive at
			// both ends.
			return dataSet >= 2 && dataSet <= 6;
		}

		private static Boolean HasSidebar(Int32 dataSet)
		{
			// Sidebars are narrated only for data sets 3 through 6. This is a narrower range than
			// HasIndex.
			return dataSet >= 3 && dataSet <= 6;
		}

		private void WireBookEvents()
		{
			_book.GlossaryTab.Pressed += (s, e) =>
				this.StateManager.GoToState((int)States.Glossary);

			// The index tab is wired only when index media was loaded. _indexTab is null for data
			// sets without an index.
			if (_indexTab != null)
				_book.IndexTab.Pressed += (s, e) => this.StateManager.GoToState((int)States.Index);

			_book.ReadablePages.ToList().ForEach(
				(page) =>
				{
					page.PageHeadingPressBegan += (s, e) => page.UnhighlightPageHeading();
					page.PageHeadingPressEnded += (s, e) => page.HighlightPageHeading();
					page.PageHeadingPressed += PageHeadingPressed;

					page.SectionHeadingPressBegan += (s, e) => SectionHeadingPressBegan();
					page.SectionHeadingPressEnded += (s, e) => SectionHeadingPressEnded();
					page.SectionHeadingPressed += SectionHeadingPressed;

					page.CaptionPressBegan += (s, e) => CaptionPressBegan();
					page.CaptionPressEnded += (s, e) => CaptionPressEnded();
					page.CaptionPressed += (s, e) => VisualAidPressed(page);

					page.PhotoPressBegan += (s, e) => PhotoPressBegan();
					page.PhotoPressEnded += (s, e) => PhotoPressEnded();
					page.PhotoPressed += (s, e) => VisualAidPressed(page);

					//chart does not need to be rewired because it is cross-page and therefore can not be clicked on in this state

					page.ParagraphPressBegan += (s, e) => ParagraphPressBegan();
					page.ParagraphPressEnded += (s, e) => ParagraphPressEnded();
					page.ParagraphPressed += ParagraphPressed;

					page.SidebarPressBegan += (s, e) => SidebarPressBegan();
					page.SidebarPressEnded += (s, e) => SidebarPressEnded();
					page.SidebarPressed += SidebarPressed;
				});
		}

		/// <summary>
		/// Enables each part that has not been explored and counts the enables. Page parts count
		/// once per page, and visual aids count three times per page (photos, captions, chart).
		/// </summary>
		private Int32 EnableRemainingBookParts()
		{
			var num = 0;

			if (_indexTab != null && !IsStateComplete(States.Index))
			{
				_book.IndexTab.Enable();
				num++;
			}

			if (!IsStateComplete(States.Glossary))
			{
				_book.GlossaryTab.Enable();
				num++;
			}

			_book.ReadablePages.ToList().ForEach(
				(page) =>
				{
					if (!IsStateComplete(States.Title))
					{
						page.EnablePageHeading();
						num++;
					}

					if (!IsStateComplete(States.Headings))
					{
						page.EnableSectionHeadings();
						num++;
					}

					if (!IsStateComplete(States.BoldWords))
					{
						page.EnableParagraphs();
						num++;
					}

					if (!IsStateComplete(States.VisualAids))
					{
						page.EnablePhotos();
						num++;
						page.EnableCaptions();
						num++;
						page.EnableChart();
						num++;
					}

					if (!IsStateComplete(States.Sidebar))
					{
						page.EnableSidebar();
						num++;
					}
				});

			return num;
		}

		private void HighlightRemainingBookParts()
		{

			// The index tab is touched only when it exists and the Index state has not been
			// entered.
			if ((_indexTab != null && !IsStateComplete(States.Index))) { if (_indexTab != null) { _book.IndexTab.Highlight(); } }
			if (!IsStateComplete(States.Glossary)) { _book.GlossaryTab.Highlight(); }

			_book.ReadablePages.ToList().ForEach(
				(page) =>
				{
					if (!IsStateComplete(States.Title)) { page.HighlightPageHeading(); }
					if (!IsStateComplete(States.Headings)) { page.HighlightSectionHeadings(); }
					if (!IsStateComplete(States.BoldWords)) { page.HighlightGlossaryWords(_data.GlossaryWords.Keys.ToList()); }
					if (!IsStateComplete(States.VisualAids))
					{
						page.HighlightImages();
						page.HighlightCaptions();
						page.HighlightChart();
					}
					if (!IsStateComplete(States.Sidebar)) { page.HighlightSidebar(false); }
				});
		}

		private void UnhighlightRemainingBookParts()
		{
			if ((_indexTab != null && !IsStateComplete(States.Index))) { if (_indexTab != null) { _book.IndexTab.Unhighlight(); } }
			if (!IsStateComplete(States.Glossary)) { _book.GlossaryTab.Unhighlight(); }

			_book.ReadablePages.ToList().ForEach(
				(page) =>
				{
					if (!IsStateComplete(States.Title)) { page.UnhighlightPageHeading(); }
					if (!IsStateComplete(States.Headings)) { page.UnhighlightSectionHeadings(); }
					if (!IsStateComplete(States.BoldWords)) { page.UnhighlightGlossaryWords(_data.GlossaryWords.Keys.ToList()); }
					if (!IsStateComplete(States.VisualAids))
					{
						page.UnhighlightImages();
						page.UnhighlightCaptions();
						page.UnhighlightChart();
					}
					if (!IsStateComplete(States.Sidebar)) { page.UnhighlightSidebar(false); }
				});
		}

		private void PageHeadingPressed(Object sender,  PageHeadingEventArgs e)
		{
			// Each page drops this handler so a second press cannot start the Title state again.
			_book.ReadablePages.ToList().ForEach((page) =>
				{ page.Disable(); page.PageHeadingPressed -= PageHeadingPressed;  });

			IText text = sender as IText;
			text.Disable();

			StateManager.GoToState((int)States.Title);
		}

		private void SectionHeadingPressed(Object sender, SectionHeadingEventArgs e)
		{
			// The handler is removed from every page so only the first heading press leads to
			// Headings.
			_book.ReadablePages.ToList().ForEach((page) => 
				{ page.DisableSectionHeadings(false);  page.SectionHeadingPressed -= SectionHeadingPressed; });

			IText text = sender as IText;
			text.Disable();

			StateManager.GoToState((int)States.Headings);
		}

		private void ParagraphPressBegan()
		{
			_book.ReadablePages[0].UnhighlightGlossaryWords(_data.GlossaryWords.Keys.ToList());
			_book.ReadablePages[1].UnhighlightGlossaryWords(_data.GlossaryWords.Keys.ToList());
		}

		private void ParagraphPressEnded()
		{
			_book.ReadablePages[0].HighlightGlossaryWords(_data.GlossaryWords.Keys.ToList());
			_book.ReadablePages[1].HighlightGlossaryWords(_data.GlossaryWords.Keys.ToList());
		}

		private void ParagraphPressed(Object sender, ParagraphEventArgs e)
		{
			String bold = e.Word;
			var text = sender as IText;

			// Only bolded words lead to the bold-words state. Clicks on plain paragraph text are
			// ignored.
			if (!text.IsBolded(bold)) { return; }
			
			var keys = _data.GlossaryWords.Keys;
			foreach (var word in keys)
			{
				// Glossary keys that contain a space are multi-word terms, and a single clicked
				// word matches them as a substring. Single-word keys must match the bolded word
				// exactly.
				if (word.Contains(" "))
				{
					if (word.Contains(bold))
					{
						_book.ReadablePages.ToList().ForEach((page) => page.DisableParagraphs());
						StateManager.GoToState((int)States.BoldWords);
					}
				}
				else if (word == bold)
				{
					_book.ReadablePages.ToList().ForEach((page) => page.DisableParagraphs());
					StateManager.GoToState((int)States.BoldWords);
				}
				
			}
		}

		private void SectionHeadingPressBegan()
		{
			_book.ReadablePages.ToList().ForEach((page) => page.UnhighlightSectionHeadings());
		}

		private void SectionHeadingPressEnded()
		{
			_book.ReadablePages.ToList().ForEach((page) => page.HighlightSectionHeadings());
		}

		private void CaptionPressBegan()
		{
			_book.ReadablePages.ToList().ForEach((page) => page.UnhighlightCaptions());
		}

		private void CaptionPressEnded()
		{
			_book.ReadablePages.ToList().ForEach((page) => page.HighlightCaptions());
		}

		private void PhotoPressBegan()
		{
			_book.ReadablePages.ToList().ForEach((page) => page.UnhighlightImages());
			_book.ReadablePages.ToList().ForEach((page) => page.UnhighlightChart());
		}

		private void PhotoPressEnded()
		{
			_book.ReadablePages.ToList().ForEach((page) => page.HighlightImages());
			_book.ReadablePages.ToList().ForEach((page) => page.HighlightChart());
		}

		private void VisualAidPressed(ReadablePage pageClosure)
		{
			pageClosure.DisableCaptions();

			pageClosure.DisablePhotos();

			pageClosure.DisableChart();

			StateManager.GoToState((int)States.VisualAids);
		}

		private void SidebarPressBegan()
		{
			_book.ReadablePages.ToList().ForEach((page) => { page.UnhighlightSidebar(); });
		}

		private void SidebarPressEnded()
		{
			_book.ReadablePages.ToList().ForEach((page) => { page.HighlightSidebar(); });
		}

		private void SidebarPressed(Object sender, SidebarEventArgs e)
		{
			// The handler is removed from every page so the sidebar state starts only once.
			_book.ReadablePages.ToList().ForEach((page) =>
				{ page.DisableSidebar(); page.SidebarPressed -= SidebarPressed; });

			StateManager.GoToState((int)States.Sidebar);
		}
		#endregion

		#region State 4 - Title
		[State((int)States.Title)]
		public void State4_Title()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.Title);
					DisableUserInput(true);

					DisableBookTabs();

					_titleStickyNoteImage = InitializeGraphic("CrumpledPaper", null, false, true);
					//150	SORT-INSTRUCTIONS-7
					//"Here's how you do it.
					//First, think about what questions are on the rest of this page.
					//What words do you see?
					//What other questions do the words make you think of?
					//What do the charts and pictures tell you?
					//Think about how the title on this page tells you the main thing being written about.
					//Drop the title on the crumpled paper.
					//When you need to look at the title again, you can click on the crumpled paper during the other activities to see a sticky note with the title on it.
					//Once you put a title on the crumpled paper, it will stay there for this page of the book."
					_instruct13 = InitializeAudio("Instruct13", AudioType.SFX, AudioRequirement.Required, true);

					//216	INFORMATIONAL-MODEL-8
					//"The big words at the top of the page are the title.
					//The title tells you what the page is mainly about.
					//At the top of the page, the title names what this page and the others in this section will tell you information about.
					//To help you think about the title once you start reading, you can copy the title from this page onto a sticky note."
					_instruct14 = InitializeAudio("Instruct14", AudioType.SFX, AudioRequirement.Required, true);

					//217	INFORMATIONAL-MODEL-9
					//"Drag the title onto the corner of the crumpled paper so we can put it there for you to read while we look at the rest of the page."
					InitializeInstruct15();

					_instruct14And15 = InitializeAudioSequence(_instruct14, _instruct15);

					UnhighlightRemainingBookParts();
					_book.ReadablePages.ToList().ForEach((page) => page.HighlightPageHeading());
					break;
				case 1:
					_titleStickyNote = InitializeStickyNote(_titleStickyNote, _titleStickyNoteImage,
						"Title", "Tells you what you will read about.\n\nHelps you think about what you already know and what you will learn.",
						"Title", "Heading");

					// Location tables are indexed from zero, so data set 1 uses entry 0. Each
					// table needs at least as many entries as the highest data set in use.
					_titleStickyNoteImage.Location = _data.TitleStickyNoteLocations[DataSet - 1];

					// If the heading was already placed correctly earlier, the title note also
					// shows that heading.
					if (_completedStates.Contains(States.Headings) && _completedStates.Contains(States.CorrectHeading))
					{
						_titleStickyNote.SetSectionHeadingStickyText(
							String.Format(HEADING_STICKY_FORMAT, _clickedHeading.GetText()));
					}

					//reference for movement of draggables
					var pageClosure = _book.ReadablePages[0];
					EventHandler<PageHeadingEventArgs> changeColor =
						(s, args) =>
						{
							var texts = pageClosure.GetPageHeadingTexts();

							var text = pageClosure.PageHeading.Texts[0];
							// The first line's original text is saved so the release handler can
							// restore it. _pageHeadingText keeps the joined form for the sticky
							// note.
							_oldText = text.GetText();
							_pageHeadingText = _oldText;

							// A title that wraps over several text sprites is joined into the
							// first sprite while it is dragged, and the others are hidden. For
							// example, texts "How" and "Things Work" become "How\nThings Work".
							if (texts.Count > 1)
							{
								String sum = "";

								foreach (var str in texts)
								{
									sum += str + "\n";
								}

								// Trim removes the trailing newline added after the last line.
								sum = sum.Trim();
								text.SetText(sum);
								_pageHeadingText = sum;

								for (Int32 i = 1; i < texts.Count; i++)
								{
									var s1 = pageClosure.PageHeading.Texts[i];

									s1.Visible = false;
								}
							}
							// Parent, z-order and location are saved so the release handler can
							// put the text back exactly. The text is then detached from the page
							// and raised to 100 so it moves over the sticky note.
							_oldParentSprite = text.ParentSprite;
							_oldZIndex = text.ZIndex;
							text.ZIndex = 100;
							_oldLocation = text.Location;
							text.ChangeParentTo(null, true);

							pageClosure.HighlightPageHeading();
						};

					EventHandler<PageHeadingEventArgs> returnColor =
						(s, args) =>
						{
							var text = pageClosure.PageHeading.Texts[0];

							// The split lines are restored only when an original text was captured
							// on press.
							if (!String.IsNullOrEmpty(_oldText))
							{
								text.SetText(_oldText);

								var texts = pageClosure.GetPageHeadingTexts();

								for (Int32 i = 1; i < texts.Count; i++)
								{
									var s1 = pageClosure.PageHeading.Texts[i];

									s1.Visible = true;
								}
							}

							text.ZIndex = _oldZIndex;
							text.ChangeParentTo(_oldParentSprite, true);

							Boolean correct = false;

							// Any line of the title that touches the title box counts as a correct
							// drop.
							foreach (var t in pageClosure.PageHeading.Texts)
							{
								if (t.IsCollidingWith(_titleStickyNote.TitleBox))
								{
									correct = true;
								}
							}

							// The location is reset only after the collision test, because the
							// test needs the dropped position.
							text.Location = _oldLocation;

							if (correct)
							{
								StateManager.GoToState((int)States.CorrectTitle);
							}
						};

					// The move event, press handlers and enabling run in this order. Disable
					// clears every part of the page, and EnablePageHeading then turns back on only
					// the heading, so nothing else on the page reacts to a click.
					pageClosure.EnablePageHeadingMoveEvent();
					pageClosure.PageHeadingPressBegan += changeColor;
					pageClosure.PageHeadingPressEnded += returnColor;
					// Disable is called before EnablePageHeading so that only the title can be
					// pressed.
					pageClosure.Disable();

					pageClosure.EnablePageHeading();

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct13));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct14));
					break;
				case 3:
					EnableUserInput(15000, false);
					StateManager.GoToState((int)States.TitlePlacement);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void InitializeInstruct15()
		{
			//218	INFORMATIONAL-MODEL-10
			//"This place where you put the title is called a sticky note."
			_instruct15 = InitializeAudio("Instruct15", AudioType.SFX, AudioRequirement.Required, true);
		}

		/// <summary>
		/// The stickyNote argument is replaced, not updated, so callers must assign the return
		/// value. The image is also placed on the paper layer.
		/// </summary>
		private StickyNote InitializeStickyNote(StickyNote stickyNote, IGraphic image, String title, String body, String subTitleOne, String subTitleTwo)
		{
			stickyNote = new StickyNote(this, image, title, body, subTitleOne, subTitleTwo);
			image.ZIndex = (int)Layers.CrumpledPaper;
			return stickyNote;
		}

		/// <summary>
		/// The edges count as inside. For a box at screen X 100 with width 40, an X from 100 to 140
		/// inclusive passes.
		/// </summary>
		private static Boolean WithinBounds(Point cursorLoc, IRectangleSprite box)
		{
			return (cursorLoc.X >= box.ScreenX &&
					cursorLoc.X <= box.ScreenX + box.Width &&
					cursorLoc.Y >= box.ScreenY &&
					cursorLoc.Y <= box.ScreenY + box.Height);
		}
		#endregion

		#region State 5 - Title Placement
		[State((int)States.TitlePlacement)]
		public void State5_TitlePlacement()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.TitlePlacement);
					break;
				case 1:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct15));

					// After the first play, a repeat request replays instruct14 followed by
					// instruct15.
					AudioManager.SetLastInstruction(_instruct14And15);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State 6 - Correct Title
		[State((int)States.CorrectTitle)]
		public void State6_CorrectTitle()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.CorrectTitle);
					DisableUserInput(true);

					_titleStickyNote.SetTitleStickyText(
						String.Format(TITLE_STICKY_FORMAT, _pageHeadingText.Replace("\n", " ")));

					var page = _book.ReadablePages[0];
					page.GrayAndDisablePageHeading();
					page.ShowPageHeading(true);

					InitializeCorrectSfx();
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_correctSfx));
					break;
				case 2:
					//69	PAUSE-START-1
					//"Click here to continue."
					//69	PAUSE-START-2
					//"After each page, we'll go to another page of the book."
					StateManager.WaitFor(Delay(1768));
					break;
				case 3:
					_titleStickyNote.Dispose();

					EnableBookTabs();
					RestartOrFinish();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void DisableBookTabs()
		{
			// These null checks cover books built without an index tab.
			if (_book.GlossaryTab != null) _book.GlossaryTab.Disable();
			if (_book.IndexTab != null) _book.IndexTab.Disable();
		}

		private void EnableBookTabs()
		{
			// Tabs are enabled only if their state has not been entered, so an explored tab stays
			// inert.
			if (_book.GlossaryTab != null && !_completedStates.Contains(States.Glossary))
				_book.GlossaryTab.Enable();

			if (_book.IndexTab != null && !_completedStates.Contains(States.Index))
				_book.IndexTab.Enable();
		}

		private void RestartOrFinish()
		{
			if (UnclickedItems() > 0)
			{
				// Resumes HomePage at interaction 9. That step re-enables only the parts still
				// unexplored and plays the closing prompt, without rerunning the intro narration
				// or wiring the page events a second time.
				StateManager.GoToState((int)States.HomePage, 9);
			}
			else
			{
				StateManager.GoToState((int)States.Finish);
			}
		}

		private void InitializeCorrectSfx()
		{
			_correctSfx = InitializeAudio("CorrectSfx", AudioType.BUTTON, AudioRequirement.Required, true);
		}

		/// <summary>
		/// Counts the lesson parts not yet entered: every States value, minus those that never need
		/// a visit for this data set, minus those already recorded as complete. For data set 1 with
		/// no sidebar text, Index and Sidebar are excluded along with Finish and
		/// GlossaryWordClicked. That leaves 12 of the 16 states, and the result falls to 0 once all
		/// 12 have been entered.
		/// </summary>
		private Int32 UnclickedItems()
		{
			List<States> states = Enum.GetValues(typeof(States)).OfType<States>().ToList();
			List<States> acceptable = new List<States>();

			// Data set 1 has no index (HasIndex is false for it), so the Index state is never
			// expected there.
			if (DataSet == 1) { acceptable.Add(States.Index); }

			// The sidebar is optional whenever there is no sidebar text. This uses IsNullOrEmpty,
			// while InitializeBookMedia checks only for null.
			if (String.IsNullOrEmpty(_data.SidebarText))
			{ acceptable.Add(States.Sidebar); }

			acceptable.Add(States.Finish);
			acceptable.Add(States.GlossaryWordClicked);

			// Except works as a set operation, so repeated entries in _completedStates do not
			// change the count.
			var remainingStates = states.Except(acceptable).Except(_completedStates);
			return remainingStates.Count();
		}
		#endregion

		#region State 7 - Headings
		[State((int)States.Headings)]
		public void State7_Headings()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.Headings);
					DisableUserInput(true);

					DisableBookTabs();

					_headingStickyNoteImage = InitializeGraphic("CrumpledPaper", null, false, true);

					//150	SORT-INSTRUCTIONS-7
					//"Here's how you do it.
					//First, think about what questions are on the rest of this page.
					//What words do you see?
					//What other questions do the words make you think of?
					//What do the charts and pictures tell you?
					//Think about how the title on this page tells you the main thing being written about.
					//Drop the title on the crumpled paper.
					//When you need to look at the title again, you can click on the crumpled paper during the other activities to see a sticky note with the title on it.
					//Once you put a title on the crumpled paper, it will stay there for this page of the book."
					_instruct17 = InitializeAudio("Instruct17", AudioType.SFX, AudioRequirement.Required, true);

					//219	INFORMATIONAL-MODEL-11
					//"The medium words spread out across the page are the different section headings.
					//They tell you what topic this part of the page is about.
					//What is the title or topic of the first section on this page? What is the title or topic of the second section? How about the third? Keep coming up if you need more sections.
					//If you have to, you can put the title on top of the part on the paper that has the heading and then compare the heading below to see if it tells the main topic.
					//You can set the title aside to the side of the paper."
					_instruct18 = InitializeAudio("Instruct18", AudioType.SFX, AudioRequirement.Required, true);

					//220	INFORMATIONAL-MODEL-12
					//"Now drag the heading you just identified onto the top of the part of the paper that has the heading."
					InitializeInstruct15();

					_instruct18And15 = InitializeAudioSequence(_instruct18, _instruct15);

					UnhighlightRemainingBookParts();
					_book.ReadablePages.ToList().ForEach((page) => page.HighlightSectionHeadings());
					break;
				case 1:
					_headingStickyNote = InitializeStickyNote(_headingStickyNote, _headingStickyNoteImage,
						"Headings", "Tell you the topic of each section.\n\nUse them to know what part of the text has an answer to your question.",
						"Title", "Heading");

					_headingStickyNoteImage.Location = _data.HeadingStickyNoteLocations[DataSet - 1];

					// If the title was already placed correctly earlier, the heading note also
					// shows the title from the data.
					if (_completedStates.Contains(States.TitlePlacement)
						&& _completedStates.Contains(States.TitlePlacement)
						&& _completedStates.Contains(States.CorrectTitle))
					{
						_headingStickyNote.SetTitleStickyText(
							String.Format(TITLE_STICKY_FORMAT, _data.GetPageHeading()));
					} 
				
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct17));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct18));

					_book.ReadablePages.ToList().ForEach((page) =>
						{
							page.SectionHeadingPressBegan += SectionHeadingPressBegan;
							page.SectionHeadingPressEnded += SectionHeadingPressEnded;

							// The same pattern applies here. Everything is disabled, then only the
							// section headings are enabled, and then DisableSectionHeadings(true)
							// is applied as the final setting.
							page.Disable();
							page.EnableSectionHeadings();
							page.DisableSectionHeadings(true);
						});
					break;
				case 3:
					EnableUserInput(15000, false);
					StateManager.GoToState((int)States.HeadingPlacement);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void SectionHeadingPressBegan(Object s, SectionHeadingEventArgs args)
		{
			_clickedHeading = s as IText;
			_clickedHeading.Dragging.IsEnabled = true;
			// Sets the registration point to the offset between the heading's top-left corner on
			// screen and the press point. Dragging then moves the heading relative to where the
			// child grabbed it, instead of snapping its corner to the cursor.
			_clickedHeading.RegPoint = new Point(_clickedHeading.ScreenX, 
				_clickedHeading.ScreenY).GetOffset(args.Point);

			_oldParentSprite = _clickedHeading.ParentSprite;
			_oldZIndex = _clickedHeading.ZIndex;
			_clickedHeading.ZIndex = 100;
			_oldLocation = _clickedHeading.Location;
			_clickedHeading.ChangeParentTo(null, true);

			// The heading was just detached from its parent, so its stored location is still
			// relative to that parent. Adding the parent's location converts it back to screen
			// space, and adding the RegPoint keeps the grab point under the cursor. For example, a
			// parent at (100,200), a heading at (10,5) and a grab offset of (30,8) give (140,213).
			_clickedHeading.Location = _oldParentSprite.Location + _oldLocation + _clickedHeading.RegPoint;

			_book.ReadablePages.ToList().ForEach((p) => p.HighlightSectionHeadings());
		}

		private void SectionHeadingPressEnded(Object s, SectionHeadingEventArgs args)
		{
			IText heading = s as IText;
			// The registration point goes back to zero before the heading is reparented, so the
			// restored _oldLocation means the same point it did before the press.
			heading.RegPoint = new Point(0, 0);
			heading.Dragging.IsEnabled = false;

			heading.ZIndex = _oldZIndex;
			heading.ChangeParentTo(_oldParentSprite, true);

			// Location must be read before it is reset on the next line, because after the drag it
			// still holds where the heading was dropped. Swapping these two lines would always
			// test the original position.
			var cursorPos = heading.Location;
			heading.Location = _oldLocation;

			if (WithinBounds(cursorPos, _headingStickyNote.HeadingBox))
			{
				StateManager.GoToState((int)States.CorrectHeading);
			}
		}
		#endregion

		#region State 8 - Heading Placement
		[State((int)States.HeadingPlacement)]
		public void State8_HeadingPlacement()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.HeadingPlacement);
					break;
				case 1:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct15));

					// Repeats play instruct18 followed by instruct15.
					AudioManager.SetLastInstruction(_instruct18And15);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State 9 - Correct Heading
		[State((int)States.CorrectHeading)]
		public void State9_CorrectHeading()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.CorrectHeading);

					// The dropped heading is made visible again before its text is copied onto the
					// note.
					_clickedHeading.Visible = true;
					DisableUserInput(true);
					_headingStickyNote.SetSectionHeadingStickyText(
						String.Format(HEADING_STICKY_FORMAT, _clickedHeading.GetText()));

					//57	PRACTICE-TARGET
					//"These are headings."
					InitializeCorrectSfx();
					// Data sets 1, 4 and 5 use Instruct20 and all others use Instruct19. The
					// audio-start and audio-stop handlers react to both names.
					_theseAreHeadings = InitializeAudio(
						DataSet == 1 || DataSet == 4 || DataSet == 5 ? "Instruct20" : "Instruct19", 
						AudioType.SFX, AudioRequirement.Required, true);
					break;
				case 1:
					StateManager.WaitFor(AudioManager.Play(_correctSfx));
					break;
				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_theseAreHeadings));
					break;
				case 3:
					// Headings are grayed only after the success audio, which flashes the clicked
					// heading.
					_book.ReadablePages.ToList().ForEach((page) => page.GraySectionHeadings());

					_headingStickyNote.Dispose();
					EnableBookTabs();
					RestartOrFinish();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State 10 - Visual Aids
		[State((int)States.VisualAids)]
		public void State10_VisualAids()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.VisualAids);
					DisableUserInput(true);

					_visualAidStickyNoteImage = InitializeGraphic("YellowPaper", null, false, true);

					//312	INFORMATIONAL-MODEL-19
					//"What pictures or charts do you see on this page?
					//Charts, graphs, maps and pictures all give important information.
					//Listen to what this pop-up says their names are."
					_instruct21 = InitializeAudio("Instruct21", AudioType.SFX, AudioRequirement.Required, true);

					
					UnhighlightRemainingBookParts();
					_book.ReadablePages.ToList().ForEach((page) =>
						{
							page.HighlightImages();
							page.HighlightCaptions();
							page.HighlightChart();
						});
					break;
				case 1:
					_visualAidStickyNote = new StickyNote(this, _visualAidStickyNoteImage,
						"Photos and Charts",
						"Give important information.\n\n" +
						"Captions: text that explains what you see.");

					_visualAidStickyNoteImage.Location = _data.VisualAidStickyNoteLocations[DataSet - 1];
					_visualAidStickyNoteImage.ZIndex = (int)Layers.CrumpledPaper;

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21));
					break;
				case 2:
					_visualAidStickyNote.Dispose();

					_book.ReadablePages.ToList().ForEach(
						(page) =>
						{
							page.GrayPhotosAndCaptions();
							page.GrayChart();
							page.DisablePhotos();
							page.DisableCaptions();
							page.DisableChart();
						});

					RestartOrFinish();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State 11 - Bold Words
		[State((int)States.BoldWords)]
		public void State11_BoldWords()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.BoldWords);
					DisableUserInput(true);

					_boldWordStickyNoteImage = InitializeGraphic("YellowPaper", null, false, true);

					_instruct22 = InitializeAudio("Instruct22", AudioType.SFX,
						AudioRequirement.Required, true);

					_instruct23 = InitializeAudio("Instruct23", AudioType.SFX,
						AudioRequirement.Required, true);

					UnhighlightRemainingBookParts();
					_book.ReadablePages.ToList().ForEach((page) => page.HighlightGlossaryWords(_data.GlossaryWords.Keys.ToList()));

					break;
				case 1:
					_boldWordStickyNote = new StickyNote(this, _boldWordStickyNoteImage,
						"Bold Words",
						"Important words to learn and understand.\n\n" +
						"They are also in the glossary.");

					_boldWordStickyNoteImage.Location = _data.BoldWordStickyNoteLocations[DataSet - 1];
					_boldWordStickyNoteImage.ZIndex = (int)Layers.CrumpledPaper;
					break;
				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct22));
					break;
				case 3:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct23));
					break;
				case 4:
					_boldWordStickyNote.Dispose();

					_book.ReadablePages.ToList().ForEach((page) => page.GrayParagraphs());

					RestartOrFinish();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State 12 - Sidebar
		[State((int)States.Sidebar)]
		public void State12_Sidebar()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.Sidebar);
					DisableUserInput(true);
					//"A page in a book may have text in the margin on the side called a sidebar.
					//You can click on the side bar to read more about the topic for this page."
					_instruct24 = InitializeAudio("Instruct24", AudioType.SFX, AudioRequirement.Required, true);

					_sidebarStickyNoteImage = InitializeGraphic("YellowPaper", null, false, true);
					
					UnhighlightRemainingBookParts();
					
					_book.ReadablePages.ToList().ForEach((page) => page.HighlightSidebar(false));
					
					break;
				case 1:
					_sidebarStickyNote = new StickyNote(this, _sidebarStickyNoteImage,
						"Sidebar", "Text in the side margin of a page.\n\nGives you more information about the main topic.");

					_sidebarStickyNoteImage.Location = _data.SidebarStickyNoteLocations[DataSet - 1];
					_sidebarStickyNoteImage.ZIndex = (int)Layers.CrumpledPaper;

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct24));
					break;
				case 2:
					_book.ReadablePages.ToList().ForEach((page) => page.GraySidebar());
					_sidebarStickyNote.Dispose();

					RestartOrFinish();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State 13 - Glossary
		[State((int)States.Glossary)]
		public void State13_Glossary()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.Glossary);
					DisableUserInput(true);

					DisableBookTabs();

					//313	INFORMATIONAL-EVENT-15
					//"Click on the tab marked "Glossary" to use the glossary."
					_instruct25 = InitializeAudio("Instruct25", AudioType.SFX, AudioRequirement.Required, true);
					
					//314	INFORMATIONAL-EVENT-16
					//"Words that are written in bold type also appear in a glossary.
					//The glossary is found at the back of a book.
					//In the glossary, words, like jeans, are listed in alphabetical order and their definitions are given."
					_instruct26 = InitializeAudio("Instruct26", AudioType.SFX, AudioRequirement.Required, true);

					//315	INFORMATIONAL-CONSTRAINT-4
					//"When you are finished reading the glossary, click on the quote marks (") in the top left corner to close it."
					_instruct27 = InitializeAudio("Instruct27", AudioType.SFX, AudioRequirement.Required, true);

					// The glossary flashes only while instruct26 plays and is left highlighted
					// when it stops.
					_instruct26.Started += (s, e) => _book.Glossary.StartFlashing();
					_instruct26.Stopped += (s, e) => {_book.Glossary.StopFlashing();
						_book.Glossary.Highlight();}; 

					_glossaryStickyNoteImage = InitializeGraphic("YellowPaper", null, false, true);
					// Back-arrow sprites are created again on each visit, because the press
					// handler disposes of the previous ones.
					_backArrow = InitializeGraphic("BackArrow", null, false, true);
					_backArrowHi = InitializeGraphic("BackArrowHi", _backArrow, false, true);
					break;
				case 1:
					_book.GlossaryTab.Unhighlight();
					if (_book.IndexTab != null) { _book.IndexTab.Unhighlight(); }

					_book.TurnTo(ContentType.Glossary);
					InitializeBackArrow(States.Glossary);

					_glossaryStickyNote = new StickyNote(this, _glossaryStickyNoteImage,
						"Glossary", "Usually found in the back of a book.\n\nAll bold words and their definitions.\n\n" +
						"Words are listed in alphabetical order.");

					_glossaryStickyNoteImage.Location = _data.GlossaryStickyNoteLocation;
					_glossaryStickyNoteImage.ZIndex = (int)Layers.CrumpledPaper;

					_book.Glossary.GlossaryDefinitionPressBegan += (s, e) => (s as IText).Unhighlight();
					_book.Glossary.GlossaryDefinitionPressEnded += (s, e) => (s as IText).Highlight();
					_book.Glossary.GlossaryDefinitionPressed += (s, e) =>
					{
						_clickedGlossaryWord = s as IText;
						StateManager.GoToState((int)States.GlossaryWordClicked);
					};

					_book.Glossary.Enable();
					_book.Glossary.Highlight();
					break;
				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct25));
					break;
				case 3:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct26));
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct27));
					break;
				case 5:
					_book.GlossaryTab.Disable();
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void InitializeBackArrow(States state)
		{
			_backArrow.Visible = true;

			_backArrow.HighlightSprite = _backArrowHi;
			_backArrowHi.RegPoint = new Point(10, 10);

			_backArrow.Location = new Point(50, 35);

			_backArrow.PressBegan += (s, e) => _backArrow.Unhighlight();
			_backArrow.PressEnded += (s, e) => _backArrow.Highlight();

			// The press handler is chosen by the caller's state. The glossary handler disposes of
			// the glossary note and the index handler disposes of the index note.
			if (state == States.Glossary)
			{
				_backArrow.Pressed += BackArrowOnPressed;
			}
			else
			{
				_backArrow.Pressed += IndexBackArrowOnPressed;
			}

			_backArrow.Highlight();
			_backArrow.Enable();
		}

		private void BackArrowOnPressed(Object sender, PressEventArgs pressEventArgs)
		{
			// The handler unsubscribes before disposing, so the arrow cannot trigger a return
			// twice.
			_backArrow.Pressed -= BackArrowOnPressed;

			_glossaryStickyNote.Dispose();
			_backArrow.Dispose();

			_book.TurnTo(ContentType.Section);

			RestartOrFinish();
		}

		private void IndexBackArrowOnPressed(Object sender, PressEventArgs e)
		{
			_backArrow.Pressed -= IndexBackArrowOnPressed;

			_indexStickyNote.Dispose();
			_backArrow.Dispose();

			// Leaving the index re-enables the tabs whose states have not been entered. Leaving
			// the glossary does not call this.
			EnableBookTabs();

			_book.TurnTo(ContentType.Section);

			RestartOrFinish();
		}
		#endregion

		#region State 14 - Glossary word clicked
		[State((int)States.GlossaryWordClicked)]
		public void State14_GlossaryWordClicked()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.GlossaryWordClicked);
					DisableUserInput(true);

					_clickedGlossaryWords++;

					// Disabling the word stops it from being clicked and counted again, which
					// keeps _clickedGlossaryWords from going past the real number of distinct
					// words.
					_clickedGlossaryWord.Disable();
					_clickedGlossaryWord.Unhighlight();
					//372	INSTRUCTIONAL-EVENT-35
					//"Click on the back arrow to return to the textbook when you are done reading."
					_instruct36 = InitializeAudio("Instruct36", AudioType.SFX, AudioRequirement.Required, true);
					break;
				case 1:
					StateManager.WaitFor(_book.Glossary.PlayGlossaryAndDefinition(_clickedGlossaryWord));
					break;
					case 2:
					// Each glossary word is disabled once it is clicked, so this counter reaches
					// the number of glossary keys only after every word has been heard once.
					// Interaction 3 is skipped on purpose, so playback goes straight to the
					// back-arrow prompt.
					if (_clickedGlossaryWords >= _data.GlossaryWords.Keys.Count)
					{
						StateManager.GoToInteraction(4);
					}
					else
					{
						// Returns to the glossary at interaction 5, which turns input back on
						// without replaying the three glossary instructions.
						StateManager.GoToState((int)States.Glossary, 5);				
					}
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct36));
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State 15 - Index
		[State((int)States.Index)]
		public void State15_Index()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					StateComplete(States.Index);
					DisableUserInput(true);

					DisableBookTabs();

					//316	INFORMATIONAL-EVENT-17
					//"If you know you need to know about a subject, like charts, you can look in the index instead of the glossary.
					//The index is just like the glossary, but for subjects and a few other things.
					//In the index, words are listed in alphabetical order and we also give the page numbers to turn to.
					//Click on the tab marked "Index" to show the index."
					_instruct28 = InitializeAudio("Instruct28", AudioType.SFX, AudioRequirement.Required, true);

					
					//317	INFORMATIONAL-EVENT-18
					//"Click on the subject of the index we talked about before so we can look at what's written about that subject."
					_instruct29 = InitializeAudio("Instruct29", AudioType.SFX, AudioRequirement.Required, true);

					
					//318	INFORMATIONAL-EVENT-19
					//"The subject we clicked is "charts, comparison." When a page has a number that's written another way, like here, the number tells us about a chart on that page."
					_instruct30 = InitializeAudio("Instruct30", AudioType.SFX, AudioRequirement.Required, true);

					
					//319	INFORMATIONAL-EVENT-20
					//"Let's turn to the page "[page title]" where the subject of the index colors is written about."
					_instruct31 = InitializeAudio("Instruct31", AudioType.SFX, AudioRequirement.Required, true);

					
					//320	INFORMATIONAL-EVENT-21
					//"On the page, we can see the chart the index tells us about."
					_instruct32 = InitializeAudio("Instruct32", AudioType.SFX, AudioRequirement.Required, true);

					_indexStickyNoteImage = InitializeGraphic("YellowPaper", null, false, true);
					_backArrow = InitializeGraphic("BackArrow", null, false, true);
					_backArrowHi = InitializeGraphic("BackArrowHi", _backArrow, false, true);
					break;
				case 1:
					_book.GlossaryTab.Unhighlight();
					_book.IndexTab.Unhighlight();

					_book.TurnTo(ContentType.Index);
					InitializeBackArrow(States.Index);

					_indexStickyNote = new StickyNote(this, _indexStickyNoteImage,
						"Index", "Found at the back of the book.\n\nLists names, important words, and subjects in the book in alphabetical order.\n\n" +
						"Gives you the page number to turn to.");

					_indexStickyNoteImage.Location = _data.IndexStickyNoteLocation;
					_indexStickyNoteImage.ZIndex = (int)Layers.CrumpledPaper;
					break;
				case 2:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct28));
					break;
				case 3:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct29));
					break;
				case 4:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct30));
					break;
				case 5:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct31));
					break;
				case 6:
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct32));
					break;
				case 7:
					_book.IndexTab.Disable();
					_book.IndexTab.Unhighlight();
					EnableUserInput(15000, false);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State 16 - Finish
		[State((int)States.Finish)]
		public void State16_Finish()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					//323	INFORMATIONAL-CONSTRAINT-6
					//"When you are ready to go on, we will close the textbook
					//so you can learn more about others ways to use the textbooks to figure out how to do something.
					//We can go to other activities that aren't textbooks.
					//We can go to activities about using machines or using manuals to solve problems too.
					//There are lots of different kinds of activities to learn more information from."
					_instruct33 = InitializeAudio("Instruct33", AudioType.SFX, AudioRequirement.Required, true);

					//this sound is from SystemsThinkingMap activity
					_moveOn = InitializeAudio("MoveOn", AudioType.SFX, AudioRequirement.Required, true);
					break;
				case 1:
					// The book is disposed before the bookcase and cover are shown again. The
					// cover stays disabled so it cannot reopen the book.
					_book.Dispose();
					NavBar.EnableButton(NavBarButton.MoveOn, false);
					_bookcase.Visible = true;

					_textbookCover.Disable();
					_textbookCover.Visible = true;

					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct33));

					break;
				case 2:
					EnableUserInput(15000, false);
					StateManager.WaitFor(AudioManager.PlayInstruction(_moveOn));
					break;
				case 3:
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		#region State 17 - Display Badge
		[State(17)]
		public void State17()
		{ 
			switch (StateManager.Interaction)
			{
				case 0:
					StateManager.WaitFor(AudioManager.Play(_correctSfx));
					break;
				case 1:
					// Plays the success sound, then continues CorrectTitle from interaction 2,
					// skipping its setup and its own sound.
					StateManager.GoToState((int)States.CorrectTitle, 2);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		#endregion

		/// <summary>
		/// Every state calls this in its interaction 0, so a part counts as explored as soon as its
		/// state is entered, not when it finishes. Entering a state more than once adds duplicate
		/// entries, and Contains and Except both tolerate them.
		/// </summary>
		private void StateComplete(States state)
		{
			_completedStates.Add(state);
		}

		private Boolean IsStateComplete(States state)
		{
			return _completedStates.Contains(state);
		}

		private enum States
		{
			/// <summary>
			/// The values match the numbers in the State attributes and in the GoToState calls, so
			/// renumbering breaks navigation. UnclickedItems also enumerates every value here.
			/// </summary>
			Intro = 1,
			TableOfContents = 2,
			HomePage = 3,
			Title = 4,
			TitlePlacement = 5,
			CorrectTitle = 6,
			Headings = 7,
			HeadingPlacement = 8,
			CorrectHeading = 9,
			VisualAids = 10,
			BoldWords = 11,
			Sidebar = 12,
			Glossary = 13,
			GlossaryWordClicked = 14,
			Index = 15,
			Finish = 16
		}

		#region Overrides
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			// Audio events are keyed by clip name and gated on the current state, so a clip that
			// plays in more than one state only drives the visuals meant for the matching state.
			switch (e.Audio.AudioName)
			{
				case "ClickSection1":
					if (StateManager.State == (int)States.TableOfContents)
					{ _book.ToC.StartFlashingSectionHeading(1); }

					break;

				// Highlighting starts with the closing HomePage prompt, which runs after the parts
				// were enabled in interaction 9.
				case "Instruct12":
				case "Instruct37":
					if (StateManager.State == (int)States.HomePage)
					{ HighlightRemainingBookParts(); }

					break;

				case "Instruct14":
					if (StateManager.State == (int)States.Title)
					{
						_book.ReadablePages.ToList().ForEach((page) => page.StartFlashingPageHeading());
					}
					
					break;

				// The same clip is used in both placement states. The state decides which sticky
				// note blinks.
				case "Instruct15":
					if (StateManager.State == (int)States.TitlePlacement)
					{ _titleStickyNote.StartBlinking(1); }

					if (StateManager.State == (int)States.HeadingPlacement)
					{ _headingStickyNote.StartBlinking(2); }

					break;

				case "Instruct18":
					if (StateManager.State == (int)States.Headings)
					{
						_book.ReadablePages.ToList().ForEach((page) => page.StartFlashingSectionHeadings());
					}

					break;

				case "Instruct19":
				case "Instruct20":
					if (StateManager.State == (int)States.CorrectHeading)
					{
						_book.ReadablePages.ToList().ForEach((page) => page.StartFlashingSectionHeadings(_clickedHeading, true));
					}

					break;

				case "Instruct23":
					if (StateManager.State == (int)States.Intro)
					{ _book.GlossaryTab.Highlight(); }

					break;

				case "Instruct24":
					if (StateManager.State == (int)States.Sidebar)
					{ _sidebar.Highlight(); }

					break;

				case "Instruct25":
					if (StateManager.State == (int)States.Glossary)
					{ _book.GlossaryTab.Unhighlight(); }

					break;

				case "Instruct27":
					if (StateManager.State == (int)States.Glossary)
					{ _backArrow.StartFlashing(); }

					break;

				case "Instruct28":
					if (StateManager.State == (int)States.Index)
					{ _book.IndexTab.Unhighlight(); }

					break;

				case "Instruct32":
					if (StateManager.State == (int)States.Index)
					{ _backArrow.StartFlashing(); }
					break;

				case "MoveOn":
					if (StateManager.State == (int)States.Finish)
					{ NavBar.StartFlashing(NavBarButton.MoveOn); }

					break;

				case "Instruct36":
					if (StateManager.State == (int)States.GlossaryWordClicked)
					{ _backArrow.StartFlashing(); }

					break;
			}
			// The base handler runs after the activity-specific reactions.
			base.AudioManager_AudioStarted(sender, e);
		}

		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{
			switch (e.Audio.AudioName)
			{
				case "Instruct14":
					if (StateManager.State == (int)States.Title)
					{
						 _book.ReadablePages.ToList().ForEach(
						(page) =>
						{
							page.StopFlashingPageHeading();
							page.HighlightPageHeading();
						});
					}
					break;

				case "Instruct15":
					if (StateManager.State == (int)States.TitlePlacement)
					{ _titleStickyNote.StopBlinking(); }

					if (StateManager.State == (int)States.HeadingPlacement)
					{ _headingStickyNote.StopBlinking(); }
					break;

				case "Instruct18":
					if (StateManager.State == (int)States.Headings)
					{
						_book.ReadablePages.ToList().ForEach(
						(page) =>
						{
							page.StopFlashingSectionHeadings();
							page.HighlightSectionHeadings();
						});
					}

					break;

				case "Instruct19":
				case "Instruct20":
					if (StateManager.State == (int)States.CorrectHeading)
					{
						_book.ReadablePages.ToList().ForEach((page) => page.StopFlashingSectionHeadings(_clickedHeading, true));
					}

					break;

				case "Instruct23":
					if (StateManager.State == (int)States.Intro)
					{ _book.GlossaryTab.Unhighlight(); }

					break;

				case "Instruct24":
					if (StateManager.State == (int)States.Sidebar)
					{ _sidebar.Unhighlight(); }

					break;

				case "Instruct27":
					if (StateManager.State == (int)States.Glossary)
					{
						_backArrow.StopFlashing();
						_backArrow.Highlight();
					}

					break;

				case "Instruct32":
					if (StateManager.State == (int)States.Index)
					{
						_backArrow.StopFlashing();
						_backArrow.Highlight();
					}
					break;

				case "MoveOn":
					if (StateManager.State == (int)States.Finish)
					{ NavBar.StopFlashing(NavBarButton.MoveOn); }
					break;

				case "Instruct36":
					if (StateManager.State == (int)States.GlossaryWordClicked)
					{
						_backArrow.StopFlashing();
						_backArrow.Highlight();
					}
					break;

			}
			// The base handler runs after the activity-specific reactions.
			base.AudioManager_AudioStopped(sender, e);
		}

		public override void OnMoveOnButton()
		{
			DisableUserInput(true);

			LetsGo();

			base.OnMoveOnButton();
		}

		#endregion
	}
}
