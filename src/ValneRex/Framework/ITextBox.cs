/*
 * A downloadable, visible text box that locates words and reads itself, or one line, aloud with a
 * highlight option. Callers can mark phrases as selectable, highlighted or bold, or clear those
 * marks. It raises Pressed for choice presses and ReadTextBoxComplete for reading, and it exposes
 * its line audios, text, box data and selectable words.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    public interface ITextBox : IDownloadable, IVisibleComponent, IDisposable
    {
        Point GetWordLocation(string word, int instance);

        Point GetEndOfWordLocation(string word, int instance);

        event EventHandler<ChoicePressEventArgs> Pressed;

        AudioWaitEvent ReadTextBox(AudioHighlightOption audioHighlightOption);

        AudioWaitEvent ReadLine(int lineNumber, AudioHighlightOption audioHighlightOption);

        void InterruptAudio();

        void Enable();

        void Disable();

        event EventHandler<AudioSequenceEventArgs> ReadTextBoxComplete;

        /// <summary>
        /// Mirrors the IPage phrase methods without the box number; wholeInstance defaults to true
        /// and ignoreCase to false.
        /// </summary>
        bool AddSelectablePhrase(string phrase, int occurrence, bool wholeInstance = true, bool ignoreCase = false);

        bool RemoveSelectablePhrase(string phrase, int occurrence, bool ignoreCase = false);

        void RemoveAllSelectablePhrases();

        bool HighlightPhrase(string phrase, int occurrence, bool ignoreCase = false);

        bool UnHighlightPhrase(string phrase, int occurrence, bool ignoreCase = false);

        void UnHighlightAllText();

        bool BoldPhrase(string phrase, int occurrence, bool ignoreCase = false);

        bool UnBoldPhrase(string phrase, int occurrence, bool ignoreCase = false);

        void UnBoldAllText();

        List<IAudio> GetLineAudios();

        /// <summary>
        /// Returns an IText here, while IPage.GetText returns a string.
        /// </summary>
        IText GetText();

        TextBoxData TextBoxData {
            get;
        }

        /// <summary>
        /// Exposed as IEnumerable, so unlike IPage.SelectableWords it offers no Add and no indexer
        /// through this interface.
        /// </summary>
        IEnumerable<WordOccurrence> SelectableWords { get; }
    }
}
