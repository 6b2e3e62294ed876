/*
 * Runs the style-3 cause-and-effect lesson as a chain of state methods. Every [State] method
 * switches on StateManager.Interaction: early cases create or lay out sprites, text and audio,
 * later cases play, wait or open input, and any number past the last case calls RepeatInteraction.
 * States advance with GoToState, either from a final case or from a press or audio handler that
 * first unsubscribes itself. The _3 fields are shared across states: one state creates them, later
 * states reuse, hide or rewind them, and two cleanup states dispose them. The states therefore
 * have to run in the order the GoToState calls set, ending at PRACTICE_1_EFFECT_STATE_3.
 */
using System;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.SpecialEffects {
	// ReSharper disable once InconsistentNaming
	public partial class SpecialEffects {
		// ReSharper disable once InconsistentNaming
		#region Style3

		#region Intro/Tutorial - Soccer

		[State(INTRO_1_STATE_3)]
		// ReSharper disable once InconsistentNaming
		public void Intro1State_3() {
			// Case 0 only creates the objects; positions, sizes and the press handler are set in
			// case 1, before FadeInElements.
			switch (StateManager.Interaction) {
				case 0:
					_textBackdropGraphic_3 = InitializeGraphic("textBackdrop");
					_comic1Animation_3 = InitializeAnimation("comic1");
					_clickHereButton_3 = InitializeButtonSprite("clickHereButton", highlightName: "clickHereButton_hi");
					// The first KickedBall string is shown here, and Intro2State_3 swaps in the
					// second, so that entry needs at least two strings.
					_causeEffectText_3 = InitializeText(_data["KickedBall"][0], _textBackdropGraphic_3);
					_causeSoccerAudio_3 = InitializeAudio("causeSoccer");
					_clickHereAudio_3 = InitializeAudio("clickHere");
					break;

				case 1:
					_textBackdropGraphic_3.Location = new Point(30, 390);
					_comic1Animation_3.Location = new Point(50, 50);
					_comic1Animation_3.Resize(700, 287);

					_clickHereButton_3.Location = new Point(466.8, 211.9);
					_clickHereButton_3.Resize(283, 131);
					// The button is enabled and subscribed now but stays hidden until case 3,
					// after the cause audio has played.
					_clickHereButton_3.Visible = false;
					_clickHereButton_3.Enable();
					_clickHereButton_3.Pressed += OnClickHerePressed_3;

					_causeEffectText_3.Location = new Point(10, 10);
					_causeEffectText_3.FontFamily = FontFamily.OpenDyslexic;
					// Note: Forcing width and separately fitting to height in order to achieve larger text
					_causeEffectText_3.Width = 720;
					_causeEffectText_3.FitTextToHeight(80);

					FadeInElements();
					break;

				case 2:
					WaitForAudio(_causeSoccerAudio_3);
					break;

				case 3:
					AudioManager.SetLastInstruction(_clickHereAudio_3);
					StateManager.WaitFor(Delay(1500));

					_clickHereButton_3.Visible = true;
					_clickHereButton_3.StartFlashing();
					break;

				case 4:
					// The button keeps its visibility after flashing stops, and
					// OnClickHerePressed_3 is the only path to INTRO_2_STATE_3.
					_clickHereButton_3.StopFlashing();
					EnableUserInput(15000);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		// ReSharper disable once InconsistentNaming
		private void OnClickHerePressed_3(object sender, PressEventArgs e) {
			// The handler unsubscribes before GoToState, so a second press cannot start the next
			// state again.
			AudioManager.PlaySfx(_clickSfx);
			_clickHereButton_3.Visible = false;
			_clickHereButton_3.Pressed -= OnClickHerePressed_3;

			GoToState(INTRO_2_STATE_3);
		}

		[State(INTRO_2_STATE_3)]
		// ReSharper disable once InconsistentNaming
		public void Intro2State_3() {
			switch (StateManager.Interaction) {
				case 0:
					_comic2Animation_3 = InitializeAnimation("comic2");
					_effectSoccerAudio_3 = InitializeAudio("effectSoccer");
					break;

				case 1:
					StateManager.WaitFor(_comic1Animation_3.Play());
					break;

				case 2:
					StateManager.WaitFor(_comic2Animation_3.Play());

					// The second comic gets the same spot and size as the first (50,50, 700x287),
					// so it covers the first in place.
					_comic2Animation_3.Location = new Point(50, 50);
					_comic2Animation_3.Resize(700, 287);
					break;

				case 3:
					WaitForAudio(_effectSoccerAudio_3);
					// The text switches to the second KickedBall string in the same step that
					// waits for the effect audio.
					_causeEffectText_3.SetText(_data["KickedBall"][1]);
					break;

				case 4:
					FadeOutElements();
					break;

				case 5:
					// These are hidden rather than disposed because later states show and replay
					// both comics and keep the backdrop and text until IntroCleanState_3.
					_comic1Animation_3.Visible = false;
					_comic2Animation_3.Visible = false;
					_textBackdropGraphic_3.Visible = false;
					_causeEffectText_3.Visible = false;

					GoToState(EXPLAIN_INTRO_STATE_3);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(EXPLAIN_INTRO_STATE_3)]
		// ReSharper disable once InconsistentNaming
		public void ExplainIntroState_3() {
			switch (StateManager.Interaction) {
				case 0:
					_explainIntroVideo_3 = InitializeVideo("explainIntro");
					break;

				case 1:
					_explainIntroVideo_3.Location = new Point(0, 0);
					FadeInElements();
					break;

				case 2:
					StateManager.WaitFor(_explainIntroVideo_3.Play());
					break;

				case 3:
					FadeOutElements();
					break;

				case 4:
					// No later state plays the intro video, so it is released before moving on.
					_explainIntroVideo_3.SafeDispose();
					GoToState(INTRO_3_STATE_3);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(INTRO_3_STATE_3)]
		// ReSharper disable once InconsistentNaming
		public void Intro3State_3() {
			switch (StateManager.Interaction) {
				case 0:
					// Both comics were played in Intro2State_3. Rewinding lets Intro4State_3
					// replay comic1 and IntroCleanState_3 replay comic2 from the start.
					_comic1Animation_3.Rewind();
					_comic2Animation_3.Rewind();

					_causeLabelGraphic_3 = InitializeButtonSprite("causeLabel", highlightName: "causeLabel_hi");
					_effectLabelGraphic_3 = InitializeButtonSprite("effectLabel", highlightName: "effectLabel_hi");
					_explainCauseAudio_3 = InitializeAudio("explainCause");
					_clickCauseAudio_3 = InitializeAudio("clickCause");

					break;

				case 1:
					_comic1Animation_3.Visible = true;
					_causeLabelGraphic_3.Location = new Point(42, 303);
					_causeLabelGraphic_3.ZIndex = -1;
					// Only the cause label gets a press handler here. The effect label is wired in
					// Intro4State_3, so cause must be clicked before effect.
					_causeLabelGraphic_3.Enable();
					_causeLabelGraphic_3.Pressed += OnCauseLabelPressed_3;
					_effectLabelGraphic_3.Location = new Point(462, 303);
					_effectLabelGraphic_3.ZIndex = -1;

					FadeInElements();
					break;

				case 2:
					WaitForAudio(_explainCauseAudio_3);
					AudioManager.SetLastInstruction(_clickCauseAudio_3);
					_causeLabelGraphic_3.Highlight();
					break;

				case 3:
					EnableUserInput(5000);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		// ReSharper disable once InconsistentNaming
		private void OnCauseLabelPressed_3(object sender, PressEventArgs e) {
			AudioManager.PlaySfx(_clickSfx);
			// The label is disabled and unsubscribed but stays visible, so it remains on screen
			// beside the effect label.
			_causeLabelGraphic_3.Disable();
			_causeLabelGraphic_3.Pressed -= OnCauseLabelPressed_3;

			GoToState(INTRO_4_STATE_3);
		}


		[State(INTRO_4_STATE_3)]
		// ReSharper disable once InconsistentNaming
		public void Intro4State_3() {
			switch (StateManager.Interaction) {
				case 0:
					_explainEffectAudio_3 = InitializeAudio("explainEffect");
					_clickEffectAudio_3 = InitializeAudio("clickEffect");

					// The effect label becomes pressable in case 0, before comic1 replays and the
					// effect explanation is heard.
					_effectLabelGraphic_3.Enable();
					_effectLabelGraphic_3.Pressed += OnEffectLabelPressed_3;
					break;

				case 1:
					StateManager.WaitFor(_comic1Animation_3.Play());
					break;

				case 2:
					WaitForAudio(_explainEffectAudio_3);
					AudioManager.SetLastInstruction(_clickEffectAudio_3);
					_effectLabelGraphic_3.Highlight();
					break;

				case 3:
					EnableUserInput(5000);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		// ReSharper disable once InconsistentNaming
		private void OnEffectLabelPressed_3(object sender, PressEventArgs e) {
			AudioManager.PlaySfx(_clickSfx);
			// As with the cause label, disabling and unsubscribing stops a repeat press from
			// calling GoToState twice.
			_effectLabelGraphic_3.Disable();
			_effectLabelGraphic_3.Pressed -= OnEffectLabelPressed_3;

			GoToState(INTRO_CLEAN_STATE_3);
		}

		[State(INTRO_CLEAN_STATE_3)]
		// ReSharper disable once InconsistentNaming
		public void IntroCleanState_3() {
			// Case 0 has nothing to create, because this state only replays comic2 and then
			// releases the intro objects.
			switch (StateManager.Interaction) {
				case 0:
					break;

				case 1:
					_comic2Animation_3.Visible = true;
					StateManager.WaitFor(_comic2Animation_3.Play());
					break;

				case 2:
					FadeOutElements(0);
					break;

				case 3:
					// Every intro field from Intro1State_3 onward is released here, including the
					// ones that were only hidden. None of them may be used after this step.
					DisposeMany(
						_textBackdropGraphic_3,
						_causeLabelGraphic_3,
						_effectLabelGraphic_3,
						_clickHereButton_3,
						_causeEffectText_3,
						_comic1Animation_3,
						_comic2Animation_3,
						_explainIntroVideo_3,
						_causeSoccerAudio_3,
						_clickHereAudio_3,
						_effectSoccerAudio_3,
						_explainCauseAudio_3,
						_clickCauseAudio_3,
						_explainEffectAudio_3,
						_clickEffectAudio_3
					);
					break;

				case 4:
					GoToState(SIGNAL_SETUP_STATE_3);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

		#region Signal Words

		// ReSharper disable once InconsistentNaming
		[State(SIGNAL_SETUP_STATE_3)]
		public void SignalSetupState_3() {
			// The arrays are filled by index up to their own lengths. The plate, label, text and
			// sentence arrays are indexed by ball, so they must be at least as long as
			// _soccerBalls_3. The SoccerLabels and SoccerBlanks data also need one entry per ball,
			// and cases 2 and 3 need three instruction audios.
			switch (StateManager.Interaction) {
				case 0:
					_signalTextHeader_3 = InitializeText("Signal Words");

					for (var i = 0; i < _signalInstructAudios_3.Count(); i++) {
						// Audio names are 1-based, so i = 0 loads "signalInstruct1".
						_signalInstructAudios_3[i] = InitializeAudio("signalInstruct" + (i + 1));
					}

					for (var i = 0; i < _soccerBalls_3.Count(); i++) {
						_soccerBalls_3[i] = InitializeGraphic("soccerBall");
						_soccerBalls_3[i].HighlightSprite = InitializeGraphic("soccerBall_hi", _soccerBalls_3[i]);
						// The plate, label and highlight receive the ball as a second argument.
						// Case 1 places them from the ball's own size, as offsets inside the ball.
						_soccerPlates_3[i] = InitializeGraphic("soccerPlate", _soccerBalls_3[i]);
						_soccerLabels_3[i] = InitializeText(_data["SoccerLabels"][i], _soccerBalls_3[i]);
						// Signal texts get no ball argument; they are placed in rows of their own
						// and stay put when a ball moves.
						_signalTexts_3[i] = InitializeText(_data["SoccerBlanks"][i]);
						_soccerSentences_3[i] = InitializeAudio("soccerSentence" + (i + 1));
					}

					break;

				case 1:
					_signalTextHeader_3.FontSize = 32;
					// Note: Position header text centered horizontally
					_signalTextHeader_3.Location =
						new Point(400 - _signalTextHeader_3.Width / 2, 30);

					for (var i = 0; i < _soccerBalls_3.Count(); i++) {
						// Note: Move to bottom of screen
						// Note: Arbitrary spacing - hard-coded
						_soccerBalls_3[i].Location =
							new Point(65 + _soccerBalls_3.First().Width * i + 10 * i, 400);

						_soccerBalls_3[i].Enable();
						_soccerBalls_3[i].Pressed += OnSoccerBallPressed_3;
						_soccerBalls_3[i].ZIndex = 5;

						_soccerBalls_3[i].HighlightSprite.ZIndex = 0;
						_soccerBalls_3[i].HighlightSprite.Location = new Point(-3, -3);

						// This centres the plate on the ball. A 150x150 ball with a 100x100 plate
						// puts the plate at (25,25).
						_soccerPlates_3[i].Location = new Point(
							_soccerBalls_3[i].Width / 2 - _soccerPlates_3[i].Width / 2,
							_soccerBalls_3[i].Height / 2 - _soccerPlates_3[i].Height / 2
						);

						_soccerPlates_3[i].Enable();
						// The plate and label are enabled but pass events through, and only the
						// ball has a Pressed handler.
						_soccerPlates_3[i].PassthroughEvents = true;

						_soccerLabels_3[i].Location = new Point(10, 65);
						_soccerLabels_3[i].FontFamily = FontFamily.OpenDyslexic;
						_soccerLabels_3[i].Width =
							_soccerPlates_3.First().Width - 10;
						_soccerLabels_3[i].Center();
						_soccerLabels_3[i].Enable();
						_soccerLabels_3[i].PassthroughEvents = true;

						// The rows use the first text's height. With height 40, the rows sit at y
						// = 80, 140 and 200.
						_signalTexts_3[i].Location = new Point(30, 80 + _signalTexts_3.First().Height * i + 20 * i);
						_signalTexts_3[i].FontFamily = FontFamily.OpenDyslexic;
						_signalTexts_3[i].Width = 740;
						_signalTexts_3[i].SetHighlightColor(TEXT_HIGHLIGHT_COLOR);
					}

					FadeInElements();
					break;

				case 2:
					WaitForAudio(_signalInstructAudios_3[0], _signalInstructAudios_3[1]);
					break;

				case 3:
					// The balls are highlighted during the third instruction and unhighlighted in
					// case 4, just before input opens.
					WaitForInstruction(_signalInstructAudios_3[2]);

					foreach (var ball in _soccerBalls_3) {
						ball.Highlight();
					}

					break;

				case 4:
					foreach (var ball in _soccerBalls_3) {
						ball.Unhighlight();
					}

					EnableUserInput(15000);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		// ReSharper disable once InconsistentNaming
		private void OnSoccerBallPressed_3(object sender, PressEventArgs e) {
			// Clearing every sentence's highlight leaves only the one that
			// OnSoccerBallMoveCompleted_3 highlights next on screen.
			AudioManager.PlaySfx(_clickSfx);

			foreach (var signalText in _signalTexts_3) {
				signalText.UnHighlightAllText();
			}

			// Find first soccer ball matching sender
			var index = _soccerBalls_3.IndexOf(x => x == sender);

			// The index links ball i to sentence row i, its label, its plate and its sentence
			// audio.
			if (index > -1) {
				var ball = _soccerBalls_3[index];
				ball.Pressed -= OnSoccerBallPressed_3;

				// The target is the sentence's location plus the on-screen position of its first
				// underscore, nudged by (5,5), so the ball lands on that blank.
				var nextBlank = _signalTexts_3[index].Location +
								_signalTexts_3[index].ConvertPositionToLocation(_signalTexts_3[index].GetText().IndexOf('_')) +
								new Point(5, 5);
				// The ball moves over FADE_TIME but shrinks to 0.01 in 500 ms, and
				// OnSoccerBallMoveCompleted_3 takes over when the move ends.
				ball.MoveTo(nextBlank, FADE_TIME);
				ball.ResizeTo(0.01, 500, resizeSprite: true);
				ball.MoveCompleted += OnSoccerBallMoveCompleted_3;

				_soccerPlates_3[index].MoveTo(new Point(0, 0), FADE_TIME);
				_soccerPlates_3[index].ResizeTo(0.01, 500, resizeSprite: true);
				// The plate and label fade in about a third of FADE_TIME, so they are gone well
				// before the ball's move ends.
				_soccerPlates_3[index].FadeOut(FADE_TIME * 0.333f);

				_soccerLabels_3[index].MoveTo(new Point(0, 0), FADE_TIME);
				_soccerLabels_3[index].ScaleTo(0.01, FADE_TIME);
				_soccerLabels_3[index].FadeOut(FADE_TIME * 0.333f);

				// Input stays off until OnSoccerBallMoveCompleted_3 calls EnableUserInput(15000),
				// so only one ball animates at a time.
				DisableUserInput(true);
			} else {
				throw new ArgumentException(BALL_ERROR);
			}
		}

		// ReSharper disable once InconsistentNaming
		private void OnSoccerBallMoveCompleted_3(object sender, EventArgs e) {
			// Find first soccer ball matching sender
			var index = _soccerBalls_3.IndexOf(x => x == sender);

			if (index > -1) {
				// Hiding the ball is what OnSoccerAudioStopped_3 counts. The sentence audio is
				// subscribed here, and its end decides whether the exercise is over.
				AudioManager.Play(_soccerSentences_3[index]);
				_soccerSentences_3[index].Stopped += OnSoccerAudioStopped_3;

				var ball = _soccerBalls_3[index];
				ball.Disable();
				ball.Visible = false;
				ball.MoveCompleted -= OnSoccerBallMoveCompleted_3;

				// The SoccerFinal sentence replaces the blank one, and then the signal words in it
				// are highlighted.
				_signalTexts_3[index].SetText(_data["SoccerFinal"][index]);

				_signalTexts_3[index].HighlightText("Because");
				_signalTexts_3[index].HighlightText("so");
				_signalTexts_3[index].HighlightText("since");
				_signalTexts_3[index].HighlightText("If");
				_signalTexts_3[index].HighlightText("then");

				// Input reopens so the remaining balls can be pressed.
				EnableUserInput(15000);
			} else {
				throw new ArgumentException(BALL_ERROR);
			}
		}

		// ReSharper disable once InconsistentNaming
		private void OnSoccerAudioStopped_3(object sender, AudioEventArgs e) {
			// Find first soccer sentence matching sender
			var index = _soccerSentences_3.IndexOf(x => x == sender);

			if (index > -1) {
				_soccerSentences_3[index].Stopped -= OnSoccerAudioStopped_3;

				// Only when every ball is hidden does the state move on, so the last sentence's
				// audio ending starts the cleanup.
				if (_soccerBalls_3.All(x => x.Visible == false)) {
					GoToState(CLEAN_SIGNAL_STATE_3);
				}
			} else {
				throw new ArgumentException(BALL_ERROR);
			}
		}

		[State(CLEAN_SIGNAL_STATE_3)]
		public void CleanSignalState_3() {
			// Case 0 is empty. Case 1 fades everything out at once, and case 2 releases the header
			// and every signal array before the practice state starts.
			switch (StateManager.Interaction) {
				case 0:
					break;

				case 1:
					FadeOutElements(0);
					break;

				case 2:
					DisposeMany(_signalTextHeader_3);
					DisposeMany(_soccerBalls_3.Select(x => x as IDisposable).ToArray());
					DisposeMany(_soccerPlates_3.Select(x => x as IDisposable).ToArray());
					DisposeMany(_soccerLabels_3.Select(x => x as IDisposable).ToArray());
					DisposeMany(_signalTexts_3.Select(x => x as IDisposable).ToArray());
					DisposeMany(_signalInstructAudios_3.Select(x => x as IDisposable).ToArray());
					DisposeMany(_soccerSentences_3.Select(x => x as IDisposable).ToArray());
					break;

				case 3:
					GoToState(PRACTICE_1_EFFECT_STATE_3);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

		#endregion
	}
}
