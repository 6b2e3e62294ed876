/*
 * Lays out, layers and wires up the activity's on-screen elements, then shows or hides groups of
 * them as the activity moves between screens. ConfigureMediaISMQ sets up the story, map-piece and
 * test screens. ConfigureMediaTTC sets up a six-page book with audio-driven highlighting and calls
 * ConfigureMiniPageBar to build a sliding strip of page thumbnails. The Show/Hide/Place methods
 * rely on the positions, z-order and handlers set by those configure methods, so one of them must
 * run first. Shared state steers them: DataSet picks layouts and item types, _answered gates what
 * can be pressed again, and _selectedIndex picks the test title.
 */
using System;
using ValneRex.Attributes;
using ValneRex.Enum;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Primitives;
using ValneRex.Manager;
using ValneRex.Event;
using System.Linq;

namespace SelvoVel.MapItOut
{
	public partial class MapItOut : Activity
	{
		/// <summary>
		/// DataSet picks the story icon (7, 5 or any other value), the illustration location tables
		/// (7 or any other value) and whether each test item is a text (3, 5, 7) or a scaled
		/// illustration (others). The loop indexes 0 through 4 of every per-piece array and
		/// location table, so each must hold at least five entries; only _displayText is allowed to
		/// be shorter.
		/// </summary>
		private void ConfigureMediaISMQ()
		{
			SetLocation(this._background, Point.Origin);
			this._background.ZIndex = 0;
			this._testingBackground.ZIndex = MapItOut.Z_BACKGROUND_2;
			SetLocation(this._dimScreen, Point.Origin);
			this._dimScreen.ZIndex = MapItOut.Z_DIM_SCREEN;
			SetLocation(this._storyBackground, new Point(18.0, 25.0));
			switch (DataSet)
			{
				case 7:
					SetLocation(this._oldDogIcon, new Point(532.0, 375.0));
					break;
				case 5:
					SetLocation(this._firstPlaceIcon, new Point(530.0, 385.0));
					break;
				default:
					SetLocation(this._notMiceIcon, new Point(475.0, 248.0));
					break;
			}
			this.Disable(this._decisionButton);
			// The registration point sits at the top middle, for example (60, 0) for a 120-wide
			// button, so the location given later in ShowTestPieceScreen is relative to that
			// point.
			this._decisionButton.RegPoint = new Point(this._decisionButton.Width / 2.0, 0.0);
			this.Hide(this._decisionButton);
			this._decisionButton.ZIndex = Z_VIDEO;
			this._decisionButton.Pressed += DecisionButtonPressed;
			SetLocation(this._storyMapArrows, new Point(255.0, 140.0));
			SetLocation(this._storyMapButton, new Point(280.0, 6.0));
			SetLocation(this._testingBackground, new Point(80.0, 33.0));
			this._closeButton.ZIndex = Z_VIDEO;
			SetLocation(this._closeButton, new Point(672.0, 39.0));
			this._closeButton.Pressed += CloseTestScreen;
			for (var i = 0; i < 5; i++)
			{
				MapPieceButton(this._smallPieces[i], i);
				SetLocation(this._smallPieces[i], this._smallPieceLocations[i]);
				SetLocation(this._largePieces[i], this._largePieceLocations[i]);
				switch (DataSet)
				{
					case 7:
						SetLocation(this._smallIllustrations[i], this._smallIllustrationLocations2[i]);
						SetLocation(this._largeIllustrations[i], this._largeIllustrationLocations2[i]);
						break;
					default:
						SetLocation(this._smallIllustrations[i], this._smallIllustrationLocations[i]);
						SetLocation(this._largeIllustrations[i], this._largeIllustrationLocations[i]);
						break;
				}
				this._smallPieces[i].ZIndex = 20;
				this._largePieces[i].ZIndex = Z_LARGE_PIECES;
				this._smallIllustrations[i].ZIndex = Z_SMALL_ILLUSTRATIONS;
				this._largeIllustrations[i].ZIndex = Z_LARGE_ILLUSTRATIONS;
				// _displayText may have fewer than five entries, so entries past its end are
				// skipped instead of throwing.
				if (i < _displayText.Length)
				{
					this._displayText[i].ZIndex = Z_SMALL_ILLUSTRATIONS;
				}
				switch (DataSet)
				{
					// Cases 3, 5 and 7 differ only in their location table. Storing the index in
					// Vars lets the shared TestTextPressBegan and TestTextPressed handlers tell
					// which of the five texts fired.
					case 3:
						this._testText[i].RegPoint = new Point(this._testText[i].Width / 2.0, 0.0);
						SetLocation(this._testText[i], this._testTextLocations3[i]);
						this._testText[i].ZIndex = MapItOut.Z_MENU_ILLUSTRATIONS;
						this._testText[i].Vars ["index"] = i;
						this._testText[i].PressBegan += TestTextPressBegan;
						this._testText[i].Pressed += TestTextPressed;
						this._testText[i].Enable();
						break;
					case 5:
						this._testText[i].RegPoint = new Point(this._testText[i].Width / 2.0, 0.0);
						SetLocation(this._testText[i], this._testTextLocations5[i]);
						this._testText[i].ZIndex = MapItOut.Z_MENU_ILLUSTRATIONS;
						this._testText[i].Vars["index"] = i;
						this._testText[i].PressBegan += TestTextPressBegan;
						this._testText[i].Pressed += TestTextPressed;
						this._testText[i].Enable();
						break;
					case 7:
						this._testText[i].RegPoint = new Point(this._testText[i].Width / 2.0, 0.0);
						SetLocation(this._testText[i], this._testTextLocations7[i]);
						this._testText[i].ZIndex = MapItOut.Z_MENU_ILLUSTRATIONS;
						this._testText[i].Vars ["index"] = i;
						this._testText[i].PressBegan += TestTextPressBegan;
						this._testText[i].Pressed += TestTextPressed;
						this._testText[i].Enable();
						break;
					default:
						// Resizing comes before the registration point is computed, so the centre
						// uses the scaled width rather than the original one.
						this._testIllustrations[i].Resize(_testIllustrationScaleFactors[i]);
						this._testIllustrations[i].RegPoint = new Point(this._testIllustrations[i].Width / 2.0, 0.0);
						SetLocation(this._testIllustrations[i], this._testIllustrationLocations[i]);
						this._testIllustrations[i].ZIndex = MapItOut.Z_MENU_ILLUSTRATIONS;
						this._testIllustrations[i].Vars["index"] = i;
						this._testIllustrations[i].PressBegan += TestIllustrationPressBegan;
						this._testIllustrations[i].Pressed += TestIllustrationPressed;
						this._testIllustrations[i].Enable();
						break;
				}
				// Every title gets the same spot; ShowTestPieceScreen shows only the title at
				// _selectedIndex, so they never overlap on screen.
				SetLocation(this._testTitles[i], new Point(222.0, 0.0));
				this._testTitles[i].ZIndex = MapItOut.Z_MENU_TITLES;
			}
			this._storyMapIcon.PressBegan += StoryMapIconPressBegan;
			this._storyMapIcon.Pressed += StoryMapIconPressed;
			this._storyMapIcon.Enable();
			// The question bubble and all three answer bubbles share one handler.
			this._questionBubble.Pressed += AnotherTypePressed;
			this._answerBubble1.Pressed += AnotherTypePressed;
			this._answerBubble2.Pressed += AnotherTypePressed;
			this._answerBubble3.Pressed += AnotherTypePressed;
			this._answerBubble1.Enable();
			this._answerBubble2.Enable();
			this._answerBubble3.Enable();
			this._questionBubble.Enable();
		}

