/*
 * Runs two steps of a narrated lesson: it shows a seahorse "main idea" map and has the learner
 * fill its empty boxes. Each state method switches on StateManager.Interaction. Each case sets up
 * sprites or sounds and usually hands StateManager.WaitFor a playback, delay, move or download,
 * and any other value falls to RepeatInteraction. State10 builds the map and plays a narrated
 * walkthrough. It then asks which answer fills the main box, animates the answer in, and waits for
 * a press on the first detail box. State11 reuses the question and answer objects that State10
 * created, so those cases must have run first; it fills the detail box the same way, plays a video
 * and then offers the "mostly about" button.
 */
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using QuaviTix;
using ValneRex.Static;
namespace SelvoVel.IntroToMainIdea
{
    public partial class IntroToMainIdea : Activity
    {
        /// <summary>
        /// Sets up every map sprite, answer box and narration clip that State11 later reads or
        /// disposes, so State11 depends on cases 0, 1 and 9 here having run.
        /// </summary>
        [State(10)]
        public void State10()
        {
            switch (StateManager.Interaction)
            {

                // Narration clips are made with loadImmediately false, so this case only creates
                // them. The sound effect has no such flag.
                case 0:
                    
                    _background = InitializeGraphic("Main_background");
                    _sorryTextBox = InitializeGraphic("sorry_textbox");

                    _seahorseMapMainEmpty = InitializeGraphic("seahorsemap_mainempty");
                    // The box is passed as the second argument when its highlight sprite is made,
                    // and the Highlight and Unhighlight calls in later cases act on the sprite
                    // stored here.
                    _seahorseMapMainEmpty.HighlightSprite = InitializeGraphic("seahorsemap_main_hi", _seahorseMapMainEmpty);

                    _seahorseMapMainText = InitializeGraphic("seahorsemap_maintext");

                    _seahorseMapDetail1Empty = InitializeGraphic("seahorsemap_detail1empty");
                    _seahorseMapDetail1Empty.HighlightSprite = InitializeGraphic("seahorsemap_detail1_hi", _seahorseMapDetail1Empty);

                    _seahorseMapDetail1Text = InitializeGraphic("seahorsemap_detail1text");

                    _seahorseMapDetail2Full = InitializeGraphic("seahorsemap_detail2full");
                    _seahorseMapDetail2Full.HighlightSprite = InitializeGraphic("seahorsemap_detail2full_hi", _seahorseMapDetail2Full);

                    _seahorseMapDetail3Full = InitializeGraphic("seahorsemap_detail3full");
                    _seahorseMapDetail3Full.HighlightSprite = InitializeGraphic("seahorsemap_detail3full_hi", _seahorseMapDetail3Full);

                    _seahorseIcon = InitializeGraphic("seahorse_icon");

                    // Both answer boxes use the same "answerBoxLong" image, but each call makes a
                    // separate sprite with its own highlight, so they can be lit one at a time.
                    _answerBox1 = InitializeGraphic("answerBoxLong");
                    _answerBox1.HighlightSprite = InitializeGraphic("answerBoxLongHi", _answerBox1);
                    _answerBox2 = InitializeGraphic("answerBoxLong");
                    _answerBox2.HighlightSprite = InitializeGraphic("answerBoxLongHi", _answerBox2);

                    _fillingMiBox = InitializeAudio("FillingMIBox");
                    _imiq33 = InitializeAudio("IMIQ_33", loadImmediately:false);
                    _imiq45 = InitializeAudio("IMIQ_45",loadImmediately:false);
                    _imiq46 = InitializeAudio("IMIQ_46",loadImmediately:false);
                    _imiq47 = InitializeAudio("IMIQ_47",loadImmediately:false);
                    _imiq48 = InitializeAudio("IMIQ_48",loadImmediately:false);
                    _imiq49 = InitializeAudio("IMIQ_49",loadImmediately:false);
                    _imiq50 = InitializeAudio("IMIQ_50",loadImmediately:false);
                    _imiq51 = InitializeAudio("IMIQ_51",loadImmediately:false);
                    _imiq52 = InitializeAudio("IMIQ_52",loadImmediately:false);
                    _imiq53 = InitializeAudio("IMIQ_53",loadImmediately:false);
                    _imiq54 = InitializeAudio("IMIQ_54",loadImmediately:false);
                    _imiq55 = InitializeAudio("IMIQ_55",loadImmediately:false);
                    _imiq56 = InitializeAudio("IMIQ_56",loadImmediately:false);
                    _imiq57 = InitializeAudio("IMIQ_57",loadImmediately:false);
                    _imiq58 = InitializeAudio("IMIQ_58",loadImmediately:false, audioType: AudioType.Instruction );
                    _imiq59 = InitializeAudio("IMIQ_59",loadImmediately:false);
                    _imiq60 = InitializeAudio("IMIQ_60",loadImmediately:false);
                    _imiq61 = InitializeAudio("IMIQ_61",loadImmediately:false, audioType: AudioType.Instruction );
                    _imiq62 = InitializeAudio("IMIQ_62",loadImmediately:false);
                    _imiq63 = InitializeAudio("IMIQ_63",loadImmediately:false);
                    _imiq64 = InitializeAudio("IMIQ_64",loadImmediately:false, audioType: AudioType.Instruction );
                    _imiq65 = InitializeAudio("IMIQ_65",loadImmediately:false);
                    _imiq66 = InitializeAudio("IMIQ_66",loadImmediately:false);
                    _imiq67 = InitializeAudio("IMIQ_67",loadImmediately:false, audioType: AudioType.Instruction );
                    _imiq68 = InitializeAudio("IMIQ_68",loadImmediately:false, audioType: AudioType.Instruction );

                    break;

                case 1:


                    // Each text sprite sits at a fixed offset from its empty box: the main text at
                    // (313,108) is 112 right of and 26 below the main box at (201,82), and detail
                    // text 1 at (94,245) is 44 right of and 20 below its box at (50,225).
                    _background.Location = new Point(0, 0);
                    _sorryTextBox.Location = new Point(20, 20);

                    _seahorseMapMainEmpty.Location = new Point(201, 82);
                    _seahorseMapMainText.Location = new Point(313, 108);

                    _seahorseMapDetail1Empty.Location = new Point(50, 225);
                    _seahorseMapDetail1Text.Location = new Point(94, 245);

                    // The three detail boxes share y 225 and run left to right at x 50, 287 and
                    // 545.
                    _seahorseMapDetail2Full.Location = new Point(287, 225);
                    _seahorseMapDetail3Full.Location = new Point(545, 225);
                    _seahorseIcon.Location = new Point(625, 360);

                    StateManager.WaitFor(AudioManager.Play(_imiq45));
                    break;


                case 2:
                    _seahorseMapMainEmpty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq46));

