/*
 * Runs three question screens (states 603, 604 and 605) as numbered interaction steps: 0 loads
 * assets, 1 shows the question and drops a word label into it, 2 removes that label, 3 hides the
 * question, 4 plays a transition animation, 5 places the button for the next screen, and 6 waits
 * for a press. The button built in step 0 of one state is the label that falls into the question
 * of the next state, so each state relies on fields set by the previous one. Text objects
 * (_questionText, _answerText1, _answerText2, _animTextBox) are created once in 603 and then
 * rewritten and reshown in 604 and 605. Handlers added to _imiq33 in one state are still attached
 * in later states.
 */
using System;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.IntroToMainIdea
{
    public partial class IntroToMainIdea : Activity
    {
        /// <summary>
        /// Step through with StateManager.Interaction, where each case sets up one stage and
        /// registers what the step waits on before the next interaction runs.
        /// </summary>
        [State(603)]
        public void State603()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off through the scripted steps and only comes back in case 6,
                    // once the next-title button is wired.
                    DisableUserInput();
                   
                    _animTextBox = InitializeGraphic("mostlyabout_textbox");
                    _imiqAnim8 = InitializeAudio("IMIQ_anim8");
                    _wordsFallIntoQuestion = InitializeAudio("WordsFallIntoQuestion", AudioType.Effect);
                    _anotherTitle = InitializeGraphic("blankWhiteButton");
                    _anotherTitleText = InitializeGraphic("anothertitle");
                    // The highlight overlay is a child of the button placed at its origin, so
                    // Highlight shows it over the button; the label graphic is a separate sprite
                    // and gets its own position in case 5.
                    IGraphic anotherTitleHiCover = InitializeGraphic("anothertitle_hi", parent: _anotherTitle);
                    anotherTitleHiCover.Location = new Point(0, 0);
                    _anotherTitle.HighlightSprite = anotherTitleHiCover;

                    break;
                case 1:
                    // The question text box and all answer texts are created here and reused by
                    // states 604 and 605, which only change their text, position and visibility.
                    _animTextBox.Location = new Point(53, 138);
                    _questionText = InitializeText("What is this article mostly about?", 30);
                    _questionText.Location = new Point(167, 240);
                    _questionText.SetColor(255, 132, 0);
                    _questionText.SetHighlightColor(255, 0, 255);
                    _answerText1 = InitializeText("A. Sand was once part of something bigger.", 24);
                    _answerText1.Location = new Point(190, 315);
                    _answerText1.Width = 460;
                    _answerText2 = InitializeText("B. Fish and other sea animals sometimes help with erosion.", 24);
                    _answerText2.Location = new Point(190, 412);
                    _answerText2.Width = 460;
                    // _mostlyAbout and _mostlyAboutText must already exist when this state starts;
                    // lifting them above the answer text keeps the label drawn over the question
                    // box while it travels into place.
                    _mostlyAbout.ZIndex = _answerText2.ZIndex + 1;
                    _mostlyAboutText.ZIndex = _mostlyAbout.ZIndex;
                    // Moving and resizing use the same 1300 ms, so the label shrinks while it
                    // travels to the question line.
                    StateManager.WaitFor(_mostlyAboutText.MoveTo(new Point(434, 249), 1300));
                    StateManager.WaitFor(_mostlyAboutText.ResizeTo(189, 28, 1300));
                    // The cue text is lowercased before comparing, so only a cue reading "mostly"
                    // in any case highlights the phrase and fades the travelling label out.
                    _imiqAnim8.CuePointReached += (s, e) =>
                    {
                        if (e.Text.ToLower().Equals("mostly"))
                        {
                            _questionText.HighlightText("mostly about");
                            _mostlyAboutText.FadeOut(1000);
                        }
                    };
                    // The effect is played without WaitFor, so it runs alongside the narration
                    // this step waits on.
                    AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
                    StateManager.WaitFor(AudioManager.Play(_imiqAnim8));
                    break;
                case 2:
                    // The label has faded by now, and both the button and its label are freed here
                    // because nothing later in this file uses them.
                    _mostlyAbout.Dispose();
                    _mostlyAboutText.Dispose();
                    // When Student.L1 differs from Student.L2 an extra clip plays; otherwise a
                    // 1000 ms delay still gives the step something to wait on.
                    if (Student.L1 != Student.L2)
                        StateManager.WaitFor(AudioManager.Play(_imiq58));
                    else
                        StateManager.WaitFor(Delay(1000));
                    break;
                case 3:
                    // The question UI is hidden but kept alive, because 604 and 605 reshow it with
                    // new text.
                    _questionText.Visible = false;
                    _answerText1.Visible = false;
                    _answerText2.Visible = false;
                    _animTextBox.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_imiq59));
                    // The animation is created during the narration so it is ready to position and
                    // play in case 4.
                    _imiqAnim9 = InitializeAnimation("IMIQ_anim9");
                    break;
                case 4:
                    _imiqAnim9.Location = new Point(0, 0);
                    // The poof effect starts together with the animation instead of after it.
                    StateManager.WaitFor(_imiqAnim9.Play());
                    AudioManager.PlaySfx(_poofEff, 0.5f);
                    break;
                case 5:
                    _imiqAnim9.Dispose();
                    // The same blank button position (195, 30) is used by all three states for the
                    // next screen's button.
                    _anotherTitle.Location = new Point(195, 30);
                    // The label sits at an offset from its button, here (195, 30) + (44, 45) =
                    // (239, 75).
                    _anotherTitleText.Location = _anotherTitle.Location + new Point(44, 45);
                    // Raised above the answer text now so it stays on top when 604 moves it down
                    // into the question.
                    _anotherTitleText.ZIndex = _answerText2.ZIndex + 1;
                    StateManager.WaitFor(AudioManager.Play(_imiq60));
                    break;
                case 6:
                    // PressBegan and PressEnded highlight the button only while it is held down.
                    _anotherTitle.PressBegan += (s, e) =>
                    {
                        _anotherTitle.Highlight();
                    };
                    _anotherTitle.PressEnded += (s, e) =>
                    {
                        _anotherTitle.Unhighlight();
                    };
                    // These handlers stay on _imiq33 after this state ends; the null and
                    // IsDisposed checks make them do nothing once 604 disposes _anotherTitle.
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
                    // Leaving the state happens only through this press.
                    _anotherTitle.Pressed += (s, e) =>
                    {
                        StateManager.GoToState(604);
                    };
                    _anotherTitle.Enable();
                    AudioManager.PlayInstruction(_imiq33);
                    EnableUserInput(15000);
                    break;
                default:
                    // Any interaction number outside 0–6 repeats instead of advancing, so the
                    // state stays at the button prompt until the press changes state.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Same step layout as 603, using _anotherTitle from 603 as the falling label and building
        /// _summary as the button for 605.
        /// </summary>
        [State(604)]
        public void State604()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _imiqAnim10 = InitializeAudio("IMIQ_anim10");
                    // _summary is built here but only shown in case 5; in 605 its label becomes
                    // the word that falls into the question.
                    _summary = InitializeGraphic("blankWhiteButton");
                    _summaryText = InitializeGraphic("summary");
                    IGraphic summaryHiCover = InitializeGraphic("summary_hi", parent: _summary);
                    summaryHiCover.Location = new Point(0, 0);
                    _summary.HighlightSprite = summaryHiCover;

                    break;
                case 1:
                    // Text box and answers created in 603 are reshown with new text; their
                    // positions from 603 are kept.
                    _animTextBox.Visible = true;
                    _questionText.SetText("What is another title for this article?");
                    _questionText.Visible = true;
                    _answerText1.SetText("A. Where Does Sand Come From?");
                    _answerText1.Visible = true;
                    _answerText2.SetText("B. How Do People Use Sand?");
                    _answerText2.Visible = true;
                    // The label travels from its button position (239, 75) to (280, 248),
                    // shrinking to 171×23 over the same 900 ms.
                    StateManager.WaitFor(_anotherTitleText.MoveTo(new Point(280, 248), 900));
                    StateManager.WaitFor(_anotherTitleText.ResizeTo(171, 23, 900));
                    _imiqAnim10.CuePointReached += (s, e) =>
                    {
                        if (e.Text.ToLower().Equals("another"))
                        {
                            _questionText.HighlightText("another title");
                            _anotherTitleText.FadeOut(1000);
                        }
                    };
                    AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
                    StateManager.WaitFor(AudioManager.Play(_imiqAnim10));
                    break;
                case 2:
                    // Disposing _anotherTitle is what makes the _imiq33 handlers added in 603 skip
                    // their highlight calls from here on.
                    _anotherTitle.Dispose();
                    _anotherTitleText.Dispose();
                    // Same branch as in 603: an extra clip when Student.L1 differs from
                    // Student.L2, else a 1000 ms pause.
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
                    _imiqAnim11.Location = new Point(0, 0);
                    StateManager.WaitFor(_imiqAnim11.Play());
                    AudioManager.PlaySfx(_poofEff, 0.5f);
                    break;
                case 5:
                    _imiqAnim11.Dispose();
                    _summary.Location = new Point(195, 30);
                    // Label offset gives (195, 30) + (78, 56) = (273, 86).
                    _summaryText.Location = _summary.Location + new Point(78, 56);
                    StateManager.WaitFor(AudioManager.Play(_imiq63));
                    break;
                case 6:
                    _summary.PressBegan += (s, e) =>
                    {
                        _summary.Highlight();
                    };
                    _summary.PressEnded += (s, e) =>
                    {
                        _summary.Unhighlight();
                    };
                    // A second pair of handlers is added next to those from 603; each pair checks
                    // only its own button.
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
                    _summary.Pressed += (s, e) =>
                    {
                        StateManager.GoToState(605);
                    };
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
        /// Same step layout again, with _summary from 604 as the falling label and _authorsPurpose
        /// as the button that leads to state 606.
        /// </summary>
        [State(605)]
        public void State605()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _imiqAnim12 = InitializeAudio("IMIQ_anim12");
                    _authorsPurpose = InitializeGraphic("blankWhiteButton");
                    _authorsPurposeText = InitializeGraphic("authorspurpose");
                    IGraphic authorsPurposeHiCover = InitializeGraphic("authorspurpose_hi", parent: _authorsPurpose);
                    authorsPurposeHiCover.Location = new Point(0, 0);
                    _authorsPurpose.HighlightSprite = authorsPurposeHiCover;
                    break;
                case 1:
                    _animTextBox.Visible = true;
                    _questionText.SetText("What is the best summary for this article?");
                    // The question and answers move left and the answers widen from 460 to 560 to
                    // fit the longer summary sentences.
                    _questionText.Location = new Point(96, 240);
                    _questionText.Visible = true;
                    _answerText1.SetText("A. Sand is made from rocks, coral, or other things breaking down through erosion.");
                    _answerText1.Location = new Point(117, 315);
                    _answerText1.Visible = true;
                    _answerText1.Width = 560;
                    _answerText2.SetText("B. There are many interesting and fun ways for people to use sand.");
                    _answerText2.Location = new Point(117, 412);
                    _answerText2.Width = 560;
                    _answerText2.Visible = true;
                    StateManager.WaitFor(_summaryText.MoveTo(new Point(332, 254), 1000));
                    StateManager.WaitFor(_summaryText.ResizeTo(134, 23, 1000));
                    // Only a cue whose text lowercases to "summary" highlights the word and fades
                    // the label.
                    _imiqAnim12.CuePointReached += (s, e) =>
                    {
                        if (e.Text.ToLower().Equals("summary"))
                        {
                            _questionText.HighlightText("summary");
                            _summaryText.FadeOut(1000);
                        }
                    };
                    AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
                    StateManager.WaitFor(AudioManager.Play(_imiqAnim12));
                    break;
                case 2:
                    // From here the _imiq33 handlers added in 604 skip their calls, as _summary is
                    // disposed.
                    _summary.Dispose();
                    _summaryText.Dispose();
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
                    _imiqAnim13.Location = new Point(0, 0);
                    StateManager.WaitFor(_imiqAnim13.Play());
                    AudioManager.PlaySfx(_poofEff, 0.5f);
                    break;
                case 5:
                    _imiqAnim13.Dispose();
                    _authorsPurpose.Location = new Point(195, 30);
                    // Label offset gives (195, 30) + (18, 46) = (213, 76).
                    _authorsPurposeText.Location = _authorsPurpose.Location + new Point(18, 46);
                    StateManager.WaitFor(AudioManager.Play(_imiq66));
                    break;
                case 6:
                    _authorsPurpose.PressBegan += (s, e) =>
                    {
                        _authorsPurpose.Highlight();
                    };
                    _authorsPurpose.PressEnded += (s, e) =>
                    {
                        _authorsPurpose.Unhighlight();
                    };
                    // By now _imiq33 carries three Started/Stopped pairs; only this one acts,
                    // because the other two buttons are disposed.
                    _imiq33.Started += (s, e) =>
                    {
                        if (_authorsPurpose != null && !_authorsPurpose.IsDisposed)
                            _authorsPurpose.Highlight();
                    };
                    _imiq33.Stopped += (s, e) =>
                    {
                        if (_authorsPurpose != null && !_authorsPurpose.IsDisposed)
                            _authorsPurpose.Unhighlight();
                    };
                    _authorsPurpose.Pressed += (s, e) =>
                    {
                        // State 606 must exist for this press to go anywhere; _authorsPurpose is
                        // left alive for it.
                        StateManager.GoToState(606);
                    };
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