		/// <summary>
		/// Each Page pairs a page graphic, a _ttcPage media item, a 16-point text and a (50, 30)
		/// text offset. The six pages form a 739 by 579 book at (39, 15), drawn at z 100.
		/// ConfigureMiniPageBar copies the book's pages, so it is called last, after _ttc is
		/// assigned.
		/// </summary>
		private void ConfigureMediaTTC()
		{
			this._background.Location = Point.Origin;
			SetLocation(this._questionBox, new Point(59.0, 211.0));
			SetLocation(this._questionText, new Point(100.0, 230.0));
			SetLocation(this._answerText1, new Point(125.0, 280.0));
			SetLocation(this._answerText2, new Point(125.0, 330.0));
			SetLocation(this._answerText3, new Point(125.0, 380.0));
			SetLocation(this._answerBubble1, new Point(110.0, 278.0));
			SetLocation(this._answerBubble2, new Point(110.0, 328.0));
			SetLocation(this._answerBubble3, new Point(110.0, 378.0));
			this._questionText.SetHighlightColor(MapItOut.BLUE);
			// Interrupting all audio first keeps the question audio from overlapping narration or
			// an earlier replay.
			this._questionText.Pressed += delegate {
				AudioManager.InterruptAllAudio();
				AudioManager.Play(GetTTCAudio(MapItOut.TTC_AUDIO.QUESTION));
			};
			this._answerBubble1.Pressed += AnswerPressedTTC;
			this._answerBubble2.Pressed += AnswerPressedTTC;
			this._answerBubble3.Pressed += AnswerPressedTTC;
			this._questionText.Enable();
			this._answerBubble1.Enable();
			this._answerBubble2.Enable();
			this._answerBubble3.Enable();
			SetLocation(this._backgroundMask, Point.Origin);
			this._backgroundMask.ZIndex = Z_VIDEO;
			SetLocation(this._arrowLeft, new Point(10.0, 48.0));
			SetLocation(this._arrowRight, new Point(735.0, 48.0));
			this._arrowLeft.ZIndex = Z_VIDEO;
			this._arrowRight.ZIndex = Z_VIDEO;
			Page[] smallPages = new Page[] {
				new Page(_page1, _ttcPage1, InitializeText("Many animals live in \nMalaysia, including the \nsmall mouse deer. The \npeople of Malaysia like \nto tell stories about one \nclever mouse deer \nnamed Sang Kancil and \nhow he tricked some \ncrocodiles. \n\nOne day, Sang Kancil \ngrew tired of eating the \nleaves along the river \nwhere he lived. He could \nsee some tasty fruit in the \ntrees across the river. He \nwanted to eat it! \n\nBut now he had a problem.\nHe couldn't get across the \nriver because it was full \nof crocodiles.  ", (double)16), new Point(50.0, 30.0)),
				new Page(_page2, _ttcPage2, InitializeText("Sang Kancil thought and \nthought about his problem \nuntil - aha! - he had an idea.  \nHe called out to Sang \nBuaya, the biggest, \nmeanest crocodile. \n\"Sang Buaya! Sang Buaya!\" \nhe called. Slowly, Sang \nBuaya lifted his \nhead out of the water.", (double)16), new Point(50.0, 30.0)),
				new Page(_page3, _ttcPage3, InitializeText("\"Why are you calling my name?\" Sang Buaya asked. \n\"Aren't you afraid that I will eat you?\" \n\"Of course I am afraid of you,\" Sang Kancil answered. \n\"But I have a message from the king. He is \ninviting all of the crocodiles to a big \nfeast and asked me to find out how \nmany of you would like to come. \nCould you please line up across the \nriver? I will walk across all of your \nheads and count you.\"", (double)16), new Point(50.0, 30.0)),
				new Page(_page4, _ttcPage4, InitializeText("Sang Buaya told all \nthe crocodiles about \nthe king's invitation. \nThe crocodiles lined \nup quickly. They \npromised not to eat \nSang Kancil because \nthey wanted to be \ncounted. Sang Kancil \nstepped on Sang \nBuaya's head and \ncounted one. Then he \nstepped on to the next \ncrocodile's head and \ncounted two. Then he \nstepped on to the next \ncrocodile, then the \nnext one, counting \neach one.", (double)16), new Point(50.0, 30.0)),
				new Page(_page5, _ttcPage5, InitializeText("Finally, Sang Kancil \nreached the other side \nof the river and \njumped safely on to \nthe shore. \"Thank \nyou for helping me \nget to my new home!\" \nhe called back to \nSang Buaya. Sang Buaya \nrealized he had \nbeen tricked. He \nwas not happy. \n\"You tricked me!\" \nhe said. \"There \nis no feast, is \nthere?\"", (double)16), new Point(50.0, 30.0)),
				new Page(_page6, _ttcPage6, InitializeText("All the other crocodiles \nwere angry that they had \nbeen tricked too. They \nwere so mad at Sang \nBuaya that they decided \nto never speak to him \nagain. \n\nBut Sang Kancil was very \nhappy. He enjoyed his \nnew home. The fruit turned \nout to be just as tasty as \nhe had lanvaniad.", (double)16), new Point(50.0, 30.0))
			};
			this._ttc = new MapItOutBook(
				activity: this,
				Location: new Point (39.0, 15.0), 
				Width: 739, 
				Height: 579, 
				pages: smallPages,
				Zindex: 100
			);

			// Each page's audio cue points drive HighlightCuePoint, which ties text highlighting
			// to narration.
			foreach (Page p in this._ttc._pages) {
				p.PageAudio.CuePointReached += HighlightCuePoint;
			}

			// The cover takes the book's size and location, 739 by 579 at (39, 15), so it covers
			// the book exactly.
			this._cover.Resize (this._ttc.Width, this._ttc.Height);
			SetLocation (this._cover, this._ttc.Location);
			SetLocation(this._titleTtc, new Point(9.0, 18.0));
			SetLocation(this._author, new Point(19.0, 8.0));
			SetLocation(this._illustratorArt, new Point(19.0, 8.0));

			this._closeButton.Pressed += UnEnlargeMiniPage;
			SetLocation (this._closeButton, new Point (680.0, 35.0));
			// A z of 1099 keeps the close button above the book, which sits at z 100.
			this._closeButton.ZIndex = 1099;
			this._closeButton.Enable ();

			this.Disable (this._decisionButton);
			// _setState 4 or 6 places the decision button lower, at (620, 490); any other value
			// uses (590, 317).
			switch (this._setState) {
			case 4:
			case 6:
				SetLocation (this._decisionButton, new Point (620.0, 490.0));
				break;
			default:
				SetLocation (this._decisionButton, new Point (590.0, 317.0));
				break;
			}
			this._decisionButton.ZIndex = Z_LARGE_PIECES;
			this._decisionButton.Pressed += DecisionButtonPressed;

			this.ConfigureMiniPageBar ();
		}