                    break;


                case 3:
                    _seahorseMapMainEmpty.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq47));

                    break;


                case 4:
                    _seahorseMapDetail1Empty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq48));

                    break;


                case 5:
                    _seahorseMapDetail1Empty.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq49));
                    // This highlight is set right after the playback is handed to WaitFor, so
                    // detail box 2 is lit while clip 49 plays.
                    _seahorseMapDetail2Full.Highlight();
                    break;


                case 6:
                    _seahorseMapDetail2Full.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq50));
                    _seahorseMapDetail3Full.Highlight();
                    break;



                case 7:
                    // Detail box 3 was lit in case 6, so it stays lit through clip 50 and this 120
                    // delay, and case 8 turns it off.
                    StateManager.WaitFor(Delay(120));
                    break;

                case 8:
                    _seahorseMapDetail3Full.Unhighlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq51));

                    break;


                case 9:


                    // The main text is hidden so the main box looks empty while the question is
                    // asked; case 14 shows it again when the animated answer arrives.
                    _seahorseMapMainText.Visible = false;


                    // The orange color set here is the one HighlightAllText uses in case 10.
                    _questionText = InitializeText("What goes in the empty box?", 24);
                    _questionText.SetHighlightColor(255, 132, 0);
                    _questionText.Location = new Point(102, 360);

                    _answerText1 = InitializeText("A. Seahorses are becoming extinct.", 20, _answerBox1);
                    _answerText1.Location = new Point(10, 1);
                    // The question sits at (102,360), and the two answer boxes below it share x
                    // 102, with box 2 at y 439 being 37 below box 1 at y 402.
                    _answerBox1.Location = new Point(102, 402);


                    _answerText2 = InitializeText("B. There are many extraordinary fish in the ocean.", 20, _answerBox2);
                    _answerText2.Location = new Point(10, 1);
                    _answerBox2.Location = new Point(102, 439);



                    StateManager.WaitFor(AudioManager.Play(_imiq52));

                    break;


                case 10:
                    // Lights the question together with the box it asks about, then case 11 moves
                    // the light from the question to answer A.
                    _questionText.HighlightAllText();
                    _seahorseMapMainEmpty.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_imiq53));

                    break;


                case 11:
                    _questionText.UnHighlightAllText();
                    _answerBox1.Highlight();
                    StateManager.WaitFor(Delay(1000));

                    break;


                case 12:
                    // The filling sound is started without being waited on, so it plays while the
                    // text moves.
                    AudioManager.PlaySfx(_fillingMiBox, 0.5f);
                    // A copy of answer A without its "A. " prefix, 220 wide and centered, starts
                    // at (83,403) over answer box 1 and reaches the main box in two 500 moves:
                    // first to (170,250), then in case 13 to (276,102).
                    _anim5Text = InitializeText("Seahorses are becoming extinct.", 20);
                    _anim5Text.Width = 220;
                    _anim5Text.TextAlignment = TextAlignment.Center;
                    _anim5Text.Location = new Point(83, 403);

                    StateManager.WaitFor(_anim5Text.MoveTo(new Point(170, 250), 500));

                    break;


                case 13:

                    StateManager.WaitFor(_anim5Text.MoveTo(new Point(276, 102), 500));

                    break;


                case 14:
                    // The moving copy is disposed and the map's own main text is shown in its
                    // place, so the answer seems to stay in the box.
                    _anim5Text.Dispose();
                    _seahorseMapMainText.Visible = true;
                    StateManager.WaitFor(Delay(2000));
                    break;


                case 15:
                    // Both highlights from this round are cleared before the next narration.
                    _answerBox1.Unhighlight();
                    _seahorseMapMainEmpty.Unhighlight();

                    StateManager.WaitFor(AudioManager.Play(_imiq54));

                    break;


                case 16:
                    
                    _imiq55.Started += (object caller, AudioEventArgs e) =>
                                          {
                                          };
                    
                    _imiq55.Stopped += (object caller, AudioEventArgs e) =>
                                       {
                                       };

                    // Only the Pressed handler below has statements; this handler and the three
                    // attached just before it have empty bodies.
                    _seahorseMapDetail1Empty.PressBegan += (object sender, PressEventArgs args) =>
                                                           {
                                                           };

                    _seahorseMapDetail1Empty.PressEnded += (object sender, PressEventArgs args) =>
                                                           {
                                                           };

                    // Case 16 adds these handlers each time it runs.
                    _seahorseMapDetail1Empty.Pressed += (object sender, PressEventArgs args) =>
                                                        {

                                                            // When the detail box is pressed and input is on, a
                                                            // frame with 0 thickness is drawn 8 pixels wider
                                                            // than the box. Input is turned off for 1000, and
                                                            // the flow goes on to State 11. A press that does
                                                            // not count draws a 4-thick frame 4 pixels wider.
                                                            if (InputManager.IsSpriteUnderInput(_seahorseMapDetail1Empty))
                                                            {

                                                                if (UserInput.IsEnabled)
                                                                {
                                                                    // For a box 200 wide this frame spans x -4 to 204, 4
                                                                    // pixels past each side; the else branch's frame,
                                                                    // with size +4 from the same -4 start, spans x -4 to
                                                                    // 200, so it goes past only the left and top edges.
                                                                    _seahorseMapDetail1Empty.AddFrame(new Rect(-4, -4, (int)(_seahorseMapDetail1Empty.Width + 8), (int)(_seahorseMapDetail1Empty.Height + 8)), new Color(255, 216, 0, 255), 0f);

                                                                    DisableUserInput();
                                                                    EnableUserInput(1000);
                                                                    // The press is handed on with its original sender
                                                                    // and args.
                                                                    OnSeahorseMapDetail2Empty_Clicked(sender, args);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                _seahorseMapDetail1Empty.AddFrame(new Rect(-4, -4, (int)(_seahorseMapDetail1Empty.Width + 4), (int)(_seahorseMapDetail1Empty.Height + 4)), new Color(255, 216, 0, 255), thickness: 4);
                                                            }

                                                        };

                    // The box is enabled only after its handlers are attached.
                    _seahorseMapDetail1Empty.Enable();

                    // Unlike the earlier cases, nothing is handed to WaitFor here: the instruction
                    // plays, input is enabled, and going further is left to the Pressed handler.
                    AudioManager.PlayInstruction(_imiq55);

                    EnableUserInput(15000);

                    break;


                default:
                    // Any Interaction value without a case, such as 17 or more, is sent back
                    // through RepeatInteraction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Asks a second question about detail box 1, reusing State10's question text, answer texts
        /// and boxes; it then disposes the map, plays the video and shows the "mostly about"
        /// button.
        /// </summary>
        [State(11)]
        public void State11()
        {
            switch (StateManager.Interaction)
            {

                case 0:

                    _poofEff = InitializeAudio("Poof");
                    // This case hands WaitFor both the Poof download and, further down, the clip
                    // 56 playback.
                    StateManager.WaitFor(_poofEff.Download());

                    _mostlyAbout = InitializeGraphic("blankWhiteButton");
                    _mostlyAboutText = InitializeGraphic("mostlyabout");


                    IGraphic hi = InitializeGraphic("mostlyabout_hi", _mostlyAbout);
                    // The highlight sprite is made with the button as its parent and placed at
                    // (0,0).
                    hi.Location = new Point(0, 0);

                    _mostlyAbout.HighlightSprite = hi;

                    // Input stays off while the second question is set up; the only later call to
                    // turn it back on is EnableUserInput(15000) in case 7.
                    DisableUserInput();

                    // The same two text objects from State10 get new wording, and line A drops to
                    // size 19 for its longer sentence.
                    _answerText1.SetText("A. Seahorses have been on the earth for many years.");
                    _answerText1.FontSize = 19;
                    _answerText2.SetText("B. Seahorses are used for medicine.");

                    // Hiding detail text 1 makes detail box 1 look empty until case 5 shows it
                    // again.
                    _seahorseMapDetail1Text.Visible = false;

                    StateManager.WaitFor(AudioManager.Play(_imiq56));


                    break;

                case 1:

                    _questionText.Highlight();
                    _seahorseMapDetail1Empty.Highlight();
                    // Clip 53 is the same clip played with the first question in State10's case
                    // 10.
                    StateManager.WaitFor(AudioManager.Play(_imiq53));
                    break;

                case 2:

                    _questionText.Unhighlight();
                    _answerBox2.Highlight();
                    StateManager.WaitFor(Delay(1000));

                    break;

                case 3:

                    // The copy of answer B is 122 wide and starts at (81,440), over answer box 2
                    // at (102,439).
                    _anim6Text = InitializeText("Seahorses are used for medicine.", 20);
                    _anim6Text.Width = 122;
                    _anim6Text.TextAlignment = TextAlignment.Center;
                    _anim6Text.Location = new Point(81, 440);

                    StateManager.WaitFor(_anim6Text.MoveTo(new Point(35, 350), 250));

                    AudioManager.PlaySfx(_poofEff, 0.5f);

                    break;


                case 4:

                    // The x is changed from 35 to 80 while y 350 is kept, and the second 250 move
                    // ends at (91,240), 3 left of and 5 above detail text 1 at (94,245).
                    _anim6Text.Location = new Point(80, _anim6Text.Location.Y);


                    StateManager.WaitFor(_anim6Text.MoveTo(new Point(91, 240), 250));

                    break;


                case 5:
                    _anim6Text.Dispose();
                    _seahorseMapDetail1Text.Visible = true;



                    StateManager.WaitFor(Delay(2000));

                    // The video is created while the 2000 delay runs, and case 6 positions and
                    // plays it.
                    _imiqAnim7 = InitializeVideo("IMIQ_anim7", null);

                    break;

                case 6:
                    // All map, question and answer-box sprites are disposed before the full-screen
                    // video at (0,0); _background is not disposed here.
                    _sorryTextBox.Dispose();
                    _seahorseMapMainEmpty.Dispose();
                    _seahorseMapMainText.Dispose();
                    _seahorseMapDetail1Empty.Dispose();
                    _seahorseMapDetail1Text.Dispose();
                    _seahorseMapDetail2Full.Dispose();
                    _seahorseMapDetail3Full.Dispose();
                    _seahorseIcon.Dispose();
                    _questionText.Dispose();
                    _answerBox1.Dispose();

                    _answerBox2.Dispose();
                    _imiqAnim7.Location = new Point(0, 0);
                    StateManager.WaitFor(_imiqAnim7.Play());


                    break;

                case 7:
                    // Once the video has played it is disposed, and the button is laid out on the
                    // remaining background.
                    _imiqAnim7.Dispose();

                    _mostlyAbout.Location = new Point(195, 30);
                    // The label is placed from the button's position: (195,30) plus (28,46) gives
                    // (223,76).
                    _mostlyAboutText.Location = _mostlyAbout.Location + new Point(28, 46);

                    // When clip 57 starts, both answer boxes are disabled, so only the button
                    // stays pressable.
                    _imiq57.Started += (object caller, AudioEventArgs e) =>
                                          {
                    
                    _answerBox1.Disable();
                    _answerBox2.Disable();

                                          };

                    _imiq57.Stopped += (object caller, AudioEventArgs e) =>
                    {
                    };
                    
                    
                    // The frame is drawn on the highlight sprite when the press begins. The press
                    // only counts in PressEnded, when the release is on the button. That turns
                    // input off for 1000 and goes on to State 12.
                    _mostlyAbout.PressBegan += (object sender, PressEventArgs args) =>
                                          {

                                              if (InputManager.IsSpriteUnderInput(_mostlyAbout))
                                              {

                                                  if (UserInput.IsEnabled)
                                                  {
                                                      _mostlyAbout.HighlightSprite.AddFrame(new Rect(-4, -4, (int)(_mostlyAbout.Width + 8), (int)(_mostlyAbout.Height + 8)), new Color(255, 216, 0, 255), 0);
                                                  }

                                              }
                                              else
                                              {
                                                  // This frame starts at -4 but is only 4 larger, so
                                                  // it stops at the button's right and bottom edges,
                                                  // while the counted press gets a frame 4 past each
                                                  // side.
                                                  _mostlyAbout.HighlightSprite.AddFrame(new Rect(-4, -4, (int)(_mostlyAbout.Width + 4), (int)(_mostlyAbout.Height + 4)), new Color(255, 216, 0, 255), thickness: 4);
                                              }
                                              
                                          };


                    _mostlyAbout.PressEnded += (object sender, PressEventArgs args) =>
                    {

                        if (InputManager.IsSpriteUnderInput(_mostlyAbout))
                        {
                            if (UserInput.IsEnabled)
                            {
                                DisableUserInput();
                                EnableUserInput(1000);
                                IntroContinuePressed(sender, args);
                            }

                        }
                        
                    };

                    _mostlyAbout.Pressed += (object sender, PressEventArgs args) =>
                    {
                    };

                    // The button is enabled, then input is turned on for 15000, and the
                    // instruction starts last without being waited on; going further is left to
                    // PressEnded.
                    _mostlyAbout.Enable();

                    EnableUserInput(15000);

                    AudioManager.PlayInstruction(_imiq57);

                    break;


                default:
                    // Any Interaction value above 7 repeats through RepeatInteraction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }


    }
}
