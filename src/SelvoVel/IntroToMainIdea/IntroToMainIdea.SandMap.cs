/*
 * Two states of one activity step through a sand-map lesson on the main idea, one screen
 * interaction at a time. Each state switches on StateManager.Interaction. Every case starts some
 * work, such as narration, a delay, a move or a video, and usually passes it to
 * StateManager.WaitFor. Any other value calls RepeatInteraction. State601 loads and places the map
 * pieces and animates the first answer into the main box, then waits for a press on the first
 * detail box. State602 reuses those fields to fill that detail box, plays a video, and offers a
 * final button that opens the next activity.
 */
#region Using Directives

using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Manager;
using ValneRex.Sprites;
using System;
using Enum = ValneRex.Enum;

#endregion

namespace SelvoVel.IntroToMainIdea
{
    public partial class IntroToMainIdea : Activity
    {
        #region State 601
        /// <summary>
        /// The first state of this activity.
        /// </summary>
        [State(601)]
        public void State601()
        {
            switch (StateManager.Interaction)
            {
                // Step 0 only loads assets. Every later case reads these fields, so they must be
                // set here before any interaction above 0 runs.
                case 0:

                    _background = InitializeGraphic("Main_background", null);
                    _sorryTextBox = InitializeGraphic("sorry_textbox", null);
                    _sandMapMainEmpty = InitializeGraphic("sandmap_mainempty", null);
                    // A highlight sprite is created with its owner graphic as parent, and
                    // Highlight and Unhighlight later switch the owner to that look.
                    _sandMapMainEmpty.HighlightSprite = InitializeGraphic("sandmap_main_hi", _sandMapMainEmpty);
                    _sandMapMainText = InitializeGraphic("sandmap_maintext", null);
                    _sandMapDetail1Empty = InitializeGraphic("sandmap_detail1empty", null);
                    _sandMapDetail1Empty.HighlightSprite = InitializeGraphic("sandmap_detail1_hi", _sandMapDetail1Empty);
                    _sandMapDetail1Text = InitializeGraphic("sandmap_detail1text", null);
                    _sandMapDetail2Full = InitializeGraphic("sandmap_detail2full", null);
                    _sandMapDetail2Full.HighlightSprite = InitializeGraphic("sandmap_detail2full_hi", _sandMapDetail2Full);
                    _sandMapDetail3Full = InitializeGraphic("sandmap_detail3full", null);
                    _sandMapDetail3Full.HighlightSprite = InitializeGraphic("sandmap_detail3full_hi", _sandMapDetail3Full);
                    _sandIcon = InitializeGraphic("sand_icon", null);

                    // Both answer boxes share one image. They differ only in the text given to
                    // them and the positions set in step 9.
                    _answerBox1 = InitializeGraphic("answerBoxLongest", null);
                    _answerBox1.HighlightSprite = InitializeGraphic("answerBoxLongestHi", _answerBox1);
                    _answerBox2 = InitializeGraphic("answerBoxLongest", null);
                    _answerBox2.HighlightSprite = InitializeGraphic("answerBoxLongestHi", _answerBox2);

                    _fillingMiBox = InitializeAudio("FillingMIBox", Enum.AudioType.SFX);
                    _imiq33 = InitializeAudio("IMIQ_33", Enum.AudioType.LOCALIZED_VO);
                    _imiq94 = InitializeAudio("IMIQ_94", Enum.AudioType.LOCALIZED_VO);
                    _imiq140 = InitializeAudio("IMIQ_140", Enum.AudioType.LOCALIZED_VO);
                    _imiq47 = InitializeAudio("IMIQ_47", Enum.AudioType.LOCALIZED_VO);
                    _imiq142 = InitializeAudio("IMIQ_142", Enum.AudioType.LOCALIZED_VO);
                    _imiq143 = InitializeAudio("IMIQ_143", Enum.AudioType.LOCALIZED_VO);
                    _imiq144 = InitializeAudio("IMIQ_144", Enum.AudioType.LOCALIZED_VO);
                    _imiq51 = InitializeAudio("IMIQ_51", Enum.AudioType.LOCALIZED_VO);
                    _imiq52 = InitializeAudio("IMIQ_52", Enum.AudioType.LOCALIZED_VO);
                    _imiq53 = InitializeAudio("IMIQ_53", Enum.AudioType.LOCALIZED_VO);
                    _imiq54 = InitializeAudio("IMIQ_54", Enum.AudioType.LOCALIZED_VO);
                    _imiq55 = InitializeAudio("IMIQ_55", Enum.AudioType.LOCALIZED_VO);
                    _imiq56 = InitializeAudio("IMIQ_56", Enum.AudioType.LOCALIZED_VO);
                    _imiq57 = InitializeAudio("IMIQ_57", Enum.AudioType.LOCALIZED_VO);
                    _imiq58 = InitializeAudio("IMIQ_58", Enum.AudioType.VO);
                    _imiq59 = InitializeAudio("IMIQ_59", Enum.AudioType.LOCALIZED_VO);
                    _imiq60 = InitializeAudio("IMIQ_60", Enum.AudioType.LOCALIZED_VO);
                    _imiq61 = InitializeAudio("IMIQ_61", Enum.AudioType.VO);
                    _imiq62 = InitializeAudio("IMIQ_62", Enum.AudioType.LOCALIZED_VO);
                    _imiq63 = InitializeAudio("IMIQ_63", Enum.AudioType.LOCALIZED_VO);
                    _imiq64 = InitializeAudio("IMIQ_64", Enum.AudioType.VO);
                    _imiq65 = InitializeAudio("IMIQ_65", Enum.AudioType.LOCALIZED_VO);
                    _imiq66 = InitializeAudio("IMIQ_66", Enum.AudioType.LOCALIZED_VO);
                    _imiq67 = InitializeAudio("IMIQ_67", Enum.AudioType.VO);
                    _imiq68 = InitializeAudio("IMIQ_68", Enum.AudioType.VO);
                    break;
                case 1:
                    // Positions are absolute for top-level graphics. The main text at (302, 108)
                    // sits inside the main map at (201, 82), and the detail1 text at (62, 245)
                    // sits inside its box at (50, 225).
                    _background.Location = new Point(0, 0);
                    _sorryTextBox.Location = new Point(20, 20);
                    _sandMapMainEmpty.Location = new Point(201, 82);
                    _sandMapMainText.Location = new Point(302, 108);
                    _sandMapDetail1Empty.Location = new Point(50, 225);
                    _sandMapDetail1Text.Location = new Point(62, 245);
                    _sandMapDetail2Full.Location = new Point(287, 225);
                    _sandMapDetail3Full.Location = new Point(545, 225);
                    _sandIcon.Location = new Point(660, 442);

                    StateManager.WaitFor(AudioManager.Play(_imiq94));
                    break;
                case 2:
                    _sandMapMainEmpty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq140));
                    break;
                case 3:
                    _sandMapMainEmpty.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq47));
                    break;
                case 4:
                    _sandMapDetail1Empty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq142));
                    break;
                case 5:
                    _sandMapDetail1Empty.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq143));
                    // The highlight moves to the second detail in the same step that starts
                    // _imiq143, so it shows while that line plays and not after it.
                    _sandMapDetail2Full.Highlight();
                    break;
                case 6:
                    _sandMapDetail2Full.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq144));
                    // The third detail stays highlighted through the 120 ms pause in step 7 and is
                    // cleared only in step 8.
                    _sandMapDetail3Full.Highlight();
                    break;
                case 7:
                    StateManager.WaitFor(this.Delay(120));
                    break;
                case 8:
                    _sandMapDetail3Full.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq51));
                    break;
                case 9:
                    // The main text is hidden so the main box looks empty while the question is
                    // asked. Step 14 shows it again.
                    _sandMapMainText.Visible = false;
                    _questionText = this.InitializeText("What goes in the empty box?", 24);
                    _questionText.SetHighlightColor(255, 132, 0);
                    _questionText.Location = new Point(102, 360);
                    // Passing _answerBox1 as parent makes (10, 1) an offset inside the box rather
                    // than a screen position.
                    _answerText1 = InitializeText("A. Sand was once part of something bigger.", 20, _answerBox1);
                    _answerText1.Location = new Point(10, 1);
                    _answerBox1.Location = new Point(102, 402);

                    _answerText2 = InitializeText("B. It feels very nice to walk barefoot through the sand.", 20, _answerBox2);
                    _answerText2.Location = new Point(10, 1);
                    // The two boxes are 37 pixels apart in Y, 402 and 439, and both start at X
                    // 102.
                    _answerBox2.Location = new Point(102, 439);
                    StateManager.WaitFor(AudioManager.Play(_imiq52));
                    break;
                case 10:
                    _questionText.HighlightAllText();
                    _sandMapMainEmpty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq53));
                    break;
                case 11:
                    _questionText.UnHighlightAllText();
                    _answerBox1.Highlight();
                    StateManager.WaitFor(this.Delay(1000));
                    break;
                case 12:
                    // The sound starts without WaitFor, so the fly-in below starts at the same
                    // moment.
                    AudioManager.PlaySfx(_fillingMiBox, 0.5f);
                    // The moving copy begins at (83, 403), over answer A at (102, 402).
                    _anim5Text = this.InitializeText("Sand was once part of something bigger.", 20);
                    _anim5Text.Width = 220;
                    _anim5Text.TextAlignment = TextAlignment.LEFT;
                    _anim5Text.Location = new Point(83, 403);

                    // It takes two 500 ms legs, first to (170, 250) and then in step 13 to (276,
                    // 102), ending close to where the main text sits at (302, 108).
                    StateManager.WaitFor(_anim5Text.MoveTo(new Point(170, 250), 500));
                    break;
                case 13:
                    StateManager.WaitFor(_anim5Text.MoveTo(new Point(276, 102), 500));
                    break;
                case 14:

                    // The copy is removed before the real main text is shown, so the two never
                    // appear together.
                    _anim5Text.Dispose();
                    _sandMapMainText.Visible = true;
                    StateManager.WaitFor(this.Delay(2000));
                    break;
                case 15:
                    _answerBox1.Unhighlight();
                    _sandMapMainEmpty.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq54));
                    break;
                case 16:
                    // Started fires whenever _imiq55 plays. That covers both the instruction at
                    // the end of this step and the replay after a hit, so the shift happens each
                    // time.
                    _imiq55.Started += (audio, e) =>
                    {
                        _sandMapDetail1Empty.Location += new Point(283, -322);
                    };
                    _imiq55.Stopped += (audio, e) =>
                    {
                        // This undoes the Started shift, so the box returns from (333, -97) to
                        // (50, 225). Unhighlight clears the pressed look of a press that was in
                        // progress when the audio ended.
                        _sandMapDetail1Empty.Location -= new Point(283, -322);
                        _sandMapDetail1Empty.Unhighlight();
                    };
                    _sandMapDetail1Empty.PressBegan += (sender, e) =>
                    {
                        // A press cuts off the playing instruction and any other audio before the
                        // release is judged.
                        _imiq55.Stop();
                        AudioManager.InterruptAudio();
                    };
                    _sandMapDetail1Empty.PressEnded += (sender, e) =>
                    {
                        // HitTest on the release point makes a press count only if it ends inside
                        // the box, so dragging off cancels it.
                        if (_sandMapDetail1Empty.HitTest(e.Point))
                        {
                            AudioManager.Play(_imiq55);
                            // Input stays off while the replay and the fade-in run. The wait
                            // covers a 2500 ms delay and a 500 ms fade together.
                            DisableUserInput();

                            StateManager.WaitFor(
                                this.Delay(2500),
                                _sandMapDetail1Text.FadeIn(500)
                                );
                        }
                    };
                    // A successful press goes on to State 602.
                    _sandMapDetail1Empty.Pressed += SandDetailContinuePressed;
                    // The handlers are attached before Enable, so the first press already finds
                    // them.
                    _sandMapDetail1Empty.Enable();
                    AudioManager.PlayInstruction(_imiq55);
                    // Input is enabled with 15000 and false as set here. Their meaning lies in
                    // EnableUserInput.
                    EnableUserInput(15000, false);
                    break;
                default:
                    // Any interaction past 16 repeats the current one, so the state rests on step
                    // 16 until the press handler moves on.
                    StateManager.RepeatInteraction();
                    break;
            }

        }
        #endregion

        #region State 602
        [State(602)]
        public void State602()
        {
            switch(StateManager.Interaction)
            {
                case 0:
                    // Waiting on Download means the poof sound is ready before step 3 plays it.
                    _poofEff = InitializeAudio("Poof", Enum.AudioType.SFX);
                    StateManager.WaitFor(_poofEff.Download());
                    _mostlyAbout = InitializeGraphic("blankWhiteButton", null);
                    _mostlyAboutText = InitializeGraphic("mostlyabout", null);
                    // The highlight sprite is a local only. It stays reachable through
                    // _mostlyAbout.HighlightSprite, and its (0, 0) sits at the button's own
                    // origin.
                    IGraphic _mostlyAboutHi = InitializeGraphic("mostlyabout_hi", _mostlyAbout);
                    _mostlyAboutHi.Location = new Point(0, 0);
                    _mostlyAbout.HighlightSprite = _mostlyAboutHi;
                    DisableUserInput();
                    // The answer texts are rewritten in place, so the boxes and positions from
                    // State601 carry over. Answer A drops to font size 19, presumably to fit its
                    // longer sentence in the box.
                    _answerText1.SetText("A. When sand is wet, you can use it to build a sand castle.");
                    _answerText1.FontSize = 19;
                    _answerText2.SetText("B. Most sand is made from tiny pieces of light-colored rock.");
                    // Hiding the detail text makes the first detail box look empty again for this
                    // question.
                    _sandMapDetail1Text.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_imiq56));
                    break;
                case 1:
                    // _imiq53 is the same prompt used when the main box was the target, now paired
                    // with the detail box.
                    _questionText.Highlight();
                    _sandMapDetail1Empty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq53));
                    break;
                case 2:
                    _questionText.Unhighlight();
                    _answerBox2.Highlight();
                    StateManager.WaitFor(this.Delay(1000));
                    break;
                case 3:
                    // The flying copy starts at (81, 440), over answer B at (102, 439). Its
                    // 122-pixel width wraps the sentence into a narrow block.
                    _anim6Text = this.InitializeText("Most sand is made from tiny pieces of light-colored rock.", 20);
                    _anim6Text.Width = 122;
                    _anim6Text.TextAlignment = TextAlignment.LEFT;
                    _anim6Text.Location = new Point(81, 440);

                    StateManager.WaitFor(_anim6Text.MoveTo(new Point(35,350), 250));
                    // The poof is started without waiting, right as the first 250 ms leg begins.
                    AudioManager.PlaySfx(_poofEff, 0.5f);
                    break;
                case 4:
                    // Only X is snapped to 80, and Y stays where the first leg ended, which is 350
                    // if that move finished. The second leg then goes to (91, 240), close to the
                    // detail text at (62, 245).
                    _anim6Text.Location = new Point(80, _anim6Text.Location.Y);
                    StateManager.WaitFor(_anim6Text.MoveTo(new Point(91, 240), 250));
                    break;
                case 5:

                    _anim6Text.Dispose();
                    _sandMapDetail1Text.Visible = true;
                    // The video is created during the 2000 ms wait, so step 6 can place and play
                    // it at once.
                    StateManager.WaitFor(this.Delay(2000));
                    _imiqAnim7 = InitializeVideo("IMIQ_anim7", null);
                    break;
                case 6:
                    // All sand-map pieces, the question and both answer boxes are disposed before
                    // the full-screen video plays. Nothing from the map is used after this step.
                    _sorryTextBox.Dispose();
                    _sandMapMainEmpty.Dispose();
                    _sandMapMainText.Dispose();
                    _sandMapDetail1Empty.Dispose();
                    _sandMapDetail1Text.Dispose();
                    _sandMapDetail2Full.Dispose();
                    _sandMapDetail3Full.Dispose();
                    _sandIcon.Dispose();
                    _questionText.Dispose();
                    _answerBox1.Dispose();
                    _answerBox2.Dispose();
                    _imiqAnim7.Location = new Point(0, 0);
                    StateManager.WaitFor(_imiqAnim7.Play());
                    break;
                case 7:
                    _imiqAnim7.Dispose();
                    _mostlyAbout.Location = new Point(195, 30);
                    // The label sits 28 right and 46 down from the button, at (223, 76). The
                    // Started and Stopped shifts below move only the button, not this label.
                    _mostlyAboutText.Location = _mostlyAbout.Location + new Point(28,46);
                    _imiq57.Started += (audio, e) =>
                    {
                        // This moves the button from (195, 30) to (467, 121) while _imiq57 plays.
                        // Stopped subtracts the same (272, 91) to bring it back.
                        _mostlyAbout.Location += new Point(272, 91);
                    };
                    _imiq57.Stopped += (audio, e) =>
                    {
                        _mostlyAbout.Location -= new Point(272, 91);
                        _mostlyAbout.Unhighlight();
                    };
                    _mostlyAbout.PressBegan += (sender, e) =>
                    {
                        _imiq57.Stop();
                        AudioManager.InterruptAudio();
                    };
                    // Unlike the detail box in State601, a hit here only replays _imiq57. It does
                    // not disable input or wait.
                    _mostlyAbout.PressEnded += (sender, e) =>
                    {
                        if (_mostlyAbout.HitTest(e.Point))
                        {
                            AudioManager.Play(_imiq57);

                        }
                    };

                    _mostlyAbout.Pressed += (sender, e) =>
                    {
                        // If SelectActivity returns false for this curriculum entry, the
                        // teacher-ed end scene is loaded. OpenNext is then called whenever
                        // ActivityManager is not null, whichever way the selection went.
                        if (ActivityManager.Curriculum.SelectActivity(
                            "LanvaniaIt",
                            "Demo 1",
                            "Lesson 16",
                           1) == false)
                            SceneManager.LoadScene(ScenesClass.TeacherEdModeEnd.Path, true);
                        if (ActivityManager != null)
                        {
                            ActivityManager.OpenNext(this);
                        }
                    };
                    // As in State601, every handler is attached before the button is enabled and
                    // before the instruction starts.
                    _mostlyAbout.Enable();
                    EnableUserInput(15000, false);
                    AudioManager.PlayInstruction(_imiq57);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
    }
}
