/*
 * Makes the text of a passage page react to the pointer and to glossary prompts. Hovering over a
 * bolded word that the passage data lists as a glossary word highlights it, and moving off clears
 * it; the one highlighted text box is kept in _highlightedWord, with the word stored in that box's
 * Vars["Word"]. Pressing such a word looks up its glossary spelling, builds a PassageGlossaryWord
 * with its definition and opens the book's glossary. Separately, StartBlinkingGlossWord makes
 * bolded, non-grayed glossary words blink through BlinkableGlossaryWord objects handed to the
 * activity's blink manager. Both pointer handlers do nothing while the book is disabled.
 */
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Media;

using System;
using System.Collections.Generic;

namespace SelvoVel.Passage
{
    public class ReadablePassagePage : ParsablePassagePage
    {
        #region private members
        private readonly ReadablePassageBook _readableBook;
        private readonly AudioSequence _timeOutAudio;
        private readonly List<BlinkableGlossaryWord> _blinkingGlossaryWords;
        /// <summary>
        /// Text box with the current hover highlight, or null; the highlighted word itself lives in
        /// its Vars["Word"], not in this class.
        /// </summary>
        private IText _highlightedWord;

        /// <summary>
        /// Glossary words read once at construction; the blinking search compares them
        /// case-sensitively with the text box contents.
        /// </summary>
        private readonly List<string> _glossWords;
        #endregion

        public ReadablePassagePage(Activity activity, AudioSequence timeOutAudio, ReadablePassageBook book, string passageTitle, int pageNumber, bool isFirstPage, bool isLeftPage, bool hasText, string info, int textAndGraphicZindex)
            : base(activity, book.Data, passageTitle, pageNumber, isFirstPage, isLeftPage, hasText, info, textAndGraphicZindex, null)
        {
            _readableBook = book;
            _timeOutAudio = timeOutAudio;
            _blinkingGlossaryWords = new List<BlinkableGlossaryWord>();
            _glossWords = _data.GetGlossaryWords();
        }

        #region Overridden methods
        public override void Show()
        {
            base.Show();
            _activity.AudioManager.SetLastInstruction(_timeOutAudio);
        }

        public override void SetUpPage()
        {
            base.SetUpPage();
            // Pages without text get no press or move handlers, so hovering and pressing do
            // nothing on them.
            if (HasText) SetUpTextEvents();
        }

        #endregion

        public void HighlightQuestion()
        {
            // Treats the last text box as the question, so it requires at least one text box.
            TextBoxes[TextBoxes.Count - 1].Highlight();
        }

        public void UnhighlightQuestion()
        {
            TextBoxes[TextBoxes.Count - 1].Unhighlight();
        }

        #region Event Handlers

        private void SetUpTextEvents()
        {
            if(TextBoxes != null)
            {
                foreach (var textbox in TextBoxes)
                {
                    textbox.Pressed += TextButtonClick;
                    textbox.PressMoved += TextMouseMove;
                    textbox.Enable();
                }
            }
        }

        /// <summary>
        /// The press event handler for the text boxes. In this implementation,
        /// it opens the Glossary for a pressed bolded glossary word.
        /// </summary>
        /// <param name="sender">The text box pressed.</param>
        /// <param name="args">The event data.</param>
        protected void TextButtonClick(object sender, PressEventArgs args)
        {
            if (!_readableBook.IsEnabled)
                return;

            IText button = sender as IText;
            if (button == null)
            {
                throw new NullReferenceException(
                    "MouseLeftButtonHandler called from sender not of type IText");
            }

            // The handler stays detached while the glossary lookup and opening run, and is
            // reattached only after any hover highlight is cleared.
            button.Pressed -= TextButtonClick;

            var instance = button.GetTextInstanceAtPoint(args.Point);
            // Lowercased so that, for example, a press on "Atom" is looked up as "atom".
            var text = instance.Text.ToLower();

            if (button.IsBolded(text, instance.Instance, true) && _data.ContainsGlossaryWord(text))
            {
                // The pressed text is mapped to the glossary's own spelling; an empty or null
                // result means no entry, and the glossary is not opened.
                string correctGlossaryWord = _readableBook.Glossary.GetCorrectGlossaryWord(text);

                if (!string.IsNullOrEmpty(correctGlossaryWord))
                {
                    PassageGlossaryWord wordToSee = new PassageGlossaryWord
                    {
                        Word = correctGlossaryWord,
                        Definition = _readableBook.Data.GetGlossaryObject(correctGlossaryWord).DefString,
                        WordAudio = null,
                        DefinitionAudio = null
                    };

                    _readableBook.Glossary.GlossaryWord = wordToSee;
                    _readableBook.Glossary.Open();
                }
            }

            // Any hover highlight is removed after a press, whether or not a glossary word was
            // hit.
            if (_highlightedWord != null)
            {
                _highlightedWord.UnHighlightText((string)_highlightedWord.Vars["Word"]);
                _highlightedWord = null;
            }

            button.Pressed += TextButtonClick;
        }

