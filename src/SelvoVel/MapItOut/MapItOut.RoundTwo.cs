/*
 * Runs a chain of steps for MapItOut: the ISMQ2 round from piece explanations through story
 * reading, piece questions and a second question type to LETS_GO2, then the opening states of
 * ISMQ3. Each handler is registered through a State attribute and switches on
 * StateManager.Interaction, so each case is one step; most steps hand an audio or video play
 * handle to StateManager.WaitFor, and any interaction past the last case calls RepeatInteraction.
 * Handlers share the index _selectedIndex into parallel arrays, the flag arrays _explained and
 * _answered, the _exploreMoreExplained flag and the single _video field. Some handlers move on
 * with StateManager.GoToState; others end by enabling user input and call no GoToState.
 */
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Sprites;
using System.Collections.Generic;

namespace SelvoVel.MapItOut
{
    public partial class MapItOut : Activity
    {
        /// <summary>
        /// Shows the piece at _selectedIndex in two steps: first its name with the large piece over
        /// a dim screen, then its explanation with the large illustration. It then returns to the
        /// small view and picks the next state. _selectedIndex must be valid for _explained,
        /// _largePieces, _largeIllustrations, _smallIllustrations, _pieceNames and
        /// _pieceExplanations, which are read as parallel arrays.
        /// </summary>
        [State(ISMQ2_EXPLAIN_PIECE)]
        public void ExplainPiece2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput();
                        // Flashing is stopped on every small piece, not just the selected one,
                        // before the dim screen goes up.
                        foreach (var graphic in _smallPieces)
                        {
                            graphic.StopFlashing();
                        }
                        // The flag is set before the branch in case 2, so the AllPiecesExplained
                        // check there already sees the current piece as explained.
                        _explained[_selectedIndex] = true;
                        Show(_dimScreen);
                        Show(_largePieces[_selectedIndex]);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_pieceNames[_selectedIndex]));
                    }
                    break;
                case 1:
                    {
                        Show(_largeIllustrations[_selectedIndex]);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_pieceExplanations[_selectedIndex]));
                    }
                    break;
                case 2:
                    {
                        // The dim screen and both large views are hidden. The small illustration
                        // shown here stays on screen after the state is left.
                        Hide(_dimScreen);
                        Hide(_largePieces[_selectedIndex]);
                        Hide(_largeIllustrations[_selectedIndex]);
                        Show(_smallIllustrations[_selectedIndex]);
                        if (!AllPiecesExplained()) StateManager.GoToState(ISMQ2_CHOOSE_PIECE_TO_EXPLAIN);
                        else StateManager.GoToState(ISMQ2_EXPLORE_MORE);
                    }
                    break;
                default:
                    {
                        // Any interaction number past case 2 lands here and calls
                        // RepeatInteraction instead of running a step; every handler below ends
                        // the same way.
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Reached from ExplainPiece2 once AllPiecesExplained holds. It re-enables the small pieces
        /// and user input, and it calls no GoToState itself.
        /// </summary>
        [State(ISMQ2_EXPLORE_MORE)]
        public void ExploreMore2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Button6 (Move On) is shown each time this state is entered, so the child
                        // can end the step from the nav bar.
                        NavBar.EnableButton(NavBarButton.Button6, false);
                        NavBar.LegacyShow(false);

                        // _exploreMoreExplained is also read by ExploreMore3, and nothing in these
                        // states clears it. Audio 12 therefore plays only on the first entry into
                        // either explore state; on later entries case 0 passes nothing to WaitFor.
                        if (!_exploreMoreExplained)
                        {
                            StateManager.WaitFor(AudioManager.Play(_ismqAudios[12]));
                            _exploreMoreExplained = true;
                        }

                        // Each small piece is enabled again, so any of them can be pressed after
                        // all have been explained.
                        foreach (var smallPiece in _smallPieces)
                        {
                            smallPiece.Enable();
                        }
                    }
                    break;
                case 1:
                    {
                        EnableUserInput();
                        // Instruction 13 is only stored as the last instruction here; it is not
                        // played.
                        AudioManager.SetLastInstruction(_ismqAudios[13]);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays the Alex2 video after the explain screen is hidden, then goes to ISMQ2_READ_STORY.
        /// </summary>
        [State(ISMQ2_EXPLANATION_RECAP)]
        public void ExplanationRecap2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput(); 
                        // _video is one field shared by every video step. Each of these states
                        // disposes its video in a later step before another video is assigned to
                        // the field.
                        _video = InitializeVideo("Alex2");
                    }
                    break;
                case 1:
                    {
                        // The video is positioned in the step after it is created, and the explain
                        // screen is hidden just before playback starts.
                        _video.Location = Point.Origin;
                        HideExplainScreen();
                        StateManager.WaitFor(_video.Play());
                    }
                    break;
                case 2:
                    {
                        // Disposed before the transition, so a later state can assign a new video
                        // to _video.
                        _video.Dispose();
                        StateManager.GoToState(ISMQ2_READ_STORY);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the story aloud: an opening clip, then the title and four paragraphs, each
        /// prepared with PrepareToHighlight before its audio line. It then swaps media sets and
        /// enables input without calling GoToState.
        /// </summary>
        [State(ISMQ2_READ_STORY)]
        public void ReadStory2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        ShowNotMiceStory();
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[15]));
                    }
                    break;
                case 1:
                    {
                        PrepareToHighlight(_title);
                        // _cuePointParagraph is set to the title once, and a fresh, empty
                        // occurrence tracker replaces any earlier one at the start of this
                        // read-through.
                        _cuePointParagraph = _title;
                        _occurrenceTracker = new Dictionary<string, int>();
                        StateManager.WaitFor(AudioManager.Play(_ismqMiceTitle));
                    }
                    break;
                case 2:
                    {
                        // Cases 2 to 5 repeat one pattern: paragraph N is prepared first, then the
                        // mice line of the same number plays.
                        PrepareToHighlight(_paragraph1);
                        StateManager.WaitFor(AudioManager.Play(_ismqMiceLine1));
                    }
                    break;
                case 3:
                    {
                        PrepareToHighlight(_paragraph2);
                        StateManager.WaitFor(AudioManager.Play(_ismqMiceLine2));
                    }
                    break;
                case 4:
                    {
                        PrepareToHighlight(_paragraph3);
                        StateManager.WaitFor(AudioManager.Play(_ismqMiceLine3));
                    }
                    break;
                case 5:
                    {
                        PrepareToHighlight(_paragraph4);
                        StateManager.WaitFor(AudioManager.Play(_ismqMiceLine4));
                    }
                    break;
                case 6:
                    {
                        // Clears the highlighting on whatever paragraph _cuePointParagraph holds
                        // at this point, before the closing audio 16.
                        _cuePointParagraph.UnHighlightAllText();
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[16]));
                    }
                    break;
                case 7:
                    {
                        // The story map icon moves to (5, 57). Then DisposeMediaISMQ0 runs before
                        // LoadMediaISMQ1, in a step that passes nothing to WaitFor.
                        _storyMapIcon.Location = new Point(5, 57);
                        DisposeMediaISMQ0();
                        LoadMediaISMQ1();
                    }
                    break;
                case 8:
                    {
                        // Input is enabled and instruction 17 plays. No GoToState follows, so
                        // later interactions only repeat, and leaving this state is up to code
                        // outside this method.
                        EnableUserInput();
                        StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[17]));
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Stops the story map icon flashing and hides it, plays instruction 18, then enables
        /// input.
        /// </summary>
        [State(ISMQ2_CHOOSE_PIECE_TO_ANSWER)]
        public void ChoosePieceToAnswer2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        _storyMapIcon.StopFlashing();
                        _storyMapIcon.Visible = false;
                        DisableUserInput();
                        // Unlike most steps, the instruction's play handle is not passed to
                        // WaitFor.
                        AudioManager.PlayInstruction(_ismqAudios[18]);
                    }
                    break;
                case 1:
                    {
                        EnableUserInput();
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays the answer prompt for the piece at _selectedIndex, then enables input.
        /// IncorrectPiece2 returns here, so the prompt plays again after each wrong try.
        /// </summary>
        [State(ISMQ2_WAIT_FOR_ANSWER_PIECE)]
        public void WaitForAnswerPiece2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput();
                        AudioManager.PlayInstruction(_answerPiecePrompts[_selectedIndex]);
                    }
                    break;
                case 1:
                    {
                        EnableUserInput();
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays the incorrect sound in one step, then goes back to ISMQ2_WAIT_FOR_ANSWER_PIECE in
        /// the next.
        /// </summary>
        [State(ISMQ2_INCORRECT_PIECE)]
        public void IncorrectPiece2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    }
                    break;
                case 1:
                    {
                        StateManager.GoToState(ISMQ2_WAIT_FOR_ANSWER_PIECE);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Narrows the choice to the selected test text. Other unanswered texts are cut off, a hint
        /// for the target plays, and only the target is made pressable and set flashing.
        /// </summary>
        [State(ISMQ2_FORCE_CORRECT_PIECE)]
        public void ForceCorrectPiece2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput();
                        // Example: with four test texts, _answered = [true, false, false, false]
                        // and _selectedIndex = 2, indices 1 and 3 lose both handlers, turn gray
                        // and are disabled. Index 0 is skipped because it is answered, and index 2
                        // because it is the target. _answered must be at least as long as
                        // _testText.
                        for (var i = 0; i < _testText.Length; i++)
                            if (!_answered[i] && i != _selectedIndex)
                            {
                                _testText[i].PressBegan -= TestTextPressBegan;
                                _testText[i].Pressed -= TestTextPressed;
                                _testText[i]._Gray();
                                _testText[i].Disable();
                            }

                        // The close button is disabled as well, and no step in this state enables
                        // it again.
                        Disable(_closeButton);
                        StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    }
                    break;
                case 1:
                    {
                        // The hint comes from _pieceHints at the same index as the target.
                        StateManager.WaitFor(AudioManager.Play(_pieceHints[_selectedIndex]));
                    }
                    break;
                case 2:
                    {
                        _testText[_selectedIndex].StartFlashing();
                        // The handlers are removed and attached again here, so the target keeps
                        // exactly one subscription even if it was unsubscribed earlier.
                        _testText[_selectedIndex].PressBegan -= TestTextPressBegan;
                        _testText[_selectedIndex].Pressed -= TestTextPressed;
                        _testText[_selectedIndex].PressBegan += TestTextPressBegan;
                        _testText[_selectedIndex].Pressed += TestTextPressed;
                        // _Ungray and Enable reverse what case 0 applies to the other texts, so
                        // the target ends up normal and pressable whatever was done to it earlier.
                        _testText[_selectedIndex]._Ungray();
                        _testText[_selectedIndex].Enable();
                        StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[75]));
                    }
                    break;
                case 3:
                    {
                        EnableUserInput();
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Records the answer at _selectedIndex and plays feedback. It then replaces the test
        /// screen with the piece's display text and either returns to choosing or moves on.
        /// </summary>
        [State(ISMQ2_CORRECT_PIECE)]
        public void CorrectPiece2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput();
                        // The flag is set first, so both AllAnswered checks in cases 4 and 5 count
                        // this answer.
                        _answered[_selectedIndex] = true;
                        _testText[_selectedIndex].Highlight();
                        StateManager.WaitFor(AudioManager.Play(_correctSound));
                    }
                    break;
                case 1:
                    {
                        // Feedback plays over three awaited steps: the correct sound, the shared
                        // audio 29, then the reinforcer for this piece.
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[29]));
                    }
                    break;
                case 2:
                    {
                        StateManager.WaitFor(AudioManager.Play(_answerReinforcers[_selectedIndex]));
                    }
                    break;
                case 3:
                    {
                        // The test screen is hidden and the piece's display text is shown. The
                        // highlight added in case 0 is removed in the same step.
                        HideTestPieceScreen();
                        Show(_displayText[_selectedIndex]);
                        _testText[_selectedIndex].Unhighlight();
                    }
                    break;
                case 4:
                    {
                        // Only when all pieces are answered does this step dispose the ISMQ1 media
                        // and load misc audio set 2; otherwise it does nothing. The transition
                        // waits for the next interaction.
                        if (AllAnswered())
                        {
                            DisposeMediaISMQ1();
                            LoadMiscAudio(GetMiscAudios(2));
                        }
                    }
                    break;
                case 5:
                    {
                        if (AllAnswered()) StateManager.GoToState(ISMQ2_ANOTHER_TYPE_OF_QUESTION);
                        else StateManager.GoToState(ISMQ2_CHOOSE_PIECE_TO_ANSWER);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Introduces the second question type on the story screen. It places and voices the
        /// question bubble and then three answer bubbles one after another, shows the decision
        /// button disabled, and moves to ISMQ2_WAIT_FOR_ANSWER_ANOTHER.
        /// </summary>
        [State(ISMQ2_ANOTHER_TYPE_OF_QUESTION)]
        public void AnotherTypeOfQuestion2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput();
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[35]));
                    }
                    break;
                case 1:
                    {
                        HideChoosePieceToAnswerScreen();
                        ShowNotMiceStory();
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[36]));
                    }
                    break;
                case 2:
                    {
                        // The question bubble is placed and raised to Z_VIDEO before its audio.
                        // Highlight is called after the play handle goes to WaitFor, and the next
                        // step removes it, so each bubble is the highlighted one for a single
                        // step.
                        _questionBubble.Location = new Point(151, 26);
                        _questionBubble.ZIndex = Z_VIDEO;
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[104]));
                        _questionBubble.Highlight();
                    }
                    break;
                case 3:
                    {
                        _questionBubble.Unhighlight();
                        // The answer bubbles sit in a row at y = 388, with x = 34, 240 and 450.
                        // Each step unhighlights the previous bubble before placing, voicing and
                        // highlighting the next one.
                        _answerBubble1.Location = new Point(34, 388);
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[107]));
                        _answerBubble1.Highlight();
                    }
                    break;
                case 4:
                    {
                        _answerBubble1.Unhighlight();
                        _answerBubble2.Location = new Point(240, 388);
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[108]));
                        _answerBubble2.Highlight();
                    }
                    break;
                case 5:
                    {
                        _answerBubble2.Unhighlight();
                        _answerBubble3.Location = new Point(450, 388);
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[109]));
                        _answerBubble3.Highlight();
                    }
                    break;
                case 6:
                    {
                        _answerBubble3.Unhighlight();
                        // The decision button is disabled before it is shown and placed at (362,
                        // 485); nothing in this state enables it.
                        Disable(_decisionButton);
                        Show(_decisionButton);
                        _decisionButton.Location = new Point(362, 485);
                        // This step passes nothing to WaitFor and changes state directly.
                        StateManager.GoToState(ISMQ2_WAIT_FOR_ANSWER_ANOTHER);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays instruction 41 and then enables input. The next transition comes from outside this
        /// method.
        /// </summary>
        [State(ISMQ2_WAIT_FOR_ANSWER_ANOTHER)]
        public void WaitForAnswerAnother2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[41]));
                    }
                    break;
                case 1:
                    {
                        EnableUserInput();
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles a wrong choice. It replays the second paragraph with a highlight, then leaves
        /// the second answer bubble as the only enabled bubble.
        /// </summary>
        [State(ISMQ2_INCORRECT_ANOTHER)]
        public void IncorrectAnother2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput();
                        // The decision button is disabled first. The next three awaited steps play
                        // the incorrect sound, audio 46 and audio 63.
                        Disable(_decisionButton);
                        StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    }
                    break;
                case 1:
                    {
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[46]));
                    }
                    break;
                case 2:
                    {
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[63]));
                    }
                    break;
                case 3:
                    {
                        // Paragraph 2 gets an orange highlight (RGB 255, 165, 0) on the given
                        // sentence while its mice line plays.
                        _paragraph2.SetHighlightColor(255, 165, 0);
                        _paragraph2.HighlightText("\"What can I do about these mice?\" he asked his wife. \"We should find some cats to live with us. They will get rid of the mice,\" she said.", 1, false);
                        StateManager.WaitFor(AudioManager.Play(_ismqMiceLine2));
                    }
                    break;
                case 4:
                    {
                        // The highlight from the previous step is cleared before instruction 48.
                        _paragraph2.UnHighlightAllText();
                        StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[48]));
                        // Bubble 2 flashes and is enabled while bubbles 1 and 3 are disabled, so
                        // bubble 2 is the only bubble left enabled. CorrectAnother2 stops this
                        // flashing.
                        _answerBubble2.StartFlashing();
                        Disable(_answerBubble1, true);
                        Disable(_answerBubble3, true);
                        _answerBubble2.Enable();
                    }
                    break;
                case 5:
                    {
                        EnableUserInput();
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Confirms the answer on bubble 2 and plays the correct sound and audio 117. It then
        /// clears the question screen and goes to LETS_GO2.
        /// </summary>
        [State(ISMQ2_CORRECT_ANOTHER)]
        public void CorrectAnother2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // StopFlashing runs before Highlight on every entry, whether or not
                        // IncorrectAnother2 set bubble 2 flashing.
                        _answerBubble2.StopFlashing();
                        _answerBubble2.Highlight();
                        DisableUserInput();
                        Hide(_decisionButton);
                        StateManager.WaitFor(AudioManager.Play(_correctSound));
                    }
                    break;
                case 1:
                    {
                        StateManager.WaitFor(AudioManager.Play(_ismqAudios[117]));
                    }
                    break;
                case 2:
                    {
                        // All four bubbles and the story screen are hidden in one step, and the
                        // transition happens in the next step.
                        Hide(_answerBubble1);
                        Hide(_answerBubble2);
                        Hide(_answerBubble3);
                        Hide(_questionBubble);
                        HideStoryScreen();
                    }
                    break;
                case 3:
                    {
                        StateManager.GoToState(LETS_GO2);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays the Alex3 video, then shows the nav bar with Button7, plays instruction 67 and
        /// enables input. It calls no GoToState.
        /// </summary>
        [State(LETS_GO2)]
        public void LetsGoState2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        _video = InitializeVideo("Alex3");
                        // DisposeEventHandlers runs in the same step that creates the video,
                        // before playback starts.
                        DisposeEventHandlers();
                    }
                    break;
                case 1:
                    {
                        _video.Location = Point.Origin;
                        StateManager.WaitFor(_video.Play());
                    }
                    break;
                case 2:
                    {
                        // The video is disposed before the nav bar is shown and the instruction
                        // plays.
                        _video.Dispose();
                        NavBar.EnableButton(NavBarButton.Button7, false);
                        NavBar.LegacyShow(false);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[67]));
                    }
                    break;
                case 3:
                    {
                        EnableUserInput();
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the ISMQ3 round. It loads and configures media, plays the intro video around a set
        /// centre point, then plays Alex1 over the background. Finally it places the pieces and
        /// goes to ISMQ3_CHOOSE_PIECE_TO_EXPLAIN.
        /// </summary>
        [State(ISMQ3_INTRO)]
        public void State1_3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput();
                        LoadMediaISMQ();
                        _video = InitializeVideo("ISMQ_intro");
                        _video.Visible = true;
                    }
                    break;
                case 1:
                    {
                        // The decision button's gray sprite is created before ConfigureMediaISMQ
                        // runs.
                        _decisionButton.GraySprite = InitializeGraphic("DecisionButtonGray", _decisionButton, false, true);
                        ConfigureMediaISMQ();
                        _video.Resize(768, 422, true);
                        // RegPoint is set to the centre of the resized video before Location is
                        // set. If Width and Height read back as 768 and 422 after Resize, RegPoint
                        // is (384, 211), and that point is what Location (400, 300) refers to.
                        _video.RegPoint = new Point(_video.Width / 2, _video.Height / 2);
                        _video.Location = new Point(400, 300);
                        StateManager.WaitFor(_video.Play());
                    }
                    break;
                case 2:
                    {
                        // The intro video is disposed before _video is reused for Alex1, and the
                        // background is shown in the same step.
                        _video.Dispose();
                        _video = InitializeVideo("Alex1");
                        Show(_background);
                    }
                    break;
                case 3:
                    {
                        _video.Location = Point.Origin;
                        // Alex1 plays from the origin, raised to Z_VIDEO.
                        _video.ZIndex = Z_VIDEO;
                        StateManager.WaitFor(_video.Play());
                    }
                    break;
                case 4:
                    {
                        // PlacePieces runs before the video is disposed and the state changes.
                        PlacePieces();
                        _video.Dispose();
                        StateManager.GoToState(ISMQ3_CHOOSE_PIECE_TO_EXPLAIN);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Asks for a piece to be chosen, then enables input.
        /// </summary>
        [State(ISMQ3_CHOOSE_PIECE_TO_EXPLAIN)]
        public void ClickAPiece3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Once any piece is explained, instruction 14 plays and is awaited. While
                        // none is explained, instruction 1 is only stored as the last instruction,
                        // and nothing plays in this step.
                        if (AnyPiecesExplained()) StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[14]));
                        else AudioManager.SetLastInstruction(_ismqAudios[1]);
                    }
                    break;
                case 1:
                    {
                        EnableUserInput();
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs the same steps as ExplainPiece2, on the same _explained flags and parallel arrays.
        /// It returns to ISMQ3_CHOOSE_PIECE_TO_EXPLAIN, or goes on to ISMQ3_EXPLORE_MORE once
        /// AllPiecesExplained holds.
        /// </summary>
        [State(ISMQ3_EXPLAIN_PIECE)]
        public void ExplainPiece3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput();
                        foreach (var graphic in _smallPieces)
                        {
                            graphic.StopFlashing();
                        }
                        // The flag is set before the check in case 2, so the current piece already
                        // counts as explained there.
                        _explained[_selectedIndex] = true;
                        Show(_dimScreen);
                        Show(_largePieces[_selectedIndex]);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_pieceNames[_selectedIndex]));
                    }
                    break;
                case 1:
                    {
                        Show(_largeIllustrations[_selectedIndex]);
                        StateManager.WaitFor(AudioManager.PlayInstruction(_pieceExplanations[_selectedIndex]));
                    }
                    break;
                case 2:
                    {
                        Hide(_dimScreen);
                        Hide(_largePieces[_selectedIndex]);
                        Hide(_largeIllustrations[_selectedIndex]);
                        Show(_smallIllustrations[_selectedIndex]);
                        if (!AllPiecesExplained()) StateManager.GoToState(ISMQ3_CHOOSE_PIECE_TO_EXPLAIN);
                        else StateManager.GoToState(ISMQ3_EXPLORE_MORE);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirrors ExploreMore2. Because _exploreMoreExplained is shared, audio 12 is skipped here
        /// if ExploreMore2 already played it.
        /// </summary>
        [State(ISMQ3_EXPLORE_MORE)]
        public void ExploreMore3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Button6 is enabled and the nav bar shown on every entry, as in
                        // ExploreMore2.
                        NavBar.EnableButton(NavBarButton.Button6, false);
                        NavBar.LegacyShow(false);

                        if (!_exploreMoreExplained)
                        {
                            StateManager.WaitFor(AudioManager.Play(_ismqAudios[12]));
                            _exploreMoreExplained = true;
                        }

                        foreach (var smallPiece in _smallPieces)
                        {
                            smallPiece.Enable();
                        }
                    }
                    break;
                case 1:
                    {
                        EnableUserInput();
                        AudioManager.SetLastInstruction(_ismqAudios[13]);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs the same Alex2 video steps as ExplanationRecap2, ending in ISMQ3_READ_STORY.
        /// </summary>
        [State(ISMQ3_EXPLANATION_RECAP)]
        public void ExplanationRecap3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput(); 
                        _video = InitializeVideo("Alex2");
                    }
                    break;
                case 1:
                    {
                        _video.Location = Point.Origin;
                        HideExplainScreen();
                        StateManager.WaitFor(_video.Play());
                    }
                    break;
                case 2:
                    {
                        // The video is disposed before the transition, so _video is free for a
                        // later video state.
                        _video.Dispose();
                        StateManager.GoToState(ISMQ3_READ_STORY);
                    }
                    break;
                default:
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;
            }
        }
    }
}
