/*
 * Three lesson states (502, 503 and 504) of a partial activity. Each state is a switch on
 * StateManager.Interaction that runs one step per interaction index, and most steps hand a
 * download, a narration, a move or a delay to StateManager.WaitFor. The states share sprite and
 * audio fields on the class, so they depend on running in order: _poofEff is loaded in 502 and
 * reused later, and _anotherTitle, _wordsFallIntoQuestion and the question and answer texts are
 * created in 503 and reused in 504. Each state's last case enables a button whose Pressed handler
 * calls StateManager.GoToState, so a press moves the lesson 502 → 503 → 504 → 505.
 */
namespace SelvoVel.IntroToMainIdea
{
    using System;
	using QuaviTix;	
	using ValneRex.Attributes;
	using ValneRex.Enum;
	using ValneRex.Event;	
	using ValneRex.Manager;
	using ValneRex.Primitives;
	using ValneRex.Sprites;
	using ValneRex.Static;
	using SelvoVel;

	public partial class IntroToMainIdea : Activity
    {
		/// <summary>
		/// Shows answer B of the lateral-line question flying into the shark map, plays a video,
		/// then offers the "mostly about" button.
		/// </summary>
		[State(502)]
        public void State502()
		{
            switch (StateManager.Interaction)
            {
                case (int)IMIQ_Interactions.Int0:

                    // This sound is loaded only here but is played again in step Int4 of states
                    // 503 and 504. Both the download and the narration at the end of this case go
                    // to WaitFor.
                    _poofEff = InitializeAudio("Poof", AudioType.SFX, AudioRequirement.Required, true);
                    StateManager.WaitFor(_poofEff.Download());

                    // The button is a blank white graphic with a separate text sprite. Its
                    // highlight graphic is parented to the button at (0, 0), so it sits exactly
                    // over the button.
                    _mostlyAbout = InitializeGraphic("blankWhiteButton", null, false, true);
                    _mostlyAboutText = InitializeGraphic("mostlyabout", null, false, true);
                    var _mostlyAboutHighlight = InitializeGraphic("mostlyabout_hi", _mostlyAbout, false, true);
                    _mostlyAboutHighlight.Location = new Point(0, 0);
                    _mostlyAbout.HighlightSprite = _mostlyAboutHighlight;

                    // Input stays off until Int7 calls EnableUserInput.
                    DisableUserInput();
                    _answerText1.SetText("A. A shark's lateral line looks like a stripe down its body.");
                    _answerText1.FontSize = 19;
                    _answerText2.SetText("B. A shark's lateral line senses movement in the water.");

                    // Stays hidden until Int5, after the moving copy of answer B has reached the
                    // map.
                    _sharkMapDetail1Text.Visible = false;

                    StateManager.WaitFor(AudioManager.Play(_imiq56));
                    break;

                case (int)IMIQ_Interactions.Int1:
                    // The question and the empty detail slot are highlighted together while
                    // _imiq53 plays.
                    _questionText.Highlight();
                    _sharkMapDetail1Empty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq53));
                    break;

                case (int)IMIQ_Interactions.Int2:
                    // Only the question is unhighlighted here, so _sharkMapDetail1Empty stays
                    // highlighted until Int6 disposes it.
                    _questionText.Unhighlight();
                    _answerBox2.Highlight();
                    StateManager.WaitFor(Delay(1000));
                    break;

                case (int)IMIQ_Interactions.Int3:
                    // Makes a floating copy of answer B at (81, 440), 122 wide and centred, then
                    // moves it to (35, 350). The poof sound starts with the move and is not waited
                    // on.
                    _anim6Text = InitializeText("A shark's lateral line senses movement in the water.", 20);
                    _anim6Text.Width = 122;
                    _anim6Text.TextAlignment = QuaviTix.TextAlignment.Middle;
                    _anim6Text.Location = new Point(81, 440);
                    StateManager.WaitFor(_anim6Text.MoveTo(new Point(35, 350), 250));
                    AudioManager.PlaySfx(_poofEff, 0.5f);
                    break;

