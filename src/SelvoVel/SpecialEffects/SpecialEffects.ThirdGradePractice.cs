/*
 * Runs the third-grade cause-and-effect practice as a chain of [State] methods. Each method
 * switches on StateManager.Interaction: the early cases build sprites and audio, the middle cases
 * lay them out and play instructions, and the last case enables input. Any later interaction calls
 * RepeatInteraction, so the state stays on that step until an event handler calls GoToState. The
 * order is effect, cause, signal, clean, then two swap states that hand off to SWAP_3_STATE_3. The
 * *_3 fields are shared across states: the selectable sentence text and the draggable box are
 * reused, and each state detaches the previous state's handlers before attaching its own.
 */
using System;
using System.Linq;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Sprites;
using ValneRex.Manager;
using ValneRex.Components;
using QuaviTix;
using ValneRex.Event;
using QuaviTix.Extensions;
using System.IO;
using ValneRex.Media;

namespace SelvoVel.SpecialEffects
{
	public partial class SpecialEffects : Activity
	{
		#region Practice 1: Car window & backpack 

		#region Practice 1: Car window -> Backpack (Effect)
		/// <summary>
		/// First practice step: the child picks the effect part of the sentence, drags it into the
		/// effect box, and a correct drop advances to the cause state.
		/// </summary>
		[State (PRACTICE_1_EFFECT_STATE_3)]
		public void Practice1EffectState_3 ()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Any backdrop left from an earlier step is disposed and nulled before a new
					// one is created, so the field never holds two live graphics.
					_textBackdropGraphic_3.SafeDispose ();
					_textBackdropGraphic_3 = null;

					_carPictureGraphic_3 = InitializeGraphic ("causeCar");
					_backpackPictureGraphic_3 = InitializeGraphic ("effectBackpack");
					_textBackdropGraphic_3 = InitializeGraphic ("textBackdrop");

					_causeBox_3 = new Box (MediaSet, Factory, StateManager, "causeBox", "causeBox_hi");
					_effectBox_3 = new Box (MediaSet, Factory, StateManager, "effectBox", "effectBox_hi");
					_draggable_3 = new DraggableBox (MediaSet, Factory, StateManager, "draggableBox", "");
					_draggable_3.Closed += OnDraggableClosedFromEffect_3;
					_draggable_3.PressEnded += OnDraggableReleasedFromEffect_3;

					_nowYouTryAudio_3 = InitializeAudio ("nowYouTry", AudioType.Instruction);
					_dragEffectAudio_3 = InitializeAudio ("dragEffect", AudioType.Instruction);
					_carBackpackPassageAudio_3 = InitializeAudio ("carBackpackPassage", AudioType.Instruction);
					_areYouSureAudio_3 = InitializeAudio ("areYouSure", AudioType.Instruction);
					_yesEffectIsAudio_3 = InitializeAudio ("yesEffectIs", AudioType.Instruction);
					_backpackWetAudio_3 = InitializeAudio ("backpackWet", AudioType.Instruction);
					_tryEffectAgainAudio_3 = InitializeAudio ("tryEffectAgain", AudioType.Instruction);
					_dragEffectTimeoutAudio_3 = InitializeAudio ("dragEffectTimeout", AudioType.Instruction);
					_selectEffectTimeoutAudio_3 = InitializeAudio ("selectEffectTimeout", AudioType.Instruction);

					// The sentence shown is _data["CarWindowFull"][0]. Each entry of
					// _data["CarWindowPart"] becomes a selectable choice at occurrence 1, the
					// first place that text appears in the sentence.
					_selectCauseEffectText_3 = _selectableTextFactory.Create (_data["CarWindowFull"][0]);
					_selectCauseEffectText_3.ChangeParentTo (_textBackdropGraphic_3, false);
					foreach (string choice in _data["CarWindowPart"])
					{
						_selectCauseEffectText_3.AddChoice (choice, 1);
					}
					_selectCauseEffectText_3.Enable ();
					_selectCauseEffectText_3.ChoicePressed += OnSelectEffectChoicePressed_3;
					_selectCauseEffectText_3.HighlightChoiceWhenSelected = true;
					_selectCauseEffectText_3.HighlightColor = TEXT_HIGHLIGHT_COLOR;
					break;
				case 1:
					// Layout is stacked vertically: the backdrop sits 10 below the bottom of the
					// car picture, and both boxes sit 10 below the backdrop. The effect box is
					// right-aligned so its right edge lands at x 770; for example, a 200-wide box
					// is placed at x 570.
					_carPictureGraphic_3.Location = new Point (130, 10);
					_backpackPictureGraphic_3.Location = new Point (420, 10);
					_textBackdropGraphic_3.Location = new Point (30, _carPictureGraphic_3.Y + _carPictureGraphic_3.Height + 10);

