/*
 * Supports a question-and-outro flow for a cause-and-effect activity, plus the helpers it relies
 * on. Box and DraggableBox wrap a downloaded sprite with a child text element.
 * QuestionSignalState_4 loads audio and fills _passageText_4 with pressable choices.
 * OnChoicePressedFromSignal_4 then scores the first attempt in _scores_4 and updates the progress
 * dots. On a correct answer it plays a sequence, and that sequence's Stopped handler moves on to
 * the effect question or to the outro. _signalAttempts_4 is reset when the question is entered and
 * read by every press.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using Color = QuaviTix.Color;

namespace SelvoVel.SpecialEffects
{
	public partial class SpecialEffects : Activity
	{
		/// <summary>
		/// The constructor queues every sprite download on the state manager, so the current
		/// interaction waits until the graphics are loaded.
		/// </summary>
		protected class Box : IDisposable
		{
			protected readonly IText Text;

			private IGraphic _containerSprite;
			public IGraphic ContainerSprite { get { return _containerSprite; } private set { _containerSprite = value; } }

			public Box(IMediaSet mediaSet, IFactory factory, IStateManager stateManager, string boxMediaName, string boxMediaHighlightName = "")
			{
				ContainerSprite = factory.GraphicFactory.Create(mediaSet, boxMediaName);

				if (!string.IsNullOrEmpty(boxMediaHighlightName))
				{
					// The highlight graphic is created as a child of the container and shifted up
					// and left by 15 on each axis.
					IGraphic highlightGraphic = factory.GraphicFactory.Create(mediaSet, boxMediaHighlightName, ContainerSprite);
					highlightGraphic.Location += new Point(-15, -15);
					ContainerSprite.HighlightSprite = highlightGraphic;
					stateManager.WaitFor(highlightGraphic.Download());
				}

				ContainerSprite.Enable();
				stateManager.WaitFor(ContainerSprite.Download());

				// The text starts empty and sits inside the container, so moving the container
				// also moves the text.
				Text = factory.TextFactory.Create("", ContainerSprite);
				Text.FontFamily = FontFamily.KGPrimaryDots;
				Text.Location = new Point(10, 50);
			}

			public Point Location { get { return ContainerSprite.Location; } set { ContainerSprite.Location = value; } }
			public double Width { get { return ContainerSprite.Width; } }
			public double Height { get { return ContainerSprite.Height; } }

			public string GetText()
			{
				return Text.GetText();
			}

			/// <summary>
			/// Sizing runs after the text is set so fitting uses the new content. For a 200x150
			/// container with the text at (10, 50), the width becomes 180 and the text is fitted to
			/// 150 - 50 - 10 = 90.
			/// </summary>
			public void SetText(string text)
			{
				Text.SetText(text);
				Text.Width = ContainerSprite.Width - Text.X * 2;
				Text.FitTextToHeight(ContainerSprite.Height - Text.Y - Text.X);
				Text.Center();
			}

			public void Highlight()
			{
				ContainerSprite.Highlight();
			}

			public void Unhighlight()
			{
				ContainerSprite.Unhighlight();
			}

			public virtual void Enable()
			{
				ContainerSprite.Enable();
			}

			public virtual void Disable()
			{
				ContainerSprite.Disable();
			}

			public virtual void Dispose()
			{
				ContainerSprite.Dispose();
			}
		}

		/// <summary>
		/// Adds dragging and a close button to a Box, and re-raises the container's release and the
		/// button's press as its own events.
		/// </summary>
		protected class DraggableBox : Box
		{
			private readonly IGraphic _closeSprite;

			private EventHandler<PressEventArgs> _pressEnded;

			public event EventHandler<PressEventArgs> PressEnded
			{
				add { _pressEnded += value; }
				remove { if (_pressEnded != null) _pressEnded -= value; }
			}

			private EventHandler<PressEventArgs> _closePressed;

			public event EventHandler<PressEventArgs> Closed
			{
				add { _closePressed += value; }
				remove { if (_closePressed != null) _closePressed -= value; }
			}

			public DraggableBox(IMediaSet mediaSet, IFactory factory, IStateManager stateManager, string boxMediaName, string boxMediaHighlightName = "") : base(mediaSet, factory, stateManager, boxMediaName, boxMediaHighlightName)
			{
				ContainerSprite.Dragging.IsEnabled = true;
				ContainerSprite.PressEnded += OnPressEnded;

				Text.Enable();
				// Presses on the text pass through instead of stopping at the text, so the box can
				// still be dragged by its text.
				Text.PassthroughEvents = true;

				_closeSprite = factory.GraphicFactory.Create(mediaSet, "draggableBoxClose", ContainerSprite);
				// The position is computed once from the width at construction. For a width of 200
				// the button sits at (180, -10) relative to the box.
				_closeSprite.Location = new Point(ContainerSprite.Width - 20, -10);
				_closeSprite.Enable();
				_closeSprite.Pressed += OnClosePressed;
				stateManager.WaitFor(_closeSprite.Download());
			}

			public override void Enable()
			{
				base.Enable();

				_closeSprite.Enable();
			}

			public override void Disable()
			{
				base.Disable();

				_closeSprite.Disable();
			}

			public override void Dispose()
			{
				// The handlers are detached before the base disposes the sprite, so a disposed box
				// no longer forwards events.
				ContainerSprite.PressEnded -= OnPressEnded;
				_closeSprite.Pressed -= OnClosePressed;

				base.Dispose();
			}

			private void OnPressEnded(object sender, PressEventArgs e)
			{
				_pressEnded.RaiseEvent(sender, e);
			}

			private void OnClosePressed(object sender, PressEventArgs e)
			{
				_closePressed.RaiseEvent(sender, e);
			}
		}

		private static readonly Color TEXT_HIGHLIGHT_COLOR = new Color(255, 92, 0);

		#region Questions

		#region Question 2 - Signal

		[State(QUESTION_SIGNAL_STATE_4)]
		public void QuestionSignalState_4()
		{
			switch (StateManager.Interaction)
			{
				case Interactions.Interaction0:
					// Attempts reset per question because scoring and the progress dots both
					// depend on the count starting at zero.
					_signalAttempts_4 = 0;

					_instructSignalAudio_4.SafeDispose();
					// Audio names are 1-based, so question 0 loads "questionSignalInstruct_1". Any
					// old clip is disposed before it is replaced.
					_instructSignalAudio_4 = InitializeAudio("questionSignalInstruct_" + (_questionNumber_4 + 1), AudioType.Instruction);

					_trySignalAgainAudio_4.SafeDispose();
					_trySignalAgainAudio_4 = InitializeAudio("questionSignalFirst_" + (_questionNumber_4 + 1), AudioType.Instruction);

					_doubleIncorrectSignalAudio_4.SafeDispose();
					_doubleIncorrectSignalAudio_4 = InitializeAudio("questionSignalSecond_" + (_questionNumber_4 + 1), AudioType.Instruction);

					// The timeout clip is shared across questions and loaded only on first use.
					_signalTimeoutAudio_4 = _signalTimeoutAudio_4 ?? InitializeAudio("selectSignalTimeout", AudioType.Instruction);

					_draggable_4.Closed -= OnDraggableClosedFromCause_4;
					_draggable_4.PressEnded -= OnDraggableReleasedFromCause_4;

					_passageText_4.ChoicePressed -= OnChoicePressedFromCause_4;
					// The cause-phase handlers are detached so presses go only to the signal
					// handler.
					_passageText_4.ChoicePressed += OnChoicePressedFromSignal_4;

					_passageText_4.RemoveAllChoices();

					foreach (string choice in SELECTABLES_SIGNALS_4[_questionNumber_4])
					{
						// Repeated words get rising occurrence numbers so each can be removed
						// separately. For example, ["so", "so"] becomes ("so", 1) and ("so", 2).
						_passageText_4.AddChoice(choice, _passageText_4.GetChoices().Count(x => x == choice) + 1);
					}

					_passageText_4.Toggle = true;

					break;

				case Interactions.Interaction1:
					WaitForAudio(_instructSignalAudio_4);

					// Sets the timeout clip as the last instruction.
					AudioManager.SetLastInstruction(_signalTimeoutAudio_4);

					break;
				case Interactions.Interaction2:
					EnableUserInput(15000, false);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Only the first attempt is scored, and each pressed choice is removed so it can't be
		/// pressed again.
		/// </summary>
		private void OnChoicePressedFromSignal_4(object sender, ChoicePressEventArgs e)
		{
			_signalAttempts_4++;

			_passageText_4.RemoveChoice(e.ChoicePressed, e.ChoiceOccurrence);

			if (SELECTABLES_SIGNALS_CORRECT_4[_questionNumber_4].Contains(e.ChoicePressed))
			{
				if (_signalAttempts_4 == 1)
				{
					if (!_scores_4.ContainsKey(SIGNAL_SKILL_NAME))
					{
						_scores_4.Add(SIGNAL_SKILL_NAME, new ActivityPercentageData() { NumPossible = 0 });
					}
					// NumPossible grows on a first attempt whether it is right or wrong.
					// NumCorrect grows only on the right one.
					_scores_4[SIGNAL_SKILL_NAME].NumPossible++;
					_scores_4[SIGNAL_SKILL_NAME].NumCorrect++;

					short question = (short)(_scores_4[SIGNAL_SKILL_NAME].Responses.Count + 1);
					// The recorded choice is the 1-based index of the first matching word, so a
					// repeated word always records its first occurrence.
					short choice = (short)(SELECTABLES_SIGNALS_4[_questionNumber_4].IndexOf(x => x == e.ChoicePressed) + 1);
					_scores_4[SIGNAL_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, question, choice));
				}

				// The dot index is the number of items found so far. A correct first press passes
				// attempts 1, which gives a green bit; a correct second press passes 2, which
				// gives a yellow bit.
				SetProgressDots(_progressDots_4, _effectsFound_4 + _causesFound_4, _signalAttempts_4, true);

				// Input stays off while the praise plays, and the Stopped handler then changes
				// state.
				DisableUserInput(true);

				_endSignalSequence_4 = new AudioSequence(_correctSfx, GetRandomPositive());
				AudioManager.Play(_endSignalSequence_4, false);
				_endSignalSequence_4.Stopped += OnInstructSignalAudioStopped_4;
			}
			else
			{
				if (_signalAttempts_4 == 1)
				{
					if (!_scores_4.ContainsKey(SIGNAL_SKILL_NAME))
					{
						_scores_4.Add(SIGNAL_SKILL_NAME, new ActivityPercentageData() { NumPossible = 0 });
					}
					_scores_4[SIGNAL_SKILL_NAME].NumPossible++;

					short question = (short)(_scores_4[SIGNAL_SKILL_NAME].Responses.Count + 1);
					short choice = (short)(SELECTABLES_SIGNALS_4[_questionNumber_4].IndexOf(x => x == e.ChoicePressed) + 1);
					_scores_4[SIGNAL_SKILL_NAME].Responses.Add(new ActivityQuestionInfo(1, question, choice));
				}

				// Passing attempts + 1 previews the worst result the question can still get. A
				// first miss shows the second-attempt status, and a second miss shows the
				// two-incorrect status.
				SetProgressDots(_progressDots_4, _effectsFound_4 + _causesFound_4, _signalAttempts_4 + 1, false);

				if (_signalAttempts_4 == 1)
				{
					AudioManager.Play(new AudioSequence(_incorrectSfx, _trySignalAgainAudio_4), false);
				}
				else
				{
					AudioManager.Play(new AudioSequence(_incorrectSfx, _doubleIncorrectSignalAudio_4), false);

					_passageText_4.ClearSelections();
					// After two misses only the correct words remain, highlighted. The next press
					// is then correct on attempts 3, which gives a red bit.
					_passageText_4.RemoveAllChoices();

					foreach (string choice in SELECTABLES_SIGNALS_CORRECT_4[_questionNumber_4])
					{
						_passageText_4.AddChoice(choice, 1);
						_passageText_4.HighlightChoice(choice, 1);
					}
				}
			}
		}

		private void OnInstructSignalAudioStopped_4(object sender, AudioSequenceEventArgs e)
		{
			// Remove choice listeners
			_passageText_4.ChoicePressed -= OnChoicePressedFromSignal_4;
			_listenButton_4.Pressed -= OnListenPressed_4;
			// Remove llistener
			_endSignalSequence_4.Stopped -= OnInstructSignalAudioStopped_4;

			// With 3 passages, question index 2 goes to the outro, and indices 0 and 1 go on to
			// the effect question.
			GoToState(_questionNumber_4 == _data["Passages"].Count() - 1 ? OUTRO_STATE_4 : QUESTION_EFFECT_STATE_4);
		}

		#endregion

		#region Outro

		[State(OUTRO_STATE_4)]
		public void OutroState_4()
		{
			switch (StateManager.Interaction)
			{
				case Interactions.Interaction0:
					_outroVideo_4 = InitializeVideo("outro", null, true);

					_clickLetsGoAudio_4 = InitializeAudio("clickLetsGo", AudioType.Instruction);

					FadeOutElements();
					// Scores are stored while the screen is faded out, before the outro video is
					// shown.
					SetPercentageScoresData(_scores_4);

					break;
				case Interactions.Interaction1:
					_progressDots_4.Hide();

					_outroVideo_4.Location = new Point(0, 0);
					FadeInElements();

					break;
				case Interactions.Interaction2:
					// The interaction waits for the video to finish before the last step runs.
					StateManager.WaitFor(_outroVideo_4.Play());

					break;
				case Interactions.Interaction3:
					FadeOutElements();

					EnableUserInput(15000, false);
					AudioManager.PlayInstruction(_clickLetsGoAudio_4, false);
					NavBar.EnableButton(NavBarButton.CenterBookmarks, false);
					NavBar.LegacyShow(false, false);

					break;

				default:
					StateManager.RepeatInteraction();

					break;
			}
		}

		#endregion

		#endregion

		#region State Management

		private void GoToState(int state)
		{
			// Input is turned off before the transition so no press reaches the old state's
			// handlers.
			DisableUserInput(true);
			StateManager.GoToState(state);
		}

		#endregion

		#region Fading Animations

		private void FadeOutElements(int delayMs = 0, bool wait = true)
		{
			// The method fades _fadeGraphic in, the opposite of its name. With wait true, the
			// state manager waits for the fade before the next interaction. FadeInElements mirrors
			// this.
			WaitEvent fade = _fadeGraphic.FadeIn(FADE_TIME, delayMs);

			if (wait)
			{
				StateManager.WaitFor(fade);
			}
		}

		private void FadeInElements(int delayMs = 0, bool wait = true)
		{
			WaitEvent fade = _fadeGraphic.FadeOut(FADE_TIME, delayMs);

			if (wait)
			{
				StateManager.WaitFor(fade);
			}
		}

		#endregion

		/// <summary>
		/// Disposes each argument in order through SafeDispose.
		/// </summary>
		private static void DisposeMany(params IDisposable[] disposables)
		{
			foreach (IDisposable d in disposables)
			{
				d.SafeDispose();
			}
		}

		#region Random Positives
		
		/// <summary>
		/// Fills every slot of _randomPositives with "positiveStatement1", "positiveStatement2" and
		/// so on. This must run before GetRandomPositive is used.
		/// </summary>
		private void InitializeRandomPositives()
		{
			for (int i = 0; i < _randomPositives.Count(); i++)
			{
				_randomPositives[i] = InitializeAudio("positiveStatement" + (i + 1), AudioType.Instruction);
			}
		}

		private IAudio GetRandomPositive()
		{
			return _randomPositives[Random(_randomPositives.Count())];
		}

		#endregion

		#region Question Options

		/// <summary>
		/// Stacks the boxes vertically at column x with a 5-pixel gap, centered around y = 265,
		/// using the first box's height for all of them. An empty collection makes First() throw.
		/// </summary>
		private static void DistributeBoxes(ICollection<Box> boxes, int x)
		{
			int height = (int) boxes.First().Height;

			int half = (boxes.Count / 2);

			if (boxes.Count % 2 == 0)
			{
				// add half the gap to the special number because it has two halves on either side of it. 
				int y = 265 - (((half) * (height + 5)) - 2);

				foreach (Box box in boxes)
				{
					box.Location = new Point(x, y);
					y += height + 5;
				}
			}
			else
			{
				// Three boxes of height 50 give half = 1 and y = 265 - (55 + 25) = 185, so the
				// tops are 185, 240 and 295. The middle box's center is 265.
				int y = 265 - (((half) * (height + 5)) + (height/2));

				foreach (Box box in boxes)
				{
					box.Location = new Point(x, y);
					y += height + 5;
				}
			}
		}

		#endregion

		/// <summary>
		/// Maps an attempt count to a dot status and, when award is true, a booster bit. 1 gives
		/// green, 2 gives yellow, and any larger count gives red.
		/// </summary>
		private void SetProgressDots(IProgressDots dots, int index, int attempts, bool award = false)
		{
			switch (attempts)
			{
				case 0:
					throw new Exception("Should be impossible to set progress dots on 0 attempts.");

				case 1:
					dots.SetStatus(ProgressStatus.Correct, index);

					if (award)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Green);
					}

					break;

				case 2:
					dots.SetStatus(ProgressStatus.CorrectOnSecondAttempt, index);

					if (award)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
					}

					break;

				default:
					dots.SetStatus(ProgressStatus.TwoIncorrectAttemps, index);

					if (award)
					{
						RewardManager.AddBoosterBit(BoosterBitColor.Red);
					}

					break;
			}
		}
	}
}