		/// <summary>
		/// Builds the thumbnail strip from a copy of the book's pages plus a blank leading page,
		/// giving Length + 1 thumbnails (seven for the six-page book). Three thumbnails are in view
		/// at a time. _currentPageOnLeft, from 0 to Length - 3, tracks the leftmost visible one,
		/// and the arrows shift every thumbnail 225 pixels per press.
		/// </summary>
		private void ConfigureMiniPageBar()
		{
			this._miniPages = _ttc.returnCopyOfPages();

			Page[] originalPages = new Page[this._miniPages.Length + 1];

			// The leading entry uses the _page0 graphic with a single-space text at the origin, so
			// index 0 is a blank thumbnail.
			originalPages[0] = new Page(_page0, _ttcPage1, InitializeText(" "), Point.Origin);

			for (int i = 0; i < this._miniPages.Length; i++)
			{
				originalPages[i + 1] = this._miniPages[i];
			}

			this._miniPages = originalPages;

			foreach (Page p in this._miniPages)
			{
				// Each page gets a newly initialized graphic from the same media name and a new
				// text with the same wording and font size. These are the objects that are then
				// shrunk and layered.
				p.PageBackground = InitializeGraphic(p.PageBackground.MediaName);
				p.PageText = InitializeText(p.PageText.GetText(), p.PageText.FontSize);
				p.PageBackground.ZIndex = 5;
				p.setPageSize(200.0, 200.0, 4.0);
				p.PageText.ZIndex = p.PageBackground.ZIndex;
			}

			this._currentPageOnLeft = 0;

			this._arrowLeft.Pressed += delegate {
				// Presses are ignored while the last started slide is still running. All slides
				// share the same 400 duration, so checking only the last one is enough to gate the
				// whole strip.
				if (_miniSliding == null || _miniSliding.IsFinished) {

					if (_currentPageOnLeft > 0)
					{
						_currentPageOnLeft--;
						foreach (Page p in this._miniPages)
						{
							// The target X comes from each page's current position plus 225, which
							// moves the strip right to reveal earlier pages. Y is reset to
							// _miniPagesLoc.Y.
							this._miniSliding = p.SlideTo(new Point(p.PageBackground.Location.X + 225, this._miniPagesLoc.Y), 400);
							StateManager.WaitFor(this._miniSliding);
						}
					}
				}
			};

			this._arrowRight.Pressed += delegate {
				if (_miniSliding == null || _miniSliding.IsFinished)
				{
					// With seven thumbnails, the limit is 7 - 3 = 4, so the strip stops when
					// thumbnails 4, 5 and 6 are in view.
					if (_currentPageOnLeft < this._miniPages.Length - 3)
					{
						_currentPageOnLeft++;
						foreach (Page p in this._miniPages)
						{
							// Subtracting 225 moves every thumbnail left to reveal later pages.
							this._miniSliding = p.SlideTo(new Point(p.PageBackground.Location.X - 225, this._miniPagesLoc.Y), 400);
							StateManager.WaitFor(this._miniSliding);
						}
					}
				}
			};

			for (int i = 0; i < this._miniPages.Length; i ++)
			{
				// The index, the starting size and layer, and an enlarged flag are kept in each
				// graphic's Vars, where the shared EnlargeMiniPage handler can read them per
				// thumbnail.
				this._miniPages[i].PageBackground.Vars["Index"]  = i;
				this._miniPages[i].PageText.SetHighlightColor(MapItOut.BLUE);
				this._miniPages[i].PageBackground.Vars["OrigWidth"] = this._miniPages[i].PageBackground.Width;
				this._miniPages[i].PageBackground.Vars["OrigHeight"] = this._miniPages[i].PageBackground.Height;
				this._miniPages[i].PageBackground.Vars["OrigZIndex"] = this._miniPages[i].PageBackground.ZIndex;
				this._miniPages[i].PageBackground.Vars["HasEnlarged"] = false;
				this._miniPages[i].PageBackground.Pressed += this.EnlargeMiniPage;
				
				// Only the first three thumbnails, the ones in view when _currentPageOnLeft is 0,
				// start out pressable.
				if (i < 3)
				{
					this._miniPages[i].PageBackground.Enable();
				}
			}
		}

