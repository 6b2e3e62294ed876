/*
 * Runs three reading-comprehension questions about a hibernation article, one state per question,
 * with StateManager.Interaction picking the step to run. Each state follows the same sequence.
 * Step 0 loads audio and builds the button for the next topic. Step 1 shows the question, flies
 * the previous topic label into it and highlights the matching words on an audio cue point. Steps
 * 2 to 5 dispose the old button, hide the panel, play a transition animation and place the new
 * button. Step 6 wires that button to open the next state. The question and answer text objects
 * are created in state 403, and states 404 and 405 only change their text, position and
 * visibility.
 */
using System;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix;

namespace SelvoVel.IntroToMainIdea
{
	public partial class IntroToMainIdea : Activity
	{
		/// <summary>
		/// Asks the "mostly about" question and builds the "another title" button that leads to
		/// state 404.
		/// </summary>
		[State(403)]
		public void State403()
		{
			switch (StateManager.Interaction) {
				case 0:
					// Input stays off through narration and animation until step 6 turns it back
					// on.
					DisableUserInput(true);

					_animTextBox = InitializeGraphic("mostlyabout_textbox");
					_imiqAnim8 = InitializeAudio("IMIQ_anim8", AudioType.Music);
					_wordsFallIntoQuestion = InitializeAudio("WordsFallIntoQuestion", AudioType.Sfx);
					
					_anotherTitle = InitializeGraphic("blankWhiteButton");
					_anotherTitleText = InitializeGraphic("anothertitle");
					// The highlight sprite sits at (0, 0) and becomes the button's
					// HighlightSprite, which the Highlight and Unhighlight calls in step 6 rely
					// on.
					var anotherTitleHi = InitializeGraphic("anothertitle_hi", _anotherTitle);
					anotherTitleHi.Location = new Point(0, 0);
					_anotherTitle.HighlightSprite = anotherTitleHi;
					break;
				case 1:
					_animTextBox.Location = new Point(53, 138);

					// These text objects are kept in fields because states 404 and 405 reuse them
					// with SetText instead of creating new ones.
					_questionText = InitializeText("What is this article mostly about?", 30);
					_questionText.Location = new Point(167, 240);
					_questionText.SetColor(255, 132, 0, 255);
					_questionText.SetHighlightColor(255, 0, 255);
					_answerText1 = InitializeText("A. Animals hibernate to save energy during winter.", 24);
					_answerText1.Location = new Point(190, 315);
					_answerText1.Width = 500;
					_answerText2 = InitializeText("B. Animals are not really sleeping when they are hibernating.", 24);
					_answerText2.Location = new Point(190, 412);
					_answerText2.Width = 500;

					// Raising the label above the second answer keeps it drawn over the question
					// panel while it slides in.
					_mostlyAbout.ZIndex = _answerText2.ZIndex + 1;
					_mostlyAboutText.ZIndex = _mostlyAbout.ZIndex;
					
					// The move and the resize share the 1300 duration and are both waited on, so
					// the label shrinks to 189x28 while it travels to (434,249).
					StateManager.WaitFor(_mostlyAboutText.MoveTo(new Point(434,249), 1300));
					StateManager.WaitFor(_mostlyAboutText.ResizeTo(189, 28, 1300));

					_imiqAnim8.CuePointReached += (s, e) =>
						{
							// The cue text is lowercased before comparing. When the narration
							// reaches "mostly", the phrase lights up and the flying label fades
							// over 1000, so the label seems to turn into the words.
							if(e.Text.ToLower().Equals("mostly"))
							{
								_questionText.HighlightText("mostly about", 1, false, true);
								_mostlyAboutText.FadeOut(1000);
							}
						};
					// The sound effect is not waited on; only the narration holds this step.
					AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
					StateManager.WaitFor(AudioManager.Play(_imiqAnim8));
					
					break;
				case 2:
					_mostlyAbout.Dispose();
					_mostlyAboutText.Dispose();
					// When L1 and L2 differ, the extra clip _imiq58 plays; otherwise a 1000 delay
					// keeps the pacing.
					if (Student.L1 != Student.L2)
					{
						StateManager.WaitFor(AudioManager.Play(_imiq58));
					}
					else
					{
						StateManager.WaitFor(Delay(1000));
					}
					break;
				case 3:
					// The panel is hidden, not disposed, because state 404 shows it again.
					_questionText.Visible = false;
					_answerText1.Visible = false;
					_answerText2.Visible = false;
					_animTextBox.Visible = false;
					StateManager.WaitFor(AudioManager.Play(_imiq59));
					// The animation is created here so it is ready when step 4 positions and plays
					// it.
					_imiqAnim9 = InitializeAnimation("IMIQ_anim9");
					break;
				case 4:
					_imiqAnim9.Location = new Point(0, 0);
					StateManager.WaitFor(_imiqAnim9.Play());
					AudioManager.PlaySfx(_poofEff, 0.5f);
					
					break;
				case 5:
					_imiqAnim9.Dispose();
					_anotherTitle.Location = new Point(195, 30);
					// The text is offset from the button, so with the button at (195,30) it lands
					// at (239,75).
					_anotherTitleText.Location = _anotherTitle.Location + new Point(44, 45);
					// This raise keeps the title drawn over the panel when state 404 flies it into
					// the question.
					_anotherTitleText.ZIndex = _answerText2.ZIndex + 1;
					
					StateManager.WaitFor(AudioManager.Play(_imiq60));
					break;
				case 6:
					_anotherTitle.PressBegan += (s, e) => _anotherTitle.Highlight();
					_anotherTitle.PressEnded += (s, e) => _anotherTitle.Unhighlight();
					
					// These handlers are never removed from _imiq33. The disposed check lets them
					// stay harmless after _anotherTitle is disposed in step 2 of state 404, and
					// later states attach more handlers to the same clip.
					_imiq33.Started += (s, e) => { 
						if(_anotherTitle != null && !_anotherTitle.IsDisposed)
							_anotherTitle.Highlight();
					};
					_imiq33.Stopped += (s, e) => { 
						if(_anotherTitle != null && !_anotherTitle.IsDisposed)
							_anotherTitle.Unhighlight();
					};
					// Pressing the button is the only way forward from this state.
					_anotherTitle.Pressed += (s, e) => StateManager.GoToState(404);
					_anotherTitle.Enable();
					
					AudioManager.PlayInstruction(_imiq33);
					EnableUserInput(15000);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Asks the "another title" question with the reused text objects and builds the summary
		/// button that leads to state 405.
		/// </summary>
		[State(404)]
		public void State404()
		{
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_imiqAnim10 = InitializeAudio("IMIQ_anim10", AudioType.Music);					
					_summary = InitializeGraphic("blankWhiteButton");
					_summaryText = InitializeGraphic("summary");
					var _summaryHi = InitializeGraphic("summary_hi", _summary);
					_summaryHi.Location = new Point(0, 0);
					_summary.HighlightSprite = _summaryHi;
					break;
				case 1:
					_animTextBox.Visible = true;
						
					// Only the content changes; the positions and widths set in state 403 still
					// apply.
					_questionText.SetText("What is another title for this article?");
					_questionText.Visible = true;
					
					_answerText1.SetText("A. Why Animals Hibernate");
					_answerText1.Visible = true;
					
					
					_answerText2.SetText("B. Eating Enough for Winter");
					_answerText2.Visible = true;
					
					// Over 900 the title label shrinks to 171x23 while moving to (280,248).
					StateManager.WaitFor(_anotherTitleText.MoveTo(new Point(280, 248), 900));
					StateManager.WaitFor(_anotherTitleText.ResizeTo(171, 23, 900));
					
					_imiqAnim10.CuePointReached += (s, e) =>
						{
							// The "another" cue highlights "another title" and fades out the
							// flying label.
							if(e.Text.ToLower().Equals("another"))
							{
								_questionText.HighlightText("another title", 1, false, true);
								_anotherTitleText.FadeOut(1000);
							}
						};
					AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
					StateManager.WaitFor(AudioManager.Play(_imiqAnim10));
					break;
				case 2:
					// The button from state 403 is disposed here, which is why its _imiq33
					// handlers check IsDisposed.
					_anotherTitle.Dispose();
					_anotherTitleText.Dispose();
					if (Student.L1 != Student.L2)
					{
						StateManager.WaitFor(AudioManager.Play(_imiq61));
					}
					else
					{
						StateManager.WaitFor(Delay(1000));
					}
					
					break;
				case 3:
					_questionText.Visible = false;
					_answerText1.Visible = false;
					_answerText2.Visible = false;
					_animTextBox.Visible = false;
					// The animation is created before the narration plays; either way it exists by
					// step 4.
					_imiqAnim11 = InitializeAnimation("IMIQ_anim11");
					StateManager.WaitFor(AudioManager.Play(_imiq62));
					break;
				case 4:
					_imiqAnim11.Location = new Point(0, 0);
					StateManager.WaitFor(_imiqAnim11.Play());
					AudioManager.PlaySfx(_poofEff, 0.5f);
					
					break;
				case 5:
					_imiqAnim11.Dispose();
					_summary.Location = new Point(195, 30);
					// With the button at (195,30), the summary text lands at (273,86).
					_summaryText.Location = _summary.Location + new Point(78, 56);
					StateManager.WaitFor(AudioManager.Play(_imiq63));
			
					break;
				case 6:
					_summary.PressBegan += (s, e) => _summary.Highlight();
					_summary.PressEnded += (s, e) => _summary.Unhighlight();
		
					// This is the second pair of handlers on _imiq33; the pair for _anotherTitle
					// stays attached but does nothing once that button is disposed.
					_imiq33.Started += (s, e) => { 
						if(_summary != null && !_summary.IsDisposed)
							_summary.Highlight();
					};
					_imiq33.Stopped += (s, e) => { 
						if(_summary != null && !_summary.IsDisposed)
							_summary.Unhighlight();
					};
					// Pressing the button leads to state 405.
					_summary.Pressed += (s, e) => StateManager.GoToState(405);
					_summary.Enable();
					
					AudioManager.PlayInstruction(_imiq33);
					EnableUserInput(15000);
				
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Asks the "best summary" question and builds the author's purpose button that leads to
		/// state 406.
		/// </summary>
		[State(405)]
		public void State405()
		{
			switch (StateManager.Interaction) {
				case 0:
					DisableUserInput(true);
					_imiqAnim12 = InitializeAudio("IMIQ_anim12", AudioType.Music);
					_authorsPurpose = InitializeGraphic("blankWhiteButton");
					_authorsPurposeText = InitializeGraphic("authorspurpose");
					var _authorsPurposeHi = InitializeGraphic("authorspurpose_hi", _authorsPurpose);
					_authorsPurposeHi.Location = new Point(0, 0);
					_authorsPurpose.HighlightSprite = _authorsPurposeHi;
					break;
				case 1:
					_animTextBox.Visible = true;
						
					_questionText.SetText("What is the best summary for this article?");
					// The question moves left from x 167 to 96, and the answers move from 190 to
					// 117 and widen from 500 to 560 to fit longer sentences.
					_questionText.Location = new Point(96, 240);
					_questionText.Visible = true;
					
					
					_answerText1.SetText("A. Hibernation helps animals save energy when food is hard to find.");
					_answerText1.Location = new Point(117, 315);
					_answerText1.Width = 560;
					_answerText1.Visible = true;
					
					
					_answerText2.SetText("B. Many animals that hibernate are mammals, such as groundhogs and squirrels.");
					_answerText2.Location = new Point(117, 412);
					_answerText2.Width = 560;
					_answerText2.Visible = true;
					
					// Over 1000 the summary label shrinks to 134x23 while moving to (332,254).
					StateManager.WaitFor(_summaryText.MoveTo(new Point(332, 254), 1000));
					StateManager.WaitFor(_summaryText.ResizeTo(134, 23, 1000));

					_imiqAnim12.CuePointReached += (s, e) =>
						{
							// The "summary" cue highlights the word and fades out the flying
							// label.
							if(e.Text.ToLower().Equals("summary"))
							{
								_questionText.HighlightText("summary", 1, false, true);
								_summaryText.FadeOut(1000);
							}
						};
					AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
					StateManager.WaitFor(AudioManager.Play(_imiqAnim12));
					break;
				case 2:
					// This disposes the summary button built in state 404.
					_summary.Dispose();
					_summaryText.Dispose();
					if (Student.L1 != Student.L2)
					{
						StateManager.WaitFor(AudioManager.Play(_imiq64));
					}
					else
					{
						StateManager.WaitFor(Delay(1000));
					}

					break;
				case 3:
					_questionText.Visible = false;
					_answerText1.Visible = false;
					_answerText2.Visible = false;
					_animTextBox.Visible = false;
					_imiqAnim13 = InitializeAnimation("IMIQ_anim13");
					StateManager.WaitFor(AudioManager.Play(_imiq65));
					break;
				case 4:
					_imiqAnim13.Location = new Point(0, 0);
					StateManager.WaitFor(_imiqAnim13.Play());
					AudioManager.PlaySfx(_poofEff, 0.5f);
					
					break;
				case 5:
					_imiqAnim13.Dispose();
					_authorsPurpose.Location = new Point(195, 30);
					// With the button at (195,30), the purpose text lands at (213,76).
					_authorsPurposeText.Location = _authorsPurpose.Location + new Point(18, 46);
					StateManager.WaitFor(AudioManager.Play(_imiq66));
					break;
				case 6:
					_authorsPurpose.PressBegan += (s, e) => _authorsPurpose.Highlight();
					_authorsPurpose.PressEnded += (s, e) => _authorsPurpose.Unhighlight();
					
					// This is the third pair of handlers on _imiq33, guarded like the others.
					_imiq33.Started += (s, e) => { 
						if(_authorsPurpose != null && !_authorsPurpose.IsDisposed)
							_authorsPurpose.Highlight();
					};
					_imiq33.Stopped += (s, e) => { 
						if(_authorsPurpose != null && !_authorsPurpose.IsDisposed)
							_authorsPurpose.Unhighlight();
					};
					// Pressing the button leads to state 406.
					_authorsPurpose.Pressed += (s, e) => StateManager.GoToState(406);
					_authorsPurpose.Enable();
					
					AudioManager.PlayInstruction(_imiq33);
					EnableUserInput(15000);
					
					break;
				default:
					// Any step index past 6 calls RepeatInteraction.
					StateManager.RepeatInteraction();
					break;
			}
		}
	}	
}
