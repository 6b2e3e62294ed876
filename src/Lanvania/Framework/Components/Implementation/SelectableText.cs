using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using ISprite = ValneRex.Sprites.ISprite;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// This class allows for individual words in text to be selectable
    /// </summary>
    public class SelectableText : ISelectableText
    {
        /// <summary>
        /// Choices made only of these characters are searched as plain substrings, not as whole
        /// words.
        /// </summary>
        private const string Puncuations = ".,!?\"";

        private int _maxChoices;

        /// <summary>
        /// Start and End are inclusive character offsets in the stripped passage. Occurrence is the
        /// instance number given when the choice was added.
        /// </summary>
        private class Selection
        {
            public int Start;
            public int End;
            public bool Chosen;
            public string Phrase;
            public int Occurrence;
            public bool WholeWord;

            public Selection(int start, int end, string phrase, int occurrence, bool wholeWord)
            {
                Start = start;
                End = end;
                Phrase = phrase;
                Occurrence = occurrence;
                WholeWord = wholeWord;

                Chosen = false;
            }
        }

        private EventHandler<ChoicePressEventArgs> _choicePressBegan;
        private EventHandler<ChoicePressEventArgs> _choicePressEnded;
        private EventHandler<ChoicePressEventArgs> _choicePressed;

        private readonly IText _text;
        /// <summary>
        /// The order of this list is the order in which choices were added. SelectChoice(int)
        /// indexes into it.
        /// </summary>
        private readonly List<Selection> _choices;
        private bool _toggle;
        /// <summary>
        /// These are the arguments of the last press that selected or deselected a choice. The
        /// value is null when the latest press hit no choice or was rejected.
        /// </summary>
        private ChoicePressEventArgs _currentChoiceEventArgs;

        /// <summary>
        /// Constructor for a new SelectableText instance
        /// </summary>
        /// <param name="passage">The passage of text containing the selectable words</param>
        /// <param name="textFactory">A factory that creates textual components</param>
        public SelectableText(string passage, Activities.Sprites.TextFactory textFactory)
        {
            _choices = new List<Selection>();

            // Yes, if the text originally has two consecutive spaces, this will turn it to one.
            // But then again, if the text had two consecutive spaces, there's probably something
            // else VERY wrong with it...
            passage = passage.Replace("  ", " ");
            // Only one pass is made, so three spaces become two and four spaces become two.
            _text = textFactory.Create(passage);
            _text.PressBegan += TextOnPressBegan;
            _text.Pressed += TextOnPressed;
            _text.PressEnded += TextOnPressEnded;
            _text.Enable();

            // -1 means no limit. This is set before Toggle, and Toggle = false leaves it
            // unchanged.
            MaxChoices = -1;
            NumChoices = 0;
            NumSelectedChoices = 0;
            Toggle = false;
            HighlightChoiceWhenSelected = true;
        }

        /// <summary>
        /// Occurs when the user has begun pressing a choice, including if the press is held down.
        /// </summary>
        public event EventHandler<ChoicePressEventArgs> ChoicePressBegan
        {
            add { _choicePressBegan += value; }
            remove
            {
                if (_choicePressBegan != null)
                    _choicePressBegan -= value;
            }
        }

        /// <summary>
        /// Occurs when the user has stopped pressing a choice.
        /// </summary>
        public event EventHandler<ChoicePressEventArgs> ChoicePressEnded
        {
            add { _choicePressEnded += value; }
            remove
            {
                if (_choicePressEnded != null)
                    _choicePressEnded -= value;
            }
        }

        /// <summary>
        /// Occurs when the user has pressed a choice.
        /// </summary>
        public event EventHandler<ChoicePressEventArgs> ChoicePressed
        {
            add { _choicePressed += value; }
            remove
            {
                if (_choicePressed != null)
                    _choicePressed -= value;
            }
        }

        /// <summary>
        /// A logging utility
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Text object backing this SelectableText object.
        /// </summary>
        public IText TextObject { get { return _text; } }

        /// <summary>
        /// Location of the text object on the screen.
        /// </summary>
        public Point Location
        {
            get { return _text.Location; }
            set { _text.Location = value; }
        }

        /// <summary>
        /// Gets or sets the X location of the sprite, relative to its parent sprite.
        /// </summary>
        public double X
        {
            get { return Location.X; }
            set { Location = new Point(value, Location.Y); }
        }

        /// <summary>
        /// Gets or sets the Y location of the sprite, relative to its parent sprite.
        /// </summary>
        public double Y
        {
            get { return Location.Y; }
            set { Location = new Point(Location.X, value); }
        }

        /// <summary>
        /// Height of the text component in pixels.  This property
        /// scales the sprite by adjusting it's height in pixels.
        /// </summary>
        public double Height
        {
            get { return _text.Height; }
            set { _text.Height = value; }
        }

        /// <summary>
        /// Gets or sets the z-order of the text object.
        /// </summary>
        public int ZIndex
        {
            get { return _text.ZIndex; }
            set { _text.ZIndex = value; }
        }

        /// <summary>
        /// Width of the text component in pixels.  This property
        /// scales the sprite by adjusting it's width in pixels.
        /// </summary>
        public double Width
        {
            get { return _text.Width; }
            set { _text.Width = value; }
        }

        /// <summary>
        /// Gets or sets the default text color using the <see cref="IText.SetColor"/> method.
        /// If the sprite is a default sprite, color is not set and this property will return
        /// null.
        /// </summary>
        public Color TextColor
        {
            get { return _text.GetColor(); }
            set { _text.SetColor(value); }
        }

        /// <summary>
        /// Gets or sets the highlighted color of the selected choices.  To actually highlight a choice
        /// when picked, the <see cref="HighlightChoiceWhenSelected"/> property must be set to true.
        /// </summary>
        public Color HighlightColor
        {
            get { return _text.GetHighlightColor(); }
            set { _text.SetHighlightColor(value); }
        }

        /// <summary>
        /// Indicates whether or not this sprite is attached to an <see cref="IManager"/>
        /// and receiving events.
        /// </summary>
        public bool IsEnabled { get { return _text.IsEnabled; } }

        /// <summary>
        /// Gets or sets a value indicating whether or not this sprite is visible
        /// and receiving events.  Invisible sprites still take up space within
        /// the containment tree.
        /// </summary>
        public bool Visible
        {
            get { return _text.Visible; }
            set { _text.Visible = value; }
        }

        /// <summary>
        /// Changes the parent of the sprite to the indicated parent sprite.
        /// </summary>
        /// <param name="parentSprite">new parent</param>
        /// <param name="forceImmediateSpriteReorder">if true, forces an immediate sort of siblings on ZIndex</param>
        public void ChangeParentTo(ISprite parentSprite, bool forceImmediateSpriteReorder = false)
        {
            _text.ChangeParentTo(parentSprite, forceImmediateSpriteReorder);
        }

        /// <summary>
        /// Gets or sets the maximum number of choices that the end user can choose at a time.
        /// Set to -1 to allow them to choose as many choices as they like.
        /// </summary>
        /// <exception cref="ArgumentException">The value must be non-negative or -1.</exception>
        public int MaxChoices
        {
            get { return _maxChoices; }
            set
            {
                // 0 is allowed. -1 is the only accepted negative.
                if (value < 0 && value != -1)
                    throw new ArgumentException("MaxChoices must be non-negative or -1.", "value");

                _maxChoices = value;
            }
        }

        /// <summary>
        /// Gets the number of choices in the SelectableText object.s
        /// </summary>
        public int NumChoices { get; private set; }

        /// <summary>
        /// Gets the number of selected choices in the SelectableText object.
        /// </summary>
        public int NumSelectedChoices { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not to highlight the choice the end user
        /// has made.  Changes will not take affect until <see cref="HighlightAllPickedChoices"/>
        /// is explicitly called.
        /// </summary>
        public bool HighlightChoiceWhenSelected { get; set; }

        /// <summary>
        /// Gets or sets whether this SelectableText behaves more like a toggle
        /// instead of a standard multicolumn selection menu.
        /// </summary>
        /// <remarks>Setting this to true will force <see cref="MaxChoices"/> to be 1.</remarks>
        public bool Toggle
        {
            get { return _toggle; }
            set
            {
                // Turning Toggle off leaves MaxChoices at 1. It does not restore the earlier
                // limit.
                if (value)
                    MaxChoices = 1;

                _toggle = value;
            }
        }

        /// <summary>
        /// Handles when the user begins pressing Text.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="pressEventArgs">Event arguments indicating where is being pressed.</param>
        protected void TextOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // Reset on every new press so that a press on no choice, or a rejected selection,
            // raises no Pressed or Ended events carrying the arguments of an earlier press.
            _currentChoiceEventArgs = null;
            // Check to see what is being pressed
            var relativePoint = pressEventArgs.Point - new Point(_text.ScreenX, _text.ScreenY);
            var index = _text.ConvertLocationToCharacterPosition(relativePoint);
            if (index < 0)
                return;

            // End is inclusive, hence the <=. When spans overlap, the choice added first wins.
            var choice = _choices.FirstOrDefault(c => index >= c.Start && index <= c.End);
            if (choice == null)
                return;

            var logger = Logger;
            if (logger != null)
                logger.DebugFormat("SelText Choice Contents:\n\t{0} - {1}|{2}|{3}",
                    choice.Start, choice.End, choice.Phrase, choice.Chosen);

            // If the press was succesful, setup the event args for a ChoicePressBegan event
            if (SelectChoice(choice))
            {
                _currentChoiceEventArgs = new ChoicePressEventArgs
                {
                    Point = pressEventArgs.Point,
                    SpritesUnderPoint = pressEventArgs.SpritesUnderPoint,
                    PressIsInside = pressEventArgs.PressIsInside,
                    PressLeft = pressEventArgs.PressLeft,
                    PressEntered = pressEventArgs.PressEntered,

                    ChoicePressed = choice.Phrase,
                    ChoiceIndex = choice.Start,
                    ChoiceSelected = choice.Chosen,
                    ChoiceOccurrence = choice.Occurrence
                };

                // Raise the event
                _choicePressBegan.RaiseEvent(this, _currentChoiceEventArgs);
            }
        }

        /// <summary>
        /// Handles when the user releases the Text they were pressing.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="pressEventArgs">Event arguments indicating where they released a press.</param>
        protected void TextOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            // Ended reuses the arguments built when the press began, so it reports the original
            // point and choice, not where the press was released.
            if (_currentChoiceEventArgs != null)
                _choicePressEnded.RaiseEvent(this, _currentChoiceEventArgs);
        }

        /// <summary>
        /// Handles when the user is holding down on the Text.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="pressEventArgs">Event arguments indicating where the user is holding a press.</param>
        private void TextOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            if (_currentChoiceEventArgs != null)
                _choicePressed.RaiseEvent(this, _currentChoiceEventArgs);
        }

        /// <summary>
        /// Enable the component so that it can be touched and pressed.
        /// </summary>
        public void Enable()
        {
            _text.Enable();
        }

        /// <summary>
        /// Disable the component so that it can no longer be touched and pressed.
        /// </summary>
        public void Disable()
        {
            _text.Disable();
        }

        /// <summary>
        /// Adds an individual choice to the Selectable Text.  The word must be the
        /// same as the corresponding word in the passage.
        /// </summary>
        /// <param name="choice">The choice to add.</param>
        /// <param name="instance">What instance the word is in within the passage.
        /// For example, "I go to the store because I love to shop." would require
        /// a two for the second instance of "I".</param>
        /// <param name="wholeInstance">If true, ignores instances where the choice
        /// is part of another word.  For example, "I climb Europe's' steepest mountains,
        /// but not North America's" would consider the second "I" not an instance because
        /// it is contained in Europe.  If false, it would count it as a instance of the
        /// choice.</param>
        /// <param name="ignoreCase">Whether to ignore case when checking for
        /// the instance of a word.</param>
        /// <param name="useMeshText">Whether or not to test against the mesh text.</param>
        /// <param name="singleLineMode">Whether or not to treat line breaks as spaces for
        /// testing (has no effect if useMeshText is false).</param>
        public void AddChoice(string choice, int instance = 1, bool wholeInstance = true, bool ignoreCase = false, bool useMeshText = false, bool singleLineMode = false)
        {
            var passage = _text.GetText();
            if (useMeshText)
            {
                passage = _text.GetTextMeshText();
                // Mesh text always takes the single-line path below, whatever the caller passed.
                singleLineMode = true;
            }

            if (singleLineMode)
            {
                // Hyphenated line breaks are joined first. If the newlines were replaced first,
                // "well-\nknown" would become "well- known" instead of "well-known".
                passage = passage.Replace("-\n", "-");
                passage = passage.Replace("\n", " ");
            }

            // Start and End are offsets into the passage after HTML formatting is removed, not
            // into the raw text.
            passage = passage.StripHtmlFormatting();
            // Punctuation has no word characters around it, so a whole-word search would never
            // find it. Contains is a substring test against the whole list, so ".," also takes
            // this branch.
            var start = wholeInstance
                            ? (Puncuations.Contains(choice)
                                   ? passage.NthIndexOf(choice, instance, ignoreCase)
                                   : passage.NthWholeIndexOf(choice, instance, ignoreCase))
                            : passage.NthIndexOf(choice, instance, ignoreCase);
            if (start < 0)
                throw new ArgumentException(String.Format("Instance {0} substring \"{1}\" was not found in the passage. (Make sure the substring begins and ends with a word character.)", instance, choice), "choice");

            // End is inclusive. A choice "store" found at 13 gives End 17.
            var end = start + choice.Length - 1;
            _choices.Add(new Selection(start, end, choice, instance, wholeInstance));
            NumChoices++;
        }

        /// <summary>
        /// Adds all the words in the passage as choices.  This clears any previously set choices.
        /// </summary>
        /// <param name="includePunctuation">Whether or not the span of the word includes punctuation on the same line.</param>
        /// <param name="selectablePhrases">Phrases which should be included in splitting the phrase.  These are generally
        /// those which should never be highlighted without the entire phrase.  Occurrences of the words in this list
        /// will never be individually selectable.  Pass in null or use the default value if you would like to select all
        /// words individually.</param>
        public void AddAllWordsAsChoices(bool includePunctuation = false, List<string> selectablePhrases = null)
        {
            RemoveAllChoices();
            var passage = _text.GetText() + " ";
            var words = includePunctuation
                            ? passage.StripHtmlFormatting().SplitSentence()
                            : ((selectablePhrases == null || selectablePhrases.Count == 0)
                                   ? passage.StripHtmlFormatting().SplitWords()
                                   : passage.StripHtmlFormatting().SplitWords(selectablePhrases.ToArray()));

            // Counts are per exact spelling, so "The" and "the" are numbered separately. This
            // matches the case-sensitive search AddChoice uses by default. For example, the second
            // "I" in a sentence gets instance 2.
            var instances = new Dictionary<string, int>();
            foreach (var word in words)
            {
                if (!instances.ContainsKey(word))
                    instances[word] = 1;
                else
                    instances[word]++;

                // Each word is added as a whole instance. AddChoice throws if a split word cannot
                // be found on its own in the passage.
                AddChoice(word, instances[word], true, singleLineMode: includePunctuation);
            }
        }

        /// <summary>
        /// Removes a word from the available choices, if it is a choice.
        /// </summary>
        /// <param name="choice">The word to remove.</param>
        /// <param name="instance">What instance the word is in within the passage. For example,
        /// "I go to the store because I love to shop." would require a two for the second
        /// instance of "I".</param>
        /// <param name="ignoreCase">Whether to ignore case when checking for the
        /// instance of a word.</param>
        public void RemoveChoice(string choice, int instance = 1, bool ignoreCase = false)
        {
            // Only the first match is removed. The break is required because removing from the
            // list while the Where query still enumerates it would throw on the next step.
            foreach (var selection in _choices.Where(selection => (ignoreCase ? selection.Phrase.ToLower() : selection.Phrase) == (ignoreCase ? choice.ToLower() : choice) && selection.Occurrence == instance))
            {
                _choices.Remove(selection);
                NumChoices--;
                break;
            }
        }

        /// <summary>
        /// Removes all available choices from the SelectableText object.
        /// </summary>
        public void RemoveAllChoices()
        {
            _choices.Clear();
            NumChoices = 0;
        }

        /// <summary>
        /// Gets all available selection choices for the SelectableText object.
        /// </summary>
        /// <returns>A list of selection choices.</returns>
        public IEnumerable<string> GetChoices()
        {
            // The query is deferred, so it reflects the list at enumeration time. Changing the
            // choices while enumerating it throws.
            return _choices.Select(c => c.Phrase);
        }

        /// <summary>
        /// Gets all available selection choices for the SelectableText object.  Unlike
        /// GetChoices, still returns the occurrences of each choice.  In cases where
        /// a choice is not an instance separated by whitespace (so the word is all of
        /// the word, nothing more, nothing less), the Word will NOT match any all available
        /// choices.
        /// </summary>
        /// <returns>A list of WordOccurrences, which have the word and its instance within
        /// the document.</returns>
        public IEnumerable<WordOccurrence> GetChoicesWithOccurrences()
        {
            return _choices.Select(c => new WordOccurrence(c.Phrase, c.Occurrence));
        }

        /// <summary>
        /// Gets all selected choices of a SelectableText object.
        /// </summary>
        /// <returns>A list of selected choices.</returns>
        public IEnumerable<string> GetSelectedChoices()
        {
            return _choices.Where(c => c.Chosen).Select(c => c.Phrase);
        }

        /// <summary>
        /// Gets all selected choices of a SelectableText object.  Unlike
        /// GetSelectedChoices, still returns the occurrences of each choice.  In
        /// cases where a choice is not an instance separated by whitespace (so the
        /// word is all of the word, nothing more, nothing less), the Word will NOT
        /// match any of the selected choices.
        /// </summary>
        /// <returns>A list of selected WordOccurrences, which have the word and its instance
        /// within the document.</returns>
        public IEnumerable<WordOccurrence> GetSelectedChoicesWithOccurrences()
        {
            return _choices.Where(c => c.Chosen).Select(c => new WordOccurrence(c.Phrase, c.Occurrence));
        }

        /// <summary>
        /// Highlights a specific choice.  This overrides the setting of <see cref="Toggle"/>.
        /// </summary>
        /// <param name="word">The word to highlight.</param>
        /// <param name="occurrence">The occurrence of the choice to that is highlighted.</param>
        public void HighlightChoice(string word, int occurrence)
        {
            _text.HighlightText(word, occurrence);
        }

        /// <summary>
        /// Un-highlights a specific choice.  This overrides the setting of <see cref="Toggle"/>.
        /// </summary>
        /// <param name="word">The word to highlight.</param>
        /// <param name="occurrence">The occurrence of the choice to that is highlighted.</param>
        public void UnHighlightChoice(string word, int occurrence = 1)
        {
            _text.UnHighlightText(word, occurrence);
        }

        /// <summary>
        /// Highlight all selected choices.
        /// </summary>
        public void HighlightAllPickedChoices()
        {
            // Everything is unhighlighted first so that deselected choices lose their highlight.
            // Picked choices are highlighted here even when HighlightChoiceWhenSelected is false.
            _text.UnHighlightAllText();
            foreach (var choice in _choices.Where(c => c.Chosen))
                _text.HighlightText(choice.Phrase, choice.Occurrence);
        }

        /// <summary>
        /// Clears all selections.
        /// </summary>
        public void ClearSelections()
        {
            // This removes every highlight on the text, including ones added with HighlightChoice.
            _text.UnHighlightAllText();
            foreach (var choice in _choices)
                choice.Chosen = false;
            NumSelectedChoices = 0;
        }

        /// <summary>
        /// Selects an individual choice.  This overrides the setting of <see cref="Toggle"/>.
        /// </summary>
        /// <param name="choiceNum">The choice number to highlight.</param>
        /// <returns>True if a choice was made, false otherwise.</returns>
        public bool SelectChoice(int choiceNum)
        {
            // choiceNum is the position in the order choices were added.
            if (choiceNum < 0 || choiceNum >= _choices.Count)
                throw new ArgumentOutOfRangeException("choiceNum");

            return SelectChoice(_choices[choiceNum]);
        }

        /// <summary>
        /// Selects an individual choice  This overrides the setting of <see cref="Toggle"/>.
        /// </summary>
        /// <param name="word">The word to highlight.</param>
        /// <param name="occurrence">The occurrence of the choice that was selected.</param>
        /// <returns>True if a choice was made, false otherwise.</returns>
        public bool SelectChoice(string word, int occurrence)
        {
            // The match is exact and case-sensitive. The first matching choice is used, and no
            // match throws.
            foreach (var selection in _choices.Where(s => s.Phrase == word && s.Occurrence == occurrence))
            {
                return SelectChoice(selection);
            }

            throw new ArgumentException(string.Format("Word \"{0}\" with occurrence {1} was not a valid choice.", word, occurrence));
        }

        /// <summary>
        /// Selects an individual choice.  This overrides the setting of <see cref="Toggle"/>.
        /// </summary>
        /// <param name="wordOccurrence">The word to highlight and what instance of that word
        /// was selected.</param>
        /// <returns>True if a choice was made, false otherwise.</returns>
        public bool SelectChoice(WordOccurrence wordOccurrence)
        {
            return SelectChoice(wordOccurrence.Word, wordOccurrence.Occurrence);
        }

        private bool SelectChoice(Selection choice)
        {
            var isValidChoice = MaxChoices == -1 || Toggle || GetSelectedChoices().Count() < MaxChoices;
            if (choice.Chosen)
            {
                // NumSelectedChoices is kept in step with the Chosen flags in every branch.
                NumSelectedChoices--;
                choice.Chosen = false;
                _text.UnHighlightText(choice.Phrase, choice.Occurrence, wholeWord: choice.WholeWord);
            }
            else if (isValidChoice)
            {
                // ClearSelections resets every Chosen flag, the count and all highlights before
                // this choice is marked. So in toggle mode the count always ends at 1 and only
                // this choice stays highlighted.
                if (Toggle)
                    ClearSelections();
                NumSelectedChoices++;
                choice.Chosen = true;
                // When highlighting is off, the choice is still marked chosen and counted.
                if (HighlightChoiceWhenSelected)
                    _text.HighlightText(choice.Phrase, choice.Occurrence, wholeWord: choice.WholeWord);
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Disposes the managed and unmanaged resources associated with this SelectableText object.
        /// </summary>
        public void Dispose()
        {
            // Handlers are detached before the text is disposed, so no press reaches this object
            // during or after disposal.
            _text.PressBegan -= TextOnPressBegan;
            _text.PressEnded -= TextOnPressEnded;
            _text.Pressed -= TextOnPressed;
            _text.Dispose();
        }
    }
}
