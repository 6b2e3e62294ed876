/*
 * Loads every graphic, text and audio asset for the story-map quiz in one method, LoadMediaISMQ,
 * after the shared media from LoadMediaCommon. The integer DataSet picks one of three stories. A
 * value of 7 gives the old dog story, 5 the running-track story, and 1, 3 or any other value the
 * mice-in-the-castle story. Most assets live in five-slot arrays that share one index, so slot i
 * of the pieces, illustrations, titles, texts, piece names and explanations all belong to the same
 * story part. Text objects are created hidden, and the narration clips of the chosen story are
 * wired to HighlightCuePoint.
 */
using System.Linq;
using ValneRex.Sprites;
using ValneRex.Attributes;
using ValneRex.Enum;

namespace SelvoVel.MapItOut
{
	public partial class MapItOut : Activity
	{
		/// <summary>
		/// Fills the media fields of this partial class from DataSet. The display texts read slots
		/// 0 to 4 of _displayTextLocations, so that array must already hold at least five points
		/// when this runs.
		/// </summary>
		void LoadMediaISMQ()
		{
			// Shared media is loaded first, before any asset specific to this activity.
			LoadMediaCommon();
			_storyMapButton = this.InitializeGraphic("storymap_button", null, false, true);
			_storyMapArrows = this.InitializeGraphic("arrows", null, false, true);

			//graphics: large

			_largePieces = new IGraphic[5];
			// The large boxes are stored in the order setting, characters, problem, plot, solution
			// by asset name, and every five-slot array below follows the same order.
			_largePieces[0] = this.InitializeGraphic("settingbox_large", null, false, true);
			_largePieces[1] = this.InitializeGraphic("charactersbox_large", null, false, true);
			_largePieces[2] = this.InitializeGraphic("problembox_large", null, false, true);
			_largePieces[3] = this.InitializeGraphic("plotbox_large", null, false, true);
			_largePieces[4] = this.InitializeGraphic("solutionbox_large", null, false, true);

			//graphics: small

			_smallPieces = new IGraphic[5];
			// NewStateGraphic gets a normal asset and a "_hi" asset here, while the test
			// illustrations below also pass a third "_dim" asset.
			_smallPieces[0] = NewStateGraphic("settingbox_small", "settingbox_small_hi");
			_smallPieces[1] = NewStateGraphic("charactersbox_small", "charactersbox_small_hi");
			_smallPieces[2] = NewStateGraphic("problembox_small", "problembox_small_hi");
			_smallPieces[3] = NewStateGraphic("plotbox_small", "plotbox_small_hi");
			_smallPieces[4] = NewStateGraphic("solutionbox_small", "solutionbox_small_hi");

			//graphics: test illustrations and titles

			_testIllustrations = new IGraphic[5];
			_testIllustrations[0] = NewStateGraphic("menusetting_icon", "menusetting_icon_hi", "menusetting_icon_dim");
			_testIllustrations[1] = NewStateGraphic("menucharacters_icon", "menucharacters_icon_hi", "menucharacters_icon_dim");
			_testIllustrations[2] = NewStateGraphic("menuproblem_icon", "menuproblem_icon_hi", "menuproblem_icon_dim");
			_testIllustrations[3] = NewStateGraphic("menuplot_icon", "menuplot_icon_hi", "menuplot_icon_dim");
			_testIllustrations[4] = NewStateGraphic("menusolution_icon", "menusolution_icon_hi", "menusolution_icon_dim");

			// _testText holds the full sentences and _displayText the copies placed on the map.
			// Both get five slots, filled below.
			_testText = new IText[5];
			_displayText = new IText[5];

			// Cases match by value, so placing default before case 3 changes nothing. DataSet 3, 1
			// and every unlisted value get the same mice sentences. Each sentence must be
			// non-empty, because the display copies below cut off its last character.
			switch (DataSet)
			{
				case 7:
					// The second InitializeText argument is 21 for every test sentence in all
					// cases.
					_testText[0] = InitializeText("A park and the boy’s home.", 21);
					_testText[1] = InitializeText("The old dog and a boy.", 21);
					_testText[2] = InitializeText("The old dog is very weak from the cold.", 21);
					_testText[3] = InitializeText("The old dog falls into a gate, the boy takes the dog home, and the boy gives the dog food and water.", 21);
					_testText[4] = InitializeText("The boy helps the dog get well and they play together.", 21);
					break;
				case 5:
					_testText[0] = InitializeText("A rubber-surfaced running track.", 21);
					_testText[1] = InitializeText("A determined girl.", 21);
					_testText[2] = InitializeText("The girl falls while trying to win a race.", 21);
					_testText[3] = InitializeText("Other runners pass the girl, but she gets up after falling and tries hard to get back in first place.", 21);
					_testText[4] = InitializeText("The girl passes the other runners again and wins the race.", 21);
					break;
				default:
					_testText[0] = InitializeText("The prince's castle.", 21);
					_testText[1] = InitializeText("The prince and his wife, who dislike mice.", 21);
					_testText[2] = InitializeText("There are too many mice in the castle.", 21);
					_testText[3] = InitializeText("The prince asks his wife what to do about the mice. She suggests getting some cats.", 21);
					_testText[4] = InitializeText("The cats chase away the mice.", 21);
					break;
				case 3:
					_testText[0] = InitializeText("The prince's castle.", 21);
					_testText[1] = InitializeText("The prince and his wife, who dislike mice.", 21);
					_testText[2] = InitializeText("There are too many mice in the castle.", 21);
					_testText[3] = InitializeText("The prince asks his wife what to do about the mice. She suggests getting some cats.", 21);
					_testText[4] = InitializeText("The cats chase away the mice.", 21);
					break;
			}
			//text to display
			if (DataSet == 7)
			{
				// For DataSet 7 each display copy is its test sentence minus the last character,
				// so "A park and the boy’s home." becomes "A park and the boy’s home". Slots 0, 2
				// and 4 are shifted horizontally from their stored location by +25, -10 and +10.
				_displayText[0] = InitializeText(_testText[0].GetText().Substring(0, _testText[0].GetText().Length - 1), 159, 100, new Common.Point(_displayTextLocations[0].X + 25, _displayTextLocations[0].Y));
				_displayText[1] = InitializeText(_testText[1].GetText().Substring(0, _testText[1].GetText().Length - 1), 220, 100, _displayTextLocations[1]);
				_displayText[3] = InitializeText(_testText[3].GetText().Substring(0, _testText[3].GetText().Length - 1), 600, 100, _displayTextLocations[3]);
				_displayText[2] = InitializeText(_testText[2].GetText().Substring(0, _testText[2].GetText().Length - 1), 370, 100, new Common.Point(_displayTextLocations[2].X - 10, _displayTextLocations[2].Y));
				_displayText[4] = InitializeText(_testText[4].GetText().Substring(0, _testText[4].GetText().Length - 1), 360, 100, new Common.Point(_displayTextLocations[4].X + 10, _displayTextLocations[4].Y));
			}
			else
			{
				// Outside DataSet 7, slots 0, 3 and 4 are laid out the same way, and only slots 1
				// and 2 depend on the data set.
				_displayText[0] = InitializeText(_testText[0].GetText().Substring(0, _testText[0].GetText().Length - 1), 200, 100, _displayTextLocations[0]);
				// Only DataSet 3 or 1 take this branch. Other values that fall to the default
				// case, such as 2, show the mice text with the layout of the else branch.
				if (DataSet == 3 || DataSet == 1)
				{
					// Slot 1 is moved by +15 in X and -10 in Y from its stored location.
					_displayText[1] = InitializeText(_testText[1].GetText().Substring(0, _testText[1].GetText().Length - 1), 200, 100, new Common.Point(_displayTextLocations[1].X + 15, _displayTextLocations[1].Y - 10));
					// Unlike every other slot, this copy keeps the whole sentence, so "There are
					// too many mice in the castle." keeps its final period. It is also moved 15
					// left and given 380 instead of 350.
					_displayText[2] = InitializeText(_testText[2].GetText(), 380, 100, new Common.Point(_displayTextLocations[2].X - 15, _displayTextLocations[2].Y));
				}
				else
				{
					_displayText[1] = InitializeText(_testText[1].GetText().Substring(0, _testText[1].GetText().Length - 1), 200, 100, _displayTextLocations[1]);
					_displayText[2] = InitializeText(_testText[2].GetText().Substring(0, _testText[2].GetText().Length - 1), 350, 100, _displayTextLocations[2]);
				}
				_displayText[3] = InitializeText(_testText[3].GetText().Substring(0, _testText[3].GetText().Length - 1), 600, 100, _displayTextLocations[3]);
				_displayText[4] = InitializeText(_testText[4].GetText().Substring(0, _testText[4].GetText().Length - 1), 380, 100, _displayTextLocations[4]);
			}

			// Both arrays have five slots, so the inner guard holds for each i. Every test
			// sentence gets width 500 and BLUE as highlight colour, and every display copy is
			// centred. All ten text objects start hidden.
			for (int i = 0; i < _testText.Length; i++)
			{
				_testText[i].Width = 500;
				_testText[i].SetHighlightColor(BLUE);
				Hide(_testText[i]);

				if (i < _displayText.Length)
				{
					_displayText[i].TextAlignment = Common.TextAlignment.Center;
					Hide(_displayText[i]);
				}
			}

			// Titles and the small and large illustrations use the one-argument InitializeGraphic
			// and do not depend on DataSet.
			_testTitles = new IGraphic[5];
			_testTitles[0] = this.InitializeGraphic("menutitle_setting");
			_testTitles[1] = this.InitializeGraphic("menutitle_characters");
			_testTitles[2] = this.InitializeGraphic("menutitle_problem");
			_testTitles[3] = this.InitializeGraphic("menutitle_plot");
			_testTitles[4] = this.InitializeGraphic("menutitle_solution");

			//graphics: small illustrations
			_smallIllustrations = new IGraphic[5];
			_smallIllustrations[0] = this.InitializeGraphic("setting_icon_small");
			_smallIllustrations[1] = this.InitializeGraphic("characters_icon_small");
			_smallIllustrations[2] = this.InitializeGraphic("problem_icon_small");
			_smallIllustrations[3] = this.InitializeGraphic("plot_icon_small");
			_smallIllustrations[4] = this.InitializeGraphic("solution_icon_small");

			//graphics: large illustrations
			_largeIllustrations = new IGraphic[5];
			_largeIllustrations[0] = this.InitializeGraphic("setting_icon_large");
			_largeIllustrations[1] = this.InitializeGraphic("characters_icon_large");
			_largeIllustrations[2] = this.InitializeGraphic("problem_icon_large");
			_largeIllustrations[3] = this.InitializeGraphic("plot_icon_large");
			_largeIllustrations[4] = this.InitializeGraphic("solution_icon_large");

			// These graphics load for every data set, including the icons of all three stories.
			_dimScreen = this.InitializeGraphic("dim_screen");
			_storyBackground = this.InitializeGraphic("sorry_textbox");
			
			_notMiceIcon = this.InitializeGraphic("notmice_icon");
			_firstPlaceIcon = this.InitializeGraphic("firstplace_icon");
			_oldDogIcon = this.InitializeGraphic("olddog_icon");
			_storyMapIcon = NewStateGraphic("storymap_icon", "storymap_icon_hi");
			// Each case loads the same storymap_menu asset, so _testingBackground does not vary
			// with DataSet.
			switch (DataSet)
			{
				case 7:
					_testingBackground = this.InitializeGraphic("storymap_menu");
					break;
				case 5:
					_testingBackground = this.InitializeGraphic("storymap_menu");
					break;
				case 3:
					_testingBackground = this.InitializeGraphic("storymap_menu");
					break;
				case 1:
				default:
					_testingBackground = this.InitializeGraphic("storymap_menu");
					break;
			}
			// Bubble assets carry a suffix per data set: _4 for 7, _3 for 5, _2 for 3, and none
			// for 1 and other values. Only some bubbles get a third dim asset, and which ones
			// differs by data set. For 7 they are answers 1 and 2, while for 5 and for the default
			// case they are answers 2 and 3.
			switch (DataSet)
			{
				case 7:
					_answerBubble1 = NewStateGraphic("answer1_bubble_4", "answer1_bubble_hi_4", "answer1_bubble_dim_4");
					_answerBubble2 = NewStateGraphic("answer2_bubble_4", "answer2_bubble_hi_4", "answer2_bubble_dim_4");
					_answerBubble3 = NewStateGraphic("answer3_bubble_4", "answer3_bubble_hi_4");
					_questionBubble = NewStateGraphic("question_bubble_4", "question_bubble_hi_4");
					break;
				case 5:
					_answerBubble1 = NewStateGraphic("answer1_bubble_3", "answer1_bubble_hi_3");
					_answerBubble2 = NewStateGraphic("answer2_bubble_3", "answer2_bubble_hi_3", "answer2_bubble_dim_3");
					_answerBubble3 = NewStateGraphic("answer3_bubble_3", "answer3_bubble_hi_3", "answer3_bubble_dim_3");
					_questionBubble = NewStateGraphic("question_bubble_3", "question_bubble_hi_3");
					break;
				case 3:
					_answerBubble1 = NewStateGraphic("answer1_bubble_2", "answer1_bubble_hi_2", "answer1_bubble_dim_2");
					_answerBubble2 = NewStateGraphic("answer2_bubble_2", "answer2_bubble_hi_2");
					_answerBubble3 = NewStateGraphic("answer3_bubble_2", "answer3_bubble_hi_2", "answer3_bubble_dim_2");
					_questionBubble = NewStateGraphic("question_bubble_2", "question_bubble_hi_2");
					break;
				case 1:
				default:
					_answerBubble1 = NewStateGraphic("answer1_bubble", "answer1_bubble_hi");
					_answerBubble2 = NewStateGraphic("answer2_bubble", "answer2_bubble_hi", "answer2_bubble_dim");
					_answerBubble3 = NewStateGraphic("answer3_bubble", "answer3_bubble_hi", "answer3_bubble_dim");
					_questionBubble = NewStateGraphic("question_bubble", "question_bubble_hi");
					break;
			}
			
			

			//audio: mice story
			if(DataSet == 1 || DataSet == 3)
			{
				// Mice narration loads only for DataSet 1 or 3, although the mice text above also
				// covers every unlisted value. For other data sets this method assigns none of
				// these five fields.
				_ismqMiceTitle = this.InitializeAudio("ISMQ_mice_title");
				_ismqMiceLine1 = this.InitializeAudio("ISMQ_mice_line1");
				_ismqMiceLine2 = this.InitializeAudio("ISMQ_mice_line2");
				_ismqMiceLine3 = this.InitializeAudio("ISMQ_mice_line3");
				_ismqMiceLine4 = this.InitializeAudio("ISMQ_mice_line4");

				// Each clip raises CuePointReached while it plays, and the single
				// HighlightCuePoint handler serves every clip of the story.
				_ismqMiceTitle.CuePointReached += HighlightCuePoint;
				_ismqMiceLine1.CuePointReached += HighlightCuePoint;
				_ismqMiceLine2.CuePointReached += HighlightCuePoint;
				_ismqMiceLine3.CuePointReached += HighlightCuePoint;
				_ismqMiceLine4.CuePointReached += HighlightCuePoint;
			}

			//audio: piece names
			_pieceNames = new IAudio[5];
			// Piece-name clips are stored by slot, so slot i names piece i. Their asset numbers do
			// not follow slot order.
			_pieceNames[0] = this.InitializeAudio("ISMQ_3");
			_pieceNames[1] = this.InitializeAudio("ISMQ_2");
			_pieceNames[2] = this.InitializeAudio("ISMQ_5");
			_pieceNames[3] = this.InitializeAudio("ISMQ_4");
			_pieceNames[4] = this.InitializeAudio("ISMQ_6");

			//audio; piece explanations
			_pieceExplanations = new IAudio[5];
			// Slot 2 always gets this Narration clip whatever DataSet is, and the switch below
			// fills slots 0, 1, 3 and 4.
			_pieceExplanations[2] = this.InitializeAudio("ISMQ_9", AudioType.Narration);

			switch (DataSet)
			{
				case 7:
				case 5:
				case 3:
					// For 7, 5 and 3 these four clips are loaded without an AudioType argument,
					// whereas DataSet 1 and every other value get Narration clips.
					_pieceExplanations[0] = this.InitializeAudio("ISMQ_80");
					_pieceExplanations[1] = this.InitializeAudio("ISMQ_77");
					_pieceExplanations[3] = this.InitializeAudio("ISMQ_78");
					_pieceExplanations[4] = this.InitializeAudio("ISMQ_79");
					break;
				case 1:
				default:
					_pieceExplanations[0] = this.InitializeAudio("ISMQ_8", AudioType.Narration);
					_pieceExplanations[1] = this.InitializeAudio("ISMQ_7", AudioType.Narration);
					_pieceExplanations[3] = this.InitializeAudio("ISMQ_10", AudioType.Narration);
					_pieceExplanations[4] = this.InitializeAudio("ISMQ_11", AudioType.Narration);
					break;
			}

			
			//audio: first place story
			if (DataSet == 5)
			{
				// Running-track narration loads only for DataSet 5. It consists of a title plus
				// thirteen lines, all subscribed to HighlightCuePoint below.
				_ismqFirstPlaceTitle = this.InitializeAudio("ISMQ_154");
				_ismqFirstPlaceLine1 = this.InitializeAudio("ISMQ_155");
				_ismqFirstPlaceLine2 = this.InitializeAudio("ISMQ_156");
				_ismqFirstPlaceLine3 = this.InitializeAudio("ISMQ_157");
				_ismqFirstPlaceLine4 = this.InitializeAudio("ISMQ_158");
				_ismqFirstPlaceLine5 = this.InitializeAudio("ISMQ_159");
				_ismqFirstPlaceLine6 = this.InitializeAudio("ISMQ_160");
				_ismqFirstPlaceLine7 = this.InitializeAudio("ISMQ_161");
				_ismqFirstPlaceLine8 = this.InitializeAudio("ISMQ_162");
				_ismqFirstPlaceLine9 = this.InitializeAudio("ISMQ_163");
				_ismqFirstPlaceLine10 = this.InitializeAudio("ISMQ_164");
				_ismqFirstPlaceLine11 = this.InitializeAudio("ISMQ_165");
				_ismqFirstPlaceLine12 = this.InitializeAudio("ISMQ_166");
				_ismqFirstPlaceLine13 = this.InitializeAudio("ISMQ_167");

				// The subscriptions follow the loads, since every field must hold a clip before +=
				// can attach the handler.
				_ismqFirstPlaceTitle.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine1.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine2.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine3.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine4.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine5.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine6.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine7.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine8.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine9.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine10.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine11.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine12.CuePointReached += HighlightCuePoint;
				_ismqFirstPlaceLine13.CuePointReached += HighlightCuePoint;
			}

			//audio: old dog story 

			if (DataSet == 7)
			{
				// Old dog narration loads only for DataSet 7. It consists of a title plus twelve
				// lines, subscribed to HighlightCuePoint in the same way.
				_ismqOldDogTitle = this.InitializeAudio("ISMQ_168");
				_ismqOldDogLine1 = this.InitializeAudio("ISMQ_189");
				_ismqOldDogLine2 = this.InitializeAudio("ISMQ_190");
				_ismqOldDogLine3 = this.InitializeAudio("ISMQ_191");
				_ismqOldDogLine4 = this.InitializeAudio("ISMQ_192");
				_ismqOldDogLine5 = this.InitializeAudio("ISMQ_193");
				_ismqOldDogLine6 = this.InitializeAudio("ISMQ_194");
				_ismqOldDogLine7 = this.InitializeAudio("ISMQ_195");
				_ismqOldDogLine8 = this.InitializeAudio("ISMQ_196");
				_ismqOldDogLine9 = this.InitializeAudio("ISMQ_197");
				_ismqOldDogLine10 = this.InitializeAudio("ISMQ_198");
				_ismqOldDogLine11 = this.InitializeAudio("ISMQ_199");
				_ismqOldDogLine12 = this.InitializeAudio("ISMQ_200");

				_ismqOldDogTitle.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine1.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine2.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine3.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine4.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine5.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine6.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine7.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine8.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine9.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine10.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine11.CuePointReached += HighlightCuePoint;
				_ismqOldDogLine12.CuePointReached += HighlightCuePoint;
			}
		}
	}
}
