/*
 * Runs three back-to-back screens of a quiz about a seahorse article: states 12, 13 and 14. Each
 * state is a switch on StateManager.Interaction with the same seven steps. It loads assets, shows
 * a question while a label sprite flies into it and the cue word is highlighted, then disposes the
 * label and hides the quiz for an animation. Next it reveals a new titled button and wires that
 * button to call GoToState for the next state. The question box and the three text objects are
 * created in State12 and reused by later states, and the buttons built in States 12 and 13 become
 * the flying labels of States 13 and 14, so the states must run in order.
 */
using System;
using Lanvania;
using Lanvania.Services;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using Point = QuaviTix.Point;

namespace SelvoVel.IntroToMainIdea
{
    public partial class IntroToMainIdea : Activity
    {
        /// <summary>
        /// Uses _mostlyAbout and _mostlyAboutText without creating them; both must already exist by
        /// step 1, where they are restacked and animated, and step 2 disposes them.
        /// </summary>
        [State(12)]
        public void State12()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _animTextBox = InitializeGraphic("mostlyabout_textbox");
                    _imiqAnim8 = InitializeAudio("IMIQ_anim8", AudioType.Instruction, AudioRequirement.Required);
                    _wordsFallIntoQuestion = InitializeAudio("WordsFallIntoQuestion",AudioType.Sfx);
                    _anotherTitle = InitializeGraphic("blankWhiteButton");
                    _anotherTitleText = InitializeGraphic("anothertitle");
                    // The highlight sprite is created with the button as its second argument,
                    // placed at (0,0) and assigned as the button's HighlightSprite; it needs no
                    // field of its own.
                    var _anotherTitle_Hi = InitializeGraphic("anothertitle_hi", _anotherTitle);
                    _anotherTitle_Hi.Location = new Point(0, 0);
                    _anotherTitle.HighlightSprite = _anotherTitle_Hi;
                    break;
                case 1:
                    _animTextBox.Location = new Point(53, 138);
                    // These four text objects live on through States 13 and 14, which only change
                    // their text, position and visibility instead of creating new ones.
                    _questionText = InitializeText("What is this article mostly about?", 30);
                    _questionText.Location = new Point(167, 240);
                    _questionText.SetColor(255, 132, 0);
                    _questionText.SetHighlightColor(255, 0, 255);
                    _answerText1 = InitializeText("A. Seahorses are becoming extinct", 24);
                    _answerText1.Location = new Point(190, 315);
                    _answerText2 = InitializeText("B. Seahorses can't live very long in an aquarium.", 24);
                    _answerText2.Location = new Point(190, 372);
                    // Only the longer second answer gets an explicit width; State14 widens it
                    // again to 506 for its longer text.
                    _answerText2.Width = 440;
                    // Stacking the label one above the second answer makes it draw over the quiz
                    // text it passes while falling; the text sprite takes the same ZIndex as its
                    // backing sprite.
                    _mostlyAbout.ZIndex = _answerText2.ZIndex + 1;
                    _mostlyAboutText.ZIndex = _mostlyAbout.ZIndex;
                    // Move and resize both run over 1300 ms, so the label shrinks to 189x28 while
                    // travelling to (434,249); both animations are handed to WaitFor.
                    StateManager.WaitFor(_mostlyAboutText.MoveTo(new Point(434,249),1300));
                    StateManager.WaitFor(_mostlyAboutText.ResizeTo(189,28,1300));
                    // The cue text is lowercased before comparison, so "Mostly" or "MOSTLY" also
                    // triggers the highlight and the 1000 ms fade of the falling label.
                    _imiqAnim8.CuePointReached += (s, e) =>
                    {
                        if (e.Text.ToLower().Equals("mostly"))
                        {
                            _questionText.HighlightText("mostly about", (int)AnimationHighlightMethod.BounceAndGrow, false, true, true);
                            _mostlyAboutText.FadeOut(1000);
                        }
                    };
                    // The sound effect is not passed to WaitFor; only the instruction audio is.
                    AudioManager.PlaySfx(_wordsFallIntoQuestion, .5f);
                    StateManager.WaitFor(AudioManager.Play(_imiqAnim8));
                    
