/*
 * Lays out story text at fixed screen positions and supplies helpers for the rest of the MapItOut
 * activity. The helpers build graphics with optional highlight and gray states, and switch buttons
 * and graphics between enabled, grayed and flashing states. They also show or hide groups of
 * sprites for the question and cover screens, track which paragraph's words are being highlighted,
 * and detach event handlers before the activity is left or replayed. They act on fields of the
 * activity, so those fields must be initialized before any helper is called.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Sprites;
using ValneRex;
using ValneRex.Primitives;
using ValneRex.Event;
using ValneRex.Enum;

namespace SelvoVel.MapItOut
{
    public partial class MapItOut : Activity
    {
        /// <summary>
        /// Audio cues for the question screen; with no explicit values they number 0 to 6 in
        /// declaration order, so QUESTION is 0 and CORRECT is 6, and inserting a member shifts
        /// every later value.
        /// </summary>
        private enum TTC_AUDIO
        {
            QUESTION,
            ANSWER_A,
            ANSWER_B,
            ANSWER_C,
            INCORRECT_1,
            SHOW_ANSWER,
            CORRECT
        }

        /// WORKING LAYOUT ///

        private void PlaceFirstPlaceText()
        {
            // The First Place story puts its title at (359, 55) in a 505-wide box, and its five
            // paragraphs share x = 60 and width 660, with y positions stepped by hand to leave
            // room for each paragraph's wrapped lines, so editing a paragraph's text may require
            // moving the ones below it.
            _title = InitializeText("First Place", 21, null);
            _title.Location = new Point(359, 55);
            _title.Width = 505;

            _paragraph1 = InitializeText("I quickly glanced behind me. I was in first place, but I still had to run two more laps. A few other runners were catching up.",
                21, null);
            _paragraph1.Location = new Point(60, 88);
            _paragraph1.Width = 660;

            _paragraph2 = InitializeText("I tripped and fell, sprawling on the rubber surface of the track. Uncool! My shoelaces were untied, and I had stepped on one. I was just unlucky, I thought sadly.",
                21, null);
            _paragraph2.Location = new Point(60, 149);
            _paragraph2.Width = 660;

            _paragraph3 = InitializeText("I retied my shoes and jumped up. I would have to really move if I wanted to retake the lead. I ran like the wind, passing one kid and then another.",
                21, null);
            _paragraph3.Location = new Point(60, 236);
            _paragraph3.Width = 660;

            _paragraph4 = InitializeText("Just as I passed the lead runner, I fell again.",
                21, null);
            // The short fourth paragraph sits only 35 pixels above the fifth (324 to 359), a much
            // smaller gap than those above it.
            _paragraph4.Location = new Point(60, 324);
            _paragraph4.Width = 660;

            _paragraph5 = InitializeText("But I fell over the finish line. And I was in first place. I had won!",
                21, null);
            _paragraph5.Location = new Point(60, 359);
            _paragraph5.Width = 660;
        }

        private void PlaceOldDogText()
        {
            // Same layout pattern as the First Place story but with four paragraphs; _paragraph5
            // is not assigned here, so it keeps whatever value it held before.
            _title = InitializeText("The Old Dog", 21, null);
            _title.Location = new Point(320, 55);
            _title.Width = 505;

            _paragraph1 = InitializeText("An old dog walked through a park, shivering with cold. The park was covered in snow. Flakes began to float down, and the wind howled.",
                21, null);
            _paragraph1.Location = new Point(60, 90);
            _paragraph1.Width = 660;

            _paragraph2 = InitializeText("The cold made the old dog weak. He fell down a hill and bumped into a gate at the bottom. Would the old dog die in the snow?",
                21, null);
            _paragraph2.Location = new Point(60, 171);
            _paragraph2.Width = 660;

            _paragraph3 = InitializeText("On the other side of the gate, a boy was playing.  He opened the gate and took the dog to his home, where there was a warm fireplace and a soft rug.",
                21, null);
            _paragraph3.Location = new Point(60, 250);
            _paragraph3.Width = 660;

            _paragraph4 = InitializeText("The dog rested on the rug. The boy gave the dog some food and warm water. Soon the dog was well. The dog and the boy played as the snow fell.",
                21, null);
            _paragraph4.Location = new Point(60, 330);
            _paragraph4.Width = 660;
        }
        /// Helper functions for setting up Activity ///

        #region PrivateMethods

        /// <summary> Initializes graphic, assigns highlight and gray states as necessary</summary> 
        private IGraphic NewStateGraphic(string normalState, string highlightState = null, string grayState = null)
        {
            // Highlight and gray variants are created only when a name is given, each built with
            // the normal graphic passed as the second argument; otherwise those sprite properties
            // are left unset.
            var graphic = InitializeGraphic(normalState);
            if (highlightState != null)
                graphic.HighlightSprite = InitializeGraphic(highlightState, graphic);
            if (grayState != null)
                graphic.GraySprite = InitializeGraphic(grayState, graphic);
            return graphic;
        }

        /// <summary> Makes sure text can highlight yellow and tracks words in text.</summary> 
        private void PrepareToHighlight(IText textToHighlight)
        {
            // Clears highlighting on whichever paragraph was tracked before, even when the same
            // paragraph is being prepared again.
            if (_cuePointParagraph != null)
                _cuePointParagraph.UnHighlightAllText();

            // Returning early for a paragraph with identical text keeps the current cue index and
            // occurrence counts, so word tracking continues instead of restarting.
            if (_cuePointParagraph != null && _cuePointParagraph.GetText() == textToHighlight.GetText())
            {
                return;
            }
            _cuePointParagraph = textToHighlight;
            _cuePointParagraph.SetHighlightColor(0, 0, 255);
            // -1 marks that no word has been reached yet; the word list is split on single spaces,
            // so a double space, as in the Old Dog's third paragraph, yields an empty entry, and
            // the occurrence dictionary starts empty for the new text.
            _cueIndex = -1;
            _wordsInLine = _cuePointParagraph.GetText().Split(' ');
            _occurrenceTracker = new Dictionary<string, int>();
        }

        private bool AnyPiecesExplained() 
        {
            // Reads indexes 0 to 4 directly, so _explained must hold at least five entries and any
            // beyond the fifth are ignored; AllPiecesExplained and AllAnswered follow the same
            // rule.
            return _explained[0] || _explained[1] || _explained[2] || _explained[3] || _explained[4];
        }

        private bool AllPiecesExplained () 
        {
            return _explained[0] && _explained[1] && _explained[2] && _explained[3] && _explained[4];
        }

        private bool AllAnswered() 
        {
            return _answered[0] && _answered[1] && _answered[2] && _answered[3] && _answered[4];
        }

        /// <summary> Sets the location of a sprite and hides the sprite </summary> 
        private void SetLocation(ISprite sprite, Point point)
        {
            // Positions first, then hides, so a sprite set up this way stays invisible until Show
            // is called on it.
            sprite.Location = point;
            Hide(sprite);
        }

        /// <summary> Disables and grays out a button</summary> 
        private void Disable(IButtonSprite button)
        {
            // Stops flashing as well as disabling, undoing what Enable(IButtonSprite) starts.
            button.Disable();
            button.StopFlashing();
            button.Gray();
        }

        /// <summary> Disables a graphic and grays it if gray=true</summary> 
        private void Disable(IGraphic graphic, bool gray = true)
        {
            // Unhighlights before the optional gray so a disabled graphic never keeps its
            // highlighted state; pass gray = false to disable without changing its look.
            graphic.Disable();
            graphic.Unhighlight();
            if (gray)
                graphic.Gray();
        }

        /// <summary> Enables a button and starts flashing</summary> 
        private void Enable(IButtonSprite button)
        {
            button.Enable();
            button.Ungray();
            button.StartFlashing();
        }

        /// <summary> Enables a graphic and highlights it if highlight=true</summary> 
        private void Enable(IGraphic graphic, bool highlight = false)
        {
            graphic.Enable();
            graphic.Ungray();
            if (highlight)
                graphic.Highlight();
        }

        /// <summary> Hides/shows a sprite</summary> 
        private void Hide(ISprite sprite)
        {
            // Hide and Show both go through HideOrShowChildWithParent and differ only in the flag,
            // false here and true in Show.
            sprite.HideOrShowChildWithParent(false);
        }

        private void Show(ISprite sprite)
        {
            sprite.HideOrShowChildWithParent(true);
        }

        /// <summary> Displays TTC items necessary for question screen </summary> 
        private void ShowQuestionScreenTTC(bool includeDecisionButton = false)
        {
            Show(_questionBox);
            Show(_questionText);
            Show(_answerBubble1);
            Show(_answerBubble2);
            Show(_answerBubble3);
            Show(_answerText1);
            Show(_answerText2);
            Show(_answerText3);
            // The decision button is shown only on request, but HideQuestionScreenTTC hides it
            // unconditionally.
            if (includeDecisionButton) Show(_decisionButton);
            Show(_backgroundMask);
            Show(_arrowLeft);
            Show(_arrowRight);

            for (int i = 0; i < _miniPages.Length; i++)
            {
                // Mini pages form a horizontal row from _miniPagesLoc, each shifted by
                // MINI_SLIDE_DISTANCE; index 2 lands at _miniPagesLoc.X + 2 × MINI_SLIDE_DISTANCE
                // on the same Y.
                _miniPages[i].PageBackground.Location = new Point(_miniPagesLoc.X + (i * MINI_SLIDE_DISTANCE), _miniPagesLoc.Y);
            }
        }

        /// <summary> Hides TTC items on question screen </summary> 
        private void HideQuestionScreenTTC()
        {
            Hide(_questionBox);
            Hide(_questionText);
            Hide(_answerBubble1);
            Hide(_answerBubble2);
            Hide(_answerBubble3);
            Hide(_answerText1);
            Hide(_answerText2);
            Hide(_answerText3);
            Hide(_decisionButton);
            Hide(_backgroundMask);
            Hide(_arrowLeft);
            Hide(_arrowRight);

            for (int i = 0; i < _miniPages.Length; i++)
            {
                // Mini pages are moved offscreen rather than hidden, and ShowQuestionScreenTTC
                // puts them back in their row.
                _miniPages[i].PageBackground.Location = SpriteConstants.OffscreenLocation;
            }
        }

        /// <summary> Shows TTC items on intro screen </summary> 
        private void ShowBookCoverTTC()
        {
            Show(_cover);
            Show(_titleTtc);
            Show(_author);
            Show(_illustratorArt);
        }

        /// <summary> Hides TTC items on intro screen </summary> 
        private void HideBookCoverTTC()
        {
            Hide(_cover);
            Hide(_titleTtc);
            Hide(_author);
            Hide(_illustratorArt);
        }

        /// <summary> Handles events, needed in case student goes to different activity or replays and event handling changes (e.g. activity 1 vs. 2) </summary> 
        private void DisposeEventHandlers()
        {
            // The decision button handler is detached for every data set, before the branch below.
            _decisionButton.Pressed -=DecisionButtonPressed;

            //ISMQ&TTC
            if (DataSet % 2 != 0)
            {
                // Odd data sets (for example DataSet 3) detach the test screen, story map and
                // bubble handlers and return; even ones (for example 2) skip this block and detach
                // the TTC handlers below.
                _closeButton.Pressed -= CloseTestScreen;
                foreach (var t in _testText)
                {
                    t.PressBegan -= TestTextPressBegan;
                    t.Pressed -= TestTextPressed;
                }
                foreach (var t in _testIllustrations)
                {
                    t.PressBegan -= TestIllustrationPressBegan;
                    t.Pressed -= TestIllustrationPressed;
                }
                _storyMapIcon.PressBegan -= StoryMapIconPressBegan;
                _storyMapIcon.Pressed -= StoryMapIconPressed;
                _questionBubble.Pressed -= AnotherTypePressed;
                _answerBubble1.Pressed -= AnotherTypePressed;
                _answerBubble2.Pressed -= AnotherTypePressed;
                _answerBubble3.Pressed -= AnotherTypePressed;
                foreach (var t in _smallPieces)
                {
                    t.PressBegan -= (s, e) => t.Highlight();
                    t.PressEnded -= (s, e) => t.Unhighlight();
                }
                return;
            }

            //TTC
            _answerBubble1.Pressed -= AnswerPressedTTC;
            _answerBubble2.Pressed -= AnswerPressedTTC;
            _answerBubble3.Pressed -= AnswerPressedTTC;
            // Each TTC page's audio drives word highlighting through cue points, so that
            // subscription is removed page by page.
            foreach (var t in _ttc._pages)
            {
                t.PageAudio.CuePointReached -= HighlightCuePoint;
            }
            _closeButton.Pressed -= UnEnlargeMiniPage;
            foreach (var t in _miniPages)
            {
                t.PageBackground.Pressed -= EnlargeMiniPage;
            }
        }

        #endregion

    }
}
