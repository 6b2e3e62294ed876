/*
 * Loads and releases the audio, graphics and text for the activity's screens, picking file names
 * by the current DataSet or _setState. LoadMediaCommon and LoadMediaTTC both start with
 * LoadCommonGraphics, and LoadMediaISMQ1 and LoadMediaCommon fill the shared _ismqAudios table
 * through LoadMiscAudio. GetTTCAudio then reads that table by integer key, so entries must be
 * loaded before it is called. Each Dispose method mirrors a load path, and every release goes
 * through DeepDisposeAudio. Where narration drives highlighting, HighlightCuePoint is detached
 * from an audio before that audio is released.
 */
namespace SelvoVel.MapItOut
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using QuaviTix;
	using ValneRex.Attributes;
	using ValneRex.Enum;
	using ValneRex;
	using ValneRex.Media;
	using ValneRex.Primitives;
	using ValneRex.Sprites;

	/// <summary>
	///		Instance of a <see cref="IActivity">Map It Out</see> for the Lanvania Platform.
	/// </summary>
	public partial class MapItOut : Activity
	{
		#region Methods: IActivity

		/// <summary>
		/// Releases the piece explanation and name audio, the ISMQ table entries other than
		/// ISMQ_17, and the narration line audio of the current DataSet. DataSet 1 or 3 uses the
		/// mice lines, 5 the first-place lines and 7 the old-dog lines. Any other DataSet releases
		/// only the collections and table entries.
		/// </summary>
		private void DisposeMediaISMQ0()
		{
			// _pieceExplanations and _pieceNames must hold loaded audio here, because each element
			// goes to DeepDisposeAudio, which calls Dispose directly.
			foreach (var audio in _pieceExplanations)
				DeepDisposeAudio(audio);

			foreach (var audio in _pieceNames)
				DeepDisposeAudio(audio);

			// DataSet 3 shares the mice narration with DataSet 1, so both values take this branch.
			if (DataSet == 1 || DataSet == 3)
			{
				// Each handler is removed before any disposal in the block, so the activity's
				// HighlightCuePoint is detached from every line it was attached to. The removal
				// works because a newly built delegate for the same instance method compares equal
				// to the one that was added.
				_ismqMiceTitle.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqMiceLine1.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqMiceLine2.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqMiceLine3.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqMiceLine4.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);

				DeepDisposeAudio(_ismqMiceTitle);
				DeepDisposeAudio(_ismqMiceLine1);
				DeepDisposeAudio(_ismqMiceLine3);
				DeepDisposeAudio(_ismqMiceLine4);
			}

			// N.B. ism audio 17 is shared
			foreach (var audio in _ismqAudios.Values.Where(audio => !audio.AudioName.Equals("ISMQ_17")))
				DeepDisposeAudio(audio);

			// The first-place block has 14 audios (a title and 13 lines), and all 14 have their
			// handler removed.
			if (DataSet == 5)
			{
				_ismqFirstPlaceTitle.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine1.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine2.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine3.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine4.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine5.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine6.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine7.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine8.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine9.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine10.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine11.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine12.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqFirstPlaceLine13.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);

				DeepDisposeAudio(_ismqFirstPlaceTitle);
				DeepDisposeAudio(_ismqFirstPlaceLine1);
				DeepDisposeAudio(_ismqFirstPlaceLine2);
				DeepDisposeAudio(_ismqFirstPlaceLine3);
				DeepDisposeAudio(_ismqFirstPlaceLine4);
				DeepDisposeAudio(_ismqFirstPlaceLine5);
				DeepDisposeAudio(_ismqFirstPlaceLine6);
				DeepDisposeAudio(_ismqFirstPlaceLine10);
				DeepDisposeAudio(_ismqFirstPlaceLine11);
				DeepDisposeAudio(_ismqFirstPlaceLine12);
				DeepDisposeAudio(_ismqFirstPlaceLine13);
			}
			
			// The old-dog block has a title and 12 lines, and all of them have their handler
			// removed.
			if (DataSet == 7)
			{
				_ismqOldDogTitle.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine1.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine2.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine3.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine4.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine5.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine6.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine7.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine8.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine9.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine10.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine11.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);
				_ismqOldDogLine12.CuePointReached -= new CuePointReachedEventHandler(HighlightCuePoint);

				DeepDisposeAudio(_ismqOldDogTitle);
				DeepDisposeAudio(_ismqOldDogLine2);
				DeepDisposeAudio(_ismqOldDogLine3);
				DeepDisposeAudio(_ismqOldDogLine4);
				DeepDisposeAudio(_ismqOldDogLine5);
				DeepDisposeAudio(_ismqOldDogLine6);
				DeepDisposeAudio(_ismqOldDogLine9);
				DeepDisposeAudio(_ismqOldDogLine10);
				DeepDisposeAudio(_ismqOldDogLine11);
				DeepDisposeAudio(_ismqOldDogLine12);
			}
		}

		/// <summary>
		/// Releases everything LoadMediaISMQ1 creates: the whole _ismqAudios table and the four
		/// five-element arrays. Unlike DisposeMediaISMQ0, it does not filter any table entry by
		/// name.
		/// </summary>
		private void DisposeMediaISMQ1()
		{
			// The table only holds entries that LoadMiscAudio or LoadMediaTTC actually added, so
			// each value here is a loaded audio.
			foreach (var audio in _ismqAudios.Values)
				DeepDisposeAudio(audio);

			foreach (var audio in _answerPiecePrompts)
				DeepDisposeAudio(audio);

			foreach (var audio in _answerReinforcers)
				DeepDisposeAudio(audio);

			foreach (var audio in _pieceHints)
				DeepDisposeAudio(audio);

			foreach (var audio in _illustrationCaptions)
				DeepDisposeAudio(audio);
		}

		/// <summary>
		/// Builds the ISMQ question audio. Misc audio comes from GetMiscAudios(1), and four arrays
		/// of five clips, one per answer piece, are chosen by DataSet. Every slot in each array is
		/// filled, so DisposeMediaISMQ1 never passes a null element to DeepDisposeAudio.
		/// </summary>
		private void LoadMediaISMQ1()
		{
			// miscellaneous timeline audio
			LoadMiscAudio(GetMiscAudios(1));

			// locate answer placeholder audio
			_answerPiecePrompts = new IAudio[5];
			// The slots are assigned out of index order. Only the index decides which piece a clip
			// belongs to, for example slot 1 gets ISMQ_24 and slot 2 gets ISMQ_27.
			switch (DataSet)
			{
				// The default case shares this branch, so an unlisted DataSet such as 2 falls back
				// to the DataSet 1 clips.
				case 1:
				default:
					_answerPiecePrompts[0] = InitializeAudio("ISMQ_25", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerPiecePrompts[2] = InitializeAudio("ISMQ_27", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerPiecePrompts[1] = InitializeAudio("ISMQ_24", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerPiecePrompts[3] = InitializeAudio("ISMQ_26", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerPiecePrompts[4] = InitializeAudio("ISMQ_28", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;

				// DataSets 3, 5 and 7 share one set of prompts, unlike the reinforcers and
				// captions below, which each have their own case.
				case 3:
				case 5:
				case 7:
					_answerPiecePrompts[0] = InitializeAudio("ISMQ_97", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerPiecePrompts[2] = InitializeAudio("ISMQ_98", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerPiecePrompts[1] = InitializeAudio("ISMQ_96", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerPiecePrompts[3] = InitializeAudio("ISMQ_99", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerPiecePrompts[4] = InitializeAudio("ISMQ_100", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;
			}

			// locate answer reinforcement audio
			_answerReinforcers = new IAudio[5];

			// Same switch shape as the prompts: case 1 and default share one branch, and DataSets
			// 3, 5 and 7 each get their own branch.
			switch (DataSet)
			{
				case 1:
				default:
					_answerReinforcers[1] = InitializeAudio("ISMQ_30", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[3] = InitializeAudio("ISMQ_32", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[4] = InitializeAudio("ISMQ_34", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[0] = InitializeAudio("ISMQ_31", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[2] = InitializeAudio("ISMQ_33", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;

				// Slots 0 and 2 reuse the DataSet 1 names ISMQ_31 and ISMQ_33, so DataSet 3
				// differs from DataSet 1 only in slots 1, 3 and 4.
				case 3:
					_answerReinforcers[1] = InitializeAudio("ISMQ_102", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[3] = InitializeAudio("ISMQ_101", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[4] = InitializeAudio("ISMQ_103", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[0] = InitializeAudio("ISMQ_31", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[2] = InitializeAudio("ISMQ_33", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;

				case 5:
					_answerReinforcers[1] = InitializeAudio("ISMQ_118", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[3] = InitializeAudio("ISMQ_121", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[4] = InitializeAudio("ISMQ_201", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[0] = InitializeAudio("ISMQ_119", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[2] = InitializeAudio("ISMQ_120", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;

				// Slot 3 reuses ISMQ_32 from DataSet 1, while the other four slots are specific to
				// DataSet 7.
				case 7:
					_answerReinforcers[1] = InitializeAudio("ISMQ_123", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[3] = InitializeAudio("ISMQ_32", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[4] = InitializeAudio("ISMQ_126", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[0] = InitializeAudio("ISMQ_124", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_answerReinforcers[2] = InitializeAudio("ISMQ_125", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;
			}

			// locate piece hints
			_pieceHints = new IAudio[5];

			// Piece hints do not depend on DataSet. They are the only clips in this method loaded
			// as NARRATION; the rest are STORY.
			_pieceHints[0] = InitializeAudio("ISMQ_69", AudioType.NARRATION, AudioRequirement.OPTIONAL, true);
			_pieceHints[1] = InitializeAudio("ISMQ_68", AudioType.NARRATION, AudioRequirement.OPTIONAL, true);
			_pieceHints[2] = InitializeAudio("ISMQ_71", AudioType.NARRATION, AudioRequirement.OPTIONAL, true);
			_pieceHints[3] = InitializeAudio("ISMQ_70", AudioType.NARRATION, AudioRequirement.OPTIONAL, true);
			_pieceHints[4] = InitializeAudio("ISMQ_72", AudioType.NARRATION, AudioRequirement.OPTIONAL, true);

			// initialize illustration captions
			_illustrationCaptions = new IAudio[5];
			// Each caption slot gets its own clip per DataSet, and unlisted values again fall back
			// to the DataSet 1 names.
			switch (DataSet)
			{
				case 1:
				default:
					_illustrationCaptions[0] = InitializeAudio("ISMQ_20", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[1] = InitializeAudio("ISMQ_19", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[2] = InitializeAudio("ISMQ_22", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[3] = InitializeAudio("ISMQ_21", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[4] = InitializeAudio("ISMQ_23", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;

				case 3:
					_illustrationCaptions[0] = InitializeAudio("ISMQ_81", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[1] = InitializeAudio("ISMQ_84", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[2] = InitializeAudio("ISMQ_85", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[3] = InitializeAudio("ISMQ_83", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[4] = InitializeAudio("ISMQ_82", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;

				case 5:
					_illustrationCaptions[0] = InitializeAudio("ISMQ_95", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[1] = InitializeAudio("ISMQ_93", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[2] = InitializeAudio("ISMQ_94", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[3] = InitializeAudio("ISMQ_91", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[4] = InitializeAudio("ISMQ_92", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;

				case 7:
					_illustrationCaptions[0] = InitializeAudio("ISMQ_89", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[1] = InitializeAudio("ISMQ_87", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[2] = InitializeAudio("ISMQ_88", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[3] = InitializeAudio("ISMQ_90", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					_illustrationCaptions[4] = InitializeAudio("ISMQ_86", AudioType.STORY, AudioRequirement.OPTIONAL, true);
					break;
			}
		}
		
		/// <summary>
		/// Loads the read-aloud story screens: common graphics, the seven page graphics, six page
		/// audios, the title and credit assets, and the question page chosen by _setState. Values
		/// 4, 6 and 8 select specific question sets; any other value uses the default set.
		/// </summary>
		private void LoadMediaTTC(int set = 0)
		{
			// shared resources
			LoadCommonGraphics();

			// The mask and question box are loaded only on this path, not by LoadCommonGraphics.
			_questionBox = InitializeGraphic("question_box");
			_backgroundMask = InitializeGraphic("main_background_mask");

			// Each arrow gets normal, highlighted and gray images, while the title, author and
			// illustrator graphics below pass null for the third state.
			_arrowRight = NewStateGraphic("right_arrow", "right_arrow_hi", "right_arrow_gray");
			_arrowLeft = NewStateGraphic("left_arrow", "left_arrow_hi", "left_arrow_gray");

			// The fields are numbered from zero but the image names from one, so _page0 shows
			// "page1".
			_page0 = InitializeGraphic("page1");
			_page1 = InitializeGraphic("page2");
			_page2 = InitializeGraphic("page3");
			_page3 = InitializeGraphic("page4");
			_page4 = InitializeGraphic("page5");
			_page5 = InitializeGraphic("page6");
			_page6 = InitializeGraphic("page7");

			// audio
			_ttcPage1 = InitializeAudio("TTC_P1", AudioType.STORY, AudioRequirement.OPTIONAL, true);
			// Pages 3 to 6 load the "_1" variant of their names, while pages 1 and 2 use plain
			// names.
			_ttcPage2 = InitializeAudio("TTC_P2", AudioType.STORY, AudioRequirement.OPTIONAL, true);
			_ttcPage3 = InitializeAudio("TTC_P3_1", AudioType.STORY, AudioRequirement.OPTIONAL, true);
			_ttcPage4 = InitializeAudio("TTC_P4_1", AudioType.STORY, AudioRequirement.OPTIONAL, true);
			_ttcPage5 = InitializeAudio("TTC_P5_1", AudioType.STORY, AudioRequirement.OPTIONAL, true);
			_ttcPage6 = InitializeAudio("TTC_P6_1", AudioType.STORY, AudioRequirement.OPTIONAL, true);

			// ISM Q audio resources
			_ismqAudios[ASK_SOMEONE_WHY] = InitializeAudio("ISMQ_51", AudioType.STORY, AudioRequirement.OPTIONAL, true);
			// These two entries go straight into _ismqAudios by key instead of through
			// LoadMiscAudio, so they are loaded without its English and Spanish availability
			// checks.
			_ismqAudios[Z_LARGE_ILLUSTRATIONS] = InitializeAudio("ISMQ_52", AudioType.STORY, AudioRequirement.OPTIONAL, true);

			// read aloud page resources
			_cover = InitializeGraphic("cover");
			// Passing null as the third image gives these graphics only normal and highlighted
			// states.
			_titleTtc = NewStateGraphic("title", "title_hi", null);
			_author = NewStateGraphic("author", "author_hi", null);
			_illustratorArt = NewStateGraphic("illustrator", "illustrator_hi", null);

			// reading audio resources
			_trickingTheCrocodiles = InitializeAudio("Trickingthecrocodiles", AudioType.STORY, AudioRequirement.OPTIONAL, true);
			_retoldByClydieWakeField = InitializeAudio("RetoldByJaneSample", AudioType.STORY, AudioRequirement.OPTIONAL, true);
			_illustrator = InitializeAudio("Illustrator", AudioType.STORY, AudioRequirement.OPTIONAL, true);

			// question page resources for selected set
			// answer bubble states
			switch (_setState)
			{
				// Sets 4 and 6 get the long bubble. Every other value, including 5 and 8, falls
				// through to the thin bubble.
				case 4:
				case 6:
					// Each bubble comes from its own NewStateGraphic call with the same image
					// names, so the three answers are separate objects.
					_answerBubble1 = NewStateGraphic("AnswerBubbleLong", "AnswerBubbleLongHi", "AnswerBubbleLongDim");
					_answerBubble2 = NewStateGraphic("AnswerBubbleLong", "AnswerBubbleLongHi", "AnswerBubbleLongDim");
					_answerBubble3 = NewStateGraphic("AnswerBubbleLong", "AnswerBubbleLongHi", "AnswerBubbleLongDim");
					break;

				case 5:
				default:
					_answerBubble1 = NewStateGraphic("AnswerBubbleThin", "AnswerBubbleThinHi", "AnswerBubbleThinDim");
					_answerBubble2 = NewStateGraphic("AnswerBubbleThin", "AnswerBubbleThinHi", "AnswerBubbleThinDim");
					_answerBubble3 = NewStateGraphic("AnswerBubbleThin", "AnswerBubbleThinHi", "AnswerBubbleThinDim");
					break;
			}

			// question page resources
			switch (_setState)
			{
				// Each case sets the question, the three answer texts and which bubble holds the
				// right answer. For example, set 6 marks _answerBubble2, the answer beginning
				// "B.".
				case 4:
					_questionText = InitializeText("What did Sang Kancil do to get the crocodiles to line up across the river?", 15, null);
					_answerText1 = InitializeText("A. He told them he needed their help to get to his new home.", 16, null);
					_answerText2 = InitializeText("B. He told them he was afraid that they would eat him.", 16, null);
					_answerText3 = InitializeText("C. He told them that he needed to count them for the king’s feast.", 16, null);
					// _correctAnswer points at one of the bubble objects built in the switch
					// above, so that switch must run first; otherwise this would read a stale or
					// unset bubble.
					_correctAnswer = _answerBubble3;
					break;

				case 6:
					_questionText = InitializeText("Which detail from the story best supports the idea that Sang Kancil was clever?", 15, null);
					_answerText1 = InitializeText("A. Sang Kancil grew tired of eating the leaves along the river where he lived.", 14, null);
					_answerText2 = InitializeText("B. Sang Kancil thought and thought about his problem until – aha! – he had an idea.", 14, null);
					_answerText3 = InitializeText("C. Sang Kancil stepped on Sang Buoya’s head and counted one.", 14, null);
					_correctAnswer = _answerBubble2;
					break;

				case 8:
					_questionText = InitializeText("How are Sang Kancil and Sang Buoya similar?", 21, null);
					_answerText1 = InitializeText("A. They both want to get food to eat.", 18, null);
					_answerText2 = InitializeText("B. They both get tricked into doing something.", 18, null);
					_answerText3 = InitializeText("C. They both are invited to the king’s feast.", 18, null);
					_correctAnswer = _answerBubble1;
					break;

				default:
					_questionText = InitializeText("What is Sang Kancil's problem?", 21, null);
					_answerText1 = InitializeText("A. He wanted to get across the river.", 21, null);
					_answerText2 = InitializeText("B. He didn't trust the crocodiles.", 21, null);
					_answerText3 = InitializeText("C. He didn't want to go to the king's feast.", 21, null);
					_correctAnswer = _answerBubble1;
					break;
			}
		}
		
		private void DisposeMediaTTC()
		{
			// ignorePage picks one page audio to leave undisposed. It starts at 0, so any
			// _setState other than 4, 6 or 8 skips _ttcPage1.
			int ignorePage = 0;

			// Trace: _setState 4 gives ignorePage 2, so _ttcPage3 is kept. State 6 gives 1, which
			// keeps _ttcPage2, and state 8 gives 4, which keeps _ttcPage5.
			switch (_setState)
			{
				case 4:
					ignorePage = 2;
					break;

				case 6:
					ignorePage = 1;
					break;

				case 8:
					ignorePage = 4;
					break;
			}
			
			// Each check compares ignorePage with one page number, so at most one page audio is
			// skipped per call.
			if (ignorePage != 0)
				DeepDisposeAudio(_ttcPage1);
			
			if (ignorePage != 1)
				DeepDisposeAudio(_ttcPage2);

			if (ignorePage != 2)
				DeepDisposeAudio(_ttcPage3);

			// No case sets ignorePage to 3 or 5, so pages 4 and 6 are always released.
			DeepDisposeAudio(_ttcPage4);

			if (ignorePage != 4)
				DeepDisposeAudio(_ttcPage5);

			DeepDisposeAudio(_ttcPage6);

			DeepDisposeAudio(_trickingTheCrocodiles);
			DeepDisposeAudio(_retoldByClydieWakeField);
			DeepDisposeAudio(_illustrator);
		}

		/// <summary>
		/// Maps a TTC audio role and the current _setState to an _ismqAudios entry. States 4, 6 and
		/// 8 have their own keys; any other state uses the base keys. For example, ANSWER_B with
		/// state 6 reads key TTC_P, that is 149. Any type without its own case returns the
		/// click-the-circle entry.
		/// </summary>
		private IAudio GetTTCAudio(TTC_AUDIO type)
		{
			// Each entry only exists if a load path put it in _ismqAudios first. LoadMiscAudio
			// skips names whose English audio is missing, so a lookup can hit an absent key.
			switch (type)
			{
				case TTC_AUDIO.QUESTION:
					switch (_setState)
					{
						case 4:
							return _ismqAudios[TTC_A_PROBLEM];
						case 6:
							return _ismqAudios[TTC_SLY_IDEA];
						case 8:
							return _ismqAudios[TTC_ALIKE];
						// Used for every state except 4, 6 and 8; for example, state 5 reads
						// TTC_QUESTION, which is 53.
						default:
							return _ismqAudios[TTC_QUESTION];
					}

				case TTC_AUDIO.ANSWER_A:
					switch (_setState)
					{
						case 4:
							return _ismqAudios[TTC_N];
						case 6:
							return _ismqAudios[TTC_M];
						case 8:
							return _ismqAudios[TTC_L];
						default:
							return _ismqAudios[TTC_A];
					}

				case TTC_AUDIO.ANSWER_B:
					switch (_setState)
					{
						case 4:
							return _ismqAudios[TTC_O];
						case 6:
							return _ismqAudios[TTC_P];
						case 8:
							return _ismqAudios[TTC_Q];
						default:
							return _ismqAudios[TTC_B];
					}

				case TTC_AUDIO.ANSWER_C:
					switch (_setState)
					{
						case 4:
							return _ismqAudios[TTC_D];
						case 6:
							return _ismqAudios[TTC_F];
						case 8:
							return _ismqAudios[TTC_F2];
						default:
							return _ismqAudios[TTC_C];
					}

				case TTC_AUDIO.INCORRECT_1:
					switch (_setState)
					{
						case 4:
							return _ismqAudios[TTC_I];
						case 6:
							return _ismqAudios[TTC_J];
						case 8:
							return _ismqAudios[TTC_K];
						default:
							return _ismqAudios[Z_MENU_TITLES];
					}

				case TTC_AUDIO.SHOW_ANSWER:
					switch (_setState)
					{
						case 4:
							return _ismqAudios[TTC_CORRECT_A];
						case 6:
							return _ismqAudios[TTC_CORRECT_B];
						case 8:
							return _ismqAudios[TTC_CORRECT_C];
						default:
							return _ismqAudios[TTC_SHOW_ANSWER];
					}

				case TTC_AUDIO.CORRECT:
					switch (_setState)
					{
						case 4:
							return _ismqAudios[TTC_G];
						case 6:
							return _ismqAudios[TTC_H];
						case 8:
							return _ismqAudios[TTC_E];
						default:
							return _ismqAudios[TTC_CORRECT_AUDIO];
					}

				default:
					return _ismqAudios[TTC_CLICK_THE_CIRCLE];
			}
		}

		/// <summary>
		/// Loads the general screen assets. It shares LoadCommonGraphics with LoadMediaTTC but
		/// pulls its misc audio list from GetMiscAudios(0) instead of 1.
		/// </summary>
		private void LoadMediaCommon()
		{
			LoadCommonGraphics();

			// miscellaneous timeline audio
			LoadMiscAudio(GetMiscAudios(0));
		}

		/// <summary>
		/// Holds the assets both LoadMediaCommon and LoadMediaTTC need, so either path has the
		/// background, buttons and feedback sounds.
		/// </summary>
		private void LoadCommonGraphics()
		{
			_background = InitializeGraphic("main_background");

			// The highlighted image is passed for both of the last two states, so those two states
			// look the same.
			_decisionButton = InitializeButtonSprite("DecisionButton", "DecisionButtonHi", "DecisionButtonHi");

			_closeButton = NewStateGraphic("storymap_menu_close", "storymap_menu_close_hi", null);

			// dialog box correct/incorrect sounds
			_correctSound = InitializeAudio("correct", AudioType.SFX, AudioRequirement.OPTIONAL, true);
			_incorrectSound = InitializeAudio("incorrect", AudioType.SFX, AudioRequirement.OPTIONAL, true);
		}

		/// <summary>
		/// Adds each listed index to _ismqAudios under the name "ISMQ_" plus the index. For
		/// example, 145 loads "ISMQ_145" into key 145. An index whose English audio is missing from
		/// MediaSet gets no entry at all.
		/// </summary>
		private void LoadMiscAudio(IEnumerable<int> miscAudios)
		{
			string audioName;
			bool hasEnglish;
			bool hasSpanish;

			// Later indexes overwrite earlier ones under the same key, so a duplicate index loads
			// its audio again.
			foreach (var audioIndex in miscAudios)
			{
				audioName = "ISMQ_" + audioIndex;

				hasEnglish = MediaSet.Audios.ContainsKey(new AudioLookup(audioName, Language.English));
				// The Spanish lookup takes the same name as the English one, for example "ISMQ_51".
				hasSpanish = MediaSet.Audios.ContainsKey(new AudioLookup(audioName, Language.Spanish));

				// Spanish availability decides the audio type: with a Spanish version the clip
				// loads as NARRATION, without one as STORY.
				if (hasEnglish)
				{
					if (hasSpanish)
					{
						_ismqAudios[audioIndex] = InitializeAudio(audioName, AudioType.NARRATION, AudioRequirement.OPTIONAL, true);
					}
					else
					{
						_ismqAudios[audioIndex] = InitializeAudio(audioName, AudioType.STORY, AudioRequirement.OPTIONAL, true);
					}

				}
			}
		}

		#endregion Methods: IActivity

		#region Methods: Private

		/// <summary>
		/// Every audio release in this class passes through here, so changing how audio is released
		/// only needs this one place. A null argument throws NullReferenceException on the Dispose
		/// call.
		/// </summary>
		private void DeepDisposeAudio(IAudio audio)
		{
			audio.Dispose();
		}

		#endregion Methods: Private

		#region Type: Private Constants

		// ISM Q audio numbers
		
		// misc.
		private const int ASK_SOMEONE_WHY = 51;

		// TTC
		private const int TTC_QUESTION = 53;
		/// <summary>
		/// These values are both the _ismqAudios keys and the number after "ISMQ_" in the names
		/// LoadMiscAudio builds. For example, TTC_A = 54 names "ISMQ_54".
		/// </summary>
		private const int TTC_A = 54;
		private const int TTC_B = 55;
		private const int TTC_C = 56;
		private const int TTC_SHOW_ANSWER = 64;
		private const int TTC_CORRECT_AUDIO = 66;
		private const int TTC_CLICK_THE_CIRCLE = 63;

		// TTC 4
		private const int TTC_A_PROBLEM = 142;
		/// <summary>
		/// The set 4 constants are read by GetTTCAudio when _setState is 4. The set 6 and set 8
		/// blocks below follow the same pattern.
		/// </summary>
		private const int TTC_N = 145;
		private const int TTC_O = 146;
		private const int TTC_D = 147;
		private const int TTC_I = 133;
		private const int TTC_CORRECT_A = 136;
		private const int TTC_G = 139;

		// TTC 6
		private const int TTC_SLY_IDEA = 143;
		private const int TTC_M = 148;
		private const int TTC_P = 149;
		private const int TTC_F = 150;
		private const int TTC_J = 134;
		private const int TTC_CORRECT_B = 137;
		private const int TTC_H = 140;

		// TTC 8
		private const int TTC_ALIKE = 144;
		private const int TTC_L = 151;
		private const int TTC_Q = 152;
		private const int TTC_F2 = 153;
		private const int TTC_K = 135;
		private const int TTC_CORRECT_C = 138;
		private const int TTC_E = 141;

		#endregion Type: Private Constants
	}
}