                    break;
                case 2:
                    // The label sprites have faded out during step 1 and are not used again, so
                    // they are disposed here.
                    _mostlyAbout.Dispose();
                    _mostlyAboutText.Dispose();
                    // The extra clip plays only when Student.L1 and Student.L2 differ; otherwise a
                    // 1000 ms delay is waited on instead, so the step is never empty.
                    if (Student.L1 != Student.L2)
                        StateManager.WaitFor(AudioManager.Play(_imiq58));
                    else
                        StateManager.WaitFor(Delay(1000));
                    break;
                case 3:
                    // The quiz objects are hidden, not disposed, because State13 shows them again
                    // with new text.
                    _questionText.Visible = false;
                    _answerText1.Visible = false;
                    _answerText2.Visible = false;
                    _animTextBox.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_imiq59));
                    // The animation is created here but positioned and played in step 4, then
                    // disposed in step 5.
                    _imiqAnim9 = InitializeAnimation("IMIQ_anim9");
                    break;
                case 4:
                    _imiqAnim9.Location = new Point();
                    StateManager.WaitFor(_imiqAnim9.Play());
                    AudioManager.PlaySfx(_poofEff, .5f);
                    break;
                case 5:
                    _imiqAnim9.Dispose();
                    _anotherTitle.Location = new Point(195, 30);
                    // The label sits at a fixed offset from the button: (195,30) + (44,45) =
                    // (239,75).
                    _anotherTitleText.Location = _anotherTitle.Location + new Point(44, 45);
                    // Drawing the label one above the second answer keeps it visible when it flies
                    // across the quiz text in State13.
                    _anotherTitleText.ZIndex = _answerText2.ZIndex + 1;
                    StateManager.WaitFor(AudioManager.Play(_imiq60));
                    break;
                case 6:
                    _anotherTitle.PressBegan += (s, e) => _anotherTitle.Highlight();
                    _anotherTitle.PressEnded += (s, e) => _anotherTitle.Unhighlight();
                    // These handlers stay attached to _imiq33 after this state ends, and State13
                    // disposes _anotherTitle in its step 2. The null and IsDisposed checks keep
                    // later plays of _imiq33 from touching the disposed button.
                    _imiq33.Started += (s, e) =>
                    {
                        if (_anotherTitle != null && !_anotherTitle.IsDisposed)
                            _anotherTitle.Highlight();
                    };

                    _imiq33.Stopped += (s, e) =>
                    {
                        if (_anotherTitle != null && !_anotherTitle.IsDisposed)
                            _anotherTitle.Unhighlight();
                    };
                    // Pressing the button is the only exit shown from this state; it jumps
                    // straight to state 13 instead of advancing Interaction.
                    _anotherTitle.Pressed += (s, e) => StateManager.GoToState(13);
                    _anotherTitle.Enable();
                    AudioManager.PlayInstruction(_imiq33);
                    // Input is re-enabled only after every handler is wired and the button is
                    // enabled, so an early press cannot reach a half-set-up button.
                    EnableUserInput(15000);
                    break;
                default:
                    // Any Interaction value past 6 repeats the current interaction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Depends on State12 having created _animTextBox, the three text objects,
        /// _wordsFallIntoQuestion and _anotherTitle/_anotherTitleText.
        /// </summary>
        [State(13)]
        public void State13()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _imiqAnim10 = InitializeAudio("IMIQ_anim10", AudioType.Instruction, AudioRequirement.Required);
                    _summary = InitializeGraphic("blankWhiteButton");
                    _summaryText = InitializeGraphic("summary");
                    var _summary_Hi = InitializeGraphic("summary_hi", _summary);
                    _summary_Hi.Location = new Point(0, 0);
                    _summary.HighlightSprite = _summary_Hi;
                    break;
                case 1:
                    _animTextBox.Visible = true;
                    // The State12 text objects keep their positions and colors; only their text
                    // changes, and they are made visible again.
                    _questionText.SetText("What is another title for this article?");
                    _questionText.Visible = true;
                    _answerText1.SetText("A. Seagrass Beds");
                    _answerText1.Visible = true;
                    _answerText2.SetText("B. Disappearing Seahorses");
                    _answerText2.Visible = true;
                    StateManager.WaitFor(_anotherTitleText.MoveTo(new Point(280, 248), 900));
                    StateManager.WaitFor(_anotherTitleText.ResizeTo(171, 23, 900));
                    // Same lowercased cue match as State12, here on "another"; it highlights
                    // "another title" and fades the flying label.
                    _imiqAnim10.CuePointReached += (s, e) =>
                    {
                        if (e.Text.ToLower().Equals("another"))
                        {
                            _questionText.HighlightText("another title", (int)AnimationHighlightMethod.BounceAndGrow, false, true, true);
                            _anotherTitleText.FadeOut(1000);
                        }
                    };
                    AudioManager.PlaySfx(_wordsFallIntoQuestion, .5f);
                    StateManager.WaitFor(AudioManager.Play(_imiqAnim10));
                    break;
                case 2:
                    // This disposes the button built in State12. Its guarded _imiq33 handlers then
                    // skip it, while the new ones added in step 6 target _summary.
                    _anotherTitle.Dispose();
                    _anotherTitleText.Dispose();
                    if (Student.L1 != Student.L2)
                        StateManager.WaitFor(AudioManager.Play(_imiq61));
                    else
                        StateManager.WaitFor(Delay(1000));
                    break;
                case 3:
                    _questionText.Visible = false;
                    _answerText1.Visible = false;
                    _answerText2.Visible = false;
                    _animTextBox.Visible = false;
                    _imiqAnim11 = InitializeAnimation("IMIQ_anim11");
                    StateManager.WaitFor(AudioManager.Play(_imiq62));
                    break;
                case 4:
                    _imiqAnim11.Location = new Point();
                    StateManager.WaitFor(_imiqAnim11.Play());
                    AudioManager.PlaySfx(_poofEff, .5f);
                    break;
                case 5:
                    _imiqAnim11.Dispose();
                    _summary.Location = new Point(195, 30);
                    // Label offset for this button: (195+78, 30+56) = (273,86).
                    _summaryText.Location = _summary.Location + new Point(78, 56);
                    StateManager.WaitFor(AudioManager.Play(_imiq63));
                    break;
                case 6:
                    _summary.PressBegan += (s, e) => _summary.Highlight();
                    _summary.PressEnded += (s, e) => _summary.Unhighlight();
                    _imiq33.Started += (s, e) =>
                    {
                        if (_summary != null && !_summary.IsDisposed)
                            _summary.Highlight();
                    };

                    _imiq33.Stopped += (s, e) =>
                    {
                        if (_summary != null && !_summary.IsDisposed)
                            _summary.Unhighlight();
                    };
                    // Leads to state 14, which flies _summaryText into its question.
                    _summary.Pressed += (s, e) => StateManager.GoToState(14);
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
        /// Depends on _summary and _summaryText from State13 and on the shared quiz objects from
        /// State12.
        /// </summary>
        [State(14)]
        public void State14()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    _imiqAnim12 = InitializeAudio("IMIQ_anim12", AudioType.Instruction, AudioRequirement.Required);
                    _authorsPurpose = InitializeGraphic("blankWhiteButton");
                    _authorsPurposeText = InitializeGraphic("authorspurpose");
                    var _authorsPurpose_Hi = InitializeGraphic("authorspurpose_hi", _authorsPurpose);
                    _authorsPurpose_Hi.Location = new Point(0, 0);
                    _authorsPurpose.HighlightSprite = _authorsPurpose_Hi;
                    break;
                case 1:
                    _animTextBox.Visible = true;
                    _questionText.SetText("What is the best summary for this article?");
                    // The question moves left from x=167 to 96 and the answers from x=190 to 117,
                    // keeping the longer sentences within the box.
                    _questionText.Location = new Point(96, 240);
                    _questionText.Visible = true;
                    _answerText1.SetText("A. It's important to sell Chinese medicines.");
                    _answerText1.Location = new Point(117, 315);
                    _answerText1.Visible = true;
                    _answerText2.SetText("B. Seahorses face threats to their existence.");
                    _answerText2.Location = new Point(117, 372);
                    // 506 is wider than the 440 set in State12 because this second answer is
                    // longer.
                    _answerText2.Width = 506;
                    _answerText2.Visible = true;
                    StateManager.WaitFor(_summaryText.MoveTo(new Point(332, 254), 1000));
                    StateManager.WaitFor(_summaryText.ResizeTo(134, 23, 1000));
                    _imiqAnim12.CuePointReached += (s, e) =>
                    {
                        if (e.Text.ToLower().Equals("summary"))
                        {
                            _questionText.HighlightText("summary", (int)AnimationHighlightMethod.BounceAndGrow, false, true, true);
                            _summaryText.FadeOut(1000);
                        }
                    };
                    AudioManager.PlaySfx(_wordsFallIntoQuestion, .5f);
                    StateManager.WaitFor(AudioManager.Play(_imiqAnim12));
                    break;
                case 2:
                    _summary.Dispose();
                    _summaryText.Dispose();
                    // Same language check as the earlier states, playing _imiq64 or waiting 1000
                    // ms.
                    if (Student.L1 != Student.L2)
                        StateManager.WaitFor(AudioManager.Play(_imiq64));
                    else
                        StateManager.WaitFor(Delay(1000));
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
                    _imiqAnim13.Location = new Point();
                    StateManager.WaitFor(_imiqAnim13.Play());
                    AudioManager.PlaySfx(_poofEff, .5f);
                    break;
                case 5:
                    _imiqAnim13.Dispose();
                    _authorsPurpose.Location = new Point(195, 30);
                    // Label offset for this button: (195+18, 30+46) = (213,76).
                    _authorsPurposeText.Location = _authorsPurpose.Location + new Point(18, 46);
                    StateManager.WaitFor(AudioManager.Play(_imiq66));
                    break;
                case 6:
                    _authorsPurpose.PressBegan += (s, e) => _authorsPurpose.Highlight();
                    _authorsPurpose.PressEnded += (s, e) => _authorsPurpose.Unhighlight();
                    _imiq33.Started += (s, e) =>
                    {
                        // _imiq33 now carries guarded handlers from all three states; the guard
                        // matters once _authorsPurpose is disposed.
                        if (_authorsPurpose != null && !_authorsPurpose.IsDisposed)
                            _authorsPurpose.Highlight();
                    };

                    _imiq33.Stopped += (s, e) =>
                    {
                        if (_authorsPurpose != null && !_authorsPurpose.IsDisposed)
                            _authorsPurpose.Unhighlight();
                    };
                    // Pressing the button moves on to state 15. After that, _authorsPurpose and
                    // _authorsPurposeText remain undisposed by this code.
                    _authorsPurpose.Pressed += (s, e) => StateManager.GoToState(15);
                    _authorsPurpose.Enable();
                    AudioManager.PlayInstruction(_imiq33);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