					_selectCauseEffectText_3.Location = new Point (10, 10);
					_selectCauseEffectText_3.TextObject.FontFamily = FontFamily.DejaVuSans;
					_selectCauseEffectText_3.TextObject.Width = 720;
					_selectCauseEffectText_3.TextObject.FitTextToHeight (80);

					_causeBox_3.Location = new Point (30, _textBackdropGraphic_3.Y + _textBackdropGraphic_3.Height + 10);
					_effectBox_3.Location = new Point (770 - _effectBox_3.Width, _causeBox_3.Location.Y);

					FadeInElements (0);
					break;
				case 2:
					WaitForAudio (_nowYouTryAudio_3);
					break;
				case 3:
					// From here until a choice is pressed, the select-effect timeout audio is the
					// last instruction.
					WaitForAudio (_dragEffectAudio_3, _carBackpackPassageAudio_3);
					AudioManager.SetLastInstruction (_selectEffectTimeoutAudio_3);
					_effectBox_3.Highlight ();
					break;
				case 4:
					EnableUserInput (15000);
					break;

				default:
					StateManager.RepeatInteraction ();
					break;
			}
		}

		/// <summary>
		/// Centres the draggable on the backdrop by subtracting half its size from the midpoint.
		/// For example, a 100×40 box is offset by (50,20). The box text gets a trailing period, and
		/// the sentence is disabled so only one choice is pending at a time.
		/// </summary>
		void OnSelectEffectChoicePressed_3 (object sender, ChoicePressEventArgs e)
		{
			_draggable_3.Location = _textBackdropGraphic_3.GetMidPoint () - new Point (_draggable_3.Width / 2, _draggable_3.Height / 2);
			_draggable_3.SetText (e.ChoicePressed + ".");
			_selectCauseEffectText_3.Disable ();
			AudioManager.PlaySfx (_clickSfx);
			AudioManager.Play (_areYouSureAudio_3);
			AudioManager.SetLastInstruction (_dragEffectTimeoutAudio_3);
		}

		/// <summary>
		/// A drop counts only when the effect box's container sprite is under the release point;
		/// any other release snaps the box back to the centre of the backdrop. On a counted drop,
		/// the sentence is re-enabled and cleared, and the draggable is parked at (-10000,-10000)
		/// off screen, whether the answer is right or wrong.
		/// </summary>
		void OnDraggableReleasedFromEffect_3 (object sender, PressEventArgs e)
		{
			if (e.SpritesUnderPoint.AllSprites.Contains (_effectBox_3.ContainerSprite))
			{
				_selectCauseEffectText_3.Enable ();
				_selectCauseEffectText_3.ClearSelections ();
				_draggable_3.Location = new Point (-10000, -10000);

				// The correct effect is CarWindowPart[1]. The comparison includes the period
				// because SetText appended one when the choice was pressed.
				if (_draggable_3.GetText () == (_data["CarWindowPart"][1] + "."))
				{
					_effectBox_3.SetText (_draggable_3.GetText ());
					_effectBox_3.Unhighlight ();
					DisableUserInput ();
					AudioManager.Play (new AudioSequence (_correctSfx, _yesEffectIsAudio_3, _backpackWetAudio_3));
					// The Stopped handler is attached to the last clip of the sequence, so the
					// state changes only after the whole feedback has played. The handler detaches
					// itself.
					_backpackWetAudio_3.Stopped += OnBackpackWetAudioStopped_3;
				}
				else
				{
					AudioManager.Play (new AudioSequence (_incorrectSfx, _tryEffectAgainAudio_3));
					// After a wrong answer the child must pick again, so the last instruction
					// reverts from drag-timeout to select-timeout.
					AudioManager.SetLastInstruction (_selectEffectTimeoutAudio_3);
				}
			}
			else
			{
				_draggable_3.Location = _textBackdropGraphic_3.GetMidPoint () - new Point (_draggable_3.Width / 2, _draggable_3.Height / 2);
			}
		}

		/// <summary>
		/// Closing the draggable cancels the pending choice without scoring it and returns the
		/// sentence to its selectable state.
		/// </summary>
		void OnDraggableClosedFromEffect_3 (object sender, PressEventArgs e)
		{
			AudioManager.PlaySfx (_clickSfx);
			_selectCauseEffectText_3.Enable ();
			_selectCauseEffectText_3.ClearSelections ();
			_draggable_3.Location = new Point (-10000, -10000);
			AudioManager.SetLastInstruction (_selectEffectTimeoutAudio_3);
		}

		void OnBackpackWetAudioStopped_3 (object sender, AudioEventArgs e)
		{
			_backpackWetAudio_3.Stopped -= OnBackpackWetAudioStopped_3;
			GoToState (PRACTICE_1_CAUSE_STATE_3);
		}
		#endregion

		#region Practice 1: Car window -> Backpack (Cause)
		/// <summary>
		/// Second step: the same sentence and draggable are reused to place the cause. The effect
		/// handlers are removed before the cause handlers are added; otherwise both would run on
		/// each press and drop.
		/// </summary>
		[State (PRACTICE_1_CAUSE_STATE_3)]
		public void Practice1CauseState_3 ()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_dragCauseAudio_3 = InitializeAudio ("dragCause", AudioType.Instruction);
					_yesCauseIsAudio_3 = InitializeAudio ("yesCauseIs", AudioType.Instruction);
					_carWindowOpenAudio_3 = InitializeAudio ("carWindowOpen", AudioType.Instruction);
					_tryCauseAgainAudio_3 = InitializeAudio ("tryCauseAgain", AudioType.Instruction);
					_dragCauseTimeoutAudio_3 = InitializeAudio ("dragCauseTimeout", AudioType.Instruction);
					_selectCauseTimeoutAudio_3 = InitializeAudio ("selectCauseTimeout", AudioType.Instruction);
					_draggable_3.Closed -= OnDraggableClosedFromEffect_3;
					_draggable_3.PressEnded -= OnDraggableReleasedFromEffect_3;
					_draggable_3.Closed += OnDraggableClosedFromCause_3;
					_draggable_3.PressEnded += OnDraggableReleasedFromCause_3;
					_selectCauseEffectText_3.ChoicePressed -= OnSelectEffectChoicePressed_3;
					_selectCauseEffectText_3.ChoicePressed += OnSelectCauseChoicePressed_3;
					break;
				case 1:
					WaitForAudio (_dragCauseAudio_3);
					_causeBox_3.Highlight ();
					break;
				case 2:
					// The passage is replayed without waiting, and input is enabled in the same
					// interaction.
					AudioManager.Play (_carBackpackPassageAudio_3);
					AudioManager.SetLastInstruction (_selectCauseTimeoutAudio_3);
					EnableUserInput (15000);
					break;

				default:
					StateManager.RepeatInteraction ();
					break;
			}
		}

		/// <summary>
		/// Works like the effect choice handler, except it plays no are-you-sure prompt.
		/// </summary>
		void OnSelectCauseChoicePressed_3 (object sender, ChoicePressEventArgs e)
		{
			_draggable_3.Location = _textBackdropGraphic_3.GetMidPoint () - new Point (_draggable_3.Width / 2, _draggable_3.Height / 2);
			_draggable_3.SetText (e.ChoicePressed + ".");
			_selectCauseEffectText_3.Disable ();
			AudioManager.PlaySfx (_clickSfx);
			AudioManager.SetLastInstruction (_dragCauseTimeoutAudio_3);
		}

		void OnDraggableReleasedFromCause_3 (object sender, PressEventArgs e)
		{
			if (e.SpritesUnderPoint.AllSprites.Contains (_causeBox_3.ContainerSprite))
			{
				_selectCauseEffectText_3.Enable ();
				_selectCauseEffectText_3.ClearSelections ();
				_draggable_3.Location = new Point (-10000, -10000);

				// The correct cause is CarWindowPart[0], compared with the trailing period added
				// by SetText.
				if (_draggable_3.GetText () == (_data["CarWindowPart"][0] + "."))
				{
					_causeBox_3.SetText (_draggable_3.GetText ());
					_causeBox_3.Unhighlight ();
					DisableUserInput ();
					AudioManager.Play (new AudioSequence (_correctSfx, _yesCauseIsAudio_3, _carWindowOpenAudio_3));
					_carWindowOpenAudio_3.Stopped += OnCarWindowOpenAudioStopped_3;
				}
				else
				{
					AudioManager.Play (new AudioSequence (_incorrectSfx, _tryCauseAgainAudio_3));
					AudioManager.SetLastInstruction (_selectCauseTimeoutAudio_3);
				}
			}
			else
			{
				_draggable_3.Location = _textBackdropGraphic_3.GetMidPoint () - new Point (_draggable_3.Width / 2, _draggable_3.Height / 2);
			}
		}

		void OnDraggableClosedFromCause_3 (object sender, PressEventArgs e)
		{
			AudioManager.PlaySfx (_clickSfx);
			_selectCauseEffectText_3.Enable ();
			_selectCauseEffectText_3.ClearSelections ();
			_draggable_3.Location = new Point (-10000, -10000);
			AudioManager.SetLastInstruction (_selectCauseTimeoutAudio_3);
		}

		void OnCarWindowOpenAudioStopped_3 (object sender, AudioEventArgs e)
		{
			_carWindowOpenAudio_3.Stopped -= OnCarWindowOpenAudioStopped_3;
			GoToState (PRACTICE_1_SIGNAL_STATE_3);
		}
		#endregion

		#region Practice 1: Car window -> Backpack (Signal)
		/// <summary>
		/// Third step: the child clicks the signal word in the sentence. The draggable's handlers
		/// are removed and none replace them, so the draggable no longer reacts. The choices are
		/// rebuilt from every word, with Toggle on and the attempt counter reset.
		/// </summary>
		[State (PRACTICE_1_SIGNAL_STATE_3)]
		public void Practice1SignalState_3 ()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Any earlier click-here clip is disposed and nulled before it is
					// reinitialised.
					_clickHereAudio_3.SafeDispose ();
					_clickHereAudio_3 = null;

					_clickSignalAudio_3 = InitializeAudio ("clickSignal", AudioType.Instruction);
					_yesSignalIsSoAudio_3 = InitializeAudio ("yesSignalIsSo", AudioType.Instruction);
					_trySignalAgainAudio_3 = InitializeAudio ("trySignalAgain", AudioType.Instruction);
					_clickHereAudio_3 = InitializeAudio ("clickHere", AudioType.Instruction);
					_clickSignalTimeoutAudio_3 = InitializeAudio ("clickSignalTimeout", AudioType.Instruction);
					_draggable_3.Closed -= OnDraggableClosedFromCause_3;
					_draggable_3.PressEnded -= OnDraggableReleasedFromCause_3;
					_selectCauseEffectText_3.ChoicePressed -= OnSelectCauseChoicePressed_3;
					_selectCauseEffectText_3.ChoicePressed += OnSelectSignalChoicePressed_3;
					_selectCauseEffectText_3.ClearSelections ();
					_selectCauseEffectText_3.RemoveAllChoices ();
					_selectCauseEffectText_3.AddAllWordsAsChoices ();
					_selectCauseEffectText_3.Toggle = true;
					_signalWordAttempts_3 = 0;
					break;
				case 1:
					WaitForAudio (_clickSignalAudio_3);
					AudioManager.SetLastInstruction (_clickSignalTimeoutAudio_3);
					break;
				case 2:
					EnableUserInput (15000);
					break;

				default:
					StateManager.RepeatInteraction ();
					break;
			}
		}

		/// <summary>
		/// Each pressed word is removed as a choice (the occurrence tells repeated words apart), so
		/// it cannot be picked twice.
		/// </summary>
		void OnSelectSignalChoicePressed_3 (object sender, ChoicePressEventArgs e)
		{
			_selectCauseEffectText_3.RemoveChoice (e.ChoicePressed, e.ChoiceOccurrence);
			_signalWordAttempts_3++;

			// Pressing "so" ends the step. The handler detaches itself so further presses are
			// ignored while the feedback plays.
			if (e.ChoicePressed == "so")
			{
				DisableUserInput ();
				_selectCauseEffectText_3.ChoicePressed -= OnSelectSignalChoicePressed_3;
				_selectCauseEffectText_3.HighlightChoice ("so", 1);
				AudioManager.Play (new AudioSequence (_correctSfx, _yesSignalIsSoAudio_3));
				_yesSignalIsSoAudio_3.Stopped += OnYesSignalIsSoAudioStopped_3;
			}
			else
			{
				// The first wrong word (counter 1) only asks for another try. From the second
				// wrong word on, the choices shrink to a highlighted "so", and the click-here
				// prompt plays.
				if (_signalWordAttempts_3 <= 1)
				{
					AudioManager.Play (new AudioSequence (_incorrectSfx, _trySignalAgainAudio_3));
				}
				else
				{
					_selectCauseEffectText_3.ClearSelections ();
					_selectCauseEffectText_3.RemoveAllChoices ();
					_selectCauseEffectText_3.AddChoice ("so", 1);
					_selectCauseEffectText_3.HighlightChoice ("so", 1);
					AudioManager.Play (new AudioSequence (_incorrectSfx, _clickHereAudio_3));
				}
			}
		}

		void OnYesSignalIsSoAudioStopped_3 (object sender, AudioEventArgs e)
		{
			_yesSignalIsSoAudio_3.Stopped -= OnYesSignalIsSoAudioStopped_3;

			GoToState (PRACTICE_1_CLEAN_STATE_3);
		}
		#endregion

		#region Practice 1: Car window -> Backpack (Clean)
		/// <summary>
		/// Fades out everything from the first three steps and disposes it, one group per
		/// interaction, then moves on to the swap states. Case 0 does nothing, so the fade starts
		/// one interaction later.
		/// </summary>
		[State (PRACTICE_1_CLEAN_STATE_3)]
		public void Practice1CleanState_3 ()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					break;
				case 1:
					FadeOutElements (0);
					break;
				case 2:
					// These disposals leave the fields set. Swap1State_3 disposes the backdrop and
					// both boxes again before replacing them.
					DisposeMany (_carPictureGraphic_3, _backpackPictureGraphic_3, _textBackdropGraphic_3, _selectCauseEffectText_3);
					DisposeMany (_causeBox_3, _effectBox_3, _draggable_3);
					DisposeMany (
						_nowYouTryAudio_3, _dragEffectAudio_3, _carBackpackPassageAudio_3, _areYouSureAudio_3,
						_yesEffectIsAudio_3, _backpackWetAudio_3, _tryEffectAgainAudio_3, _dragEffectTimeoutAudio_3,
						_selectEffectTimeoutAudio_3, _clickHereAudio_3);
					DisposeMany (_dragCauseAudio_3, _yesCauseIsAudio_3, _carWindowOpenAudio_3, _tryCauseAgainAudio_3,
						_dragCauseTimeoutAudio_3, _selectCauseTimeoutAudio_3);
					DisposeMany (_clickSignalAudio_3, _yesSignalIsSoAudio_3, _trySignalAgainAudio_3, _clickSignalTimeoutAudio_3);
					break;
				case 3:
					GoToState (SWAP_1_STATE_3);
					break;

				default:
					StateManager.RepeatInteraction ();
					break;
			}
		}
		#endregion
		#endregion

		#region Practice 1: Combined Sentences

		#region Swap 1 State (Setup)
		/// <summary>
		/// Shows the combined sentence split into six text pieces on a fresh backdrop, with the
		/// cause and effect parts shown filled into new boxes. Pressing the backdrop starts the
		/// swap.
		/// </summary>
		[State (SWAP_1_STATE_3)]
		public void Swap1State_3 ()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_textBackdropGraphic_3.SafeDispose ();
					_textBackdropGraphic_3 = null;
					_causeBox_3.SafeDispose ();
					_causeBox_3 = null;
					_effectBox_3.SafeDispose ();
					_effectBox_3 = null;

					_textBackdropGraphic_3 = InitializeGraphic ("textBackdrop");
					_textBackdropGraphic_3.Enable ();
					_textBackdropGraphic_3.Pressed += OnSwappableTextPressed_3;
					// The loop runs over the length of _swappableTexts_3. _data["SwapStringsPre"]
					// needs at least that many entries, and case 1 indexes pieces 0 to 5.
					for (int index = 0; index < _swappableTexts_3.Count (); index++)
						_swappableTexts_3[index] = InitializeText (_data["SwapStringsPre"][index], _textBackdropGraphic_3);

					_effectFirstAudio_3 = InitializeAudio ("effectFirst", AudioType.Instruction);
					_clickSentenceForSwapAudio_3 = InitializeAudio ("clickSentenceForSwap", AudioType.Instruction);

					_causeBox_3 = new Box (MediaSet, Factory, StateManager, "causeBox", "causeBox_hi");
					_effectBox_3 = new Box (MediaSet, Factory, StateManager, "effectBox", "effectBox_hi");
					break;
				case 1:
					_textBackdropGraphic_3.Location = new Point (30, 180);
					// The boxes are centred at x 200 and x 600, 30 below the backdrop.
					_causeBox_3.Location = new Point (200 - _causeBox_3.Width / 2, _textBackdropGraphic_3.Y + _textBackdropGraphic_3.Height + 30);
					_effectBox_3.Location = new Point (600 - _effectBox_3.Width / 2, _causeBox_3.Location.Y);

					_causeBox_3.SetText (_data["CarWindowPart"][0] + ".");
					_effectBox_3.SetText (_data["CarWindowPart"][1] + ".");

					_swappableTexts_3[0].Location = new Point (10, 10);
					_swappableTexts_3[1].Location = new Point (199, 10);
					_swappableTexts_3[2].Location = new Point (320, 10);
					_swappableTexts_3[3].Location = new Point (352.5, 10);
					_swappableTexts_3[4].Location = new Point (10, 10 + 30);
					_swappableTexts_3[5].Location = new Point (98, 10 + 30);

					foreach (IText text in _swappableTexts_3)
					{
						text.FontFamily = FontFamily.DejaVuSans;
						text.Enable ();
						text.PassthroughEvents = true;
					}

					FadeInElements (0);
					break;
				case 2:
					WaitForAudio (_effectFirstAudio_3);
					break;
				case 3:
					WaitForInstruction (_clickSentenceForSwapAudio_3);
					_textBackdropGraphic_3.Highlight ();
					break;
				case 4:
					EnableUserInput (15000);
					break;

				default:
					StateManager.RepeatInteraction ();
					break;
			}
		}

		/// <summary>
		/// One-shot handler: it detaches itself from the backdrop so a second press cannot start
		/// the swap again.
		/// </summary>
		void OnSwappableTextPressed_3 (object sender, PressEventArgs e)
		{
			AudioManager.PlaySfx (_clickSfx);
			_textBackdropGraphic_3.Unhighlight ();
			_textBackdropGraphic_3.Pressed -= OnSwappableTextPressed_3;

			GoToState (SWAP_2_STATE_3);
		}
		#endregion

		#region Swap 2 State (Swap)
		/// <summary>
		/// Animates the sentence pieces into swapped order, rewrites their text, plays the swapped
		/// passage, then moves to SWAP_3_STATE_3.
		/// </summary>
		[State (SWAP_2_STATE_3)]
		public void Swap2State_3 ()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_carBackpackSwappedPassageAudio_3 = InitializeAudio ("carBackpackSwappedPassage", AudioType.Instruction);
					break;
				case 1:
					// All six moves start in one interaction, and each is handed to
					// StateManager.WaitFor. For example, piece 3 goes from (352.5,10) to (10,10)
					// at the start of line one, and piece 0 goes from (10,10) to (532.5,10). The
					// second line here uses y 39.5 rather than 40.
					StateManager.WaitFor (_swappableTexts_3[0].MoveTo (new Point (532.5, 10), FADE_TIME));
					StateManager.WaitFor (_swappableTexts_3[1].MoveTo (new Point (10, 10 + 29.5), FADE_TIME));
					StateManager.WaitFor (_swappableTexts_3[2].MoveTo (new Point (465.75, 10), FADE_TIME));
					StateManager.WaitFor (_swappableTexts_3[3].MoveTo (new Point (10, 10), FADE_TIME));
					StateManager.WaitFor (_swappableTexts_3[4].MoveTo (new Point (364.85, 10), FADE_TIME));
					StateManager.WaitFor (_swappableTexts_3[5].MoveTo (new Point (125, 10 + 29.5), FADE_TIME));
					break;
				case 2:
					// Text is replaced only after the moves, index for index from
					// _data["SwapStringsPost"], which must have at least as many entries as there
					// are pieces.
					for (int index = 0; index < _swappableTexts_3.Count (); index++)
						_swappableTexts_3[index].SetText (_data["SwapStringsPost"][index]);
					break;
				case 3:
					WaitForAudio (_carBackpackSwappedPassageAudio_3);
					break;
				case 4:
					GoToState (SWAP_3_STATE_3);
					break;

				default:
					StateManager.RepeatInteraction ();
					break;
			}
		}
		#endregion

		#endregion
	}
}
