/*
 * Checks answers and handles presses for the activity's question screens. Press handlers record
 * which graphic was chosen, highlight it, play its clip and enable the decision button. The
 * decision methods then compare that choice with the expected one and move StateManager to a
 * correct, incorrect or forced-correct state. DataSet picks the variant: 7, 5 and 3 use the ISMQ4,
 * ISMQ3 and ISMQ2 state families, and any other value uses the plain ISMQ family. _incorrectCount
 * is shared by both answer checks, and the mini-page enlarge and restore handlers share
 * _enlargedMiniPage.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex;
using ValneRex.Sprites;
using ValneRex.Manager;

namespace SelvoVel.MapItOut
{
    public partial class MapItOut : Activity
    {
        #region Another Type Methods

        /// <summary>
        /// Checks a piece answer by comparing the submitted index with _selectedIndex. A wrong
        /// index disables that option so it cannot be picked again, then raises _incorrectCount and
        /// picks a state for the DataSet family. A match goes straight to that family's correct
        /// state without touching the counter.
        /// </summary>
        void DecisionButtonISMQPiece()
        {
            if (_answerSubmission != _selectedIndex)
            {
                switch (DataSet)
                {
                    case 3:
                    case 5:
                    case 7:
                        // For these data sets the options are text entries in _testText, indexed
                        // by the same submission index, and they are grayed as well as disabled.
                        // Other data sets disable the matching illustration instead.
                        _testText[_answerSubmission].Disable();
                        _testText[_answerSubmission]._Gray();
                        break;

                    default:
                        Disable(_testIllustrations[_answerSubmission], true);
                        break;
                }

                // Incremented before the branch below. A first miss leaves it at 1, which is under
                // 2, so the incorrect state is chosen. A second miss makes it 2, and that or any
                // later miss goes to the force-correct state.
                _incorrectCount++;

                switch (DataSet)
                {
                    case 7:
                        if (_incorrectCount < 2)
                        {
                            StateManager.GoToState(ISMQ4_INCORRECT_PIECE);
                        }
                        else
                        {
                            StateManager.GoToState(ISMQ4_FORCE_CORRECT_PIECE);
                        }
                        break;
                    case 5:
                        if (_incorrectCount < 2)
                        {
                            StateManager.GoToState(ISMQ3_INCORRECT_PIECE);
                        }
                        else
                        {
                            StateManager.GoToState(ISMQ3_FORCE_CORRECT_PIECE);
                        }
                        break;
                    case 3:
                        if (_incorrectCount < 2)
                        {
                            StateManager.GoToState(ISMQ2_INCORRECT_PIECE);
                        }
                        else
                        {
                            StateManager.GoToState(ISMQ2_FORCE_CORRECT_PIECE);
                        }
                        break;

                    default:
                        if (_incorrectCount < 2)
                        {
                            StateManager.GoToState(ISMQ_INCORRECT_PIECE);
                        }
                        else
                        {
                            StateManager.GoToState(ISMQ_FORCE_CORRECT_PIECE);
                        }
                        break;
                }

            }

            else
            {
                switch (DataSet)
                {
                    case 7:
                        StateManager.GoToState(ISMQ4_CORRECT_PIECE);
                        break;

                    case 5:
                        StateManager.GoToState(ISMQ3_CORRECT_PIECE);
                        break;

                    case 3:
                        StateManager.GoToState(ISMQ2_CORRECT_PIECE);
                        break;

                    default:
                        StateManager.GoToState(ISMQ_CORRECT_PIECE);
                        break;
                }
            }
        }

        /// <summary>
        /// Routes the "another" question using _anotherCorrect, which AnotherTypePressed sets on
        /// the last answer-bubble press. No counter is involved, so a single submission decides
        /// right or wrong.
        /// </summary>
        void DecisionButtonISMQAnother()
        {
            switch (DataSet)
            {
                case 7:
                    if (_anotherCorrect)
                        StateManager.GoToState(ISMQ4_CORRECT_ANOTHER);
                    else
                        StateManager.GoToState(ISMQ4_INCORRECT_ANOTHER);
                    break;

                case 5:
                    if (_anotherCorrect)
                        StateManager.GoToState(ISMQ3_CORRECT_ANOTHER);
                    else
                        StateManager.GoToState(ISMQ3_INCORRECT_ANOTHER);
                    break;

                case 3:
                    if (_anotherCorrect)
                        StateManager.GoToState(ISMQ2_CORRECT_ANOTHER);
                    else
                        StateManager.GoToState(ISMQ2_INCORRECT_ANOTHER);
                    break;

                default:
                    if (_anotherCorrect)
                        StateManager.GoToState(ISMQ_CORRECT_ANOTHER);
                    else
                        StateManager.GoToState(ISMQ_INCORRECT_ANOTHER);
                    break;
            }
        }

        #endregion

        #region TTC Methods

        /// <summary>
        /// Checks a TTC answer held in _answerSubmissionTTC, which AnswerPressedTTC stores when it
        /// enables the decision button. A wrong pick is disabled and grayed, and _incorrectCount
        /// chooses the first-incorrect state only when it is exactly 1.
        /// </summary>
        void DecisionButtonTTC()
        {
            // Casting both sides to object forces a reference comparison, so only the very same
            // graphic instance counts as correct.
            if ((object)_answerSubmissionTTC == (object)_correctAnswer)
            {
                StateManager.GoToState(TTC_CORRECT);
            }
            else
            {
                _answerSubmissionTTC.Disable();
                _answerSubmissionTTC.Gray();

                _incorrectCount++;

                // For example, a second wrong pick makes the count 2 and lands in
                // TTC_SECOND_INCORRECT. A third wrong pick also lands there, since only the value
                // 1 leads to the first state.
                if (_incorrectCount == 1)
                {
                    StateManager.GoToState(TTC_FIRST_INCORRECT);
                }
                else
                {
                    StateManager.GoToState(TTC_SECOND_INCORRECT);
                }
            }
        }
        #endregion

        #region Interaction Methods

        /// <summary>
        /// Handles presses on the question bubble and the three answer bubbles. All audio is
        /// interrupted and every highlight cleared first, so only the pressed graphic stays lit and
        /// its clip is not mixed with an earlier one.
        /// </summary>
        public void AnotherTypePressed(object sender, PressEventArgs pressEventArgs)
        {
            IGraphic senderGraphic = (IGraphic)sender;

            AudioManager.InterruptAllAudio();
            _questionBubble.Unhighlight();
            _answerBubble1.Unhighlight();
            _answerBubble2.Unhighlight();
            _answerBubble3.Unhighlight();

            // Bubble 2's flashing is stopped on any press, whichever bubble was pressed.
            _answerBubble2.StopFlashing();
            senderGraphic.Highlight();

            if ((object)senderGraphic == (object)_questionBubble)
            {
                // Pressing the question only replays the prompt. The decision button is disabled,
                // and _anotherCorrect keeps whatever value it had from the last answer press.
                Disable(_decisionButton);

                switch (DataSet)
                {
                    case 7:
                        AudioManager.Play(_ismqAudios[106], false);
                        break;

                    case 5:
                        AudioManager.Play(_ismqAudios[105], false);
                        break;

                    case 3:
                        AudioManager.Play(_ismqAudios[104], false);
                        break;

                    default:
                        AudioManager.Play(_ismqAudios[37], false);
                        break;
                }
            }
            else
            {
                Enable(_decisionButton);

                // The correct bubble depends on DataSet: bubble 3 for 7, bubble 1 for 5, bubble 2
                // for 3, and bubble 1 otherwise.
                switch (DataSet)
                {
                    case 7:
                        _anotherCorrect = (object)senderGraphic == (object)_answerBubble3;
                        break;

                    case 5:
                        _anotherCorrect = (object)senderGraphic == (object)_answerBubble1;
                        break;

                    case 3:
                        _anotherCorrect = (object)senderGraphic == (object)_answerBubble2;
                        break;

                    default:
                        _anotherCorrect = (object)senderGraphic == (object)_answerBubble1;
                        break;
                }

                // Each bubble has its own clip per DataSet. The checks are mutually exclusive
                // because the sender is a single object, and a sender matching no bubble plays
                // nothing.
                switch (DataSet)
                {
                    case 7:
                        if ((object)senderGraphic == (object)_answerBubble1) AudioManager.Play(_ismqAudios[113], false);
                        if ((object)senderGraphic == (object)_answerBubble2) AudioManager.Play(_ismqAudios[114], false);
                        if ((object)senderGraphic == (object)_answerBubble3) AudioManager.Play(_ismqAudios[115], false);
                        break;

                    case 5:
                        if ((object)senderGraphic == (object)_answerBubble1) AudioManager.Play(_ismqAudios[110], false);
                        if ((object)senderGraphic == (object)_answerBubble2) AudioManager.Play(_ismqAudios[111], false);
                        if ((object)senderGraphic == (object)_answerBubble3) AudioManager.Play(_ismqAudios[112], false);
                        break;

                    case 3:
                        if ((object)senderGraphic == (object)_answerBubble1) AudioManager.Play(_ismqAudios[107], false);
                        if ((object)senderGraphic == (object)_answerBubble2) AudioManager.Play(_ismqAudios[108], false);
                        if ((object)senderGraphic == (object)_answerBubble3) AudioManager.Play(_ismqAudios[109], false);
                        break;

                    default:
                        if ((object)senderGraphic == (object)_answerBubble1) AudioManager.Play(_ismqAudios[38], false);
                        if ((object)senderGraphic == (object)_answerBubble2) AudioManager.Play(_ismqAudios[39], false);
                        if ((object)senderGraphic == (object)_answerBubble3) AudioManager.Play(_ismqAudios[40], false);
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike AnotherTypePressed, this handler does not judge the answer. It stores the pressed
        /// graphic for DecisionButtonTTC and plays the A, B or C clip that matches the bubble.
        /// </summary>
        public void AnswerPressedTTC(object sender, PressEventArgs pressEventArgs)
        {
            IGraphic senderGraphic = (IGraphic)sender;

            AudioManager.InterruptAllAudio();
            _questionText.Unhighlight();
            _answerBubble1.Unhighlight();
            _answerBubble2.Unhighlight();
            _answerBubble3.Unhighlight();

            // The flashing on the correct answer is stopped by any press, so a wrong choice also
            // ends the hint.
            _correctAnswer.StopFlashing();
            senderGraphic.Highlight();

            Enable(_decisionButton);

            _answerSubmissionTTC = senderGraphic;

            if ((object)senderGraphic == (object)_answerBubble1) AudioManager.Play(GetTTCAudio(TTC_AUDIO.ANSWER_A), false);
            if ((object)senderGraphic == (object)_answerBubble2) AudioManager.Play(GetTTCAudio(TTC_AUDIO.ANSWER_B), false);
            if ((object)senderGraphic == (object)_answerBubble3) AudioManager.Play(GetTTCAudio(TTC_AUDIO.ANSWER_C), false);
        }

        /// <summary>
        /// Enlarges the mini page whose sprite carries an "Index" value, but only while no other
        /// page is enlarged. It raises the page's z-order and shifts it left by its slot offset
        /// from _currentPageOnLeft. For example, index 5 with _currentPageOnLeft 3 gives offset 2,
        /// so X moves 450 left and Y snaps to _miniPagesLoc.Y. An offset of 0 keeps X.
        /// </summary>
        public void EnlargeMiniPage(object sender, PressEventArgs pressEventArgs)
        {
            int index = (int)((ISprite)sender).Vars["Index"];

            if (_enlargedMiniPage == null)
            {
                Page enlargedPage = _miniPages[index];

                // The size is computed from the stored OrigWidth and OrigHeight rather than the
                // current size, so the 3.25 scale is never compounded.
                enlargedPage.setPageSize((double)enlargedPage.PageBackground.Vars["OrigWidth"] * 3.25, (double)enlargedPage.PageBackground.Vars["OrigHeight"] * 3.25, 16);

                enlargedPage.PageBackground.ZIndex = Z_VIDEO;
                enlargedPage.PageText.ZIndex = ISMQ_INCORRECT_ANOTHER;

                switch (index - _currentPageOnLeft)
                {
                    case 1:
                        enlargedPage.PageBackground.Location = new Point(enlargedPage.PageBackground.Location.X - 225, _miniPagesLoc.Y);
                        break;

                    case 2:
                        enlargedPage.PageBackground.Location = new Point(enlargedPage.PageBackground.Location.X - 450, _miniPagesLoc.Y);
                        break;
                }

                // Stored so that later presses on other mini pages are ignored and so
                // UnEnlargeMiniPage and PressEnded know which page to restore.
                _enlargedMiniPage = enlargedPage;

                Show(_closeButton);
            }
        }

        /// <summary>
        /// Reverses EnlargeMiniPage: it restores the original size, resets the z-order to 20 and
        /// 21, and moves the page right by the same slot offset. The offset is recomputed from
        /// _currentPageOnLeft, so the page only returns to its spot if that value has not changed
        /// while it was enlarged.
        /// </summary>
        public void UnEnlargeMiniPage(object sender, PressEventArgs pressEventArgs)
        {
            if (_enlargedMiniPage != null)
            {
                // The index is read from the page's own background rather than from the sender,
                // because PressEnded passes whatever sprite was pressed.
                int index = (int)_enlargedMiniPage.PageBackground.Vars["Index"];

                _enlargedMiniPage.setPageSize((double)_enlargedMiniPage.PageBackground.Vars["OrigWidth"], (double)_enlargedMiniPage.PageBackground.Vars["OrigHeight"], 4);

                _enlargedMiniPage.PageBackground.ZIndex = 20;
                _enlargedMiniPage.PageText.ZIndex = 21;

                switch (index - _currentPageOnLeft)
                {
                    case 1:
                        _enlargedMiniPage.PageBackground.Location = new Point(_enlargedMiniPage.PageBackground.Location.X + 225, _miniPagesLoc.Y);
                        break;

                    case 2:
                        _enlargedMiniPage.PageBackground.Location = new Point(_enlargedMiniPage.PageBackground.Location.X + 450, _miniPagesLoc.Y);
                        break;
                }

                // Cleared so that EnlargeMiniPage will accept the next press.
                _enlargedMiniPage = null;

                Hide(_closeButton);
            }
        }

        /// <summary>
        /// Hides the test-piece screen and returns to the DataSet's choose-piece-to-answer state.
        /// </summary>
        public void CloseTestScreen(object sender, PressEventArgs pressEventArgs)
        {
            HideTestPieceScreen();

            switch (DataSet)
            {
                case 7:
                    StateManager.GoToState(ISMQ4_CHOOSE_PIECE_TO_ANSWER);
                    break;

                case 5:
                    StateManager.GoToState(ISMQ3_CHOOSE_PIECE_TO_ANSWER);
                    break;

                case 3:
                    StateManager.GoToState(ISMQ2_CHOOSE_PIECE_TO_ANSWER);
                    break;

                default:
                    StateManager.GoToState(ISMQ_CHOOSE_PIECE_TO_ANSWER);
                    break;
            }
        }

        /// <summary>
        /// A press that ends outside the enlarged page's background restores the page, while
        /// presses inside it leave it enlarged. The passed sprite is only used as the sender, which
        /// UnEnlargeMiniPage ignores.
        /// </summary>
        public override void PressEnded(QuaviTix.Point pressPoint, ISprite sprite)
        {
            if (_enlargedMiniPage != null)
            {
                if (_enlargedMiniPage.PageBackground.HitTest(pressPoint) == false)
                {
                    UnEnlargeMiniPage(sprite, new PressEventArgs());
                }
            }
        }

        #endregion

        #region Audio Methods

        /// <summary>
        /// Returns the audio indexes to load for the current DataSet. Odd data sets use a shared
        /// list for segment 0 and another for segment 1. Any other segment, and every even data
        /// set, falls through to the per-DataSet list.
        /// </summary>
        IEnumerable<int> GetMiscAudios(int downloadSegment = 0)
        {
            if (DataSet % 2 != 0)
            {
                if (downloadSegment == 0)
                    return new int[] { 1, 12, 13, 14, 15, 16, 17 };
                else if (downloadSegment == 1)
                    return new int[] { 18, 29, 75 };
            }

            // For example, DataSet 3 with segment 2 returns the case 3 list, and DataSet 4 with
            // segment 0 returns the case 4 list. An unlisted DataSet gets an empty array.
            switch (DataSet)
            {
                case 1:
                    return new int[] { 35, 36, 37, 38, 39, 40, 41, 46, 47, 48, 49, 63, 67 };
                case 2:
                    return new int[] { 41, 46, 48, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 65, 66, 67 };

                // This list holds 104 and 107–109, the clips AnotherTypePressed plays for DataSet
                // 3. Cases 1, 5 and 7 likewise hold the clips that handler plays for them.
                case 3:
                    return new int[] { 35, 36, 41, 46, 48, 63, 67, 68, 104, 107, 108, 109, 117 };
                case 4:
                    return new int[] { 41, 46, 48, 51, 52, 61, 63, 67, 133, 136, 139, 142, 145, 146, 147 };

                case 5:
                    return new int[] { 36, 41, 46, 48, 63, 65, 67, 105, 110, 111, 112, 122, 128 };
                case 6:
                    return new int[] { 41, 46, 48, 51, 52, 61, 63, 67, 134, 137, 140, 143, 148, 149, 150 };

                case 7:
                    return new int[] { 36, 41, 46, 48, 63, 65, 67, 106, 113, 114, 115, 127, 129 };
                case 8:
                    return new int[] { 41, 46, 48, 51, 52, 61, 63, 67, 135, 138, 141, 144, 151, 152, 153 };

                default:
                    return new int[] { };
            }
        }
        #endregion

    }
}
