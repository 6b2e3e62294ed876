/*
 * Runs one step of a scripted lesson each time State16 is called, choosing the step from
 * StateManager.Interaction and changing graphics, audio and layout by DataSet. Step 0 loads most
 * clips and sprites into fields, step 1 builds a three-page book from some of them, and steps 2 to
 * 9 read that book aloud with synced highlighting. Later steps lay out a main-idea map, walk
 * through its parts, ask a three-choice question and wire press handlers that record
 * _answerSelected and compare it with _correctAnswer. Steps 30 and 31 play a hint and send control
 * back to step 12, and any step number without its own case calls RepeatInteraction.
 */
using System.Collections.Generic;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Enum;
using QuaviTix;
using ValneRex.Event;

namespace SelvoVel.IntroToMainIdea
{
    public partial class IntroToMainIdea : Activity
    {
        [State(16)]
        public void State16()
        {
            // Each case handles one interaction number; the narrated cases pass the playback or
            // page reading they start to StateManager.WaitFor, while setup cases such as 0, 1, 9
            // and 21 only build or change state and break.
            switch (StateManager.Interaction)
            {
                #region 0 - Set up
                case 0:

                    // Every clip in this method is created with AudioRequirement.Mandatory and the
                    // same trailing true; apart from the Sfx for _incorrect, only the AudioType
                    // changes between Instruction and Narration.
                    _imiq11 = InitializeAudio("IMIQ_11", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq18 = InitializeAudio("IMIQ_18", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq33 = InitializeAudio("IMIQ_33", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    _imiq69 = InitializeAudio("IMIQ_69", AudioType.Narration, AudioRequirement.Mandatory, true);
                    _imiq70 = InitializeAudio("IMIQ_70", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq71 = InitializeAudio("IMIQ_71", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq72 = InitializeAudio("IMIQ_72", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq73 = InitializeAudio("IMIQ_73", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    _imiq53 = InitializeAudio("IMIQ_53", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    _imiq74 = InitializeAudio("IMIQ_74", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq75 = InitializeAudio("IMIQ_75", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq76 = InitializeAudio("IMIQ_76", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    _imiq77 = InitializeAudio("IMIQ_77", AudioType.Narration, AudioRequirement.Mandatory, true);
                    _imiq78 = InitializeAudio("IMIQ_78", AudioType.Narration, AudioRequirement.Mandatory, true);
                    _imiq79 = InitializeAudio("IMIQ_79", AudioType.Narration, AudioRequirement.Mandatory, true);

                    _imiq81 = InitializeAudio("IMIQ_81", AudioType.Narration, AudioRequirement.Mandatory, true);

                    _imiq82 = InitializeAudio("IMIQ_82", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq83 = InitializeAudio("IMIQ_83", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq84 = InitializeAudio("IMIQ_84", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _imiq85 = InitializeAudio("IMIQ_85", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    _imiq86 = InitializeAudio("IMIQ_86", AudioType.Narration, AudioRequirement.Mandatory, true);
                    _imiq63 = InitializeAudio("IMIQ_86", AudioType.Narration, AudioRequirement.Mandatory, true);
                    _imiq92 = InitializeAudio("IMIQ_92", AudioType.Narration, AudioRequirement.Mandatory, true);

                    _incorrect = InitializeAudio("Incorrect", AudioType.Sfx, AudioRequirement.Mandatory, true);

                    _background = InitializeGraphic("Main_background");
                    _questionBox = InitializeGraphic("Question_box");

                    // DataSet picks the main map graphic, the answer set and the narration clips;
                    // 7, 8 and 9 each have their own branch, and every other value takes the
                    // default bats layout.
                    switch (DataSet)
                    {
                        case 7: // Puffins
                            // Data sets 7 and 8 load the same batsmap_main_3 pair; as with every
                            // HighlightSprite in this method, the highlight sprite is created with
                            // the base sprite as its second argument.
                            _batsMapMainEmpty = InitializeGraphic("batsmap_main_3");
                            _batsMapMainEmpty.HighlightSprite = InitializeGraphic("batsmap_main_3_hi", _batsMapMainEmpty);
                            _answerText = GM_ANSWERS;
                    
                            _imiq149 = InitializeAudio("IMIQ_149", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq150 = InitializeAudio("IMIQ_150", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq151 = InitializeAudio("IMIQ_151", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq152 = InitializeAudio("IMIQ_152", AudioType.Narration, AudioRequirement.Mandatory, true);

                            _imiq156 = InitializeAudio("IMIQ_156", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq157 = InitializeAudio("IMIQ_157", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq153 = InitializeAudio("IMIQ_153", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq154 = InitializeAudio("IMIQ_154", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq155 = InitializeAudio("IMIQ_155", AudioType.Narration, AudioRequirement.Mandatory, true); // Additional Reasoning

                            // _answerAudio lists three clips, one per answer; for DataSet 7 these
                            // are 150, 151 and 152, while 149 and 153 to 157 are loaded but are
                            // not placed in it.
                            _answerAudio = new IAudio[] { _imiq150, _imiq151, _imiq152 };

                            // SetupAnswers is called only after _answerText and _answerAudio have
                            // been assigned in this branch; the default branch does not call it
                            // and sets _correctAnswer directly instead.
                            SetupAnswers();

                            break;
                        case 8:  // Venus Flytraps
                            _batsMapMainEmpty = InitializeGraphic("batsmap_main_3");
                            _batsMapMainEmpty.HighlightSprite = InitializeGraphic("batsmap_main_3_hi", _batsMapMainEmpty);
                            _answerText = new List<string>(PPE_ANSWERS).ToArray(); // This line MUST be this way otherwise the byRef assignment of an array causes all the arrays static elements to change

                            _imiq158 = InitializeAudio("IMIQ_158", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq159 = InitializeAudio("IMIQ_159", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq160 = InitializeAudio("IMIQ_160", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq161 = InitializeAudio("IMIQ_161", AudioType.Narration, AudioRequirement.Mandatory, true);

                            _imiq156 = InitializeAudio("IMIQ_156", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq157 = InitializeAudio("IMIQ_157", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq150 = InitializeAudio("IMIQ_150", AudioType.Narration, AudioRequirement.Mandatory, true);

                            _imiq174 = InitializeAudio("IMIQ_174", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq163 = InitializeAudio("IMIQ_163", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq164 = InitializeAudio("IMIQ_164", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq165 = InitializeAudio("IMIQ_165", AudioType.Narration, AudioRequirement.Mandatory, true);

                            // For DataSet 8 the answer clips are 159, 160 and 161; 150, 156 and
                            // 157 are loaded again here alongside them.
                            _answerAudio = new IAudio[] { _imiq159, _imiq160, _imiq161 };

                            SetupAnswers();

                            break;
                        case 9: // Poison Frogs
                            // DataSet 9 loads no map graphics in this switch or in the two blocks
                            // after it; its answer clips are 167, 168 and 172.
                            _answerText = new List<string>(MAYA_ANSWERS).ToArray(); // This line MUST be this way otherwise the byRef assignment of an array causes all the arrays static elements to change

                            _imiq166 = InitializeAudio("IMIQ_166", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq167 = InitializeAudio("IMIQ_167", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq168 = InitializeAudio("IMIQ_168", AudioType.Narration, AudioRequirement.Mandatory, true);

                            _imiq172 = InitializeAudio("IMIQ_172", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq173 = InitializeAudio("IMIQ_173", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq169 = InitializeAudio("IMIQ_169", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq170 = InitializeAudio("IMIQ_170", AudioType.Narration, AudioRequirement.Mandatory, true);
                            _imiq171 = InitializeAudio("IMIQ_171", AudioType.Narration, AudioRequirement.Mandatory, true);

                            _answerAudio = new IAudio[] { _imiq167, _imiq168, _imiq172 };

                            SetupAnswers();

                            break;
                        default:
                            // Any DataSet other than 7, 8 and 9 uses the empty main map, the 74 to
                            // 76 answer clips and a _correctAnswer of 2. The check handler in step
                            // 20 tests _answerSelected == 2 + 1, so for these sets box 3 is the
                            // correct answer.
                            _batsMapMainEmpty = InitializeGraphic("batsmap_mainempty");
                            _batsMapMainEmpty.HighlightSprite = InitializeGraphic("batsmap_main_hi", _batsMapMainEmpty);

                            _answerAudio = new IAudio[] { _imiq74, _imiq75, _imiq76 };

                            _correctAnswer = 2;

                            break;
                    }

                    // Details 1 and 2 are loaded for every data set except 9. Details 3, 4 and 5
                    // and the empty detail are loaded only for 7 and 8. Step 10 then positions a
                    // different subset of them for each set.
                    if (DataSet != 9) {
                        _batsMapDetails1Full = InitializeGraphic("batsmap_details1full");
                        _batsMapDetails1Full.HighlightSprite = InitializeGraphic("batsmap_details1_hi", _batsMapDetails1Full);

                        _batsMapDetails2Full = InitializeGraphic("batsmap_details2full");
                        _batsMapDetails2Full.HighlightSprite = InitializeGraphic("batsmap_details2_hi", _batsMapDetails2Full);
                    }

                    if (DataSet == 7 || DataSet == 8)
                    {
                        _batsMapDetails3Full = InitializeGraphic("batsmap_details3full");
                        _batsMapDetails3Full.HighlightSprite = InitializeGraphic("batsmap_details3_hi", _batsMapDetails3Full);

                        _batsMapDetails4Full = InitializeGraphic("batsmap_details4full");
                        _batsMapDetails4Full.HighlightSprite = InitializeGraphic("batsmap_details4_hi", _batsMapDetails4Full);

                        _batsMapDetails5Full = InitializeGraphic("batsmap_details5full");
                        _batsMapDetails5Full.HighlightSprite = InitializeGraphic("batsmap_details5_hi", _batsMapDetails5Full);

                        _batsMapDetailsEmpty = InitializeGraphic("batsmap_details_empty");
                        _batsMapDetailsEmpty.HighlightSprite = InitializeGraphic("batsmap_details_empty_hi", _batsMapDetailsEmpty);
                    }

                    // The three page graphics and the five Bats clips are loaded whatever the
                    // DataSet, because step 1 builds the book with no DataSet check.
                    _page1 = InitializeGraphic("bats_page1");
                    _page2 = InitializeGraphic("bats_page2");
                    _page3 = InitializeGraphic("bats_page3");

                    // The close button is built with null as its second sprite and a separate
                    // pressed sprite, and it is handed to the book in step 1.
                    _closeButton = InitializeButtonSprite("closeButton", null, "closeButtonDown");

                    _batsP1L1 = InitializeAudio("Bats_P1_L1", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _batsP1L2 = InitializeAudio("Bats_P1_L2", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _batsP2L1 = InitializeAudio("Bats_P2_L1", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _batsP2L2 = InitializeAudio("Bats_P2_L2", AudioType.Instruction, AudioRequirement.Mandatory, true);
                    _batsP3L1 = InitializeAudio("Bats_P3_L1", AudioType.Instruction, AudioRequirement.Mandatory, true);

                    // All three answer boxes use the same answerBox image, and each gets its own
                    // highlight child. Step 16 places them and step 20 hooks their press events.
                    _answerBox1 = InitializeGraphic("answerBox");
                    _answerBox1.HighlightSprite = InitializeGraphic("answerBoxHi", _answerBox1);
                    _answerBox2 = InitializeGraphic("answerBox");
                    _answerBox2.HighlightSprite = InitializeGraphic("answerBoxHi", _answerBox2);
                    _answerBox3 = InitializeGraphic("answerBox");
                    _answerBox3.HighlightSprite = InitializeGraphic("answerBoxHi", _answerBox3);

                    // The check button gets normal, highlight and pressed sprites plus a dimmed
                    // GraySprite. Steps 16 and 20 switch it with Disable(true) and Enable(true).
                    _checkButton = InitializeButtonSprite("check_button", "check_button_hi", "check_button_mousedown");
                    _checkButton.GraySprite = InitializeGraphic("check_button_dim", _checkButton);                   

                    break;
                #endregion

                #region 1 - Overview Info/ Book
                case 1:

                    // Each Page pairs a graphic with its narration clips, a text block, a location
                    // and a number. Pages 0 and 1 carry two clips and page 2 carries one, which
                    // matches the (page, clip) pairs that steps 4 to 8 read.
                    var pages = new Page[3];

                    pages[0] = new Page
                    (
                        _page1,
                        new[]
                        {
                            _batsP1L1,
                            _batsP1L2
                        },
                        InitializeText
                        (
                            "Many people think that all bats are dangerous, but that's not true. Many bats are helpful. They help us in at least two ways: they control the insect population, and they help spread seeds for new plants.\n\nMany bats like to eat bugs. A single brown bat can eat 150 mosquitoes in 15 minutes. The gray bat can gobble 3,000 insects in one night."
                        ),
                        new Point(225, 30),
                        370
                    );

                    pages[1] = new Page
                    (
                        _page2,
                        new[]
                        {
                            _batsP2L1,
                            _batsP2L2
                        },                        
                        InitializeText
                        (
                            "Because bats are amazing bug-eaters, some people put bat houses in their backyards to attract bats. They actually want bats flying around their yards in order to protect their gardens from beetles and moths.\n\nOther bats spread seeds. When a bat eats a piece of fruit, seeds fall to the ground. Some of these seeds will begin to sprout and grow into new plants. In fact, some very important plants, such as bananas, mangos, and figs, count on bats to spread their seeds."
                        ),
                        new Point(30, 30),
                        325
                    );

                    pages[2] = new Page
                    (
                        _page3,
                        new[]
                        {
                            _batsP3L1
                        },                        
                        InitializeText
                        (
                            "So if you ever hear people say bats are creepy, remind them that real bats are actually more helpful than harmful."
                        ),
                        new Point(30, 30),
                        530
                    );

                    // The book is used only through ReadPage in steps 4 to 8 and FinishedReading
                    // in step 9, so it must be built here before step 4 runs.
                    _bats = new IntroToMainIdeaBook(Factory.TextFactory, Factory.RectangleFactory, _closeButton, pages);

                    break;
                #endregion

                #region 2 - Activity Begins
                case 2:
                    // The background is pinned to the origin and the question box is placed before
                    // the opening question clip plays.
                    _background.Location = new Point(0, 0);
                    _questionBox.Location = new Point(59, 211);

                    // The clip's playback is passed to StateManager.WaitFor, the same pattern
                    // every narrated step here follows.
                    StateManager.WaitFor(AudioManager.Play(_imiq69, false)); // "What is the main idea of the book we just read?"                
                    break;

                #endregion

                #region 3 - Whole Body
                case 3:

                    // Step 3 only plays _imiq92 and moves no graphics.
                    StateManager.WaitFor(AudioManager.Play(_imiq92, false)); // "Did you know your whole body is actually about 5 good mouthfuls?"
                    break;
                #endregion

                #region 4 - Highlight Page 1 Text 1
                case 4:
                    // ReadPage takes a page index, a clip index on that page and SyncHighlight.
                    // Steps 4 to 8 walk (0,0), (0,1), (1,0), (1,1) and (2,0), one reading per
                    // step.
                    StateManager.WaitFor(_bats.ReadPage(0, 0, SyncHighlight));
                    break;
                #endregion

                #region 5 - Highlight Page 1 Text 2
                case 5:
                    StateManager.WaitFor(_bats.ReadPage(0, 1, SyncHighlight));
                
                    break;
                #endregion

                #region 6 - Highlight Page 2 Text 1
                case 6:
                    // Need to make sure you have read everything
                    // It is OK if this is not perfectly synced with the text because
                    // there are other audio files that do NOT have text synced with them
                    StateManager.WaitFor(_bats.ReadPage(1, 0, SyncHighlight));
                    break;
                #endregion

                #region 7 - Highlight Page 2 Text 2
                case 7:
                    // Need to make sure you have read everything
                    // It is OK if this is not perfectly synced with the text because
                    // there are other audio files that do NOT have text synced with them
                    StateManager.WaitFor(_bats.ReadPage(1, 1, SyncHighlight));
                    break;
                #endregion

                #region 8 - Highlight Page 3 Text 1
                case 8:
                    // Need to make sure you have read everything
                    // It is OK if this is not perfectly synced with the text because
                    // there are other audio files that do NOT have text synced with them
                    StateManager.WaitFor(_bats.ReadPage(2, 0, SyncHighlight));
                    break;
                #endregion

                #region 9 - Finish Reading and Instruct
                // Step 9 runs after the last page reading in step 8 and clears the book and the
                // transcript state before step 10 shows the map.
                case 9:

                    _bats.FinishedReading(); // we need this to remove sprites etc. from screen
                    SyncHighlightCleanUp(); // some transcript stuff

                    break;

                #endregion
                #region 10 - Setup Main Idea and Supporting Details
                case 10:
                    // if this is a strategic map layout, we need to set it up differently
                    switch (DataSet)
                    {

                        // Data sets 7 and 8 share the main map at (200,225) with its text at
                        // (310,266) and a row of three details at y 360, at x 85, 310 and 520.
                        // They differ only in the leftmost detail: the empty box for 7 and detail
                        // 5 for 8.
                        case 7: // puffins
                            _batsMapMainEmpty.Location = new Point(200, 225);
                            _batsMapMainText = InitializeGraphic("batsmap_maintext");
                            _batsMapMainText.Location = new Point(310, 266);

                            _batsMapDetailsEmpty.Location = new Point(85, 360);
                            _batsMapDetails3Full.Location = new Point(310, 360);
                            _batsMapDetails4Full.Location = new Point(520, 360);
                            break;
                        case 8: // venus flytraps
                            _batsMapMainEmpty.Location = new Point(200, 225);
                            _batsMapMainText = InitializeGraphic("batsmap_maintext");
                            _batsMapMainText.Location = new Point(310, 266);

                            _batsMapDetails5Full.Location = new Point(85, 360);
                            _batsMapDetails3Full.Location = new Point(310, 360);
                            _batsMapDetails4Full.Location = new Point(520, 360);
                            break;
                        // DataSet 9 gets no map positions at this step.
                        case 9: // poison frogs

                            break;
                        // The default layout has two details: the main map at (272,235) and
                        // details 1 and 2 side by side at y 338.
                        default:
                            _batsMapMainEmpty.Location = new Point(272, 235);
                            _batsMapDetails1Full.Location = new Point(160, 338);
                            _batsMapDetails2Full.Location = new Point(411, 338);
                            break;
                    }

                    // Highlight
                    _batsMapMainEmpty.Highlight();
                    // Every map graphic is highlighted at once, so the whole map is lit during
                    // _imiq70. UnhighlightAll in step 12 or step 30 clears them again.
                    _batsMapDetailsEmpty.Highlight();
                    _batsMapDetails1Full.Highlight();
                    _batsMapDetails2Full.Highlight();
                    _batsMapDetails3Full.Highlight();
                    _batsMapDetails4Full.Highlight();
                    _batsMapDetails5Full.Highlight();

                    // DataSet 9 skips the map narration, so for it this step ends without a wait.
                    if (DataSet != 9)
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq70, false)); // "The graphic shows us that the main idea of artwork is so much more than what?"
                    }

                    break;

                #endregion
                #region 11 - Skip state based on DataSet

                case 11:

                    // Only data sets 3 and 9 go on toward step 12 here. Any other value, for
                    // example 7, jumps to step 30, which plays the _imiq85 hint, and step 31 then
                    // sends it back to step 12.
                    if (DataSet != 3 && DataSet != 9) // 3 = the card sort
                    {
                        StateManager.GoToInteraction(30);
                    }
                    break;

                #endregion
                #region 12 - Instruct and Highlight Main Idea
                case 12:
                    // For DataSet 9, steps 12 to 14 return at once without highlighting or playing
                    // anything, and step 15 does nothing for it either, so it reaches the question
                    // in step 16 without a walk through the map.
                    if (DataSet == 9) return;

                    // Unhighlight
                    UnhighlightAll();

                    // Play
                    StateManager.WaitFor(AudioManager.Play(_imiq71, false)); // "The main idea is the whole picture (artwork), but there's more to it!"
                    break;
                #endregion

                #region 13 - Instruct and Highlight Detail 1
                // The same index goes to HighlightDetail and GetDetailAudio so that the lit detail
                // and its clip stay paired. No UnhighlightAll is needed, because step 12 has just
                // cleared everything.
                case 13:
                    if (DataSet == 9) return;

                    // Highlight
                    HighlightDetail(1);

                    // Play
                    StateManager.WaitFor(AudioManager.Play(GetDetailAudio(1), false));
                    break;
                #endregion

                #region 14 - Instruct and Highlight Detail 2
                case 14:
                    if (DataSet == 9) return;

                    // Highlight
                    UnhighlightAll();
                    // Step 14 clears detail 1 first, so only detail 2 is lit while its clip plays.
                    HighlightDetail(2);

                    // Play
                    StateManager.WaitFor(AudioManager.Play(GetDetailAudio(2), false));
                    break;
                #endregion
                #region 15 - Instruct and Highlight Detail 3

                case 15:
                    // Only DataSet 8 has a third detail step; for any other set, step 15 does
                    // nothing and ends without a wait.
                    if (DataSet == 8)
                    {
                        // Unhighlight
                        UnhighlightAll();

                        // Highlight the Supporting Details that we need for the current swdtudent task
                        HighlightDetail(3);

                        // Play
                        StateManager.WaitFor(AudioManager.Play(GetDetailAudio(3), false));
                    }
                    break;
                #endregion
                #region 16 - Ask question
                case 16:
                    // Unhighlight
                    UnhighlightAll();

                    // This first switch builds the question and answer texts with a second
                    // argument of 13 for DataSet 8, 20 and 17 for 7 and 9, and 20 for the rest.
                    // The next switch sets their positions.
                    switch (DataSet)
                    {
                        case 8: // venus flytraps

                            _questionText = InitializeText(GetQuestionText(), 13);

                            // Each answer text is created with its answer box as third argument,
                            // and step 20 plays GetAnswerAudio with the same number as the box, so
                            // text 1, box 1 and clip 1 must stay aligned.
                            _answerText1 = InitializeText(GetAnswerText(1), 13, _answerBox1);
                            _answerText2 = InitializeText(GetAnswerText(2), 13, _answerBox2);
                            _answerText3 = InitializeText(GetAnswerText(3), 13, _answerBox3);

                            break;

                        case 7: // puffins
                        case 9: // poison frogs

                            _questionText = InitializeText(GetQuestionText(), 20);

                            _answerText1 = InitializeText(GetAnswerText(1), 17, _answerBox1);
                            _answerText2 = InitializeText(GetAnswerText(2), 17, _answerBox2);
                            _answerText3 = InitializeText(GetAnswerText(3), 17, _answerBox3);
                            break;

                        default:
                            // Default answers are fixed strings rather than GetAnswerText results.
                            // With _correctAnswer at 2, the third one, "C. Bats are helpful.", is
                            // the one the check accepts.
                            _questionText = InitializeText(GetQuestionText(), 20);

                            _answerText1 = InitializeText("A. Bats", 20, _answerBox1);
                            _answerText2 = InitializeText("B. Most people think that bats are harmful.", 20, _answerBox2);
                            _answerText3 = InitializeText("C. Bats are helpful.", 20, _answerBox3);
                            break;
                    }
                      
                    // Set up the Answer boxes
                    switch (DataSet)
                    {
                        // For DataSet 8 and the default, the boxes step down 33 pixels from y 440
                        // (440, 473, 506); for DataSet 9 they step 55 pixels from y 310. Every
                        // answer text sits at (10,1), while its box carries the screen position.
                        case 8: // venus flytraps
                            _questionText.Location = new Point(130, 415);

                            _answerText1.Location = new Point(10, 1);
                            _answerBox1.Location = new Point(140, 440);
                            _answerText2.Location = new Point(10, 1);
                            _answerBox2.Location = new Point(140, 473);
                            _answerText3.Location = new Point(10, 1);
                            _answerBox3.Location = new Point(140, 506);

                            _checkButton.Location = new Point(603, 468);

                            // The check button starts disabled; a box's Pressed handler wired in
                            // step 20 enables it once an answer is chosen while the button is
                            // visible.
                            _checkButton.Disable(true);
                            break;

                        case 9: // poison frogs
                            _questionText.Location = new Point(140, 240);

                            _answerText1.Location = new Point(10, 1);
                            _answerBox1.Location = new Point(140, 310);
                            _answerText2.Location = new Point(10, 1);
                            _answerBox2.Location = new Point(140, 365);
                            _answerText3.Location = new Point(10, 1);
                            _answerBox3.Location = new Point(140, 420);

                            _checkButton.Location = new Point(603, 360);

                            _checkButton.Disable(true);
                            break;

                        default:
                            _questionText.Location = new Point(140, 409);

                            _answerText1.Location = new Point(10, 1);
                            _answerBox1.Location = new Point(140, 440);
                            _answerText2.Location = new Point(10, 1);
                            _answerBox2.Location = new Point(140, 473);
                            _answerText3.Location = new Point(10, 1);
                            _answerBox3.Location = new Point(140, 506);

                            _checkButton.Location = new Point(603, 468);

                            _checkButton.Disable(true);
                            break;
                    }

                    // Highlight the Main Idea so that we know what to compare our answers with
                    switch (DataSet)
                    {
                        // These highlights mark what the answers should be compared with: the
                        // empty detail box for 7, detail 3 for 8, nothing for 9 and the main map
                        // otherwise.
                        case 7:
                            _batsMapDetailsEmpty.Highlight();
                            break;
                        case 8:
                            _batsMapDetails3Full.Highlight();
                            break;
                        case 9:
                            break;
                        default:
                            _batsMapMainEmpty.Highlight();
                            break;
                    }

                    StateManager.WaitFor(AudioManager.Play(GetQuestionAudio(), false));
                    break;

                #endregion
                #region 17-19 - Highlight Answers on Student Attempt
                // Steps 17 to 19 read the answers in order. Each lights one box and clears the
                // previous one, and step 17 also clears the map highlight set in step 16.
                case 17:

                    UnhighlightAll();
                    
                    _answerBox1.Highlight();

                    StateManager.WaitFor(AudioManager.Play(GetAnswerAudio(1), false));
                    break;

                case 18:

                    _answerBox1.Unhighlight();
                    _answerBox2.Highlight();

                    StateManager.WaitFor(AudioManager.Play(GetAnswerAudio(2), false));
                    break;
                case 19:

                    _answerBox2.Unhighlight();
                    _answerBox3.Highlight();

                    // Sequential play
                    StateManager.WaitFor(AudioManager.Play(GetAnswerAudio(3), false));
                    break;

                #endregion

                #region 20 - Input
                // Step 20 wires every input handler and then plays _imiq11; the boxes themselves
                // are enabled only in step 21.
                case 20:
                    // Unhighlight
                    _answerBox3.Unhighlight();
                    
                    #region Input
                    // Input
                    _answerBox1.PressBegan += (s, e) =>
                                              {
                                                  // Pressing down plays this answer's clip again,
                                                  // stops the box flashing and lights it. PressEnded
                                                  // turns the light off, and Pressed lights it again
                                                  // once the press completes.
                                                  AudioManager.Play(GetAnswerAudio(1), false);
                                                  _answerBox1.StopFlashing();
                                                  _answerBox1.Highlight();
                                              };
                    _answerBox1.PressEnded += (s, e) => _answerBox1.Unhighlight();
                    // Pressed stores a one-based choice in _answerSelected and leaves only this
                    // box lit. If the check button is not visible, the choice goes straight to
                    // GoToState(19); otherwise the check button is enabled and flashed to ask for
                    // confirmation.
                    _answerBox1.Pressed += (s, e) =>
                                           {
                                               _answerBox1.Highlight(); 
                                               _answerBox2.Unhighlight();
                                               _answerBox3.Unhighlight();

                                               _answerSelected = 1;

                                               if (!_checkButton.Visible)
                                               {
                                                   StateManager.GoToState(19);    
                                               }
                                               else
                                               {
                                                   _checkButton.Enable(true);
                                                   _checkButton.StartFlashing();
                                               }
                                           };

                    _answerBox2.PressBegan += (s, e) =>
                                              {
                                                  AudioManager.Play(GetAnswerAudio(2), false);
                                                  _answerBox2.StopFlashing();
                                                  _answerBox2.Highlight();
                                              };
                    _answerBox2.PressEnded += (s, e) => _answerBox2.Unhighlight();
                    // Box 2 mirrors box 1's handlers, but it records 2 and leaves only box 2 lit.
                    _answerBox2.Pressed += (s, e) =>
                                           {
                                               _answerBox1.Unhighlight();
                                               _answerBox2.Highlight();
                                               _answerBox3.Unhighlight();

                                               _answerSelected = 2;

                                               if (!_checkButton.Visible)
                                               {
                                                   StateManager.GoToState(19);
                                               }
                                               else
                                               {
                                                   _checkButton.Enable(true);
                                                   _checkButton.StartFlashing();
                                               }
                                           };

                    _answerBox3.PressBegan += (s, e) =>
                                              {
                                                  AudioManager.Play(GetAnswerAudio(3), false);
                                                  _answerBox3.StopFlashing();
                                                  _answerBox3.Highlight();
                                              };
                    _answerBox3.PressEnded += (s, e) => _answerBox3.Unhighlight();
                    // Box 3 mirrors box 1's handlers, but it records 3; under the default data set
                    // this is the choice the check accepts.
                    _answerBox3.Pressed += (s, e) =>
                                           {
                                               _answerBox1.Unhighlight();
                                               _answerBox2.Unhighlight();
                                               _answerBox3.Highlight();

                                               _answerSelected = 3;

                                               if (!_checkButton.Visible)
                                               {
                                                   StateManager.GoToState(19);
                                               }
                                               else
                                               {
                                                   _checkButton.Enable(true);
                                                   _checkButton.StartFlashing();
                                               }
                                           };

                    // The flag is reset to true each time step 20 runs, before any check press can
                    // read it, so the first wrong answer in a round takes the GoToState(17) path.
                    _isCorrectOnFirstAnswer = true;

                    _checkButton.PressBegan += (s, e) =>
                                               {
                                                   _checkButton.StopFlashing();
                                                   _checkButton.ShowDepressed();
                                               };

                    _checkButton.Pressed += (s, e) =>
                                            {
                                                // _answerSelected is one-based and _correctAnswer
                                                // zero-based, hence the + 1. With the default
                                                // _correctAnswer of 2, only box 3 (3 == 2 + 1)
                                                // reaches GoToState(19).
                                                if (_answerSelected == _correctAnswer + 1)
                                                {
                                                    StateManager.GoToState(19);
                                                }
                                                else
                                                {
                                                    // A wrong answer plays the incorrect effect. The
                                                    // first miss then goes to state 17 and clears the
                                                    // flag, and every later miss goes to state 18.
                                                    AudioManager.PlaySfx(_incorrect, 0.5f, false, false);


                                                    if (_isCorrectOnFirstAnswer)
                                                    {
                                                        StateManager.GoToState(17);
                                                        _isCorrectOnFirstAnswer = false;
                                                    }
                                                    else
                                                    {
                                                        StateManager.GoToState(18);
                                                    }
                                                }

                                                // After either branch, the check button and user
                                                // input are both disabled, so another check cannot
                                                // be pressed until input is enabled again.
                                                _checkButton.Disable(true);
                                                DisableUserInput(true);
                                            };
                    #endregion
                    
                    #region Narration interrupts
                    // While _imiq11 plays, each enabled box flashes and the check button stops
                    // flashing and is disabled, so no confirmation is pending during the prompt.
                    // Stopped ends the box flashing.
                    _imiq11.Started += (s, e) =>
                                       {
                                           if (_answerBox1.IsEnabled) _answerBox1.StartFlashing();
                                           if (_answerBox2.IsEnabled) _answerBox2.StartFlashing();
                                           if (_answerBox3.IsEnabled) _answerBox3.StartFlashing();

                                           _checkButton.StopFlashing();
                                           _checkButton.Disable(true);
                                       };

                    _imiq11.Stopped += (s, e) =>
                                       {
                                           _answerBox1.StopFlashing();
                                           _answerBox2.StopFlashing();
                                           _answerBox3.StopFlashing();
                                       };
                    #endregion

                    // This prompt goes through PlayInstruction rather than Play, and the step
                    // waits on it before step 21 opens input.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_imiq11, false)); // "Which sentence best tells the main idea?"
                    break;

                case 21:

                    // Enable all up to 15 Seconds
                    EnableUserInput(15000, false);

                    // The three boxes are enabled right after user input is opened for 15000 ms.
                    // The check button stays disabled until a box's Pressed handler enables it.
                    _answerBox1.Enable();
                    _answerBox2.Enable();
                    _answerBox3.Enable();
                    break;

                #endregion
                #region 30-31 - Move to next activity and provide help hints

                // Step 30 is reached from step 11 for data sets other than 3 and 9. It clears the
                // map, lights only the main map and then plays the _imiq85 hint.
                case 30:

                    // Unhighlight
                    UnhighlightAll();

                    // Highlight for some visual idea of what we are doing
                    _batsMapMainEmpty.Highlight();

                    StateManager.WaitFor(AudioManager.Play(_imiq85, false)); // "Click on the answer that tells the main idea of this topic"

                    break;

                // Step 31 clears the highlight and sends control back to step 12, so these data
                // sets still walk the map details and reach the question.
                case 31:
                    UnhighlightAll();

                    StateManager.GoToInteraction(12);
                    break;

                #endregion

                #region Default - RepeatInteraction
                default:
                    // Any interaction number without its own case, such as 22 to 29 or anything
                    // above 31, calls RepeatInteraction.
                    StateManager.RepeatInteraction();
                    break;
                #endregion
            }
        }
    }
}
