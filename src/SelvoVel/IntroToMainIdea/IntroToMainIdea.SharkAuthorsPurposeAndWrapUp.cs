/*
 * Runs two consecutive steps of a reading lesson on sharks: state 505 asks for the article's
 * summary, then shows an author's-purpose button, and pressing that button enters state 506. State
 * 506 asks the author's-purpose question, tears down the shared question widgets, plays closing
 * animations and a video, and then moves to state 20. Each state method is a switch on
 * StateManager.Interaction, with one case per step. Most cases end by passing a tween, audio or
 * animation task to StateManager.WaitFor. Widgets such as _questionText, _answerText1,
 * _answerText2 and _animTextBox are fields shared by both states, so where each one is hidden and
 * where it is disposed decides which step can still use it.
 */
using System;
using QuaviTix;
using ValneRex;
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
        #region State505
        /// <summary>
        /// Step 0 disables input and preloads the narration and button graphics that later steps
        /// and state 506 depend on. Input stays off until step 6 turns it back on.
        /// </summary>
        [State(505)]
        public void State505()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _imiqAnim12 = InitializeAudio("IMIQ_anim12", AudioType.Audio, AudioRequirement.Required);
                    _authorsPurpose = InitializeGraphic("blankWhiteButton");
                    _authorsPurposeText = InitializeGraphic("authorspurpose");
                    // The highlight graphic is created with _authorsPurpose as its second
                    // argument, placed at (0,0) and stored as the button's HighlightSprite.
                    IGraphic authorsPurposeHighlight = InitializeGraphic("authorspurpose_hi", _authorsPurpose);
                    authorsPurposeHighlight.Location = new Point(0d, 0d);
                    _authorsPurpose.HighlightSprite = authorsPurposeHighlight;
                    break;

                case 1:
                    {
                        _animTextBox.Visible = true;
                        _questionText.SetText("What is the best summary for this article?");
                        _questionText.Location = new Point(96d, 240d);
                        _questionText.Visible = true;

                        _answerText1.SetText("A. Sharks' senses of smell, hearing, and feeling vibrations help them find food.");
                        _answerText1.Location = new Point(117d, 315d);
                        _answerText1.Width = 560;
                        _answerText1.Visible = true;
                        _answerText2.SetText("B. Sharks' skeletons are made of flexible cartilage rather than hard bone.");
                        _answerText2.Location = new Point(117d, 412d);
                        _answerText2.Width = 560;
                        _answerText2.Visible = true;

                        // Both tweens run over 1000 and each is handed to WaitFor, so the step
                        // also waits on them, not only on the narration.
                        StateManager.WaitFor(_summaryText.MoveTo(new Point(332d, 254d), 1000f));
                        StateManager.WaitFor(_summaryText.ResizeTo(134, 23, 1000));
                        // The cue text is lowercased before the comparison, so "Summary" also
                        // matches. When the cue fires, the word is highlighted inside the question
                        // while the moving copy fades out.
                        _imiqAnim12.CuePointReached += delegate(object s, CuePointReachedEventArgs e)
                        {
                            if (e.Text.ToLower().Equals("summary"))
                            {
                                _questionText.HighlightText("summary", 1, false);
                                _summaryText.FadeOut(1000f);
                            }
                        };
                        AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
                        StateManager.WaitFor(AudioManager.Play(_imiqAnim12));
                        break;
                    }

                case 2:
                    // _summary and _summaryText are disposed only here, after the fade that case 1
                    // started on the "summary" cue.
                    _summary.Dispose();
                    _summaryText.Dispose();

                    // The extra _imiq64 narration plays only when L1 and L2 differ. Otherwise a
                    // 1000 delay keeps the step waiting on something.
                    if (Student.L1 != Student.L2)
                        StateManager.WaitFor(AudioManager.Play(_imiq64));
                    else
                        StateManager.WaitFor(Delay(1000));
                    break;

                case 3:
                    // These widgets are only hidden, not disposed, because state 506 sets new text
                    // on them and shows them again.
                    _questionText.Visible = false;
                    _answerText1.Visible = false;
                    _answerText2.Visible = false;
                    _animTextBox.Visible = false;

                    // The animation is created here but only positioned and played in case 4. Case
                    // 5 disposes it.
                    _imiqAnim13 = InitializeAnimation("IMIQ_anim13");
                    StateManager.WaitFor(AudioManager.Play(_imiq65));
                    break;

                case 4:
                    _imiqAnim13.Location = new Point(0d, 0d);
                    StateManager.WaitFor(_imiqAnim13.Play());

                    AudioManager.PlaySfx(_poofEff, 0.5f);
                    break;

                case 5:
                    _imiqAnim13.Dispose();

                    _authorsPurpose.Location = new Point(195d, 30d);
                    // The label is placed relative to the button, so with the button at (195,30)
                    // the text lands at (213,76).
                    _authorsPurposeText.Location = _authorsPurpose.Location + new Point(18d, 46d);

                    StateManager.WaitFor(AudioManager.Play(_imiq66));
                    break;

                case 6:
                    // Press began and press ended give touch feedback. _imiq33 Started and Stopped
                    // also highlight the button while that instruction plays.
                    _authorsPurpose.PressBegan += delegate { _authorsPurpose.Highlight(); };
                    _authorsPurpose.PressEnded += delegate { _authorsPurpose.Unhighlight(); };
                    _imiq33.Started += delegate 
                        {
                            // This guard is needed because state 506 disposes _authorsPurpose in
                            // its case 2, while these handlers stay attached to _imiq33.
                            if (_authorsPurpose != null && !(_authorsPurpose.IsDisposed))
                                _authorsPurpose.Highlight();
                        };
                    _imiq33.Stopped += delegate 
                        {
                            if (_authorsPurpose != null && !(_authorsPurpose.IsDisposed))
                                _authorsPurpose.Unhighlight();
                        };
                    // Pressing the button is the only transition out of state 505 in this code,
                    // and it leads to state 506.
                    _authorsPurpose.Pressed += delegate { StateManager.GoToState(506); };
                    _authorsPurpose.Enable();

                    AudioManager.PlayInstruction(_imiq33);
                    EnableUserInput(15000);
                    break;

                default:
                    // Any interaction number without its own case calls RepeatInteraction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion State505

        #region State506
        /// <summary>
        /// State 506 mirrors the pattern of state 505 for the author's-purpose question. It reuses
        /// the question widgets and the _authorsPurposeText label that state 505 created.
        /// </summary>
        [State(506)]
        public void State506()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // This case only preloads the narration, sound effect and animation used in
                    // cases 1 and 3.
                    _imiqAnim14 = InitializeAudio("IMIQ_anim14", AudioType.Audio, AudioRequirement.Required);
                    _bloopbloopbloopbloop = InitializeAudio("Bloopbloopbloopbloop", AudioType.SoundEffect, AudioRequirement.Required);
                    _imiqAnim15 = InitializeAnimation("IMIQ_anim15");
                    break;

                case 1:
                    {
                        _animTextBox.Visible = true;
                        _questionText.SetText("What is the author's purpose in writing this article?");
                        _questionText.Location = new Point(111d, 240d);
                        _questionText.Width = 600;
                        _questionText.Visible = true;

                        _answerText1.SetText("A. To tell the reader about the amazing senses that sharks use to find food.");
                        _answerText1.Location = new Point(164d, 334d);
                        _answerText1.Width = 460;
                        _answerText1.Visible = true;
                        _answerText2.SetText("B. To convince the reader that sharks need to be protected by laws.");
                        _answerText2.Location = new Point(164d, 418d);
                        _answerText2.Width = 460;
                        _answerText2.Visible = true;

                        // The label travels from its button position (213,76) to (279,247) and
                        // shrinks to 238 by 30 so it sits inside the question text.
                        StateManager.WaitFor(_authorsPurposeText.MoveTo(new Point(279d, 247d), 1000f));
                        StateManager.WaitFor(_authorsPurposeText.ResizeTo(238, 30, 1000));
                        _imiqAnim14.CuePointReached += delegate(object s, CuePointReachedEventArgs e)
                        {
                            // The cue is matched on the lowercased word "author's", but the
                            // highlight covers the two-word phrase "author's purpose".
                            if (e.Text.ToLower().Equals("author's"))
                            {
                                _questionText.HighlightText("author's purpose", 1, false);
                                _authorsPurposeText.FadeOut(1000f);
                            }
                        };
                        AudioManager.PlaySfx(_wordsFallIntoQuestion, 0.5f);
                        StateManager.WaitFor(AudioManager.Play(_imiqAnim14));
                        break;
                    }

                case 2:
                    // The button is disposed here, which is why the _imiq33 handlers from state
                    // 505 check IsDisposed.
                    _authorsPurpose.Dispose();
                    _authorsPurposeText.Dispose();

                    if (Student.L1 != Student.L2)
                        StateManager.WaitFor(AudioManager.Play(_imiq67));
                    else
                        StateManager.WaitFor(Delay(60));
                    break;

                case 3:
                    // The shared question widgets are now disposed, not hidden, so no later step
                    // may touch them.
                    _questionText.Dispose();
                    _answerText1.Dispose();
                    _answerText2.Dispose();
                    _animTextBox.Dispose();

                    _imiqAnim15.Location = new Point(0d, 0d);
                    StateManager.WaitFor(_imiqAnim15.Play());

                    AudioManager.PlaySfx(_bloopbloopbloopbloop, 0.5f);
                    break;
                    
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_imiq68));
                    // The video is created while _imiq68 plays. It is positioned and played in
                    // case 5, after _imiqAnim15 has been disposed.
                    _imiqAnim1 = InitializeVideo("IMIQ_anim1");
                    break;

                case 5:
                    _imiqAnim15.Dispose();

                    _imiqAnim1.Location = new Point(0d, 0d);
                    StateManager.WaitFor(_imiqAnim1.Play());
                    break;

                case 6:
                    _imiqAnim1.Dispose();

                    // State 506 leaves only from here, after the video finishes and is disposed.
                    StateManager.GoToState(20);
                    break;
   
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion State506
    }
}
