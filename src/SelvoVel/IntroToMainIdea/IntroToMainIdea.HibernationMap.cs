/*
 * A two-state lesson on a hibernation map, where each step is chosen by StateManager.Interaction.
 * Most steps end by waiting on narration, a delay, a move or a video. State401 loads the map,
 * answer boxes and clips, then highlights each map box in turn while narration plays. It poses a
 * question, flies answer A's text into the empty main box, and finally arms the first detail box
 * as a pressable button. State402 reuses the same question, boxes and sprites from the shared
 * partial-class fields, so it is only valid after State401, and fills the detail box with answer B
 * before a video and a "mostly about" button.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Attributes;
using ValneRex;

namespace SelvoVel.IntroToMainIdea
{
    public partial class IntroToMainIdea : Activity
    {
        /// <summary>
        /// Runs the map walkthrough and the first question; case 0 must run first because every
        /// later case dereferences the fields it assigns.
        /// </summary>
        [State(401)]
        public void State401()
        {
            switch (StateManager.Interaction)
            {
                // Case 0 only creates resources and calls no WaitFor.
                case 0:
                    _background = InitializeGraphic("Main_background");
                    _sorryTextBox = InitializeGraphic("sorry_textbox");

                    _hibernationMapMainEmpty = InitializeGraphic("hibernationmap_mainempty");
                    // Only graphics that are later highlighted get a HighlightSprite, built with
                    // the owning graphic as the second argument.
                    _hibernationMapMainEmpty.HighlightSprite = InitializeGraphic("hibernationmap_main_hi", _hibernationMapMainEmpty);
                    _hibernationMapMainText = InitializeGraphic("hibernationmap_maintext");

                    _hibernationMapDetail1Empty = InitializeGraphic("hibernationmap_detail1empty");
                    _hibernationMapDetail1Empty.HighlightSprite = InitializeGraphic("hibernationmap_detail1_hi", _hibernationMapDetail1Empty);
                    _hibernationMapDetail1Text = InitializeGraphic("hibernationmap_detail1text");

                    _hibernationMapDetail2Full = InitializeGraphic("hibernationmap_detail2full");
                    _hibernationMapDetail2Full.HighlightSprite = InitializeGraphic("hibernationmap_detail2full_hi", _hibernationMapDetail2Full);
                    _hibernationMapDetail3Full = InitializeGraphic("hibernationmap_detail3full");
                    _hibernationMapDetail3Full.HighlightSprite = InitializeGraphic("hibernationmap_detail3full_hi", _hibernationMapDetail3Full);

                    _hibernationIcon = InitializeGraphic("hibernation_icon");

                    _answerBox1 = InitializeGraphic("answerBoxLongest");
                    _answerBox1.HighlightSprite = InitializeGraphic("answerBoxLongestHi", _answerBox1);
                    _answerBox2 = InitializeGraphic("answerBoxLong");
                    _answerBox2.HighlightSprite = InitializeGraphic("answerBoxLongHi", _answerBox2);
                    
                    // The filling clip is a SoundEffect because case 12 plays it through PlaySfx;
                    // a few clips are tagged Dialog and the rest use the default type.
                    _fillingMiBox = InitializeAudio("FillingMIBox", audioType: AudioType.SoundEffect);
                    _imiq33 = InitializeAudio("IMIQ_33");
                    _imiq47 = InitializeAudio("IMIQ_47");
                    _imiq162 = InitializeAudio("IMIQ_162");
                    _imiq95 = InitializeAudio("IMIQ_95");
                    _imiq96 = InitializeAudio("IMIQ_96");
                    _imiq97 = InitializeAudio("IMIQ_97");
                    _imiq98 = InitializeAudio("IMIQ_98");
                    _imiq51 = InitializeAudio("IMIQ_51");
                    _imiq52 = InitializeAudio("IMIQ_52");
                    _imiq53 = InitializeAudio("IMIQ_53");
                    _imiq54 = InitializeAudio("IMIQ_54");
                    _imiq55 = InitializeAudio("IMIQ_55");
                    _imiq56 = InitializeAudio("IMIQ_56");
                    _imiq57 = InitializeAudio("IMIQ_57");
                    _imiq58 = InitializeAudio("IMIQ_58", audioType: AudioType.Dialog);
                    _imiq59 = InitializeAudio("IMIQ_59");
                    _imiq60 = InitializeAudio("IMIQ_60");
                    _imiq61 = InitializeAudio("IMIQ_61", audioType: AudioType.Dialog);
                    _imiq62 = InitializeAudio("IMIQ_62");
                    _imiq63 = InitializeAudio("IMIQ_63");
                    _imiq64 = InitializeAudio("IMIQ_64", audioType: AudioType.Dialog);
                    _imiq65 = InitializeAudio("IMIQ_65");
                    _imiq66 = InitializeAudio("IMIQ_66");
                    _imiq67 = InitializeAudio("IMIQ_67", audioType: AudioType.Dialog);
                    _imiq68 = InitializeAudio("IMIQ_68", audioType: AudioType.Dialog);
                    break;
                case 1:
                    // Coordinates are absolute screen positions; the three detail boxes share y
                    // 225 and run left to right at x 50, 287 and 545.
                    _background.Location = new Point(0, 0);
                    _sorryTextBox.Location = new Point(20, 20);
                    _hibernationMapMainEmpty.Location = new Point(201, 82);
                    _hibernationMapMainText.Location = new Point(274, 108);
                    _hibernationMapDetail1Empty.Location = new Point(50, 225);
                    _hibernationMapDetail1Text.Location = new Point(70, 245);
                    _hibernationMapDetail2Full.Location = new Point(287, 225);
                    _hibernationMapDetail3Full.Location = new Point(545, 225);
                    _hibernationIcon.Location = new Point(617, 433);
                    StateManager.WaitFor(AudioManager.Play(_imiq162));
                    break;
                case 2:
                    // Each box is highlighted in one step and cleared at the start of the next, so
                    // its highlight lasts exactly one narration clip.
                    _hibernationMapMainEmpty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq95));
                    break;
                case 3:
                    _hibernationMapMainEmpty.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq47));
                    break;
                case 4:
                    _hibernationMapDetail1Empty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq96));
                    break;
                case 5:
                    _hibernationMapDetail1Empty.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq97));
                    // Here the next box is highlighted right after its clip starts, so the
                    // highlight moves from detail 1 to detail 2 (and in case 6 to detail 3) as the
                    // narration begins.
                    _hibernationMapDetail2Full.Highlight();
                    break;
                case 6:
                    _hibernationMapDetail2Full.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq98));
                    _hibernationMapDetail3Full.Highlight();
                    break;
                case 7:
                    // A short extra hold keeps detail 3 highlighted before case 8 clears it.
                    StateManager.WaitFor(Delay(120));
                    break;
                case 8:
                    _hibernationMapDetail3Full.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq51));
                    break;
                case 9:
                    // The main text is hidden so the main box looks empty for the question; case
                    // 14 shows it again once the answer has flown in.
                    _hibernationMapMainText.Visible = false;
                    _questionText = InitializeText("What goes in the empty box?", 24);
                    _questionText.SetHighlightColor(0xFF, 0X84, 0); // #FF8400
                    _questionText.Location = new Point(102, 360);

                    // Both answers use the same (10,1) text location, each paired with its own
                    // box; the boxes stack 37 pixels apart at y 402 and 439.
                    _answerText1 = InitializeText("A. Animals hibernate to save energy during winter.", 20, _answerBox1);
                    _answerText1.Location = new Point(10, 1);
                    _answerBox1.Location = new Point(102, 402);
                    _answerText2 = InitializeText("B. Most animals that hibernate are mammals.", 20, _answerBox2);
                    _answerText2.Location = new Point(10, 1);
                    _answerBox2.Location = new Point(102, 439);
                    StateManager.WaitFor(AudioManager.Play(_imiq52));
                    break;
                case 10:
                    // The question and the empty main box light up together, tying the question to
                    // the box being filled.
                    _questionText.HighlightAllText();
                    _hibernationMapMainEmpty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq53));//What goes in the empty box? 
                    break;
                case 11:
                    _questionText.UnHighlightAllText();
                    // Answer A is the correct one, so its box is highlighted for a one-second
                    // pause before the fill animation.
                    _answerBox1.Highlight();
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 12:
                    // The sound effect at volume 0.5 is not waited on, so it overlaps the move
                    // that follows.
                    AudioManager.PlaySfx(_fillingMiBox, 0.5f);
                    // A separate copy of answer A, without its "A. " prefix, is animated. Its
                    // width is fixed at 220 and centered, and it starts at (83,403) beside answer
                    // box 1 at (102,402).
                    _anim5Text = InitializeText("Animals hibernate to save energy during winter.", 20);
                    _anim5Text.Width = 220;
                    _anim5Text.TextAlignment = TextAlignment.Center;
                    _anim5Text.Location = new Point(83, 403);

                    // The first of two 500 ms legs; case 13 finishes at (276,102), close to the
                    // main text's (274,108), so the handoff in case 14 looks seamless.
                    StateManager.WaitFor(_anim5Text.MoveTo(new Point(170, 250), 500));
                    break;
                case 13:
                    StateManager.WaitFor(_anim5Text.MoveTo(new Point(276, 102), 500));
                    break;
                case 14:
                    // The flying copy is replaced by the real main text, making the box appear
                    // filled, and the result is held for two seconds.
                    _anim5Text.Dispose();
                    _hibernationMapMainText.Visible = true;
                    StateManager.WaitFor(Delay(2000));
                    break;
                case 15:
                    _answerBox1.Unhighlight();
                    _hibernationMapMainEmpty.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq54));
                    break;
                case 16:
                    // While the instruction clip plays, the detail box stays unhighlighted; it is
                    // highlighted when the clip stops, prompting the press.
                    _imiq55.Started += delegate
                    {
                        _hibernationMapDetail1Empty.Unhighlight();
                    };
                    _imiq55.Stopped += delegate
                    {
                        _hibernationMapDetail1Empty.Highlight();
                    };
                    // Press feedback: the highlight drops while the finger is down and returns on
                    // release.
                    _hibernationMapDetail1Empty.PressBegan += delegate
                    {
                        _hibernationMapDetail1Empty.Unhighlight();
                    };
                    _hibernationMapDetail1Empty.PressEnded += delegate { _hibernationMapDetail1Empty.Highlight(); };
                    // Multicast handlers run in subscription order, so the box is disabled before
                    // HibernationDetailContinuePressed runs and later presses are not handled.
                    _hibernationMapDetail1Empty.Pressed += delegate
                    {
                        _hibernationMapDetail1Empty.Disable();
                    };
                    _hibernationMapDetail1Empty.Pressed += HibernationDetailContinuePressed;

                    // Case 16 sets no WaitFor; moving on is left to the Pressed handler.
                    _hibernationMapDetail1Empty.Enable();
                    AudioManager.PlayInstruction(_imiq55);
                    EnableUserInput(15000);
                    break;
                // Any index past the last numbered case calls RepeatInteraction instead of running
                // a step.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Fills the first detail box, then transitions through a video to the "mostly about"
        /// button; it relies on State401's question, boxes and map sprites.
        /// </summary>
        [State(402)]
        public void State402()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _poofEff = InitializeAudio("Poof", audioType: AudioType.SoundEffect);
                    // The Poof clip is downloaded and waited on because case 3 plays it as a sound
                    // effect.
                    StateManager.WaitFor(_poofEff.Download());
                    _mostlyAbout = InitializeGraphic("blankWhiteButton");
                    _mostlyAboutText = InitializeGraphic("mostlyabout");
                    // The button's highlight sprite is owned by _mostlyAbout and placed at (0,0).
                    var hi = InitializeGraphic("mostlyabout_hi", _mostlyAbout);
                    hi.Location = new Point(0, 0);
                    _mostlyAbout.HighlightSprite = hi;
                    
                    // Input is disabled while the question is rewritten for the detail box. The
                    // longer answer A drops from font size 20 to 19, and the detail text is hidden
                    // so that box appears empty.
                    DisableUserInput(true);
                    _answerText1.SetText("A. Groundhogs and squirrels are some animals that hibernate.");
                    _answerText1.FontSize = 19;
                    _answerText2.SetText("B. Hibernating animals do not move very much.");
                    _hibernationMapDetail1Text.Visible = false;
                    StateManager.WaitFor(AudioManager.Play(_imiq56));
                    
                    break;
                case 1:
                    // The question and the now-empty detail box are highlighted together, reusing
                    // the same question clip.
                    _questionText.Highlight();
                    _hibernationMapDetail1Empty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq53));//What goes in the empty box?   
                    
                    break;
                case 2:
                    _questionText.Unhighlight();
                    // Answer B is the correct one this time.
                    _answerBox2.Highlight();
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 3:
                    // A prefix-free copy of answer B is narrowed to width 122 to suit the smaller
                    // detail box. It starts at (81,440), beside answer box 2 at (102,439).
                    _anim6Text = InitializeText("Hibernating animals do not move very much.", 20);
                    _anim6Text.Width = 122;
                    _anim6Text.TextAlignment = TextAlignment.Center;
                    _anim6Text.Location = new Point(81, 440);

                    // The poof starts right after the 250 ms move begins rather than after it
                    // ends, because PlaySfx is not waited on.
                    StateManager.WaitFor(_anim6Text.MoveTo(new Point(35, 350), 250));
                    AudioManager.PlaySfx(_poofEff, 0.5f);
                    break;
                case 4:
                    // The text jumps from x 35 to x 80 at the same height before the second leg to
                    // (91,240), near the detail text at (70,245).
                    _anim6Text.Location = new Point(80,_anim6Text.Location.Y);
                    StateManager.WaitFor(_anim6Text.MoveTo(new Point(91, 240), 250));
                    break;
                case 5:
                    _anim6Text.Dispose();
                    _hibernationMapDetail1Text.Visible = true;
                    // The video is created during the two-second hold, before case 6 positions and
                    // plays it.
                    StateManager.WaitFor(Delay(2000));
                    _imiqAnim7 = InitializeVideo("IMIQ_anim7");
                    break;
                case 6:
                    // The map, question and answer boxes are disposed before the full-screen video
                    // at (0,0); _background is kept.
                    _sorryTextBox.Dispose();
                    _hibernationMapMainEmpty.Dispose();
                    _hibernationMapMainText.Dispose();
                    _hibernationMapDetail1Empty.Dispose();
                    _hibernationMapDetail1Text.Dispose();
                    _hibernationMapDetail2Full.Dispose();
                    _hibernationMapDetail3Full.Dispose();
                    _hibernationIcon.Dispose();
                    _questionText.Dispose();
                    _answerBox1.Dispose();
                    _answerBox2.Dispose();
                    _imiqAnim7.Location = new Point(0, 0);
                    StateManager.WaitFor(_imiqAnim7.Play());
                    break;
                case 7:
                    _imiqAnim7.Dispose();
                    _mostlyAbout.Location = new Point(195, 30);
                    // The label is offset (28,46) from the button, so with the button at (195,30)
                    // it sits at (223,76).
                    _mostlyAboutText.Location = _mostlyAbout.Location + new Point(28, 46);
                    // This uses the same wiring as State401's case 16. The label is unhighlighted
                    // while the instruction plays and highlighted when it stops; a press disables
                    // the button before HibernationMainIdeaContinuePressed runs.
                    _imiq57.Started += delegate
                    {
                        _mostlyAboutText.Unhighlight();
                    };
                    _imiq57.Stopped += delegate
                    {
                        _mostlyAboutText.Highlight();
                    };
                    _mostlyAbout.PressBegan += delegate
                    {
                        _mostlyAbout.Unhighlight();
                    };
                    _mostlyAbout.PressEnded += delegate { _mostlyAbout.Highlight(); };
                    _mostlyAbout.Pressed += delegate
                    {
                        _mostlyAbout.Disable();
                    };
                    _mostlyAbout.Pressed += HibernationMainIdeaContinuePressed;

                    _mostlyAbout.Enable();
                    // Input is enabled before the instruction clip starts, the reverse of
                    // State401's order.
                    EnableUserInput(15000);
                    AudioManager.PlayInstruction(_imiq57);
                    
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

    }
}