                case (int)IMIQ_Interactions.Int4:
                    // The copy jumps from X 35 to X 80 at the same Y 350 before its second move to
                    // (91, 240).
                    _anim6Text.Location = new Point(80, _anim6Text.Location.Y);
                    StateManager.WaitFor(_anim6Text.MoveTo(new Point(91, 240), 250));
                    break;
                case (int)IMIQ_Interactions.Int5:
                    // The moving copy gives way to the fixed detail text. The video for Int6 is
                    // created during this two-second wait.
                    _anim6Text.Dispose();
                    _sharkMapDetail1Text.Visible = true;
                    StateManager.WaitFor(Delay(2000));
                    _imiqAnim7 = InitializeVideo("IMIQ_anim7", null, true);
                    break;

                case (int)IMIQ_Interactions.Int6:
                    // Clears the whole shark-map scene before the full-screen video. _questionText
                    // is created again in 503 Int1, so the disposed one is not used again.
                    _sorryTextBox.Dispose();
                    _sharkMapMainEmpty.Dispose();
                    _sharkMapMainText.Dispose();
                    _sharkMapDetail1Empty.Dispose();
                    _sharkMapDetail1Text.Dispose();
                    _sharkMapDetail2Full.Dispose();
                    _sharkMapDetail3Full.Dispose();
                    _sharkIcon.Dispose();
                    _questionText.Dispose();
                    _answerBox1.Dispose();
                    _answerBox2.Dispose();

                    _imiqAnim7.Location = new Point(0, 0);

                    StateManager.WaitFor(_imiqAnim7.Play());
                    break;

                case (int)IMIQ_Interactions.Int7:
                    _imiqAnim7.Dispose();
                    // The button goes to (195, 30), and its text goes to (223, 76) through the
                    // (28, 46) offset.
                    _mostlyAbout.Location = new Point(195, 30);
                    _mostlyAboutText.Location = _mostlyAbout.Location + new Point(28, 46);
                    // These handlers are never removed, and 503 Int2 disposes _mostlyAboutText.
                    // The null and IsDisposed checks let a later play of _imiq57 do nothing
                    // instead of touching a disposed sprite.
                    _imiq57.Started += (sender, e) =>
                        {
                            if (_mostlyAboutText != null && !_mostlyAboutText.IsDisposed)
                                _mostlyAboutText.Highlight();
                        };
                    _imiq57.Stopped += (sender, e) =>
                        {
                            if (_mostlyAboutText != null && !_mostlyAboutText.IsDisposed)
                                _mostlyAboutText.Unhighlight();
                        };
                    // A press highlights only the text sprite. The button's own look comes from
                    // its HighlightSprite.
                    _mostlyAbout.PressBegan += (sender, e) => _mostlyAboutText.Highlight();
                    _mostlyAbout.PressEnded += (sender, e) => _mostlyAboutText.Unhighlight();
                    _mostlyAbout.Pressed += (sender, e) =>
                        {
                            if (_mostlyAbout != null)
                            {
                                // Disabling before the state change means a second press cannot
                                // call GoToState(503) again.
                                _mostlyAbout.Disable();
                                StateManager.GoToState(503);
                            }
                        };
                    _mostlyAbout.Enable();