        protected void TextMouseMove(object sender, PressEventArgs args)
        {
            if (!_readableBook.IsEnabled)
                return;

            IText textbox = sender as IText;

            if (textbox == null)
            {
                throw new NullReferenceException(
                    "MouseLeftButtonHandler called from sender not of type IText");
            }

            string text = textbox.GetTextInstanceAtPoint(args.Point).Text.ToLower();

            if (textbox.IsBolded(text) && _data.ContainsGlossaryWord(text))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // The previous word is checked before Vars["Word"] is overwritten. For
                    // example, moving from "atom" to "cell" returns "atom" to underlined, then
                    // stores and highlights "cell"; moving within "atom" only highlights it again.
                    if (_highlightedWord != null && (string)_highlightedWord.Vars["Word"] != text)
                        _highlightedWord.UnderlineText((string)_highlightedWord.Vars["Word"]);

                    _highlightedWord = textbox;
                    _highlightedWord.Vars["Word"] = text;

                    textbox.HighlightText(text);
                }
            }
            else
            {
                // Moving onto text that is not a bolded glossary word clears the highlight and
                // forgets the box.
                if (_highlightedWord != null)
                {
                    _highlightedWord.UnHighlightText((string)_highlightedWord.Vars["Word"]);
                    _highlightedWord = null;
                }
            }

        }

        #endregion

        #region Blinking Glossary Words

        public void StartBlinkingGlossWord()
        {
            // Every text box is checked against every glossary word, so a word found in two boxes
            // gets two blinkers, and each call adds new blinkers to the list.
            foreach (var textbox in TextBoxes)
            {
                foreach (var word in _glossWords)
                {
                    if (textbox.GetText().Contains(word) && !textbox.IsTextGrayed(word) && textbox.IsBolded(word))
                    {
                        var blinkingGlossaryWord = new BlinkableGlossaryWord(_activity, textbox, word);
                        // The blink manager drives this callback: true highlights the word in its
                        // text box, and false removes the highlight.
                        blinkingGlossaryWord.BlinkAction = b =>
                            {
                                if (b)
                                {
                                    blinkingGlossaryWord.Paragraph.HighlightText(word);
                                }
                                else
                                {
                                    blinkingGlossaryWord.Paragraph.UnHighlightText(word);
                                }
                            };

                        blinkingGlossaryWord.StartBlinking();
                        _blinkingGlossaryWords.Add(blinkingGlossaryWord);
                    }
                }
            }
        }

        public void StopBlinkingGlossWords()
        {
            // Stops every blinker created so far; the list itself is left as it is.
            foreach (var blinkingGlossWord in _blinkingGlossaryWords)
            {
                blinkingGlossWord.StopBlinking();
            }
        }

        #endregion

    }

    #region Additional classes

    /// <summary>
    /// Adapts one word in one text box to IBlinkable, so that the activity's blink manager can
    /// toggle its highlight through BlinkAction.
    /// </summary>
    public class BlinkableGlossaryWord : IBlinkable
    {
        public IText Paragraph { get; set; }
        public string GlossaryWord { get; set; }

        /// <summary>
        /// Taken from the activity at construction, so each blinker uses the manager of the
        /// activity it was created for.
        /// </summary>
        private IBlinkManager BlinkManager { get; set; }

        public BlinkableGlossaryWord(Activity activity, IText paragraph, string glossaryWord)
        {
            Paragraph = paragraph;
            GlossaryWord = glossaryWord;
            BlinkManager = activity.BlinkManager;
        }

        #region IBlinkable

        /// <summary>
        /// Plain state flags with no logic of their own; whatever uses the IBlinkable interface
        /// sets and reads them.
        /// </summary>
        public bool IsBlinking { get; set; }

        public bool IsOnBlink { get; set; }

        public Action<bool> BlinkAction { get; set; }

        /// <summary>
        /// Registration is handed to the shared blink manager, which from then on drives the
        /// blinking.
        /// </summary>
        public void AddToBlinkManager()
        {
            BlinkManager.StartBlinking(this);
        }

        public void RemoveFromBlinkManager()
        {
            BlinkManager.StopBlinking(this);
        }

        #endregion
    }

    #endregion
}
