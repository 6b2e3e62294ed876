using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Framework;

namespace ValneRex.Components
{
    /// <summary>
    /// Text whose words or phrases can be registered as choices, selected with the mouse or in
    /// code, and highlighted.
    /// </summary>
    public interface ISelectableText: IDisposable, IVisibleComponent
    {
        double X { get; set; }

        double Y { get; set; }

        double Height { get; set; }

        /// <summary>
        /// (Option) log.
        /// </summary>
        ILogger Logger { get; set; }

        /// <summary>
        /// Width of text region.
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Underlying text object.
        /// </summary>
        IText TextObject { get; }
        
        /// <summary>
        /// Color of text.
        /// </summary>
        QuaviTix.Color TextColor { get; set; }

        /// <summary>
        /// Highlight color.
        /// </summary>
        QuaviTix.Color HighlightColor { get; set; }

        /// <summary>
        /// Set to false if the component is disabled. If false, it will not react to any mouse eventss.
        /// </summary>
        bool IsEnabled { get; }

        //////////////////////////////////////////////////////////////////////////////
        // Events
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Triggered when the mouse first points at a choice (a press begins).
        /// </summary>
        event EventHandler<ChoicePressEventArgs> ChoicePressBegan;

        /// <summary>
        /// Triggered when the mouse is removed from the choice (the press ends).
        /// </summary>
        event EventHandler<ChoicePressEventArgs> ChoicePressEnded;

        /// <summary>
        /// Triggered when the mouse clicks on the choice (the user has pressed and
        /// then released the mouse over the choice).
        /// </summary>
        event EventHandler<ChoicePressEventArgs> ChoicePressed;


        //////////////////////////////////////////////////////////////////////////////
        // Toggle enabling and disabling the object - to be used by activities only
        // for evaluation code
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Enable the object - to be called by activities ONLY.
        /// </summary>
        void Enable();

        /// <summary>
        /// Disable the object - to be called by activities ONLY.
        /// </summary>
        void Disable();

        //////////////////////////////////////////////////////////////////////////////
        // Setting/getting choices.
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Number of choices.
        /// </summary>
        int NumChoices { get; }

        /// <summary>
        /// Number of selected choices.
        /// </summary>
        int NumSelectedChoices { get; }

        /// <summary>
        /// Maximum number of choices. The default value of zero means that there is
        /// no limit to the number of active choices.
        /// </summary>
        int MaxChoices { get; set; }

        /// <summary>
        /// Toggle behavior: If MaxChoices is 1, determines whether we toggle the selection of a
        /// single element, or whether we prevent a single unselection so that one element remains
        /// selected.
        /// </summary>
        bool Toggle { get; set; }

        /// <summary>
        /// By default, selected choices are highlighted. Setting this to false will
        /// override that behavior.
        /// </summary>
        bool HighlightChoiceWhenSelected { get; set; }

        /// <summary>
        /// Add a choice. Occurrence (optional parameter) specifies which instances of the choice
        /// should trigger the ChoicePressBegan, Pressed, and the ChoicePressEnded events: "1" corresponds
        /// to the first occurrence (not the second), "2" would correspond to the second occurrence (not the
        /// third), etc. The default behavior is to have "1" correspond to every occurrence.  If wholeInstance
        /// is false, then characters rather than complete words are counted. If useMeshText is set to true,
        /// a MeshText font will be used instead of a BitmapText font.  MeshText adds more rendering overhead
        /// but allows for exact control when drawing the text, e.g. the size, kerning, etc. of the characters.
        /// If ignoreCase is true, the case of the characters is ignored in matching up characters to choices.
        /// </summary>
        /// <param name="choice">Choice.</param>
        /// <param name="instance">[Optional] Instance.</param>
        /// <param name="useMeshText">[Optional] Use mesh text?</param>
        /// <param name="singleLineMode">[Optional] True for single line of text.</param>
        void AddChoice(string choice, int instance = 1, bool wholeInstance = true, bool ignoreCase = false,
            bool useMeshText = false, bool singleLineMode = true);

        /// <summary>
        /// Add all of the phrases/words as selectable choices.  The onlyPhrases parameter is a list of
        /// phrases that should be the only selectable choices.  The default is to make every word in the
        /// selectable even if that word is included in a more inclusive phrase.  If a word appears in a
        /// phrase and that phrase has been added as a choice, then choosing the word will highlight the
        /// entire phrase.
        /// </summary>
        void AddAllWordsAsChoices(bool includePunctuation = false, List<string> selectablePhrases = null);

        /// <summary>
        /// Remove a choice.
        /// </summary>
        /// <param name="choice">Choice.</param>
        /// <param name="instance">Instance.</param>
        void RemoveChoice(string choice, int instance = 1, bool ignoreCase = false);

        /// <summary>
        /// Remove all choices.
        /// </summary>
        void RemoveAllChoices();

        /// <summary>
        /// Get a list of all the choices.
        /// </summary>
        /// <returns>The choices.</returns>
        IEnumerable<string> GetChoices();

        /// <summary>
        /// Get a list of all the choices with occurrences.
        /// </summary>
        /// <returns>The choices with occurrences.</returns>
        IEnumerable<WordOccurrence> GetChoicesWithOccurrences();

        /// <summary>
        /// Get ordered list of all selected choices with their corresponding occurrences.
        /// </summary>
        /// <returns>The ordered list of chosen choices with occurrences.</returns>
        IEnumerable<string> GetSelectedChoices();

        /// <summary>
        /// Get ordered list of all selected choices with their corresponding occurrences.
        /// </summary>
        /// <returns>The ordered list of chosen choices with occurrences.</returns>
        IEnumerable<WordOccurrence> GetSelectedChoicesWithOccurrences();

        //////////////////////////////////////////////////////////////////////////////
        // Interfaces for Drawing - to be used in code for specific activity
        //////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Highlight the specified choice (programmatically) -- e.g. if part of the
        /// configuration code, during the drawing of the activity, etc.
        /// </summary>
        void HighlightChoice(string word, int occurrence = 1);

        /// <summary>
        /// Programmatically remove highlight on the specified choice.
        /// </summary>
        void UnHighlightChoice(string word, int occurrence = 1);

        /// <summary>
        /// Highlight all choices which have been picked.
        /// </summary>
        void HighlightAllPickedChoices();

        /// <summary>
        /// Change the parent to the specified sprite.
        /// </summary>
        void ChangeParentTo(ISprite parentSprite, bool forceImmediateSpriteReorder = false);

        /// <summary>
        /// Clear all selections.
        /// </summary>
        void ClearSelections();

        /// <summary>
        /// Programmatically select a choice.
        /// </summary>
        bool SelectChoice(int choiceNum);

        /// <summary>
        /// Programmatically select a choice.
        /// </summary>
        bool SelectChoice(string word, int occurrence = 1);

        /// <summary>
        /// Programmatically select a word occurrence.
        /// </summary>
        bool SelectChoice(WordOccurrence wordOccurrence);
   }
}
