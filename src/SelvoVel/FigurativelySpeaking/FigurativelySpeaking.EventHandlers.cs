/*
 * Event handlers for a figurative-language lesson. They let the learner pick left and right
 * picture halves, check sentence and passage selections, answer a four-choice quiz, and react to
 * audio cues that move, resize, highlight or reveal text. The handlers share fields set up
 * elsewhere in the class: the choice arrays, `_dataSet`, `_attempts`, `_data` and a single check
 * button whose Pressed handler is swapped between steps. Each step ends by calling
 * StateManager.GoToState. `_attempts` counts wrong checks: the first wrong check grays only what
 * was picked, and a later one narrows the choices down to the answer.
 */
using System;
using ValneRex.Manager;
namespace SelvoVel.FigurativelySpeaking
{
	using System.Linq;
	using QuaviTix;
	using ValneRex;
	using ValneRex.Attributes;
	using ValneRex.Enum;
	using ValneRex.Media;
	using ValneRex.Primitives;
	using ValneRex.Sprites;
	public partial class FigurativelySpeaking : Activity
	{
		/// <summary>
		/// Runs for a press on any left or right picture choice; the sender must be an IGraphic.
		/// The side is found by reference. That side's choices are unhighlighted and its three art
		/// images hidden, then the pressed choice is highlighted and its matching art shown.
		/// </summary>
		void BannerChoiceclicked(object sender, PressEventArgs e)
		{
			var tempGraphic = (IGraphic)sender;
			AudioManager.Play(_clickSfxAudio, false);
			if (Array.Exists(_leftChoicesGraphics, g => ReferenceEquals(g, tempGraphic)))
			{
				foreach (var g in _leftChoicesGraphics)
				{
					g.Unhighlight();
				}
				// `_leftTestGraphic` is what MakeAPictureCheckButtonPressed checks;
				// `_currentLeftGraphic` only gates enabling the check button.
				_leftTestGraphic = tempGraphic;
				_left1Art.Visible = false;
				_left2Art.Visible = false;
				_left3Art.Visible = false;
			}
			else if (Array.Exists(_rightChoicesGraphics, g => ReferenceEquals(g, tempGraphic)))
			{
				foreach (var g in _rightChoicesGraphics)
				{
					g.Unhighlight();
				}
				_rightTestGraphic = tempGraphic;
				_right1Art.Visible = false;
				_right2Art.Visible = false;
				_right3Art.Visible = false;
			}
			tempGraphic.Highlight();
			// Both index chains run for every press; a graphic that matches no entry of an array
			// leaves that side's current graphic and art as they were.
			if (ReferenceEquals(tempGraphic, _leftChoicesGraphics[0]))
			{
				_currentLeftGraphic = _leftChoicesGraphics[0];
				_left1Art.Visible = true;
			}
			else if (ReferenceEquals(tempGraphic, _leftChoicesGraphics[1]))
			{
				_currentLeftGraphic = _leftChoicesGraphics[1];
				_left2Art.Visible = true;
			}
			else if (ReferenceEquals(tempGraphic, _leftChoicesGraphics[2]))
			{
				_currentLeftGraphic = _leftChoicesGraphics[2];
				_left3Art.Visible = true;
			}
			if (ReferenceEquals(tempGraphic, _rightChoicesGraphics[0]))
			{
				_currentRightGraphic = _rightChoicesGraphics[0];
				_right1Art.Visible = true;
			}
			else if (ReferenceEquals(tempGraphic, _rightChoicesGraphics[1]))
			{
				_currentRightGraphic = _rightChoicesGraphics[1];
				_right2Art.Visible = true;
			}
			else if (ReferenceEquals(tempGraphic, _rightChoicesGraphics[2]))
			{
				_currentRightGraphic = _rightChoicesGraphics[2];
				_right3Art.Visible = true;
			}
			// For example, after left choice 2 and right choice 1 are picked, both fields are set
			// and the check goes live. Removing the handler before adding it keeps repeat picks
			// from subscribing it more than once.
			if (_currentLeftGraphic != null && _currentRightGraphic != null)
			{
				_checkButtonGraphic.Highlight();
				_checkButtonGraphic.Pressed -= MakeAPictureCheckButtonPressed;
				_checkButtonGraphic.Pressed += MakeAPictureCheckButtonPressed;
				_checkButtonGraphic.Enable();
			}
		}
		/// <summary>
		/// The left side is correct only when the third left choice was picked. The right answer
		/// depends on `_dataSet`: set 1 expects the first right choice and set 3 the third; any
		/// other value takes the else branch. A wrong pick grays and disables just that pick, so
		/// the others stay open for another try.
		/// </summary>
		void MakeAPictureCheckButtonPressed(object sender, PressEventArgs e)
		{
			if (ReferenceEquals(_leftTestGraphic, _leftChoicesGraphics[2]))
			{
				_leftChoicesGraphics[0].Gray();
				_leftChoicesGraphics[0].Disable();
				_leftChoicesGraphics[1].Gray();
				_leftChoicesGraphics[1].Disable();
				_leftChoicesGraphics[2].Disable();
				_leftCorrect = true;
			}
			else
			{
				_leftTestGraphic.Gray();
				_leftTestGraphic.Disable();
			}
			if ((_dataSet == 1 && ReferenceEquals(_rightTestGraphic, _rightChoicesGraphics[0]))
				|| (_dataSet == 3 && ReferenceEquals(_rightTestGraphic, _rightChoicesGraphics[2])))
			{
				// The correct choice is disabled but not grayed. For example, with set 3 index 2
				// is correct, so indices 0 and 1 are grayed.
				if (_dataSet == 1)
				{
					_rightChoicesGraphics[2].Gray();
				}
				else if (_dataSet == 3)
				{
					_rightChoicesGraphics[0].Gray();
				}
				_rightChoicesGraphics[0].Disable();
				_rightChoicesGraphics[1].Gray();
				_rightChoicesGraphics[1].Disable();
				_rightChoicesGraphics[2].Disable();
				_rightCorrect = true;
			}
			else
			{
				_rightTestGraphic.Gray();
				_rightTestGraphic.Disable();
			}
			// `_leftCorrect` and `_rightCorrect` persist across presses, so a side solved on an
			// earlier check still counts here.
			if (_leftCorrect && _rightCorrect)
			{
				StateManager.GoToState(DoneCreatePictureState);
			}
			else
			{
				AudioManager.Play(_incorrectSfx2Audio, false);
			}
		}
		/// <summary>
		/// Both answer handlers are detached first, so only the first press is scored. The correct
		/// text is highlighted whichever was pressed, so the learner sees the right answer. An
		/// `_activityNumber` other than 0 or 1 records the answer but changes no state.
		/// </summary>
		void AnswerClicked(object sender, PressEventArgs e)
		{
			_incorrectText.Pressed -= AnswerClicked;
			_correctText.Pressed -= AnswerClicked;
			_correctAnswer = ReferenceEquals(sender, _correctText);
			_correctText.Highlight();
			_incorrectText.Unhighlight();
			if (_activityNumber == 0)
			{
				StateManager.GoToState(_dataSet == 1 ? WhichSentenceIsSimile1ResultsState : WhichSentenceIsMetaphor1ResultState);
			}
			else if (_activityNumber == 1)
			{
				StateManager.GoToState(WhichSentence2ResultState);
			}
		}
		/// <summary>
		/// Each press reapplies gray to the sentences rejected on an earlier wrong check. The check
		/// button is enabled only while at least one choice is selected.
		/// </summary>
		void ReadInPassageClicked(object sender, PressEventArgs e)
		{
			foreach (var s in _incorrectSentencesList)
			{
				_readPassageText.TextObject.GrayText(s, 1);
			}
			if (_readPassageText.GetSelectedChoices().Any())
			{
				AudioManager.Play(_clickSfxAudio, false);
				_checkButtonGraphic.Highlight();
				_checkButtonGraphic.Enable();
			}
		}
		void ReadInPassageCheckButtonPressed(object sender, PressEventArgs e)
		{
			_readPassageText.Disable();
			_checkButtonGraphic.Unhighlight();
			_checkButtonGraphic.Disable();
			DisableUserInput();
			// Contains means a selection that includes the correct sentence passes, even if wrong
			// sentences are also selected.
			if (_readPassageText.GetSelectedChoices().Contains(_data["PassageCorrect"]))
			{
				_readPassageText.TextObject.Unhighlight();
				_readPassageText.TextObject.Pressed -= ReadInPassageClicked;
				_checkButtonGraphic.Pressed -= ReadInPassageCheckButtonPressed;
				StateManager.GoToState(SimileMetaphorActivityCorrectState);
			}
			else
			{
				if (_attempts == 0)
				{
					_attempts = 1;
					// Selections are cleared after the loop, so the loop's selection test sees
					// the learner's wrong picks.
					foreach (var s in new[] { _data["PassageIncorrect1"], _data["PassageIncorrect2"], _data["PassageIncorrect3"] })
					{
						// Incorrect sentences the learner did not select stay choosable for the
						// second try.
						if (_readPassageText.GetSelectedChoices().Contains(s))
						{
							_readPassageText.RemoveChoice(s, 1);
							_incorrectSentencesList.Add(s);
							_readPassageText.TextObject.GrayText(s, 1);
						}
					}
					_readPassageText.ClearSelections();
					StateManager.GoToState(SimileMetaphorActivityIncorrect1State);
				}
				else
				{
					// On a later wrong check, every incorrect sentence is grayed and all choices
					// are removed, so nothing is left to select.
					_readPassageText.TextObject.Unhighlight();
					_readPassageText.TextObject.GrayText(_data["PassageIncorrect1"], 1);
					_readPassageText.TextObject.GrayText(_data["PassageIncorrect2"], 1);
					_readPassageText.TextObject.GrayText(_data["PassageIncorrect3"], 1);
					_readPassageText.RemoveAllChoices();
					StateManager.GoToState(SimileMetaphorActivityIncorrect2State);
				}
			}
		}
		/// <summary>
		/// The passage text is disposed here, so nothing after QuizState may use
		/// `_readPassageText`.
		/// </summary>
		void ReadInPassageClickedFinal(object sender, PressEventArgs e)
		{
			_checkButtonGraphic.Unhighlight();
			_checkButtonGraphic.Disable();
			_readPassageText.Dispose();
			StateManager.GoToState(QuizState);
		}
		/// <summary>
		/// Audio-event callbacks like this one highlight a sentence picked from `_data` by key, or
		/// clear the highlight, in step with the narration.
		/// </summary>
		void HighlightMarysLambChoice(object sender, AudioEventArgs args) =>
			_maryHadALambText.TextObject.HighlightText(_data["MarysLambChoice"], 1);
		void HighlightPassageIncorrect1(object sender, AudioEventArgs args) =>
			_readPassageText.TextObject.HighlightText(_data["PassageIncorrect1"], 1);
		void UnhighlightPassageAfterIncorrect1(object sender, AudioEventArgs args) =>
			_readPassageText.TextObject.Unhighlight();
		void HighlightPassageCorrect(object sender, AudioEventArgs args) =>
			_readPassageText.TextObject.HighlightText(_data["PassageCorrect"], 1);
		void UnhighlightPassageAfterCorrect(object sender, AudioEventArgs args) =>
			_readPassageText.TextObject.Unhighlight();
		void HighlightPassageIncorrect2(object sender, AudioEventArgs args) =>
			_readPassageText.TextObject.HighlightText(_data["PassageIncorrect2"], 1);
		void UnhighlightPassageAfterIncorrect2(object sender, AudioEventArgs args) =>
			_readPassageText.TextObject.Unhighlight();
		void HighlightPassageIncorrect3(object sender, AudioEventArgs args) =>
			_readPassageText.TextObject.HighlightText(_data["PassageIncorrect3"], 1);
		void UnhighlightPassageAfterIncorrect3(object sender, AudioEventArgs args) =>
			_readPassageText.TextObject.Unhighlight();
		void FlashMetaphor(object sender, AudioEventArgs args) =>
			_metaphorText.StartFlashing();
		void HighlightSelectWhatWord(object sender, AudioEventArgs args) =>
			_selectWhatWordText.TextObject.Highlight();
		void UnhighlightIncorrectText(object sender, AudioEventArgs args) =>
			_incorrectText.Unhighlight();
		/// <summary>
		/// Forwards the bullet's ParentSprite, so ReadPassageQuizChoiceClicked's cast to IText
		/// needs each bullet to be a child of its quiz text, as InitBulletHelper sets up.
		/// </summary>
		void ReadPassageQuizChoiceBulletClicked(object sender, PressEventArgs e)
		{
			var bullet = (IGraphic)sender;
			ReadPassageQuizChoiceClicked(bullet.ParentSprite, e);
		}
		/// <summary>
		/// Clears every quiz highlight, then highlights the chosen text and its child bullets. The
		/// check handler is removed, then re-added only while `_attempts` is not 2, so it is never
		/// subscribed twice.
		/// </summary>
		void ReadPassageQuizChoiceClicked(object sender, PressEventArgs e)
		{
			AudioManager.Play(_clickSfxAudio, false);
			foreach (var t in _quizText)
			{
				t.Unhighlight();
			}
			foreach (var b in _bulletGraphics)
			{
				b.Unhighlight();
			}
			_quizAnswerText = (IText)sender;
			_quizAnswerText.Highlight();
			_checkButtonGraphic.Pressed -= ReadPassageQuizClicked;
			foreach (IGraphic b in _quizAnswerText.Children)
			{
				b.Highlight();
			}
			// After two wrong checks there is no check button. Picking the correct text (index 0
			// for set 2, index 1 for set 4) goes straight to wrap-up, and other picks only change
			// highlighting.
			if (_attempts == 2)
			{
				if ((_dataSet == 2 && ReferenceEquals(_quizAnswerText, _quizText[0]))
					|| (_dataSet == 4 && ReferenceEquals(_quizAnswerText, _quizText[1])))
				{
					StateManager.GoToState(SimileMetaphorWrapUpState);
				}
			}
			else
			{
				_checkButtonGraphic.Pressed += ReadPassageQuizClicked;
				_checkButtonGraphic.Highlight();
				_checkButtonGraphic.Enable();
			}
		}
		/// <summary>
		/// Quiz answers are index 0 for data set 2 and index 1 for set 4. A wrong first check grays
		/// the pick and fades its bullets. A wrong later check grays every wrong choice. For
		/// example, with set 2 indices 1, 2 and 3 are grayed, leaving only index 0.
		/// </summary>
		void ReadPassageQuizClicked(object sender, PressEventArgs e)
		{
			_checkButtonGraphic.Unhighlight();
			DisableUserInput();
			if (_dataSet == 2 && ReferenceEquals(_quizAnswerText, _quizText[0]))
			{
				StateManager.GoToState(QuizCorrectState);
			}
			else if (_dataSet == 4 && ReferenceEquals(_quizAnswerText, _quizText[1]))
			{
				StateManager.GoToState(QuizCorrectState);
			}
			else
			{
				_quizAnswerText.Unhighlight();
				foreach (ISprite bullet in _quizAnswerText.Children)
				{
					var b = (IGraphic)bullet;
					b.Unhighlight();
				}
				if (_attempts == 0)
				{
					_attempts = 1;
					GreyOutButton(_quizAnswerText);
					foreach (ISprite s in _quizAnswerText.Children)
					{
						var b = (IGraphic)s;
						// At half opacity the bullets stay visible but faded; Disable stops them
						// from forwarding presses.
						b.Opacity = 0.5;
						b.Disable();
					}
					StateManager.GoToState(QuizIncorrect1State);
				}
				else
				{
					_attempts = 2;
					_checkButtonGraphic.Disable();
					GreyOutButton(_quizText[2]);
					GreyOutButton(_quizText[3]);
					_bulletGraphics[2].Opacity = 0.5;
					_bulletGraphics[3].Opacity = 0.5;
					_checkButtonGraphic.Pressed -= ReadPassageQuizClicked;
					if (_dataSet == 2)
					{
						GreyOutButton(_quizText[1]);
						_bulletGraphics[1].Opacity = 0.5;
					}
					else if (_dataSet == 4)
					{
						GreyOutButton(_quizText[0]);
						_bulletGraphics[0].Opacity = 0.5;
					}
					StateManager.GoToState(QuizIncorrect2State);
				}
			}
		}
		/// <summary>
		/// The cue-point and audio handlers below set fixed positions and font sizes, arranging the
		/// simile and metaphor words as the narration reaches each cue.
		/// </summary>
		void ShowAs(object sender, CuePointReachedEventArgs args)
		{
			_asText.Location = new Point(475, 280);
			_asText.FontSize = 88;
		}
		/// <summary>
		/// This moves the text to negative coordinates instead of setting Visible to false;
		/// MoveMetaphorToTop restores it just by setting a new location.
		/// </summary>
		void HideMetaphorOffscreen(object sender, AudioEventArgs args) =>
			_metaphorText.Location = new Point(-500, -500);
		void MoveLikeText(object sender, CuePointReachedEventArgs args) =>
			_likeText.Location = new Point(235, 280);
		void MoveMetaphorToTop(object sender, AudioEventArgs args) =>
			_metaphorText.Location = new Point(225, 60);
		void ShrinkMetaphorFont(object sender, AudioEventArgs args) =>
			_metaphorText.FontSize = 72;
		void MoveIsText(object sender, CuePointReachedEventArgs args) =>
			_isText.Location = new Point(395, 175);
		/// <summary>
		/// Hides the three simile words and shows the metaphor in their place at a new location.
		/// </summary>
		void SwitchSimileWithMetaphor(object sender, CuePointReachedEventArgs args)
		{
			_simileText.Visible = false;
			_likeText.Visible = false;
			_asText.Visible = false;
			_metaphorText.Visible = true;
			_metaphorText.Location = new Point(85, 100);
		}
		void HighlightMetaphor(object sender, AudioEventArgs args) =>
			_metaphorText.Highlight();
		void HighlightIsFirst(object sender, AudioEventArgs args) =>
			_isText.Highlight();
		void UnhighlightIsFirst(object sender, AudioEventArgs args) =>
			_isText.Unhighlight();
		void HighlightIsSecond(object sender, AudioEventArgs args) =>
			_isText.Highlight();
		void UnhighlightIsSecond(object sender, AudioEventArgs args) =>
			_isText.Unhighlight();
		void MoveSimileText(object sender, CuePointReachedEventArgs args) =>
			_simileText.Location = new Point(210, 100);
		void MoveMetaphorToBottom(object sender, CuePointReachedEventArgs args) =>
			_metaphorText.Location = new Point(95, 275);
		void HideMetaphor(object sender, AudioEventArgs args) =>
			_metaphorText.Visible = false;
		void MoveLikeTextAgain(object sender, CuePointReachedEventArgs args) =>
			_likeText.Location = new Point(235, 280);
		void MoveIsTextToBottom(object sender, CuePointReachedEventArgs args) =>
			_isText.Location = new Point(375, 280);
		/// <summary>
		/// Detaches itself and disables the text, so a second press cannot advance the state again.
		/// </summary>
		void SelectMetaphor(object sender, PressEventArgs e)
		{
			_metaphorText.Unhighlight();
			_metaphorText.Pressed -= SelectMetaphor;
			_metaphorText.Disable();
			DisableUserInput();
			StateManager.GoToState(MetaphorsOtherFormsState);
		}
		/// <summary>
		/// Taking an ISprite lets quiz texts pass in. Detaching ReadPassageQuizChoiceClicked as
		/// well as disabling keeps a grayed choice from being picked again.
		/// </summary>
		void GreyOutButton(ISprite button)
		{
			button.Pressed -= ReadPassageQuizChoiceClicked;
			button.SetColor(Colors.Gray);
			button.Disable();
		}
		void HighlightDragOptions()
		{
			foreach (var t in _dragOptions)
			{
				t.Highlight();
			}
		}
		void UnhighlightDragOptions()
		{
			foreach (var t in _dragOptions)
			{
				t.Unhighlight();
			}
		}
		/// <summary>
		/// Builds a button with a "_hi" highlight sprite and a gray sprite whose suffix depends on
		/// the data set. For example, a base name "Check" with `_dataSet` 2 gives "Check_hi" and
		/// "Check_dim".
		/// </summary>
		IGraphic InitButtonHelper(string fileName)
		{
			var buttonGraphic = InitializeGraphic(fileName, _sideScrollGraphic);
			buttonGraphic.HighlightSprite = InitializeGraphic(fileName + "_hi", buttonGraphic);
			var word = (_dataSet == 1) ? "_gray" : "_dim";
			buttonGraphic.GraySprite = InitializeGraphic(fileName + word, buttonGraphic);
			return buttonGraphic;
		}
		/// <summary>
		/// Making the bullet a child of its quiz text lets handlers reach bullets through Children
		/// and the text through ParentSprite.
		/// </summary>
		IGraphic InitBulletHelper(ISprite parent)
		{
			var bulletPoint = InitializeGraphic("BulletPoint", parent);
			bulletPoint.HighlightSprite = InitializeGraphic("BulletPoint_hi", bulletPoint);
			bulletPoint.Location = new Point(-35, 8);
			return bulletPoint;
		}
		/// <summary>
		/// Images start hidden at (0, 0) on the second background; BannerChoiceclicked toggles
		/// their visibility.
		/// </summary>
		void InitImageHelper(out IGraphic image, string fileName)
		{
			image = InitializeGraphic(fileName, _background2Graphic);
			image.Visible = false;
			image.Location = new Point(0, 0);
		}
		/// <summary>
		/// The dragged word's index in `_dragOptions` selects its narration from
		/// `_choicesAudioArray`. The text is read before the sprite is disposed.
		/// </summary>
		void FillInWord(int blankPosition)
		{
			IAudio dragPassageWordAudio = null;
			for (var i = 0; i < _dragOptions.Length; i++)
			{
				if (ReferenceEquals(_currentWordSprite, _dragOptions[i]))
				{
					dragPassageWordAudio = _choicesAudioArray[i];
					break;
				}
			}
			AudioManager.Play(new AudioSequence(_correctSfxAudio, _nounAudio, dragPassageWordAudio), false);
			_dragSentenceAudioArray[blankPosition] = dragPassageWordAudio;
			_blankText[blankPosition] = ((IText)_currentWordSprite).GetText();
			_currentWordSprite.Dispose();
			_slotsFull[blankPosition] = true;
			var sentenceStart = (_dataSet == 1) ? "Mirrors " : "Clowns ";
			// With set 1 and slot words A, B and C, this gives "Mirrors A, B, and C.".
			_dragDropText.SetText(sentenceStart + _blankText[0] + ", " + _blankText[1] + ", and " + _blankText[2] + ".");
			// The lesson moves on only once all three slots are filled, whatever order they were
			// filled in.
			if (_slotsFull.All(c => c))
			{
				DisableUserInput();
				StateManager.GoToState(SimileCreateAPictureState);
			}
		}
	}
}