                    // The instruction is not passed to WaitFor, so this step ends here and the
                    // state moves on only through the Pressed handler.
                    EnableUserInput(15000);
                    AudioManager.PlayInstruction(_imiq57);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Moves the "mostly about" words into a new question, then offers the "another title"
        /// button.
        /// </summary>
        [State(503)]
        public void State503()
        {
            switch (StateManager.Interaction)
            {
                case (int)IMIQ_Interactions.Int0:

                    DisableUserInput();
                    _animTextBox = InitializeGraphic("mostlyabout_textbox", null, false, true);
                    _imiqAnim8 = InitializeAudio("IMIQ_anim8", AudioType.Animation, AudioRequirement.Required, true);

                    // This sound is reused by 504 Int1.
                    _wordsFallIntoQuestion = InitializeAudio("WordsFallIntoQuestion", AudioType.SFX, AudioRequirement.Required, true);

                    // Built the same way as the "mostly about" button. It is positioned in Int5
                    // and made pressable in Int6.
                    _anotherTitle = InitializeGraphic("blankWhiteButton", null, false, true);
                    _anotherTitleText = InitializeGraphic("anothertitle", null, false, true);
                    var _anotherTitleHighlight = InitializeGraphic("anothertitle_hi", _anotherTitle, false, true);
                    _anotherTitleHighlight.Location = new Point(0, 0);
                    _anotherTitle.HighlightSprite = _anotherTitleHighlight;
                    break;

                case (int)IMIQ_Interactions.Int1:
                    _animTextBox.Location = new Point(53, 138);
                    _questionText = InitializeText("What is this article mostly about?", 30);
                    _questionText.Location = new Point(167, 240);
                    // The magenta highlight colour is the one HighlightText uses below, when the
                    // cue point is reached.
                    _questionText.SetColor(255, 132, 00);
                    _questionText.SetHighlightColor(255, 0, 255);

                    _answerText1 = InitializeText("A. Sharks have many powerful senses to help them find food.", 24);
                    _answerText1.Location = new Point(190, 315);
                    _answerText1.Width = 460;
                    _answerText2 = InitializeText("B. Sharks are predators and have sharp teeth to help them catch food.", 24);
                    _answerText2.Location = new Point(190, 412);
                    _answerText2.Width = 460;

                    // The button and its text are raised one level above _answerText2, which was
                    // just created, so the flying text draws on top of the new answers. The move
                    // to (434, 249) and the shrink to 189×28 both take 1300 and are both waited
                    // on.
                    _mostlyAbout.ZIndex = _answerText2.ZIndex + 1;
                    _mostlyAboutText.ZIndex = _mostlyAbout.ZIndex;
                    StateManager.WaitFor(_mostlyAboutText.MoveTo(new Point(434, 249), 1300));
                    StateManager.WaitFor(_mostlyAboutText.ResizeTo(189, 28, 1300));

                    _imiqAnim8.CuePointReached += (s, e) =>
                        {
                            // The cue text is lower-cased before the exact comparison, so "Mostly"
                            // also matches. The phrase in the question is highlighted while the
                            // flying copy fades.
                            if (e.Text.ToLower().Equals("mostly"))
                            {
                                _questionText.HighlightText("mostly about", 1, false, true, true, 0);
                                _mostlyAboutText.FadeOut(1000);
                            }
                        };
                    // The sound effect starts at the same time and is not waited on. The step
                    // waits on the anim8 narration and the two animations.
                    AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
                    StateManager.WaitFor(AudioManager.Play(_imiqAnim8));
                    break;

                case (int)IMIQ_Interactions.Int2:
                    _mostlyAbout.Dispose();
                    _mostlyAboutText.Dispose();

                    // _imiq58 plays only when L1 and L2 differ. Otherwise a one-second delay gives
                    // the step something to wait on.
                    if (!(Student.L1 == Student.L2))
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq58));
                    }
                    else
                    {
                        StateManager.WaitFor(Delay(1000));
                    }
                    break;