		/// <summary>
		/// The loop runs over _smallPieces.Length and indexes _smallIllustrations with the same
		/// index, so that array must be at least as long. _displayText is guarded because it may be
		/// shorter.
		/// </summary>
		private void HideExplainScreen()
		{
			this.Hide(this._storyMapButton);
			for (int i = 0; i < _smallPieces.Length; i++)
			{
				this.Hide(_smallPieces[i]);
				this.Hide(_smallIllustrations[i]);
				if (i < _displayText.Length)
				{
					this.Hide(_displayText[i]);
				}
				this.Hide(this._storyMapArrows);
			}
		}

		/// <summary>
		/// All three story icons are hidden whatever the DataSet, since only one was shown. The
		/// highlight is cleared before hiding so the icon does not reappear highlighted.
		/// _paragraph5 is hidden only when DataSet is 5.
		/// </summary>
		private void HideStoryScreen()
		{
			this.HideIllustrations();
			this._storyMapIcon.Unhighlight();
			this.Hide(this._storyMapIcon);
			this.Hide(this._notMiceIcon);
			this.Hide(this._firstPlaceIcon);
			this.Hide(this._oldDogIcon);
			this.Hide(this._storyBackground);
			this.Hide(this._title);
			this.Hide(this._paragraph1);
			this.Hide(this._paragraph2);
			this.Hide(this._paragraph3);
			this.Hide(this._paragraph4);
			if (DataSet == 5) this.Hide(this._paragraph5);
		}

