/*
 * Runs the final author's-purpose question and the closing instruction of this activity, and
 * supplies the answer, audio and highlight lookups and the press and audio handlers used by the
 * other states. Each state method is re-entered once per interaction number: setup, such as
 * loading media, comes first, and a later interaction plays it and waits before advancing. Most
 * lookups switch on DataSet, so one state flow can serve several passages. The answer helpers
 * share _correctAnswer, _answerText and _answerAudio, and SetupAnswers must run before any of them
 * read those values. The sync-highlight methods share _cuePointText, _cuePointAudio and
 * _wordInstances.
 */
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Static;

namespace SelvoVel.IntroToMainIdea
{
	public partial class IntroToMainIdea : Activity
	{
		#region States

		[State(606)]
		public void State606()
		{
			switch (StateManager.Interaction)
			{
				// Interaction 0 only loads media, so they are ready when later interactions play
				// them; _wordsFallIntoQuestion and _imiq67/_imiq68 are expected to be loaded by
				// earlier states.
				case 0:
					DisableUserInput();
					_imiqAnim14 = InitializeAudio("IMIQ_anim14", AudioType.Music, AudioRequirement.Required, true);
					_bloopbloopbloopbloop = InitializeAudio("Bloopbloopbloopbloop", AudioType.Sfx, AudioRequirement.Required, true);

					_imiqAnim15 = InitializeAnimation("IMIQ_anim15", null, true);
					break;
				case 1:
					_animTextBox.Visible = true;

					
					_questionText.SetText("What is the author's purpose in writing this article?");
					_questionText.Location = new Point(111, 240);
					_questionText.Width = 600;
					_questionText.Visible = true;

					_answerText1.SetText("A. To help the reader understand where sand comes from and how it is made.");
					_answerText1.Location = new Point(164, 334);
					_answerText1.Width = 540;
					_answerText1.Visible = true;

					_answerText2.SetText("B. To encourage the reader to help clean up dirty beaches where they live.");
					_answerText2.Location = new Point(164, 418);
					_answerText2.Width = 540;
					_answerText2.Visible = true;

					// Moving and resizing the floating phrase run together over the same 1000 ms;
					// the state waits on both before the next interaction.
					StateManager.WaitFor(_authorsPurposeText.MoveTo(new Point(279, 247), 1000));
					StateManager.WaitFor(_authorsPurposeText.ResizeTo(238, 30, 1000));

					// When the narration reaches the "author's" cue, the phrase in the question is
					// highlighted and the flying copy fades out, so it appears to land in the
					// sentence.
					_imiqAnim14.CuePointReached += (s, e) =>
					{
						if (e.Text.ToLower().Equals("author's"))
						{
							_questionText.HighlightText("author's purpose", 1, false);
							_authorsPurposeText.FadeOut(1000);
						}
					};
					AudioManager.PlaySfx(_wordsFallIntoQuestion);
					StateManager.WaitFor(AudioManager.Play(_imiqAnim14));

					break;
				case 2:
					// The floating phrase has finished its fade during the narration, so it can be
					// released here.
					_authorsPurpose.Dispose();
					_authorsPurposeText.Dispose();

					// Student.L1 and Student.L2 are compared; when they differ _imiq67 plays,
					// otherwise only a short Delay(60) passes before the question is cleared.
					if (Student.L1 != Student.L2)
					{
						StateManager.WaitFor(AudioManager.Play(_imiq67));
					}
					else
					{
						StateManager.WaitFor(Delay(60));
					}
					break;
				case 3:
					_questionText.Dispose();
					_answerText1.Dispose();
					_answerText2.Dispose();
					_animTextBox.Dispose();

					_imiqAnim15.Location = new Point(0, 0);
					// The bubble animation and its sound effect start together; only the animation
					// is waited on.
					StateManager.WaitFor(_imiqAnim15.Play(true));

					AudioManager.PlaySfx(_bloopbloopbloopbloop);
					break;
				case 4:
					StateManager.WaitFor(AudioManager.Play(_imiq68));
					// The next video is loaded while _imiq68 plays, so it is ready for interaction
					// 5.
					_imiqAnim3 = InitializeVideo("IMIQ_anim3_mov", null, true);
					break;
				case 5:
					_imiqAnim15.Dispose();
					_imiqAnim3.Location = new Point(0, 0);
					StateManager.WaitFor(_imiqAnim3.Play());
					break;
				case 6:
					_imiqAnim3.Dispose();
					// After the closing video the flow continues in state 20.
					StateManager.GoToState(20);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(20)]
		public void State20()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					DisableUserInput();
					_imiq89 = InitializeAudio("IMIQ_89", AudioType.Music, AudioRequirement.Required, true);

					// Datasets 2, 4, 5 and 6 do not load this video, and interaction 1 skips
					// straight to 4 for the same datasets, so _imiqAnim16 is only touched when it
					// was loaded.
					if (!(DataSet == 2 || DataSet == 4 || DataSet == 5 || DataSet == 6))
					{
						_imiqAnim16 = InitializeVideo("IMIQ_anim16", null, true);
					}

					break;
				case 1:
					if (DataSet == 2 || DataSet == 4 || DataSet == 5 || DataSet == 6)
					{
						StateManager.GoToInteraction(4);
					}
					break;
				case 2:
					_imiqAnim16.Location = new Point(0, 0);
					StateManager.WaitFor(_imiqAnim16.Play());
					break;
				case 3:
					_imiqAnim16.Dispose();
					break;
				case 4:
					// The timer length is the instruction's TotalTime in milliseconds; for a 12.5
					// s clip it is 12500, after which the hint button becomes available.
					_imiq89.Started += (s, e) => InitializeActivityTimer((int)(e.Audio.TotalTime * 1000), (s2, e2) => NavBar.EnableButton(NavBarButton.ShowHint), false, true);
					// Input is re-enabled with 15000 both when the instruction stops and right
					// away below, so the learner can answer during or after it.
					_imiq89.Stopped += (s, e) => EnableUserInput(15000);

					AudioManager.PlayInstruction(_imiq89);
					NavBar.EnableButton(NavBarButton.LetsGo, false);
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Returns the narration for detail number index; dataset 8 has three details, dataset 7
		/// two, and all others two. Out-of-range indexes fall back to the first detail, except in
		/// the general case, where they fall back to _imiq73.
		/// </summary>
		private IAudio GetDetailAudio(int index)
		{
			switch (DataSet)
			{
				case 8:
					switch (index)
					{
						case 1: return _imiq150;
						case 2: return _imiq156;
						case 3: return _imiq157;
						default: return _imiq150;
					}
				case 7:
					switch (index)
					{
						case 1: return _imiq156;
						case 2: return _imiq157;
						default: return _imiq156;
					}
			}

			switch (index)
			{
				case 1: return _imiq72;
				case 2: return _imiq73;
				default: return _imiq73;
			}
		}

		/// <summary>
		/// Maps _correctAnswer, a zero-based slot, to its box; for example, 2 gives _answerBox3.
		/// </summary>
		private IGraphic GetCorrectAnswerBox()
		{
			switch (_correctAnswer)
			{
				case 0: return _answerBox1;
				case 1: return _answerBox2;
				case 2: return _answerBox3;
				default: return _answerBox1;
			}
		}
		
		/// <summary>
		/// Returns one of the two boxes that are not the correct one; index 1 gives the
		/// lower-numbered of them and any other index the higher. With _correctAnswer 1, index 1
		/// gives _answerBox1 and index 2 gives _answerBox3.
		/// </summary>
		private IGraphic GetIncorrectAnswerBox(int index)
		{
			switch (_correctAnswer)
			{
				case 0: return (index == 1) ? _answerBox2 : _answerBox3;
				case 1: return (index == 1) ? _answerBox1 : _answerBox3;
				case 2: return (index == 1) ? _answerBox1 : _answerBox2;
				default: return _answerBox1;
			}
		}

		/// <summary>
		/// Shuffles three answers whose correct entry starts in slot 0. The correct entry is
		/// swapped into slot _correctAnswer, and then the two wrong ones may trade places. Text and
		/// audio arrays are always swapped together, so slot n keeps matching text and audio.
		/// </summary>
		private void SetupAnswers()
		{
			// Only the cases 0, 1 and 2 are handled below; with 0 the correct answer stays in slot
			// 0.
			_correctAnswer = Random(3);
			if (_correctAnswer == 1)
			{
				var temp = _answerText[0];
				_answerText[0] = _answerText[1];
				_answerText[1] = temp;

				var tempAudio = _answerAudio[0];
				_answerAudio[0] = _answerAudio[1];
				_answerAudio[1] = tempAudio;
			}
			else if (_correctAnswer == 2)
			{
				var temp = _answerText[0];
				_answerText[0] = _answerText[2];
				_answerText[2] = temp;

				var tempAudio = _answerAudio[0];
				_answerAudio[0] = _answerAudio[2];
				_answerAudio[2] = tempAudio;
			}

			// This swaps the two slots that do not hold the correct answer. For example, with [C,
			// W1, W2] and _correctAnswer 2, the first swap gives [W2, W1, C] and this one gives
			// [W1, W2, C].
			var wrongOrder = Random(2);
			if (wrongOrder == 1)
			{
				switch (_correctAnswer)
				{
					case 0:
						var temp = _answerText[1];
						_answerText[1] = _answerText[2];
						_answerText[2] = temp;

						var tempAudio = _answerAudio[1];
						_answerAudio[1] = _answerAudio[2];
						_answerAudio[2] = tempAudio;
						break;
					case 1:
						var temp2 = _answerText[2];
						_answerText[2] = _answerText[0];
						_answerText[0] = temp2;

						var tempAudio2 = _answerAudio[2];
						_answerAudio[2] = _answerAudio[0];
						_answerAudio[0] = tempAudio2;
						break;
					case 2:
						var temp3 = _answerText[0];
						_answerText[0] = _answerText[1];
						_answerText[1] = temp3;

						var tempAudio3 = _answerAudio[0];
						_answerAudio[0] = _answerAudio[1];
						_answerAudio[1] = tempAudio3;
						break;
				}
			}
		}

		/// <summary>
		/// Dataset 9 has no detail lookup above but does get its own question text and audio here.
		/// </summary>
		private IAudio GetQuestionAudio()
		{
			switch (DataSet)
			{
				case 7: return _imiq149;
				case 8: return _imiq158;
				case 9: return _imiq166;
				default: return _imiq53;
			}
		}
		
		private string GetQuestionText()
		{
			switch (DataSet)
			{
				case 8: return "How does the detail \"Some people put bat houses in their gardens\" support the main idea?";
				case 9: return "What are two main ideas in this passage?";
				default: return "What goes in the empty box?";
			}
		}
		
		/// <summary>
		/// index is one-based, matching the on-screen answer letters; 1 reads slot 0, so index 0
		/// would fall outside the array.
		/// </summary>
		private IAudio GetAnswerAudio(int index)
		{
			return _answerAudio[index-1];
		}

		private string GetAnswerText(int index)
		{
			return _answerText[index-1];
		}

		/// <summary>
		/// Detail numbers match GetDetailAudio for each dataset. For dataset 8, index 4 highlights
		/// nothing, and for dataset 7 any other index highlights nothing.
		/// </summary>
		private void HighlightDetail(int index)
		{
			switch (DataSet)
			{
				case 8:
					switch (index)
					{
					case 1: _batsMapDetails5Full.Highlight(); break;
					case 2: _batsMapDetails3Full.Highlight(); break;
					case 3: _batsMapDetails4Full.Highlight(); break;
					case 4: break;
					}
					break;
				case 7:
					switch (index)
					{
					case 1: _batsMapDetails3Full.Highlight(); break; 
					case 2: _batsMapDetails4Full.Highlight(); break;
					}
					break;
				default:
					switch (index)
					{
						case 1: _batsMapDetails1Full.Highlight(); break;
						case 2: _batsMapDetails2Full.Highlight(); break;
						default: _batsMapDetails1Full.Highlight(); break;
					}
					break;
			}
		}

		/// <summary>
		/// Each map graphic is null-checked, so this can be called whatever subset of them has been
		/// created.
		/// </summary>
		private void UnhighlightAll()
		{
			if (_batsMapMainEmpty != null) _batsMapMainEmpty.Unhighlight();
			if (_batsMapDetailsEmpty != null) _batsMapDetailsEmpty.Unhighlight();
			if (_batsMapDetails1Full != null) _batsMapDetails1Full.Unhighlight();
			if (_batsMapDetails2Full != null) _batsMapDetails2Full.Unhighlight();
			if (_batsMapDetails3Full != null) _batsMapDetails3Full.Unhighlight();
			if (_batsMapDetails4Full != null) _batsMapDetails4Full.Unhighlight();
			if (_batsMapDetails5Full != null) _batsMapDetails5Full.Unhighlight();
		}
		#endregion

		#region Syncing Delegates

		/// <summary>
		/// Only one text and audio pair drives word highlighting at a time: the previous text is
		/// cleared and the handler is moved from the old audio to the new one before playback
		/// starts. The returned wait event lets a state block until the clip ends.
		/// </summary>
		private AudioWaitEvent SyncHighlight(IText cuePointText, IAudio cuePointAudio, bool resetWordInstances = true)
		{
			if (_cuePointText != null) _cuePointText.UnHighlightAllText();
			_cuePointText = cuePointText;
			_cuePointText.SetHighlightColor(255, 132, 0);
			// Passing false keeps the word counts, so a clip that continues the same text
			// highlights later occurrences instead of restarting at the first.
			if (resetWordInstances) _wordInstances.Clear();

			if (_cuePointAudio != null) _cuePointAudio.CuePointReached -= OnCuePointReached;
			_cuePointAudio = cuePointAudio;
			_cuePointAudio.CuePointReached += OnCuePointReached;

			return AudioManager.Play(_cuePointAudio);
		}

		/// <summary>
		/// Call this after the synced clip ends; it assumes SyncHighlight has already set both
		/// fields.
		/// </summary>
		private void SyncHighlightCleanUp()
		{
			_cuePointText.UnHighlightAllText();
			_cuePointAudio.CuePointReached -= OnCuePointReached;
			_wordInstances.Clear();
		}

		private void OnCuePointReached(object sender, CuePointReachedEventArgs args)
		{
			_cuePointText.UnHighlightAllText();
			// Counting each cue word's occurrences selects which instance to highlight. The second
			// "bats" cue highlights the second "bats" in the text.
			if (_wordInstances.ContainsKey(args.Text))
				_wordInstances[args.Text] = _wordInstances[args.Text] + 1;
			else
				_wordInstances.Add(args.Text, 1);

			var result = _cuePointText.HighlightText(args.Text, _wordInstances[args.Text]);
			// A failed highlight is only logged; playback continues.
			if (!result)
				LoggingManager.WarnFormat("Failed call to _cuePointText.HighlightText({0}, {1}, {2})", args.Text, _wordInstances[args.Text], true);
		}
		#endregion

		#region Events

		private void TextMainIdea_PressBegan(object sender, PressEventArgs e)
		{
			_textMainIdea.Highlight();
		}

		private void TextMainIdea_PressEnded(object sender, PressEventArgs e)
		{
			_textMainIdea.Unhighlight();
		}

		/// <summary>
		/// Pressing the main-idea text moves the activity to state 2.
		/// </summary>
		private void TextMainIdea_Pressed(object sender, PressEventArgs e)
		{
			StateManager.GoToState(2);
		}

		private void Imiq1_Started(object sender, AudioEventArgs e)
		{
			_textMainIdea.Highlight();
		}

		private void Imiq1_Stopped(object sender, AudioEventArgs e)
		{
			_textMainIdea.Unhighlight();
		}

		private void _topicBubble1_Pressed(object sender, PressEventArgs e)
		{
			AudioManager.Play(_imiq29);
			_topicBubble1.Highlight();
		}

		private void _topicBubble1_Unpressed(object sender, PressEventArgs e)
		{
			_topicBubble1.Unhighlight();
		}

		private void _sorry1Box1_Pressed(object sender, PressEventArgs e)
		{
			AudioManager.Play(_imiq90);
			_sorry1Box1.StopFlashing();
			_sorry1Box1.Highlight();
		}

		private void _sorry1Box1_Unpressed(object sender, PressEventArgs e)
		{
			_sorry1Box1.Unhighlight();
		}

		/// <summary>
		/// After one wrong check, picking box 1 goes straight to state 4 without another check
		/// press; otherwise the check button is armed.
		/// </summary>
		private void _sorry1Box1_Clicked(object sender, PressEventArgs e)
		{
			_sorry1Box1.Highlight();
			_sorry1Box2.Unhighlight();
			_sorry1Box3.Unhighlight();
			// _answerSelected is one-based, and only 1 is treated as right in
			// _checkButton_Clicked.
			_answerSelected = 1;

			if (!_isCorrectOnFirstAnswer)
			{
				
				StateManager.GoToState(4);
			}
			else
			{
				_checkButton.Enable();
				_checkButton.StartFlashing();
			}
		}

		private void _sorry1Box2_Pressed(object sender, PressEventArgs e)
		{
			AudioManager.Play(_imiq91);
			_sorry1Box2.StopFlashing();
			_sorry1Box2.Highlight();
		}

		private void _sorry1Box2_Unpressed(object sender, PressEventArgs e)
		{
			_sorry1Box2.Unhighlight();
		}

		private void _sorry1Box2_Clicked(object sender, PressEventArgs e)
		{
			_sorry1Box1.Unhighlight();
			_sorry1Box2.Highlight();
			_sorry1Box3.Unhighlight();
			_answerSelected = 2;

			_checkButton.Enable();
			_checkButton.StartFlashing();
		}

		private void _sorry1Box3_Pressed(object sender, PressEventArgs e)
		{
			AudioManager.Play(_imiq12);
			_sorry1Box3.StopFlashing();
			_sorry1Box3.Highlight();
		}

		private void _sorry1Box3_Unpressed(object sender, PressEventArgs e)
		{
			_sorry1Box3.Unhighlight();
		}

		private void _sorry1Box3_Clicked(object sender, PressEventArgs e)
		{
			_sorry1Box1.Unhighlight();
			_sorry1Box2.Unhighlight();
			_sorry1Box3.Highlight();
			_answerSelected = 3;

			_checkButton.Enable();
			_checkButton.StartFlashing();
		}

		private void _md2CheckButton_Unpressed(object sender, PressEventArgs e)
		{
			_checkButton.StopFlashing();
			_checkButton.ShowDepressed();
		}

		/// <summary>
		/// The disposed check ignores a click that arrives after the answer boxes have been torn
		/// down.
		/// </summary>
		private void _checkButton_Clicked(object sender, PressEventArgs e)
		{
			if (_sorry1Box1.IsDisposed) return;
			if (_answerSelected == 1)
			{
				StateManager.GoToState(4);
			}
			else
			{
				AudioManager.PlaySfx(_incorrect);

				// Clearing this flag makes the next box 1 click advance on its own.
				_isCorrectOnFirstAnswer = false;
				StateManager.GoToState(3);
			}
			// The button is disabled after either outcome, so a second click cannot run the
			// transition again.
			_checkButton.Disable();
		}

		private void _imiq53_Started(object sender, AudioEventArgs e)
		{
			// While each option is read aloud, its box is shrunk to 90% and placed in the row at y
			// = 380, with x at 50, 215 and 377.
			_sorry1Box1.Resize(.9);
			_sorry1Box1.Location = new Point(50, 380);
			_sorry1Box1.Highlight();
		}

		private void _imiq53_Stopped(object sender, AudioEventArgs e)
		{
			_sorry1Box1.Unhighlight();
		}

		private void _sorry1Box2_Started(object sender, AudioEventArgs e)
		{
			_sorry1Box2.Resize(.9);
			_sorry1Box2.Location = new Point(215, 380);
			_sorry1Box2.Highlight();
		}

		private void _sorry1Box2_Stopped(object sender, AudioEventArgs e)
		{
			_sorry1Box2.Unhighlight();
		}

		private void _sorry1Box3_Started(object sender, AudioEventArgs e)
		{
			_sorry1Box3.Resize(.9);
			_sorry1Box3.Location = new Point(377, 380);
			_sorry1Box3.Highlight();
		}

		private void _sorry1Box3_Stopped(object sender, AudioEventArgs e)
		{
			_sorry1Box3.Unhighlight();
		}

		/// <summary>
		/// When this prompt ends, all three boxes flash to invite a choice, and the check button is
		/// reset until a box is clicked.
		/// </summary>
		private void _imiq92_Stopped(object sender, AudioEventArgs e)
		{
			if (_sorry1Box1.IsDisposed || _sorry1Box2.IsDisposed || _sorry1Box3.IsDisposed) return;
			_sorry1Box1.StartFlashing();
			_sorry1Box2.StartFlashing();
			_sorry1Box3.StartFlashing();
			_checkButton.StopFlashing();
			_checkButton.Disable();
		}

		/// <summary>
		/// The boxes stop flashing once the next clip begins; the disposed checks cover clips that
		/// play after the boxes are gone.
		/// </summary>
		private void _imiq93_Started(object sender, AudioEventArgs e)
		{
			if (_sorry1Box1.IsDisposed || _sorry1Box2.IsDisposed || _sorry1Box3.IsDisposed) return;
			_sorry1Box1.StopFlashing();
			_sorry1Box2.StopFlashing();
			_sorry1Box3.StopFlashing();
		}

		private void _imiq97_Started(object sender, AudioEventArgs e)
		{
			_sorry2Box2.StartFlashing();
		}

		private void _imiq97_Stopped(object sender, AudioEventArgs e)
		{
			_sorry2Box2.StopFlashing();
		}

		/// <summary>
		/// While the second try's instruction plays (state 6), the one box left to pick flashes:
		/// box 1 was grayed by the wrong pick.
		/// </summary>
		private void bet(object sender, AudioEventArgs e)
		{
			_sorry2Box2.StartFlashing();
		}

		/// <summary>
		/// Stops the flash that bet started when the same audio stops.
		/// </summary>
		private void beu(object sender, AudioEventArgs e)
		{
			_sorry2Box2.StopFlashing();
		}

		/// <summary>
		/// The empty detail slot flashes only while _imiq96 plays.
		/// </summary>
		private void _imiq96_Started(object sender, AudioEventArgs e)
		{
			_seahorseMapDetail1Empty.StartFlashing();
		}

		private void _imiq96_Stopped(object sender, AudioEventArgs e)
		{
			_seahorseMapDetail1Empty.StopFlashing();
		}

		private void OnSeahorseMapDetail1Empty_Pressed(object sender, PressEventArgs e)
		{
			_seahorseMapDetail1Empty.Highlight();
		}

		private void OnSeahorseMapDetail1Empty_Unpressed(object sender, PressEventArgs e)
		{
			_seahorseMapDetail1Empty.Unhighlight();
		}

		/// <summary>
		/// Clicking the second empty detail slot moves the activity to state 11.
		/// </summary>
		private void OnSeahorseMapDetail2Empty_Clicked(object sender, PressEventArgs e)
		{
			StateManager.GoToState(11);
		}
		#endregion
	}
}