                case (int)IMIQ_Interactions.Int3:
                    // These are hidden, not disposed, because 504 Int1 shows them again with new
                    // text.
                    _questionText.Visible = false;
                    _answerText1.Visible = false;
                    _answerText2.Visible = false;
                    _animTextBox.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_imiq59));

                    _imiqAnim9 = InitializeAnimation("IMIQ_anim9", null, true);
                    break;

                case (int)IMIQ_Interactions.Int4:
                    _imiqAnim9.Location = new Point(0, 0);

                    // The poof sound starts along with the animation and is not waited on.
                    StateManager.WaitFor(_imiqAnim9.Play(true, -1));
                    AudioManager.PlaySfx(_poofEff, 0.5f);
                    break;

                case (int)IMIQ_Interactions.Int5:
                    _imiqAnim9.Dispose();
                    // The text sits at (239, 75) through the (44, 45) offset. Only the text is
                    // raised above _answerText2.
                    _anotherTitle.Location = new Point(195, 30);
                    _anotherTitleText.Location = _anotherTitle.Location + new Point(44, 45);
                    _anotherTitleText.ZIndex = _answerText2.ZIndex + 1;
                    StateManager.WaitFor(AudioManager.Play(_imiq60));
                    break;                                                           

                case (int)IMIQ_Interactions.Int6:
                    // Unlike state 502, a press highlights the button itself, not its text.
                    _anotherTitle.PressBegan += (sender, e) => _anotherTitle.Highlight();
                    _anotherTitle.PressEnded += (sender, e) => _anotherTitle.Unhighlight();
                    // _imiq33 gets more handlers in 504 Int6. After both states, each play of
                    // _imiq33 runs both sets, and the IsDisposed check skips _anotherTitle once
                    // 504 Int2 has disposed it.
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
                    // This handler has no disable or null check, unlike the one in state 502.
                    _anotherTitle.Pressed += (s, e) => StateManager.GoToState(504);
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
        /// Reuses the question layout from 503 to show the "another title" question, then offers
        /// the "summary" button.
        /// </summary>
        [State(504)]
        public void State504()
        {
            switch (StateManager.Interaction)
            {
                case (int)IMIQ_Interactions.Int0:

                    DisableUserInput();
                    // _wordsFallIntoQuestion from 503 and _poofEff from 502 are reused here, not
                    // loaded again.
                    _imiqAnim10 = InitializeAudio("IMIQ_anim10", AudioType.Animation, AudioRequirement.Required, true);

                    _summary = InitializeGraphic("blankWhiteButton", null, false, true);
                    _summaryText = InitializeGraphic("summary", null, false, true);
                    var _summaryHighlight = InitializeGraphic("summary_hi", _summary, false, true);
                    _summaryHighlight.Location = new Point(0, 0);
                    _summary.HighlightSprite = _summaryHighlight;
                    break;

                case (int)IMIQ_Interactions.Int1:
                   // These sprites were hidden in 503 Int3. Their text is replaced and they are
                   // shown again.
                   _animTextBox.Visible = true;
                   _questionText.SetText("What is another title for this article?");
                    _questionText.Visible = true;
                    _answerText1.SetText("A. How Sharks Find Food");
                    _answerText1.Visible = true;
                    _answerText2.SetText("B. What Sharks Like to Eat");
                    _answerText2.Visible = true;

                    // The title text moves to (280, 248) and shrinks to 171×23. Both take 900 and
                    // are both waited on.
                    StateManager.WaitFor(_anotherTitleText.MoveTo(new Point(280, 248), 900));
                    StateManager.WaitFor(_anotherTitleText.ResizeTo(171, 23, 900));

                    _imiqAnim10.CuePointReached += (s, e) =>
                    {
                        // Same case-insensitive cue check as in state 503, here for "another".
                        if (e.Text.ToLower().Equals("another"))
                        {
                            _questionText.HighlightText("another title", 1, false, true, true, 0);
                            _anotherTitleText.FadeOut(1000);
                        }
                    };
                    AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
                    StateManager.WaitFor(AudioManager.Play(_imiqAnim10));
                    break;

                case (int)IMIQ_Interactions.Int2:
                    _anotherTitle.Dispose();
                    _anotherTitleText.Dispose();

                    // Same choice as in state 503: _imiq61 plays only when L1 and L2 differ,
                    // otherwise there is a one-second delay.
                    if (!(Student.L1 == Student.L2))
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq61));
                    }
                    else
                    {
                        StateManager.WaitFor(Delay(1000));
                    }
                    break;

                // Hidden again, not disposed. The animation is created here and then positioned
                // and played in Int4.
                case (int)IMIQ_Interactions.Int3:
                    _questionText.Visible = false;
                    _answerText1.Visible = false;
                    _answerText2.Visible = false;
                    _animTextBox.Visible = false;
                    _imiqAnim11 = InitializeAnimation("IMIQ_anim11", null, true);
                    StateManager.WaitFor(AudioManager.Play(_imiq62));
                    break;

                case (int)IMIQ_Interactions.Int4:
                    _imiqAnim11.Location = new Point(0, 0);

                    StateManager.WaitFor(_imiqAnim11.Play(true, -1));
                    AudioManager.PlaySfx(_poofEff, 0.5f);
                    break;

                case (int)IMIQ_Interactions.Int5:
                    _imiqAnim11.Dispose();
                    _summary.Location = new Point(195, 30);
                    // The summary text goes to (273, 86) through the (78, 56) offset. No ZIndex is
                    // changed for it.
                    _summaryText.Location = _summary.Location + new Point(78, 56);
                    StateManager.WaitFor(AudioManager.Play(_imiq63));
                    break;                                                           

                case (int)IMIQ_Interactions.Int6:
                    _summary.PressBegan += (sender, e) => _summary.Highlight();
                    _summary.PressEnded += (sender, e) => _summary.Unhighlight();
                    // These are added to the same _imiq33 handler list as in 503 Int6, and they
                    // also check for disposal before highlighting.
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
                    // A press leads to state 505. As in 503, there is no disable before the call.
                    _summary.Pressed += (s, e) => StateManager.GoToState(505);
                    _summary.Enable();

                    AudioManager.PlayInstruction(_imiq33);
                    EnableUserInput(15000);
                    break;

                // Any interaction index without a case is sent back to RepeatInteraction.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
