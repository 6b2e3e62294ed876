/*
 * Two scripted steps of a reading lesson run here, each advancing one case at a time as
 * StateManager.Interaction counts up. Every case does one bit of staging and hands an audio,
 * animation, video or delay handle to StateManager.WaitFor. Any unmatched interaction falls
 * through to RepeatInteraction. State501 loads and walks through a shark main-idea map, ending
 * with an answer animated into the empty main box and a press-enabled detail box. State406 asks an
 * author's-purpose question, plays a closing animation and video, then jumps to state 20; it
 * reuses fields that State501 assigns, such as _imiq67, _imiq68 and the question and answer text
 * objects.
 */
using System;
using ValneRex.Attributes;
using ValneRex;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.Event;
using ValneRex.Primitives;

namespace SelvoVel.IntroToMainIdea
{
	public partial class IntroToMainIdea : Activity
	{
[State(406)]
		public void State406()
		{
			switch(StateManager.Interaction)
			{
			
				case 0:
					// Input is turned off here and no later case of this state turns it back on
					// before leaving for state 20.
					DisableUserInput(true);

					// These are loaded in case 0 so later cases can play them; _imiqAnim15 is not
					// played until case 3.
					_imiqAnim14 = InitializeAudio("IMIQ_anim14", AudioType.VoiceOver, AudioRequirement.Required, true);
					_bloopbloopbloopbloop = InitializeAudio("Bloopbloopbloopbloop", AudioType.SoundEffect, AudioRequirement.Required, true);


					_imiqAnim15 = InitializeAnimation("IMIQ_anim15", null, true);
					break;
				case 1:
					
					// The question and answer objects are given new text and positions rather than
					// being created, so they must already exist, as State501 case 9 leaves them.
					_animTextBox.Visible = true;
					_questionText.SetText("What is the author's purpose in writing this article?");
					_questionText.Location = new Point(111, 240);
					_questionText.Width = 600;
					_questionText.Visible = true;
					_answerText1.SetText("A. To inform the reader that hibernation saves energy when food is hard to find.");
					_answerText1.Location = new Point(164, 334);
					_answerText1.Width = 460;
					_answerText1.Visible = true;
					_answerText2.SetText("B. To convince the reader to try hibernating through the school day.");
					_answerText2.Location = new Point(164, 418);
					_answerText2.Width = 460;
					_answerText2.Visible = true;

					// The move and the resize both take 1000 ms with linear easing, so the label
					// shifts and shrinks over the same second.
					StateManager.WaitFor(_authorsPurposeText.MoveTo(new Point(279,247), 1000, EaseType.Linear, 0));
					StateManager.WaitFor(_authorsPurposeText.ResizeTo(238,30, 1000, EaseType.Linear, 0, true));

					// The handler matches the cue text case-insensitively against "author's". On a
					// match it highlights that phrase in the question and fades the moving label
					// out over 1000 ms. It is added with += and never removed.
					_imiqAnim14.CuePointReached += delegate(object s, CuePointReachedEventArgs e) 
					{
						if (e.Text.ToLower().Equals("author's"))
						{
							_questionText.HighlightText("author's purpose", 1);
							_authorsPurposeText.FadeOut(1000, 0);
						}
					};
					// The sound effect is fired without waiting; only the voice-over decides when
					// this step is done.
					AudioManager.PlaySfx(_wordsFallIntoQuestion);
					StateManager.WaitFor(AudioManager.Play(_imiqAnim14));
					break;
				case 2:
					// The label can be disposed now because case 1 already faded it out.
					_authorsPurpose.Dispose();
					_authorsPurposeText.Dispose();
					// When Student.L1 and Student.L2 differ, _imiq67 is played; otherwise the step
					// only waits Delay(60).
					if(Student.L1 != Student.L2)
					{
						StateManager.WaitFor(AudioManager.Play(_imiq67));
					}
					else
						StateManager.WaitFor(Delay(60));
					break;
				case 3:
					// The question screen is cleared so the full-screen animation at 0,0 has
					// nothing drawn over it.
					_questionText.Dispose();
					_answerText1.Dispose();
					_answerText2.Dispose();
					_animTextBox.Dispose();
					_imiqAnim15.Location = new Point(0,0);
					StateManager.WaitFor(_imiqAnim15.Play());
					AudioManager.PlaySfx(_bloopbloopbloopbloop);
					break;
				case 4:
					StateManager.WaitFor(AudioManager.Play(_imiq68));
					// The video is loaded during this step while _imiq68 plays, and is only
					// positioned and played in case 5.
					_imiqAnim2 = InitializeVideo("IMIQ_anim2_mov", null, true);
					break;
				case 5:
					_imiqAnim15.Dispose();
					_imiqAnim2.Location = new Point(0,0);					
					StateManager.WaitFor(_imiqAnim2.Play());
					break;
				case 6:
					// Once the video finishes, this state leaves for state 20.
					_imiqAnim2.Dispose();
					StateManager.GoToState(20);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}




/// <summary>
/// The state starts with case 0, which only loads assets, and case 1, which places them. Cases 2 to
/// 8 move a highlight around the map: the main box, then detail boxes 1, 2 and 3, each paired with
/// a voice-over. Cases 9 to 15 pose the empty-box question and animate answer A into the main box.
/// </summary>
[State(501)]
		public void State501()
		{
			switch(StateManager.Interaction)
			{
				case 0:

					_background = InitializeGraphic("Main_background");
					_sorryTextBox = InitializeGraphic("sorry_textbox");

					_sharkMapMainEmpty = InitializeGraphic("sharkmap_mainempty");
					// Each highlight sprite is created with its box as the second argument and is
					// then switched by Highlight and Unhighlight on that box.
					_sharkMapMainEmpty.HighlightSprite = InitializeGraphic("sharkmap_main_hi", _sharkMapMainEmpty);
					_sharkMapMainText = InitializeGraphic("sharkmap_maintext");

					_sharkMapDetail1Empty = InitializeGraphic("sharkmap_detail1empty");
					_sharkMapDetail1Empty.HighlightSprite = InitializeGraphic("sharkmap_detail1_hi", _sharkMapDetail1Empty);

					_sharkMapDetail1Text = InitializeGraphic("sharkmap_detail1text");

					_sharkMapDetail2Full = InitializeGraphic("sharkmap_detail2full");
					_sharkMapDetail2Full.HighlightSprite = InitializeGraphic("sharkmap_detail2full_hi", _sharkMapDetail2Full);

					_sharkMapDetail3Full = InitializeGraphic("sharkmap_detail3full");
					_sharkMapDetail3Full.HighlightSprite = InitializeGraphic("sharkmap_detail3full_hi", _sharkMapDetail3Full);

					_sharkIcon = InitializeGraphic("shark_icon");


					// Both answer boxes load the same two graphics but are separate objects, so
					// each can be placed and highlighted on its own.
					_answerBox1 = InitializeGraphic("answerBoxShark");
					_answerBox1.HighlightSprite = InitializeGraphic("answerBoxSharkHi",_answerBox1);
					_answerBox2 = InitializeGraphic("answerBoxShark");
					_answerBox2.HighlightSprite = InitializeGraphic("answerBoxSharkHi",_answerBox2);

					_fillingMiBox = InitializeAudio("FillingMIBox", AudioType.SoundEffect, AudioRequirement.Required, true);
					
					_imiq33 = InitializeAudio("IMIQ_33", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq93 = InitializeAudio("IMIQ_93", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq117 = InitializeAudio("IMIQ_117", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq47 = InitializeAudio("IMIQ_47", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq119 = InitializeAudio("IMIQ_119", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq120 = InitializeAudio("IMIQ_120", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq121 = InitializeAudio("IMIQ_121", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq51 = InitializeAudio("IMIQ_51", AudioType.VoiceOver, AudioRequirement.Required, true);

					_imiq52 = InitializeAudio("IMIQ_52", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq53 = InitializeAudio("IMIQ_53", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq54 = InitializeAudio("IMIQ_54", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq55 = InitializeAudio("IMIQ_55", AudioType.VoiceOver, AudioRequirement.Required, true);
					
					_imiq56 = InitializeAudio("IMIQ_56", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq57 = InitializeAudio("IMIQ_57", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq58 = InitializeAudio("IMIQ_58", AudioType.Narration, AudioRequirement.Required, true);
					_imiq59 = InitializeAudio("IMIQ_59", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq60 = InitializeAudio("IMIQ_60", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq61 = InitializeAudio("IMIQ_61", AudioType.Narration, AudioRequirement.Required, true);
					_imiq62 = InitializeAudio("IMIQ_62", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq63 = InitializeAudio("IMIQ_63", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq64 = InitializeAudio("IMIQ_64", AudioType.Narration, AudioRequirement.Required, true);

					_imiq65 = InitializeAudio("IMIQ_65", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq66 = InitializeAudio("IMIQ_66", AudioType.VoiceOver, AudioRequirement.Required, true);
					_imiq67 = InitializeAudio("IMIQ_67", AudioType.Narration, AudioRequirement.Required, true);
					_imiq68 = InitializeAudio("IMIQ_68", AudioType.Narration, AudioRequirement.Required, true);

					break;
				case 1:
					_background.Location = new Point(0, 0);
					_sorryTextBox.Location = new Point(20, 20);

					// The main box and its text sit near the top. The three detail boxes share y
					// 225 at x 50, 287 and 545.
					_sharkMapMainEmpty.Location = new Point(201,82);
					_sharkMapMainText.Location = new Point(255,108);

					_sharkMapDetail1Empty.Location = new Point(50, 225);
					_sharkMapDetail1Text.Location = new Point(57,245);

					_sharkMapDetail2Full.Location = new Point(287, 225);
					_sharkMapDetail3Full.Location = new Point(545, 225);

					_sharkIcon.Location = new Point(560, 455);

					StateManager.WaitFor(AudioManager.Play(_imiq93)); 
					break;
				case 2:
					_sharkMapMainEmpty.Highlight();
					StateManager.WaitFor(AudioManager.Play(_imiq117));
					break;
				case 3:
					_sharkMapMainEmpty.Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_imiq47)); 
					break;
				case 4:
					_sharkMapDetail1Empty.Highlight();
					StateManager.WaitFor(AudioManager.Play(_imiq119)); 
					break;
				case 5:
					_sharkMapDetail1Empty.Unhighlight();
					// In cases 5 and 6 the next detail box is highlighted in the same step as its
					// clip, after the previous box's highlight is removed.
					StateManager.WaitFor(AudioManager.Play(_imiq120));
					_sharkMapDetail2Full.Highlight();
					break;
				case 6:
					_sharkMapDetail2Full.Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_imiq121));
					_sharkMapDetail3Full.Highlight();
					break;
				case 7:
					// After this extra wait, case 8 removes the highlight on detail box 3.
					StateManager.WaitFor(Delay(120));
					break;
				case 8:
					_sharkMapDetail3Full.Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_imiq51)); 
					break;
				case 9:
					// Hiding the main text makes the main box look empty until case 14 shows it
					// again.
					_sharkMapMainText.Visible = false;
					_questionText = InitializeText("What goes in the empty box?", 24);
					_questionText.SetHighlightColor(255, 132, 0);
					_questionText.Location = new Point(102,360);

					// The text is created with _answerBox1 as its third argument and given only a
					// (10,1) location, while the box itself holds the screen position (102,402).
					_answerText1 = InitializeText("A. Sharks have many powerful senses to help them find food.", 20, _answerBox1);
					_answerText1.Location = new Point(10,1);
					_answerBox1.Location = new Point(102,402);

					_answerText2 = InitializeText("B. Finding food underwater is difficult for sharks.", 20, _answerBox2);
					_answerText2.Location = new Point(10,1);
					_answerBox2.Location = new Point(102,439);

					StateManager.WaitFor(AudioManager.Play(_imiq52));
					break;
				case 10:
					_questionText.HighlightAllText();
					_sharkMapMainEmpty.Highlight();
					StateManager.WaitFor(AudioManager.Play(_imiq53));
					break;
				case 11:
					_questionText.UnHighlightAllText();
					// Answer A is highlighted to show it as the choice, and it stays lit until
					// case 15.
					_answerBox1.Highlight();
					StateManager.WaitFor(Delay(1000));
					break;
				case 12:
					AudioManager.PlaySfx(_fillingMiBox);
					// A copy of answer A starts at (83,403) near its box. It moves to (170,250)
					// and then to (276,102) in two 500 ms linear legs, ending near the main text's
					// spot at (255,108). In case 14 the copy is disposed and the real main text is
					// shown.
					_anim5Text = InitializeText("Sharks have many powerful senses to help them find food.", 20);
					_anim5Text.Width = 220;
					_anim5Text.TextAlignment = TextAlignment.Center;
					_anim5Text.Location = new Point(83,403);
					StateManager.WaitFor(_anim5Text.MoveTo(new Point(170,250), 500, EaseType.Linear, 0));
					break;
				case 13:
					StateManager.WaitFor(_anim5Text.MoveTo(new Point(276,102), 500, EaseType.Linear, 0));
					break;
				case 14:
					_anim5Text.Dispose();
					_sharkMapMainText.Visible = true;
					StateManager.WaitFor(Delay(2000));
					break;
				case 15:
					_answerBox1.Unhighlight();
					_sharkMapMainEmpty.Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_imiq54));
					break;
				case 16:
					// The Started and Stopped handlers on _imiq55 and the first three press
					// handlers on detail box 1 have empty bodies. SharkDetailContinuePressed is
					// the only press handler added here with a named method.
					_imiq55.Started += delegate (object o, AudioEventArgs args) 
					{
					};
					_imiq55.Stopped += delegate (object o, AudioEventArgs args)
					{
					};
					_sharkMapDetail1Empty.PressBegan += delegate { };
					_sharkMapDetail1Empty.PressEnded += delegate { };
					_sharkMapDetail1Empty.Pressed += (sender, arg) =>
					{
					};
					_sharkMapDetail1Empty.Pressed += SharkDetailContinuePressed;
					_sharkMapDetail1Empty.Enable();
					// The instruction clip is started without WaitFor. EnableUserInput is given
					// 15000 as it reopens input for the detail box press.
					AudioManager.PlayInstruction(_imiq55);
					EnableUserInput(15000);
					break;
				default:
					// Interaction numbers past 16 repeat the current interaction instead of moving
					// on.
					StateManager.RepeatInteraction();
					break;

				}
		}



	}
}
