/*
 * Runs the later steps of the activity as a set of state handlers. Each handler is keyed by a
 * [State] constant and runs the step that StateManager.Interaction selects. A step that passes an
 * audio or video playback to WaitFor has the next step follow that playback. The ISMQ handlers
 * react to a wrong, forced or right piece answer; once every piece is answered they move to a
 * story question whose wrong and right paths end in LETS_GO. The TTC handlers read a six-page book
 * and pose a three-answer question, and on a miss they highlight a phrase or reread a page chosen
 * by _setState. Any interaction past a handler's last numbered case calls RepeatInteraction.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.MapItOut
{
    public partial class MapItOut : Activity
    {
        #region ISMQ States
        /// <summary>
        /// Plays the incorrect sound and then returns to ISMQ_WAIT_FOR_ANSWER_PIECE, so the user
        /// can try again; _answered and _selectedIndex are left as they are.
        /// </summary>
        [State(ISMQ_INCORRECT_PIECE)]
        public void IncorrectPiece()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    break;
                case 1:
                    StateManager.GoToState(ISMQ_WAIT_FOR_ANSWER_PIECE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles a piece that must now be answered right. Every other unanswered illustration and
        /// the close button are disabled, which leaves the selected one as the only target. That
        /// piece then plays its hint from _pieceHints, flashes, and is enabled before instruction
        /// 75 plays. Input comes back in step 3.
        /// </summary>
        [State(ISMQ_FORCE_CORRECT_PIECE)]
        public void ForceCorrectPiece()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    for (var i = 0; i < _testIllustrations.Length; i++)
                    {
                        // Skips answered pieces and the selected one. For example, with three
                        // pieces, piece 0 answered and _selectedIndex 2, only piece 1 is disabled.
                        if (!_answered[i] && i != _selectedIndex) 
                            Disable(_testIllustrations[i], true);
                    }
                    Disable(_closeButton, true);
                    StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_pieceHints[_selectedIndex]));
                    break;
                case 2:
                    _testIllustrations[_selectedIndex].StartFlashing();
                    Enable(_testIllustrations[_selectedIndex], false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[75]));
                    break;
                case 3:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Marks the selected piece answered and highlights it during the correct sound, then plays
        /// audio 29 and that piece's reinforcer from _answerReinforcers.
        /// </summary>
        [State(ISMQ_CORRECT_PIECE)]
        public void CorrectPiece()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // _answered is set here, before AllAnswered is read in steps 4 and 5, so the
                    // last correct piece ends the round. Nothing between those steps changes
                    // _answered, so both checks agree.
                    _answered[_selectedIndex] = true;
                    _testIllustrations[_selectedIndex].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_correctSound));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[29]));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_answerReinforcers[_selectedIndex]));
                    break;
                case 3:
                    // Returns to the piece-choice view, now showing this piece's small
                    // illustration, and drops the highlight added in step 0.
                    HideTestPieceScreen();
                    Show(_smallIllustrations[_selectedIndex]);
                    _testIllustrations[_selectedIndex].Unhighlight();
                    break;
                case 4:
                    // Once all pieces are answered, the ISMQ1 media are released and misc audio
                    // set 2 is loaded a step before the state change in step 5.
                    if (AllAnswered())
                    {
                        DisposeMediaISMQ1();
                        LoadMiscAudio(GetMiscAudios(2));
                    }
                    break;
                // Routes on the same AllAnswered result: the story question when all pieces are
                // done, otherwise back to choosing a piece.
                case 5:
                    if (AllAnswered())
                        StateManager.GoToState(ISMQ_ANOTHER_TYPE_OF_QUESTION);
                    else
                        StateManager.GoToState(ISMQ_CHOOSE_PIECE_TO_ANSWER);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Introduces the story question. After audio 35 the piece-choice screen gives way to the
        /// story. The question bubble and the three answer bubbles are each moved into place and
        /// highlighted while their own audio (37 to 40) plays, then unhighlighted at the start of
        /// the next step, so only one bubble is lit at a time.
        /// </summary>
        [State(ISMQ_ANOTHER_TYPE_OF_QUESTION)]
        public void AnotherTypeOfQuestion()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[35]));
                    break;
                case 1:
                    HideChoosePieceToAnswerScreen();
                    ShowNotMiceStory();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[36]));
                    break;
                case 2:
                    _questionBubble.Location = new Point(151, 26);
                    // Raises the question bubble to the Z_VIDEO layer so it draws at that depth
                    // over the story.
                    _questionBubble.ZIndex = Z_VIDEO;
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[37]));
                    // Highlight is called after WaitFor within the same step, so the bubble is lit
                    // for the playback passed to WaitFor.
                    _questionBubble.Highlight();
                    break;
                case 3:
                    _questionBubble.Unhighlight();
                    _answerBubble1.Location = new Point(34, 380);
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[38]));
                    _answerBubble1.Highlight();
                    break;
                case 4:
                    _answerBubble1.Unhighlight();
                    _answerBubble2.Location = new Point(243, 388);
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[39]));
                    _answerBubble2.Highlight();
                    break;
                case 5:
                    _answerBubble2.Unhighlight();
                    _answerBubble3.Location = new Point(449, 388);
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[40]));
                    _answerBubble3.Highlight();
                    break;
                case 6:
                    _answerBubble3.Unhighlight();
                    // The decision button is shown disabled and placed before moving on;
                    // WaitForAnswerAnother only enables user input as a whole and does not enable
                    // this button.
                    Disable(_decisionButton);
                    Show(_decisionButton);
                    _decisionButton.Location = new Point(362, 485);
                    StateManager.GoToState(ISMQ_WAIT_FOR_ANSWER_ANOTHER);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays instruction 41, the same prompt TTCIntro ends with, then gives input back to the
        /// user.
        /// </summary>
        [State(ISMQ_WAIT_FOR_ANSWER_ANOTHER)]
        public void WaitForAnswerAnother()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[41]));
                    break;
                case 1:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles a wrong story answer. After the incorrect sound and audio 46, step 3 highlights
        /// the answering sentence in _paragraph1 while audio 47 plays. Step 4 clears it, plays
        /// instruction 48, and leaves only _answerBubble1 usable and flashing, steering the user to
        /// it; CorrectAnother stops that flashing.
        /// </summary>
        [State(ISMQ_INCORRECT_ANOTHER)]
        public void IncorrectAnother()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    Disable(_decisionButton);
                    StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[46]));
                    break;
                // Steps 2 and 5 have no action; they only take up an interaction number.
                case 2:
                    break;
                case 3:
                    // The colour is set before HighlightText so the sentence is drawn with it.
                    _paragraph1.SetHighlightColor(255, 165, 0);
                    _paragraph1.HighlightText("He was not happy. Everywhere he looked, he saw mice.", 1, false, true, true, 0);
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[47]));
                    break;
                case 4:
                    _paragraph1.UnHighlightAllText();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[48]));
                    // Flashing starts right after the instruction is passed to WaitFor. Bubbles 2
                    // and 3 are disabled while bubble 1 is enabled.
                    _answerBubble1.StartFlashing();
                    Disable(_answerBubble2, true);
                    Disable(_answerBubble3, true);
                    _answerBubble1.Enable();
                    break;
                case 5:
                    break;
                case 6:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Confirms the story answer. Bubble 1 stops flashing and stays highlighted during the
        /// correct sound, and the decision button is hidden. After audio 49, all bubbles and the
        /// story screen are hidden before LETS_GO.
        /// </summary>
        [State(ISMQ_CORRECT_ANOTHER)]
        public void CorrectAnother()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _answerBubble1.StopFlashing();
                    _answerBubble1.Highlight();
                    DisableUserInput();
                    Hide(_decisionButton);
                    StateManager.WaitFor(AudioManager.Play(_correctSound));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[49]));
                    break;
                case 2:
                    Hide(_answerBubble1);
                    Hide(_answerBubble2);
                    Hide(_answerBubble3);
                    Hide(_questionBubble);
                    HideStoryScreen();
                    break;
                case 3:
                    StateManager.GoToState(LETS_GO);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the Alex3 video full-frame from the origin, then releases it and ends with
        /// instruction 67 and user input on.
        /// </summary>
        [State(LETS_GO)]
        public void LetsGoState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _video = InitializeVideo("Alex3");
                    // Event handlers are disposed before the video plays; TTCCorrect also calls
                    // DisposeEventHandlers before reaching this state, so on that path it runs
                    // twice.
                    DisposeEventHandlers();
                    break;
                case 1:
                    _video.Location = Point.Origin;
                    StateManager.WaitFor(_video.Play());
                    break;
                case 2:
                    // The video is released once playback finishes. Save (Let's Go) is then shown on
                    // the nav bar before the closing instruction.
                    _video.Dispose();
                    NavBar.EnableButton(NavBarButton.Save, false);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[67]));
                    break;
                case 3:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region TTC States
        /// <summary>
        /// Loads and configures the TTC media over two steps, then plays the question screen with
        /// audio 51. It then shows the book cover and highlights title, author and illustrator in
        /// turn, each with its audio.
        /// </summary>
        [State(TTC_INTRO)]
        public void TTCIntro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    LoadMediaTTC();
                    break;
                case 1:
                    _decisionButton.GraySprite = InitializeGraphic("DecisionButtonGray", _decisionButton);
                    ConfigureMediaTTC();
                    break;
                case 2:
                    HideBookCoverTTC();
                    ShowQuestionScreenTTC();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[51]));
                    break;
                case 3:
                    HideQuestionScreenTTC();
                    break;
                case 4:
                    ShowBookCoverTTC();
                    _titleTtc.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_trickingTheCrocodiles));
                    break;
                case 5:
                    _titleTtc.Unhighlight();
                    _author.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_retoldByClydieWakeField));
                    break;
                case 6:
                    _author.Unhighlight();
                    // _illustratorArt is not unhighlighted here; step 7 hides the whole cover
                    // instead.
                    _illustratorArt.Highlight();
                    StateManager.WaitFor(AudioManager.Play(_illustrator));
                    break;
                case 7:
                    HideBookCoverTTC();
                    // Steps 7 to 12 read pages 0 to 5, one per step. Each page's text gets
                    // PrepareToHighlight right before its readPage, and each readPage is passed to
                    // WaitFor before the next page.
                    PrepareToHighlight(_ttc._pages[0].PageText);
                    StateManager.WaitFor(_ttc.readPage(0));
                    break;
                case 8:
                    PrepareToHighlight(_ttc._pages[1].PageText);
                    StateManager.WaitFor(_ttc.readPage(1));
                    break;
                case 9:
                    PrepareToHighlight(_ttc._pages[2].PageText);
                    StateManager.WaitFor(_ttc.readPage(2));
                    break;
                case 10:
                    PrepareToHighlight(_ttc._pages[3].PageText);
                    StateManager.WaitFor(_ttc.readPage(3));
                    break;
                case 11:
                    PrepareToHighlight(_ttc._pages[4].PageText);
                    StateManager.WaitFor(_ttc.readPage(4));
                    break;
                case 12:
                    PrepareToHighlight(_ttc._pages[5].PageText);
                    StateManager.WaitFor(_ttc.readPage(5));
                    break;
                case 13:
                    // After the last page the book is moved off-screen rather than hidden. The TTC
                    // media are released, misc audio set 0 is loaded, and the question screen
                    // returns with both arrows enabled. _ttc stays in use: TTCSecondIncorrect
                    // later moves it back to reread a page.
                    _ttc.Location = SpriteConstants.OffscreenLocation;
                    DisposeMediaTTC();
                    LoadMiscAudio(GetMiscAudios(0));
                    ShowQuestionScreenTTC(true);
                    _arrowLeft.Enable();
                    _arrowRight.Enable();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[Z_LARGE_ILLUSTRATIONS]));
                    break;
                case 14:
                    // The question and answers A, B and C are highlighted one at a time, each
                    // unhighlighted at the start of the next step, before instruction 41 and
                    // input.
                    _questionText.Highlight();
                    StateManager.WaitFor(AudioManager.Play(GetTTCAudio(TTC_AUDIO.QUESTION)));
                    break;
                case 15:
                    _questionText.Unhighlight();
                    _answerBubble1.Highlight();
                    StateManager.WaitFor(AudioManager.Play(GetTTCAudio(TTC_AUDIO.ANSWER_A)));
                    break;
                case 16:
                    _answerBubble1.Unhighlight();
                    _answerBubble2.Highlight();
                    StateManager.WaitFor(AudioManager.Play(GetTTCAudio(TTC_AUDIO.ANSWER_B)));
                    break;
                case 17:
                    _answerBubble2.Unhighlight();
                    _answerBubble3.Highlight();
                    StateManager.WaitFor(AudioManager.Play(GetTTCAudio(TTC_AUDIO.ANSWER_C)));
                    break;
                case 18:
                    _answerBubble3.Unhighlight();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[41]));
                    break;
                case 19:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles a first wrong TTC answer. The phrase highlighted in the question depends on
        /// _setState, and step 2 must remove the same phrase, so both switches list the same cases.
        /// For example, _setState 4 marks "line up across the river"; 6 or 8 mark nothing; any
        /// other value marks "Sang Kancil's problem".
        /// </summary>
        [State(TTC_FIRST_INCORRECT)]
        public void TTCFirstIncorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    break;
                case 1:
                    switch (_setState)
                    {
                        case 4:
                            _questionText.HighlightText("line up across the river", 1, true, true, true, 0);
                            break;
                        case 6:
                        case 8:
                            break;
                        default:
                            _questionText.HighlightText("Sang Kancil's problem", 1, true, true, true, 0);
                            break;
                    }
                    // INCORRECT_1 plays while the phrase is lit; the unhighlight follows in step
                    // 2, before instruction 61.
                    StateManager.WaitFor(AudioManager.Play(GetTTCAudio(TTC_AUDIO.INCORRECT_1)));
                    break;
                case 2:
                    switch (_setState)
                    {
                        case 4:
                            _questionText.UnHighlightText("line up across the river", 1, true, true, 0);
                            break;
                        case 6:
                        case 8:
                            break;
                        default:
                            _questionText.UnHighlightText("Sang Kancil's problem", 1, true, true, 0);
                            break;
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[61]));
                    break;
                case 3:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles a second wrong TTC answer. After the incorrect sound and audios 46 and 63, the
        /// page that holds the answer is reread with the question screen hidden. The question then
        /// returns with the right answer flashing.
        /// </summary>
        [State(TTC_SECOND_INCORRECT)]
        public void TTCSecondIncorrect()
        {
            // Assigned in every branch of the switch, including default, so it is set before use.
            int pageToHighlight;
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[46]));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[63]));
                    break;
                case 3:
                    // Chooses the page by _setState: 4 gives page 2, 6 gives page 1, 8 gives page
                    // 4, and anything else gives page 0. For example, _setState 6 rereads
                    // _pages[1].
                    switch (_setState)
                    {
                        case 4:
                            pageToHighlight = 2;
                            break;
                        case 6:
                            pageToHighlight = 1;
                            break;
                        case 8:
                            pageToHighlight = 4;
                            break;
                        default:
                            pageToHighlight = 0;
                            break;
                    }
                    // Old highlights on the page are cleared before PrepareToHighlight, so the
                    // reread starts from plain text. The book is brought back on screen at (39,
                    // 15) with its pages raised to Z_VIDEO, since TTCIntro step 13 left it
                    // off-screen.
                    _ttc._pages[pageToHighlight].PageText.UnHighlightAllText();
                    HideQuestionScreenTTC();
                    _ttc.Location = new Point(39, 15);
                    _ttc._PageZindex = Z_VIDEO;
                    PrepareToHighlight(_ttc._pages[pageToHighlight].PageText);
                    StateManager.WaitFor(_ttc.readPage(pageToHighlight));
                    break;
                case 4:
                    // Only set 8 reads a second page, page 5, right after page 4, with the same
                    // clear, move and prepare steps; for other sets this step does nothing.
                    if (_setState == 8)
                    {
                        _ttc._pages[5].PageText.UnHighlightAllText();
                        HideQuestionScreenTTC();
                        _ttc.Location = new Point(39, 15);
                        _ttc._PageZindex = Z_VIDEO;
                        PrepareToHighlight(_ttc._pages[5].PageText);
                        StateManager.WaitFor(_ttc.readPage(5));
                    }
                    break;
                case 5:
                    // The book goes off-screen again before the question screen is shown, and
                    // _correctAnswer flashes during the SHOW_ANSWER instruction.
                    _ttc.Location = SpriteConstants.OffscreenLocation;
                    ShowQuestionScreenTTC(true);
                    _correctAnswer.StartFlashing();
                    StateManager.WaitFor(AudioManager.PlayInstruction(GetTTCAudio(TTC_AUDIO.SHOW_ANSWER)));
                    break;
                case 6:
                    // Instruction 48 is skipped when DataSet is 2; on other sets it follows
                    // SHOW_ANSWER.
                    if (DataSet != 2)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[48]));
                    break;
                case 7:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Handles a right TTC answer. Event handlers are cleared first, and _correctAnswer is
        /// highlighted during the correct sound. Audio 65 plays only for DataSet 2, then the
        /// CORRECT audio, and the question screen is hidden before LETS_GO.
        /// </summary>
        [State(TTC_CORRECT)]
        public void TTCCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisposeEventHandlers();
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_correctSound));
                    _correctAnswer.Highlight();
                    break;
                case 1:
                    if (DataSet == 2)
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[65]));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(GetTTCAudio(TTC_AUDIO.CORRECT)));
                    break;
                case 3:
                    HideQuestionScreenTTC();
                    StateManager.GoToState(LETS_GO);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region ISMQ Story Times
        /// <summary>
        /// Starts the ISMQ2 round with input off. Media and the intro video are set up, and the
        /// intro plays centred. Alex1 then plays full-frame over the background before the pieces
        /// are placed.
        /// </summary>
        [State(ISMQ2_INTRO)]
        public void State1_2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    LoadMediaISMQ();
                    _video = InitializeVideo("ISMQ_intro");
                    _video.Visible = true;

                    break;
                case 1:
                    _decisionButton.GraySprite = InitializeGraphic("DecisionButtonGray", _decisionButton);
                    ConfigureMediaISMQ();

                    // RegPoint is computed from Width and Height after Resize, so for 768 by 422
                    // it is (384, 211), and Location then puts that centre point at (400, 300).
                    _video.Resize(768, 422);
                    _video.RegPoint = new Point(_video.Width / 2, _video.Height / 2);
                    _video.Location = new Point(400, 300);
                    StateManager.WaitFor(_video.Play());
                    break;
                case 2:
                    // The intro video is released before _video is reassigned to Alex1, since the
                    // field holds one video at a time.
                    _video.Dispose();
                    _video = InitializeVideo("Alex1");
                    Show(_background);
                    break;
                case 3:
                    _video.Location = Point.Origin;
                    _video.ZIndex = Z_VIDEO;
                    StateManager.WaitFor(_video.Play());
                    break;
                case 4:
                    // Pieces are placed before Alex1 is released and the state changes, so they
                    // are in position when piece selection begins.
                    PlacePieces();
                    _video.Dispose();
                    StateManager.GoToState(ISMQ2_CHOOSE_PIECE_TO_EXPLAIN);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
	
        /// <summary>
        /// Prompts for a piece to explain. If any piece has been explained, instruction 14 plays
        /// and is waited on. Otherwise audio 1 is only recorded as the last instruction and nothing
        /// plays. Step 1 turns input on either way.
        /// </summary>
        [State(ISMQ2_CHOOSE_PIECE_TO_EXPLAIN)]
        public void ClickAPiece2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (AnyPiecesExplained())
                        StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[14]));
                    else
                        AudioManager.SetLastInstruction(_ismqAudios[1]);
                    break;
                case 1:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
    }
}