		private void HideIllustrations()
		{
			foreach (IGraphic g in this._smallIllustrations)
			{
				this.Hide(g);
			}
		}

		/// <summary>
		/// Hides the piece-choosing screen: the arrows, the map button, the small illustrations,
		/// the display texts and the small pieces.
		/// </summary>
		private void HideChoosePieceToAnswerScreen()
		{
			this.Hide(this._storyMapArrows);
			this.Hide(this._storyMapButton);
			this.HideIllustrations();
			this.HideDisplayText();
			foreach (IGraphic g in this._smallPieces)
			{
				this.Hide(g);
			}
		}

		private void HideDisplayText(){
			foreach (IText t in this._displayText) {
				this.Hide (t);
			}
		}

		/// <summary>
		/// The story text objects are created by the Place method on each call, so the paragraph
		/// fields then refer to the newest texts.
		/// </summary>
		private void ShowNotMiceStory()
		{
			this.Show(this._storyBackground);
			this.Show(this._notMiceIcon);
			this.PlaceNotMiceText();
		}

		private void ShowFirstPlaceStory()
		{
			this.Show(this._storyBackground);
			this.Show(this._firstPlaceIcon);
			this.PlaceFirstPlaceText();
		}

		private void ShowOldDogStory()
		{
			this.Show(this._storyBackground);
			this.Show(this._oldDogIcon);
			this.PlaceOldDogText();
		}

