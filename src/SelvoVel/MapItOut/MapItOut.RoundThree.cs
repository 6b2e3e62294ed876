/*
 * Runs two stretches of a narrated lesson as interaction-step state handlers, each bound to a
 * state id by StateAttribute and switching on StateManager.Interaction. The third round reads the
 * first-place story line by line with highlighting, then loops between choosing a piece,
 * prompting, and correct, incorrect or forced feedback until every entry of _answered is set, then
 * asks a multiple-choice question and ends in a video. The fourth round plays intro videos, lets
 * the learner open each small piece for a large explanation, and moves to exploring once
 * _explained is all true. Handlers share _selectedIndex, the answer and explained flags, and the
 * current _video.
 */
namespace SelvoVel.MapItOut
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using QuaviTix;
	using ValneRex;
	using ValneRex.Attributes;
	using ValneRex.Enum;
	using ValneRex.Event;
	using ValneRex.Sprites;
	using ValneRex.Manager;

	public partial class MapItOut : SelvoVel.Activity
	{
		#region ISMQ3 States

		[StateAttribute(ISMQ3_READ_STORY)]
		public void ReadStory3()
		{
			// Each case is one step of the state; most steps hand the audio's WaitEvent to
			// StateManager.WaitFor so the next step follows that playback, and any step past the
			// last one repeats through RepeatInteraction.
			switch (StateManager.Interaction)
			{
				case 0:
					ShowFirstPlaceStory();
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[15], false)});
					break;
				case 1:
					// Start Reading
					PrepareToHighlight(_title);
					_cuePointParagraph = _title;
					_occurrenceTracker = new Dictionary<string, int>();
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceTitle, false)});
					break;
				case 2:
					PrepareToHighlight(_paragraph1);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine1, false)});
					break;
				case 3:
					PrepareToHighlight(_paragraph1);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine2, false)});
					break;
				case 4:
					PrepareToHighlight(_paragraph1);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine3, false)});
					break;
				case 5:
					PrepareToHighlight(_paragraph2);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine4, false)});
					break;
				case 6:
					PrepareToHighlight(_paragraph2);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine5, false)});
					break;
				case 7:
					PrepareToHighlight(_paragraph2);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine6, false)});
					break;
				case 8:
					PrepareToHighlight(_paragraph3);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine7, false)});
					break;
				case 9:
					PrepareToHighlight(_paragraph3);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine8, false)});
					break;
				case 10:
					PrepareToHighlight(_paragraph3);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine9, false)});
					break;
				case 11:
					PrepareToHighlight(_paragraph4);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine10, false)});
					break;
				case 12:
					PrepareToHighlight(_paragraph5);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine11, false)});
					break;
				case 13:
					PrepareToHighlight(_paragraph5);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine12, false)});
					break;
				case 14:
					PrepareToHighlight(_paragraph5);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine13, false)});
					break;
				case 15:
					// Clears highlighting on whichever paragraph _cuePointParagraph refers to at
					// this point.
					_cuePointParagraph.UnHighlightAllText();

					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[16], false)});
					break;
				case 16:
					// Step swaps media sets: the ISMQ0 media is released before the ISMQ1 media is
					// loaded, and no wait is registered here.
					_storyMapIcon.Location = new Point(5, 57);
					DisposeMediaISMQ0();
					LoadMediaISMQ1();
					break;
				case 17:
					EnableUserInput(15000);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.PlayInstruction(_ismqAudios[17], false)});
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ3_CHOOSE_PIECE_TO_ANSWER)]
		public void ChoosePieceToAnswer3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Hides the story map icon and stops its flashing before the instruction asks
					// for a piece.
					_storyMapIcon.StopFlashing();
					_storyMapIcon.Visible = false;
					DisableUserInput(true);
					AudioManager.PlayInstruction(_ismqAudios[18], false);
					break;
				case 1:
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ3_WAIT_FOR_ANSWER_PIECE)]
		public void WaitForAnswerPiece3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					// The prompt is picked by _selectedIndex, so the piece chosen earlier must
					// have set that index before this state runs.
					AudioManager.PlayInstruction(_answerPiecePrompts[_selectedIndex], false);
					break;
				case 1:
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ3_INCORRECT_PIECE)]
		public void IncorrectPiece3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_incorrectSound, false)});
					break;
				case 1:
					// Returns to the prompt state, which plays the selected piece's prompt again
					// and re-enables input.
					StateManager.GoToState(ISMQ3_WAIT_FOR_ANSWER_PIECE);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ3_FORCE_CORRECT_PIECE)]
		public void ForceCorrectPiece3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);

					// Locks every other piece not yet answered by removing its press handlers,
					// graying it and disabling it; answered pieces and the selected piece are left
					// as they are.
					for (var i = 0; i < _testText.Length; i++)
					{
						if (!_answered[i] && i != _selectedIndex)
						{
							_testText[i].PressBegan -= TestTextPressBegan;
							_testText[i].Pressed -= TestTextPressed;
							_testText[i]._Gray();
							_testText[i].Disable();
						}
					}

					Disable(_closeButton, true);

					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_incorrectSound, false)});
					break;
				case 1:
					// After the incorrect sound, plays the hint for the same selected piece.
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_pieceHints[_selectedIndex], false)});
					break;
				case 2:
					_testText[_selectedIndex].StartFlashing();
					// Handlers are removed before being added so the selected piece ends up with
					// exactly one subscription each: removing an absent delegate does nothing, and
					// an existing one is replaced rather than doubled.
					_testText[_selectedIndex].PressBegan -= TestTextPressBegan;
					_testText[_selectedIndex].Pressed -= TestTextPressed;
					_testText[_selectedIndex].PressBegan += TestTextPressBegan;
					_testText[_selectedIndex].Pressed += TestTextPressed;
					_testText[_selectedIndex]._Ungray();
					_testText[_selectedIndex].Enable();
					StateManager.WaitFor(new WaitEvent[] {AudioManager.PlayInstruction(_ismqAudios[75], false)});
					break;
				case 3:
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ3_CORRECT_PIECE)]
		public void CorrectPiece3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					// Marking the piece answered here is what lets AllAnswered eventually return
					// true and end the loop.
					_answered[_selectedIndex] = true;
					_testText[_selectedIndex].Highlight();
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_correctSound, false)});
					break;
				case 1:
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[29], false)});
					break;
				case 2:
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_answerReinforcers[_selectedIndex], false)});
					break;
				case 3:
					HideTestPieceScreen();
					Show(_displayText[_selectedIndex]);
					_testText[_selectedIndex].Unhighlight();
					break;
				case 4:
					// Release of ISMQ1 media and loading of misc audio set 2 happen only after the
					// last piece, one step before the state change that needs them.
					if (AllAnswered())
					{
						DisposeMediaISMQ1();
						LoadMiscAudio(GetMiscAudios(2));
					}
					break;
				case 5:
					// Routes the loop: if any entry of _answered is still false, control goes back
					// to choosing a piece; once all are true it moves on to the next question
					// type.
					if (AllAnswered())
					{
						StateManager.GoToState(ISMQ3_ANOTHER_TYPE_OF_QUESTION);
					}
					else
					{
						StateManager.GoToState(ISMQ3_CHOOSE_PIECE_TO_ANSWER);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ3_ANOTHER_TYPE_OF_QUESTION)]
		public void AnotherTypeOfQuestion3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[128], false)});
					break;
				case 1:
					// Leaves the piece screen and shows the first-place story again as the context
					// for the new question.
					HideChoosePieceToAnswerScreen();
					ShowFirstPlaceStory();
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[36], false)});
					break;
				case 2:
					// Each bubble is placed before its narration; Highlight is called in the same
					// step right after the wait is registered.
					_questionBubble.Location = new Point(107, 10);
					_questionBubble.ZIndex = Z_VIDEO;
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[105], false)});
					_questionBubble.Highlight();
					break;
				case 3:
					_questionBubble.Unhighlight();
					_answerBubble1.Location = new Point(34, 400);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[110], false)});
					_answerBubble1.Highlight();
					break;
				case 4:
					_answerBubble1.Unhighlight();
					_answerBubble2.Location = new Point(240, 400);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[111], false)});
					_answerBubble2.Highlight();
					break;
				case 5:
					_answerBubble2.Unhighlight();
					_answerBubble3.Location = new Point(457, 400);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[112], false)});
					_answerBubble3.Highlight();
					break;
				case 6:
					_answerBubble3.Unhighlight();
					// The decision button is disabled before it is shown and positioned, then
					// control moves to the answer-wait state.
					Disable(_decisionButton);
					Show(_decisionButton);
					_decisionButton.Location = new Point(362, 495);
					StateManager.GoToState(ISMQ3_WAIT_FOR_ANSWER_ANOTHER);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ3_WAIT_FOR_ANSWER_ANOTHER)]
		public void WaitForAnswerAnother3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					StateManager.WaitFor(new WaitEvent[] {AudioManager.PlayInstruction(_ismqAudios[41], false)});
					break;
				case 1:
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ3_INCORRECT_ANOTHER)]
		public void IncorrectAnother3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					// Disables the decision button and all input while the feedback plays.
					Disable(_decisionButton);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_incorrectSound, false)});
					break;
				case 1:
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[46], false)});
					break;
				case 2:
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[63], false)});
					break;
				case 3:
					_paragraph3.SetHighlightColor(255, 165, 0);
					_paragraph3.HighlightText("I retied my shoes and jumped up.", 1, false, true, true);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine7, false)});
					break;
				case 4:
					_paragraph3.UnHighlightAllText();
					_paragraph3.SetHighlightColor(255, 165, 0);
					_paragraph3.HighlightText("I would have to really move if I wanted to retake the lead.", 1, false, true, true);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine8, false)});
					break;
				case 5:
					_paragraph3.UnHighlightAllText();
					_paragraph3.SetHighlightColor(255, 165, 0);
					_paragraph3.HighlightText("I ran like the wind, passing one kid and then another.", 1, false, true, true);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqFirstPlaceLine9, false)});
					break;
				case 6:
					_paragraph3.UnHighlightAllText();
					StateManager.WaitFor(new WaitEvent[] {AudioManager.PlayInstruction(_ismqAudios[48], false)});
					// Leaves _answerBubble1 as the only bubble enabled and flashing, disabling the
					// other two, so the next answer can only be the first bubble.
					_answerBubble1.StartFlashing();
					Disable(_answerBubble2, true);
					Disable(_answerBubble3, true);
					_answerBubble1.Enable();
					break;
				case 7:
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ3_CORRECT_ANOTHER)]
		public void CorrectAnother3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Stops the flashing started by the incorrect path before highlighting the
					// chosen bubble.
					_answerBubble1.StopFlashing();
					_answerBubble1.Highlight();
					DisableUserInput(true);
					Hide(_decisionButton);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_correctSound, false)});
					break;
				case 1:
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[65], false)});
					break;
				case 2:
					StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[122], false)});
					break;
				case 3:
					// Hides every question element and the story screen before moving to the
					// closing video state.
					Hide(_answerBubble1);
					Hide(_answerBubble2);
					Hide(_answerBubble3);
					Hide(_questionBubble);
					HideStoryScreen();
					break;
				case 4:
					StateManager.GoToState(LETS_GO3);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

		[StateAttribute(LETS_GO3)]
		public void LetsGoState3()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// The Alex3 video is created and event handlers are released in a step of
					// their own, before the video is positioned and played.
					_video = InitializeVideo("Alex3");
					DisposeEventHandlers();
					break;
				case 1:
					_video.Location = Point.Origin;
					StateManager.WaitFor(new WaitEvent[] {_video.Play()});
					break;
				case 2:
					// Once the video is done it is disposed, and the IDEAS navigation button is
					// disabled before the nav bar is shown.
					_video.Dispose();
					NavBar.EnableButton(NavBarButton.IDEAS, false);
					NavBar.LegacyShow(false);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.PlayInstruction(_ismqAudios[67], false)});
					break;
				case 3:
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#region ISMQ4 States

		[StateAttribute(ISMQ4_INTRO)]
		public void State1_4()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					// Loads the ISMQ media and creates the intro video in a step of their own;
					// configuration and playback follow in the next step.
					LoadMediaISMQ();
					_video = InitializeVideo("ISMQ_intro");
					_video.Visible = true;
					break;
				case 1:
					_decisionButton.GraySprite = InitializeGraphic("DecisionButtonGray", _decisionButton);
					ConfigureMediaISMQ();

					// Centres the resized intro on the screen point (400, 300): with a 768 by 422
					// frame the registration point becomes (384, 211), so the video spans 16 to
					// 784 horizontally and 89 to 511 vertically.
					_video.Resize(768, 422);
					_video.RegPoint = new Point(_video.Width / 2, _video.Height / 2);
					_video.Location = new Point(400, 300);

					StateManager.WaitFor(new WaitEvent[] {_video.Play()});
					break;
				case 2:
					_video.Dispose();
					// Swaps the intro for the Alex1 video and shows the background behind it
					// before it plays.
					_video = InitializeVideo("Alex1");
					Show(_background);
					break;
				case 3:
					_video.Location = Point.Origin;
					_video.ZIndex = Z_VIDEO;
					StateManager.WaitFor(new WaitEvent[] {_video.Play()});
					break;
				case 4:
					// Pieces are placed before the video is disposed and control passes to piece
					// selection.
					PlacePieces();
					_video.Dispose();
					StateManager.GoToState(ISMQ4_CHOOSE_PIECE_TO_EXPLAIN);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ4_CHOOSE_PIECE_TO_EXPLAIN)]
		public void ClickAPiece4()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// The reminder prompt plays and is waited on only after at least one piece has
					// been explained; on the first visit audio 01 is only recorded as the last
					// instruction, not played.
					if (AnyPiecesExplained())
						StateManager.WaitFor(new WaitEvent[] {AudioManager.PlayInstruction(_ismqAudios[14], false)});
					else
						AudioManager.SetLastInstruction(_ismqAudios[01]);
					break;
				case 1:
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ4_EXPLAIN_PIECE)]
		public void ExplainPiece4()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					// Stops flashing on all small pieces and marks the selected one explained
					// before the enlarged view opens.
					foreach (var piece in _smallPieces)
						piece.StopFlashing();
					_explained[_selectedIndex] = true;
					Show(_dimScreen);
					// The large piece and its name come first; the large illustration and
					// explanation follow in the next step.
					Show(_largePieces[_selectedIndex]);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.PlayInstruction(_pieceNames[_selectedIndex], false)});
					break;
				case 1:
					Show(_largeIllustrations[_selectedIndex]);
					StateManager.WaitFor(new WaitEvent[] {AudioManager.PlayInstruction(_pieceExplanations[_selectedIndex], false)});
					break;
				case 2:
					Hide(_dimScreen);
					Hide(_largePieces[_selectedIndex]);
					Hide(_largeIllustrations[_selectedIndex]);
					// The small illustration stays visible after the overlay closes, marking which
					// pieces are done.
					Show(_smallIllustrations[_selectedIndex]);

					// Loops back to selection until AllPiecesExplained returns true, then moves on
					// to exploring.
					if (!AllPiecesExplained())
					{
						StateManager.GoToState(ISMQ4_CHOOSE_PIECE_TO_EXPLAIN);
					}
					else
					{
						StateManager.GoToState(ISMQ4_EXPLORE_MORE);
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ4_EXPLORE_MORE)]
		public void ExploreMore4()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					NavBar.EnableButton(NavBarButton.MESSAGE, false);
					NavBar.LegacyShow(false);

					// _exploreMoreExplained makes audio 12 play only on the first visit to this
					// state; later visits skip straight to enabling the pieces.
					if (!_exploreMoreExplained)
					{
						StateManager.WaitFor(new WaitEvent[] {AudioManager.Play(_ismqAudios[12], false)});
						_exploreMoreExplained = true;
					}

					// Re-enables every small piece so any of them can be opened again while
					// exploring.
					foreach (var smallPiece in _smallPieces)
						smallPiece.Enable();
					break;
				case 1:
					EnableUserInput(15000);
					// Stores audio 13 as the last instruction without playing it.
					AudioManager.SetLastInstruction(_ismqAudios[13]);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[StateAttribute(ISMQ4_EXPLANATION_RECAP)]
		public void ExplanationRecap4()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput(true);
					_video = InitializeVideo("Alex2");
					break;
				case 1:
					_video.Location = Point.Origin;
					// The explain screen is hidden only after the Alex2 video is placed, just
					// before it plays.
					HideExplainScreen();
					StateManager.WaitFor(new WaitEvent[] {_video.Play()});
					break;
				case 2:
					_video.Dispose();
					// After the recap video is disposed, control moves to the fourth round's story
					// reading.
					StateManager.GoToState(ISMQ4_READ_STORY);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion ISMQ4 States
	}
}
