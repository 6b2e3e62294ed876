/*
 * Runs the fourth story-map round as a chain of numbered states, and handles the presses and audio
 * events that move the activity between states. Each state method switches on
 * StateManager.Interaction and runs one step per interaction, often passing a playing audio to
 * StateManager.WaitFor. An interaction number past a state's last case goes to
 * StateManager.RepeatInteraction. Reading the story relies on shared fields: ReadStory4 sets
 * _cuePointParagraph and a fresh _occurrenceTracker, and HighlightCuePoint then uses them with
 * _cueIndex and _wordsInLine to highlight each spoken word. Press handlers record _selectedIndex
 * or _answerSubmission and change state, and DecisionButtonPressed picks its follow-up from the
 * raw state number.
 */
using ValneRex.Attributes;
using System;
using System.Linq;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Enum;
using ValneRex.Sprites;
using ValneRex;
using ValneRex.Event;
using QuaviTix;
using System.Collections.Generic;

namespace SelvoVel.MapItOut
{
    public partial class MapItOut : Activity
    {
        #region State Methods

        #region ISMQ
        [State(ISMQ4_READ_STORY)]
        public void ReadStory4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    ShowOldDogStory();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[15]));
                    break;
                case 1:
                    PrepareToHighlight(_title);
                    _cuePointParagraph = _title;
                    // The tracker is reset only here, once per reading, so HighlightCuePoint
                    // counts each word across the title and all four paragraphs.
                    _occurrenceTracker = new Dictionary<string, int>();
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogTitle));
                    break;
                case 2:
                    PrepareToHighlight(_paragraph1);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine1));
                    break;
                case 3:
                    PrepareToHighlight(_paragraph1);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine2));
                    break;
                case 4:
                    PrepareToHighlight(_paragraph1);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine3));
                    break;
                case 5:
                    PrepareToHighlight(_paragraph2);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine4));
                    break;
                case 6:
                    PrepareToHighlight(_paragraph2);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine5));
                    break;
                case 7:
                    PrepareToHighlight(_paragraph2);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine6));
                    break;
                case 8:
                    PrepareToHighlight(_paragraph3);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine7));
                    break;
                case 9:
                    PrepareToHighlight(_paragraph3);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine8));
                    break;
                case 10:
                    PrepareToHighlight(_paragraph4);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine9));
                    break;
                case 11:
                    PrepareToHighlight(_paragraph4);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine10));
                    break;
                case 12:
                    PrepareToHighlight(_paragraph4);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine11));
                    break;
                case 13:
                    PrepareToHighlight(_paragraph4);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine12));
                    break;
                case 14:
                    // Clears whatever highlight is still on the current cue paragraph before the
                    // closing audio plays.
                    _cuePointParagraph.UnHighlightAllText();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[16]));
                    break;
                case 15:
                    _storyMapIcon.Location = new Point(5, 57);
                    // The first media set is disposed before the second is loaded.
                    DisposeMediaISMQ0();
                    LoadMediaISMQ1();
                    break;
                case 16:
                    EnableUserInput(15000);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[17]));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Hides the story map icon and plays the instruction without passing it to WaitFor, so
        /// step 1 does not wait for that audio before enabling input. A map piece pressed in this
        /// state is routed by MapPieceButton to the test screen.
        /// </summary>
        [State(ISMQ4_CHOOSE_PIECE_TO_ANSWER)]
        public void ChoosePieceToAnswer4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _storyMapIcon.StopFlashing();
                    _storyMapIcon.Visible = false;
                    DisableUserInput();
                    AudioManager.PlayInstruction(_ismqAudios[18]);
                    break;
                case 1:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the prompt for the piece picked in MapPieceButton. _selectedIndex must already be
        /// set, and IncorrectPiece4 comes back here so the same prompt is heard again.
        /// </summary>
        [State(ISMQ4_WAIT_FOR_ANSWER_PIECE)]
        public void WaitForAnswerPiece4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    AudioManager.PlayInstruction(_answerPiecePrompts[_selectedIndex]);
                    break;
                case 1:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// A wrong pick plays the incorrect sound and then returns to ISMQ4_WAIT_FOR_ANSWER_PIECE
        /// for another try at the same piece.
        /// </summary>
        [State(ISMQ4_INCORRECT_PIECE)]
        public void IncorrectPiece4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    break;
                case 1:
                    StateManager.GoToState(ISMQ4_WAIT_FOR_ANSWER_PIECE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Steers the child to the right text. Step 0 detaches, grays and disables every unanswered
        /// test text except the selected one. Step 1 plays that piece's hint. Step 2 flashes the
        /// selected text and makes it pressable again. Step 3 opens input.
        /// </summary>
        [State(ISMQ4_FORCE_CORRECT_PIECE)]
        public void ForceCorrectPiece4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // _testText and _answered are indexed in parallel by piece index. Answered
                    // entries and the selected entry are left untouched by this loop.
                    for (int i = 0; i < _testText.Length; i++)
                    {
                        if (!_answered[i] && i != _selectedIndex)
                        {
                            _testText[i].PressBegan -= new EventHandler<PressEventArgs>(this.TestTextPressBegan);
                            _testText[i].Pressed -= new EventHandler<PressEventArgs>(this.TestTextPressed);
                            _testText[i]._Gray();
                            _testText[i].Disable();
                        }
                    }
                    // The close button is disabled during the forced answer, so the test screen
                    // cannot be left before the right text is chosen.
                    Disable(_closeButton, true);
                    StateManager.WaitFor(AudioManager.Play(_incorrectSound));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_pieceHints[_selectedIndex]));
                    break;
                case 2:
                    _testText[_selectedIndex].StartFlashing();
                    // The selected piece has its handlers detached and added again, so it holds
                    // exactly one pair whether or not it still held them from setup.
                    _testText[_selectedIndex].PressBegan -= new EventHandler<PressEventArgs>(this.TestTextPressBegan);
                    _testText[_selectedIndex].Pressed -= new EventHandler<PressEventArgs>(this.TestTextPressed);
                    _testText[_selectedIndex].PressBegan += new EventHandler<PressEventArgs>(this.TestTextPressBegan);
                    _testText[_selectedIndex].Pressed += new EventHandler<PressEventArgs>(this.TestTextPressed);
                    _testText[_selectedIndex]._Ungray();
                    _testText[_selectedIndex].Enable();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[75]));
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Rewards a correct piece. Step 0 records it, steps 1 and 2 play praise and that piece's
        /// reinforcer, and step 3 swaps the test screen for the piece's display text. Steps 4 and 5
        /// check AllAnswered: once every piece is done, the media is swapped and the round moves to
        /// the other question type. Otherwise it goes back to choosing a piece.
        /// </summary>
        [State(ISMQ4_CORRECT_PIECE)]
        public void CorrectPiece4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Marked before AllAnswered is checked in steps 4 and 5. Later
                    // ForceCorrectPiece4 loops also treat this piece as done and leave it alone.
                    _answered[_selectedIndex] = true;
                    _testText[_selectedIndex].Highlight();
                    StateManager.WaitFor(AudioManager.Play(_correctSound));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[29]));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_answerReinforcers[_selectedIndex]));
                    break;
                case 3:
                    HideTestPieceScreen();
                    Show(_displayText[_selectedIndex]);
                    _testText[_selectedIndex].Unhighlight();
                    break;
                case 4:
                    if (AllAnswered())
                    {
                        DisposeMediaISMQ1();
                        // Only runs when the last piece has been answered, so the media for the
                        // next part is loaded one step before the state change in step 5.
                        LoadMiscAudio(GetMiscAudios(2));
                    }
                    break;
                case 5:
                    if (AllAnswered())
                    {
                        StateManager.GoToState(ISMQ4_ANOTHER_TYPE_OF_QUESTION);
                    }
                    else
                    {
                        StateManager.GoToState(ISMQ4_CHOOSE_PIECE_TO_ANSWER);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shows the story again and introduces the question and its three answer bubbles one per
        /// step. Each bubble is placed and highlighted after its audio starts, and unhighlighted at
        /// the start of the next step. Step 6 shows the decision button in a disabled state and
        /// moves on to wait for an answer.
        /// </summary>
        [State(ISMQ4_ANOTHER_TYPE_OF_QUESTION)]
        public void AnotherTypeOfQuestion4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[129]));
                    break;
                case 1:
                    HideChoosePieceToAnswerScreen();
                    ShowOldDogStory();
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[36]));
                    break;
                case 2:
                    _questionBubble.Location = new Point(116, 26);
                    _questionBubble.ZIndex = Z_VIDEO;
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[106]));
                    // Highlight is called after WaitFor is given the audio, so the bubble stays
                    // lit while its audio plays, until the next step unhighlights it.
                    _questionBubble.Highlight();
                    break;
                case 3:
                    _questionBubble.Unhighlight();
                    _answerBubble1.Location = new Point(34, 398);
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[113]));
                    _answerBubble1.Highlight();
                    break;
                case 4:
                    _answerBubble1.Unhighlight();
                    _answerBubble2.Location = new Point(247, 398);
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[114]));
                    _answerBubble2.Highlight();
                    break;
                case 5:
                    _answerBubble2.Unhighlight();
                    _answerBubble3.Location = new Point(460, 398);
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[115]));
                    _answerBubble3.Highlight();
                    break;
                case 6:
                    _answerBubble3.Unhighlight();
                    // The button is disabled before it is shown. The press handlers in this file
                    // call Enable(_decisionButton) once a choice has been made.
                    Disable(_decisionButton);
                    Show(_decisionButton);
                    _decisionButton.Location = new Point(362, 485);
                    StateManager.GoToState(ISMQ4_WAIT_FOR_ANSWER_ANOTHER);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the instruction and waits for it, then enables input so the child can pick a
        /// bubble.
        /// </summary>
        [State(ISMQ4_WAIT_FOR_ANSWER_ANOTHER)]
        public void WaitForAnswerAnother4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[41]));
                    break;
                case 1:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Remediation after a wrong bubble. It plays two explanation audios, then re-reads three
        /// story lines, highlighting each sentence in its paragraph. Step 6 flashes _answerBubble3
        /// and disables the other two, so the third bubble is the only choice left. Step 7 reopens
        /// input.
        /// </summary>
        [State(ISMQ4_INCORRECT_ANOTHER)]
        public void IncorrectAnother4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // The decision button is disabled again so it cannot be pressed until a bubble
                    // is picked.
                    Disable(_decisionButton);
                    StateManager.WaitFor(AudioManager.Play(_incorrectSound));

                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[46]));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[63]));
                    break;
                case 3:
                    _paragraph1.SetHighlightColor(255, 165, 0);
                    _paragraph1.HighlightText("An old dog walked through a park, shivering with cold.", 1, false, true, true, 0);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine1));
                    break;
                case 4:
                    // Each step clears the previous sentence's highlight before setting up the
                    // next one, so only one sentence is lit at a time.
                    _paragraph1.UnHighlightAllText();
                    _paragraph3.SetHighlightColor(255, 165, 0);
                    _paragraph3.HighlightText("On the other side of the gate, a boy was playing.", 1, false, true, true, 0);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine7));
                    break;
                case 5:
                    _paragraph3.UnHighlightAllText();
                    _paragraph3.SetHighlightColor(255, 165, 0);
                    _paragraph3.HighlightText("He opened the gate and took the dog to his home, where there was a warm fireplace and a soft rug.", 1, false, true, true, 0);
                    StateManager.WaitFor(AudioManager.Play(_ismqOldDogLine8));
                    break;
                case 6:
                    _paragraph3.UnHighlightAllText();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[48]));
                    _answerBubble3.StartFlashing();
                    Disable(_answerBubble1, true);
                    Disable(_answerBubble2, true);
                    _answerBubble3.Enable();
                    break;
                case 7:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Step 0 stops the flashing that IncorrectAnother4 may have started and highlights the
        /// third bubble as the answer. Then praise plays, step 3 hides the bubbles, the question
        /// and the story screen, and step 4 goes to LETS_GO4.
        /// </summary>
        [State(ISMQ4_CORRECT_ANOTHER)]
        public void CorrectAnother4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _answerBubble3.StopFlashing();
                    _answerBubble3.Highlight();
                    DisableUserInput();
                    Hide(_decisionButton);
                    StateManager.WaitFor(AudioManager.Play(_correctSound));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[65]));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_ismqAudios[127]));
                    break;
                case 3:
                    Hide(_answerBubble1);
                    Hide(_answerBubble2);
                    Hide(_answerBubble3);
                    Hide(_questionBubble);
                    HideStoryScreen();
                    break;
                case 4:
                    StateManager.GoToState(LETS_GO4);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Step 0 creates the video and disposes the event handlers, step 1 plays it full screen at
        /// the origin and waits, and step 2 disposes it before showing the nav bar.
        /// </summary>
        [State(LETS_GO4)]
        public void LetsGoState4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _video = InitializeVideo("Alex3", null, true);
                    DisposeEventHandlers();
                    break;
                case 1:
                    _video.Location = global::QuaviTix.Point.Origin;
                    StateManager.WaitFor(_video.Play());
                    break;
                case 2:
                    // After the video, Prev (Let's Go) is enabled and the nav bar shown; the Prev
                    // highlight is driven by the ISMQ_67 audio events below.
                    _video.Dispose();
                    NavBar.EnableButton(NavBarButton.Prev, false);
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ismqAudios[67]));
                    break;
                case 3:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #endregion

        #region HighlightCuePoints
        /// <summary>
        /// Cue point handler for the reading. It clears the paragraph's highlight, turns the cue
        /// into a lowercase word, counts how often that word has been cued so far, and highlights
        /// that occurrence. For example, cues "the", "dog", "the" give counts 1, 1, 2, so the third
        /// cue lights the second "the". It needs _cuePointParagraph and _occurrenceTracker to be
        /// set, as ReadStory4 step 1 does.
        /// </summary>
        public void HighlightCuePoint(object sender, CuePointReachedEventArgs e)
        {
            _cuePointParagraph.UnHighlightAllText();
            string wordMatch = GetHighlightWord(e.Text.ToLower());
            if (_occurrenceTracker.ContainsKey(wordMatch))
            {
                _occurrenceTracker[wordMatch] = _occurrenceTracker[wordMatch] + 1;
            }
            else
            {
                _occurrenceTracker.Add(wordMatch, 1);
            }
            _cuePointParagraph.HighlightText(wordMatch, _occurrenceTracker[wordMatch], true, true, true);
        }

        private string GetHighlightWord(string text)
        {
            // A text is a positional cue when it is "cue" followed by a space or a digit, such as
            // "cue 4" or "cue4". "cue" on its own, or "cues", fails this test and is returned
            // unchanged.
            if (text.StartsWith("cue") && text.Length > 3 && (text[3] == ' ' || (text[3] >= '0' && text[3] <= '9')))
            {
                _cueIndex += 1;
                // _cueIndex moves forward before any read, so each cue takes the next word after
                // the last one used. The loop steps over tokens that SkipWord treats as
                // punctuation. For example, with words ["Old", "dog", ",", "ran"] and _cueIndex 1,
                // the next cue moves to 2, skips ",", and returns "ran".
                while (_cueIndex < _wordsInLine.Length && SkipWord(_cueIndex))
                {
                    _cueIndex += 1;
                }
                // The word is lowercased and stripped of , . ? ! ' and " to match the lowercase
                // keys and plain words HighlightText searches for. "Dog," becomes "dog".
                return _wordsInLine[_cueIndex].ToLower().Replace(",", "").Replace(".", "").Replace("?", "").Replace("!", "").Replace("'", "").Replace("\"", "");

            }
            else
            {
                return text;
            }
        }

        /// <summary>
        /// Returns true past the end of _wordsInLine, which ends the loop in GetHighlightWord. It
        /// also returns true for a token that is a substring of the punctuation string, such as ","
        /// or "?". A word with punctuation attached, such as "dog,", is not a substring, so it is
        /// kept and later stripped.
        /// </summary>
        private bool SkipWord(int wordPosition)
        {
            if (!(wordPosition < _wordsInLine.Length))
            {
                return true;
            }
            return (",'?\"!.".Contains(_wordsInLine[wordPosition]));
        }
        #endregion

        #region Flashing
        /// <summary>
        /// Ties visual cues to particular audios by name. MoveOn is highlighted during ISMQ_12 and
        /// ISMQ_13, the story map icon flashes during ISMQ_17, and Prev is highlighted during
        /// ISMQ_67. The stopped handler below undoes each one. The base handler runs after the
        /// switch.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "ISMQ_12":
                case "ISMQ_13":
                    NavBar.Highlight(NavBarButton.MoveOn);
                    break;
                case "ISMQ_17":
                    _storyMapIcon.StartFlashing();
                    break;
                case "ISMQ_67":
                    NavBar.Highlight(NavBarButton.Prev);
                    break;
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.Audio.AudioName)
            {
                case "ISMQ_12":
                case "ISMQ_13":
                    NavBar.Unhighlight(NavBarButton.MoveOn);
                    break;
                case "ISMQ_17":
                    _storyMapIcon.StopFlashing();
                    break;
                case "ISMQ_67":
                    NavBar.Unhighlight(NavBarButton.Prev);
                    break;
            }
            base.AudioManager_AudioStopped(sender, e);
        }
        #endregion


        #region OnMoveOnButton
        /// <summary>
        /// Goes to a recap state only from a round's explore-more state. DataSet 3, 5 and 7 select
        /// rounds two, three and four, and 1 or any other value selects the first round. For
        /// example, DataSet 7 in ISMQ4_EXPLORE_MORE goes to ISMQ4_EXPLANATION_RECAP. MoveOn is
        /// disabled in every case before the base handler runs.
        /// </summary>
        public override void OnMoveOnButton()
        {
            switch (DataSet)
            {
                case 3:
                    if (StateManager.State == ISMQ2_EXPLORE_MORE)
                    {
                        StateManager.GoToState(ISMQ2_EXPLANATION_RECAP);
                    }
                    break;
                case 5:
                    if (StateManager.State == ISMQ3_EXPLORE_MORE)
                    {
                        StateManager.GoToState(ISMQ3_EXPLANATION_RECAP);
                    }
                    break;
                case 7:
                    if (StateManager.State == ISMQ4_EXPLORE_MORE)
                    {
                        StateManager.GoToState(ISMQ4_EXPLANATION_RECAP);
                    }
                    break;
                case 1:
                default:
                    if (StateManager.State == ISMQ_EXPLORE_MORE)
                    {
                        StateManager.GoToState(ISMQ_EXPLANATION_RECAP);
                    }
                    break;
            }
            NavBar.DisableButton(NavBarButton.MoveOn, true);
            base.OnMoveOnButton();
        }
        #endregion

        #region Button Press Methods
        /// <summary>
        /// Wires one map piece through closures that capture mapPiece and index. Each call adds
        /// another set of handlers, so it is meant to run once per piece. A press is highlighted
        /// from PressBegan until PressEnded.
        /// </summary>
        private void MapPieceButton(IGraphic mapPiece, int index)
        {
            mapPiece.PressBegan += (sender, e) =>
            {
                mapPiece.Highlight();
            };
            mapPiece.PressEnded += (sender, e) =>
            {
                mapPiece.Unhighlight();
            };
            mapPiece.Pressed += (sender, e) =>
            {
                mapPiece.Unhighlight();
                e.Continue = false;
                // Set before any state change, because the next states index prompts, hints and
                // answers by _selectedIndex.
                _selectedIndex = index;
                // While a round waits for a piece to explain, the pressed piece is explained (each
                // round's explain state is its choose state + 10).
                var state = StateManager.State;
                if (state == ISMQ_CHOOSE_PIECE_TO_EXPLAIN || state == ISMQ2_CHOOSE_PIECE_TO_EXPLAIN
                    || state == ISMQ3_CHOOSE_PIECE_TO_EXPLAIN || state == ISMQ4_CHOOSE_PIECE_TO_EXPLAIN)
                {
                    StateManager.GoToState(state + 10);
                    return;
                }
                // While a round waits for a piece to answer, the pressed piece's test screen opens
                // and the round waits for its answer (its choose state + 100).
                if (state == ISMQ_CHOOSE_PIECE_TO_ANSWER || state == ISMQ2_CHOOSE_PIECE_TO_ANSWER
                    || state == ISMQ3_CHOOSE_PIECE_TO_ANSWER || state == ISMQ4_CHOOSE_PIECE_TO_ANSWER)
                {
                    ShowTestPieceScreen();
                    StateManager.GoToState(state + 100);
                    return;
                }
                // Outside the choose states, a press leaves the story screen and goes to the
                // round's choose-answer state for DataSet 1, 3, 5 or 7. Here there is no default,
                // so any other DataSet leaves the state unchanged.
                HideStoryScreen();
                PlacePieces();
                switch (DataSet)
                {
                    case 1:
                        StateManager.GoToState(ISMQ_CHOOSE_PIECE_TO_ANSWER);
                        break;
                    case 3:
                        StateManager.GoToState(ISMQ2_CHOOSE_PIECE_TO_ANSWER);
                        break;
                    case 5:
                        StateManager.GoToState(ISMQ3_CHOOSE_PIECE_TO_ANSWER);
                        break;
                    case 7:
                        StateManager.GoToState(ISMQ4_CHOOSE_PIECE_TO_ANSWER);
                        break;
                }
            };
            mapPiece.Enable();
        }

        public void StoryMapIconPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            _storyMapIcon.Highlight();
        }

        /// <summary>
        /// Does the same as the story-screen branch of MapPieceButton. Its default case also sends
        /// unknown DataSet values to the first round's choose-answer state.
        /// </summary>
        public void StoryMapIconPressed(object sender, PressEventArgs pressEventArgs)
        {
            _storyMapIcon.Unhighlight();
            HideStoryScreen();
            PlacePieces();
            switch (DataSet)
            {
                case 1:
                default:
                    StateManager.GoToState(ISMQ_CHOOSE_PIECE_TO_ANSWER);
                    break;
                case 3:
                    StateManager.GoToState(ISMQ2_CHOOSE_PIECE_TO_ANSWER);
                    break;
                case 5:
                    StateManager.GoToState(ISMQ3_CHOOSE_PIECE_TO_ANSWER);
                    break;
                case 7:
                    StateManager.GoToState(ISMQ4_CHOOSE_PIECE_TO_ANSWER);
                    break;
            }
        }

        public void TestIllustrationPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // Clears the highlight and flashing on every illustration before highlighting the
            // pressed one, so only one is lit.
            foreach (IGraphic testIllustration in _testIllustrations)
            {
                testIllustration.Unhighlight();
                testIllustration.StopFlashing();
            }
            ((IGraphic)sender).Highlight();

        }

        public void TestIllustrationPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Stops any caption still playing before the new choice's caption starts.
            AudioManager.InterruptAllAudio();
            IGraphic illustration = (IGraphic)sender;
            // The illustration's "index" var picks both the stored answer and its caption.
            // Enabling the decision button lets the child confirm the choice.
            _answerSubmission = (int)illustration.Vars["index"];
            AudioManager.Play(_illustrationCaptions[_answerSubmission]);
            Enable(_decisionButton);
        }

        public void TestTextPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // As with illustrations, only the pressed text stays highlighted and any flash,
            // including the ForceCorrectPiece4 one, stops.
            foreach (IText testIllustration in _testText)
            {
                testIllustration.Unhighlight();
                testIllustration.StopFlashing();
            }
            ((IText)sender).Highlight();

        }

        /// <summary>
        /// Records the text's index and plays the caption at that index. Unlike
        /// TestIllustrationPressed, it does not interrupt audio first.
        /// </summary>
        public void TestTextPressed(object sender, PressEventArgs pressEventArgs)
        {
            IText illustration = (IText)sender;
            _answerSubmission = (int)illustration.Vars["index"];
            AudioManager.Play(_illustrationCaptions[_answerSubmission]);
            Enable(_decisionButton);
        }

        /// <summary>
        /// Input and the button are disabled first, so a second press cannot act while the
        /// follow-up runs. The state number picks the follow-up: DecisionButtonISMQPiece and
        /// DecisionButtonISMQAnother alternate across the listed pairs, and 1200 to 1400 go to
        /// DecisionButtonTTC. In any other state, the press only disables input and the button.
        /// </summary>
        public void DecisionButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput();
            Disable(_decisionButton);
            switch (StateManager.State)
            {
                case 500:
                case 700:
                    DecisionButtonISMQPiece();
                    break;
                case 930:
                case 1000:
                    DecisionButtonISMQAnother();
                    break;
                case 2100:
                case 2300:
                    DecisionButtonISMQPiece();
                    break;
                case 2530:
                case 2600:
                    DecisionButtonISMQAnother();
                    break;
                case 3700:
                case 3900:
                    DecisionButtonISMQPiece();
                    break;
                case 4130:
                case 4200:
                    DecisionButtonISMQAnother();
                    break;
                case 4800:
                case 5000:
                    DecisionButtonISMQPiece();
                    break;
                case 5230:
                case 5300:
                    DecisionButtonISMQAnother();
                    break;
                case 1200:
                case 1300:
                case 1400:
                    DecisionButtonTTC();
                    break;
            }
        }
        #endregion
    }
}