		/// <summary>
		/// All small pieces are disabled while this overlay is open; HideTestPieceScreen re-enables
		/// the unanswered ones. The decision button is positioned by its top-middle registration
		/// point at (400, 510).
		/// </summary>
		private void ShowTestPieceScreen()
		{
			foreach (IGraphic g in this._smallPieces)
			{
				g.Disable();
			}
			this.Show(this._dimScreen);
			this.Show(this._testingBackground);
			this.Show(this._closeButton);
			this.Enable(this._closeButton, false);
			this._decisionButton.Location = new Point(400.0, 510.0);
			this.Show(this._decisionButton);
			switch (DataSet)
			{
				case 3:
				case 5:
				case 7:
					for (int i = 0; i < _testText.Length; i ++)
					{
						this.Show(_testText[i]);
						if (!_answered[i])
						{
							// Removing a handler first makes adding it idempotent. In C#, removing
							// a delegate that is not subscribed does nothing, so repeated openings
							// leave exactly one subscription per handler.
							_testText[i].PressBegan -= TestTextPressBegan;
							_testText[i].Pressed -= TestTextPressed;
							_testText[i].PressBegan += TestTextPressBegan;
							_testText[i].Pressed += TestTextPressed;
							_testText[i]._Ungray();
							_testText[i].Enable();
						} else {
							// Answered items lose their handlers, are grayed and are disabled, so
							// they cannot be chosen again.
							_testText[i].PressBegan -= TestTextPressBegan;
							_testText[i].Pressed -= TestTextPressed;
							_testText[i]._Gray();
							_testText[i].Disable();
						}
					}
					break;
				default:
					for (int i = 0; i < _testIllustrations.Length; i ++)
					{
						this.Show(_testIllustrations[i]);
						// Illustration items follow the same rule through Enable and Disable: only
						// unanswered ones can be pressed.
						if (!_answered[i])
							this.Enable(_testIllustrations[i], false);
						else
							this.Disable(_testIllustrations[i]);
					}
					break;
			}
			// _selectedIndex must be a valid index into _testTitles.
			this.Show(this._testTitles[this._selectedIndex]);
		}

		/// <summary>
		/// Resets _incorrectCount to 0 each time the overlay closes, so the count covers only one
		/// opening. Only small pieces whose _answered flag is false are re-enabled; answered ones
		/// stay disabled.
		/// </summary>
		private void HideTestPieceScreen()
		{
			this._incorrectCount = 0;
			for (int i = 0; i < _smallPieces.Length; i ++)
			{
				if (!_answered[i]) _smallPieces[i].Enable();
			}
			this.Hide(this._dimScreen);
			this.Hide(this._testingBackground);
			this.Hide(this._closeButton);
			this.Disable(this._decisionButton);
			this.Hide(this._decisionButton);
			switch (DataSet)
			{
				case 3:
				case 5:
				case 7:
					for (int i = 0; i < _testText.Length; i ++)
					{
						// Highlights are cleared before hiding so items reappear plain the next
						// time the overlay opens.
						this._testText[i].Unhighlight();
						this.Hide(_testText[i]);
					}
					break;
				default:
					for (int i = 0; i < _testIllustrations.Length; i ++)
					{
						this._testIllustrations[i].Unhighlight();
						this.Hide(_testIllustrations[i]);
					}
					break;
			}
			// Uses the same _selectedIndex as ShowTestPieceScreen, so it should not change while
			// the overlay is open.
			this.Hide(this._testTitles[this._selectedIndex]);
		}

		/// <summary>
		/// Shows the small pieces along with the arrows and map button but leaves each piece's
		/// enabled state as it is.
		/// </summary>
		private void PlacePieces()
		{
			this.Show(this._storyMapArrows);
			this.Show(this._storyMapButton);
			foreach (IGraphic g in this._smallPieces)
			{
				this.Show(g);
			}
		}

		/// <summary>
		/// Creates new 21-point texts on every call. The paragraphs sit at x 60, stacked at y 93,
		/// 158, 224 and 288, about 65 pixels apart. The first three are 700 wide, while the title
		/// and the fourth paragraph are 505 wide.
		/// </summary>
		private void PlaceNotMiceText()
		{
			this._title = InitializeText("Not Mice!", (double)21);
			this._title.Location = new Point(359.0, 55.0);
			this._title.Width = 505.0;
			this._paragraph1 = InitializeText("The prince sat on his throne. He was not happy. Everywhere he looked, he saw mice.", (double)21);
			this._paragraph1.Location = new Point(60.0, 93.0);
			this._paragraph1.Width = 700.0;
			this._paragraph2 = InitializeText("\"What can I do about these mice?\" he asked his wife. \"We should find some cats to live with us. They will get rid of the mice,\" she said.", (double)21);
			this._paragraph2.Location = new Point(60.0, 158.0);
			this._paragraph2.Width = 700.0;
			this._paragraph3 = InitializeText("So they invited a family of cats to live in the castle. The cats worked fast, chasing and catching as many mice as they could.", (double)21);
			this._paragraph3.Location = new Point(60.0, 224.0);
			this._paragraph3.Width = 700.0;
			this._paragraph4 = InitializeText("Within a few weeks, the mice were gone. The prince was very happy and all was peaceful . . . except for the sound of meowing kittens!", (double)21);
			this._paragraph4.Location = new Point(60.0, 288.0);
			this._paragraph4.Width = 505.0;
		}
	}
}
