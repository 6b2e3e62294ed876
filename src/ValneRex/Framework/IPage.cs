/*
 * Describes a laid-out, downloadable, scalable book page. It exposes its size, its number, its
 * background, text boxes keyed by int, hot spots and selectable words, with events for choice
 * presses, page audio and press input. Callers can enable or hide text, hot spots and children,
 * locate words, and mark phrases as selectable, highlighted or bold. They can also read a line, a
 * text box or the whole page with a highlight option, and interrupt page audio.
 */
using System;
using System.Collections.Generic;

using QuaviTix;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    public interface IPage : IDownloadable, IVisibleComponent, IScalable, IDisposable
    {
        double Width { get; }

        double Height { get; }

        int PageNumber { get; }

        Common.Color PageNumberColor { get; }

        bool ReadingPage { get; }

        IPageSprite BackgroundImage { get; }

        bool IsLayedOut { get; }

        Dictionary<int, ITextBox> TextBoxes { get; }

        List<IHotSpot> HotSpots { get; }

        List<WordOccurrence> SelectableWords { get; }

        event EventHandler<ChoicePressEventArgs> SelectableChoicePressed;

        event EventHandler<PageAudioEventArgs> AudioStarted;

        event EventHandler<PageAudioEventArgs> AudioStopped;

        /// <summary>
        /// These share their names and PressEventArgs with the press events of IInputManager.
        /// </summary>
        event EventHandler<PressEventArgs> PressBegan;

        event EventHandler<PressEventArgs> PressMoved;

        event EventHandler<PressEventArgs> PressEnded;

        void UpdateTextBoxZIndex(int newZIndex);

        void Enable();

        void Disable();

        void EnableText();

        void DisableText();

        string GetText();

        void EnableHotSpots();

        void DisableHotSpots();

        void HideChildren();

        void ShowChildren();

        /// <summary>
        /// Here box comes between word and instance, and none of the three has a default.
        /// </summary>
        Point GetWordLocation(string word, int box, int instance);

        Point GetEndOfWordLocation(string word, int box, int instance);

        /// <summary>
        /// Here box comes third and defaults to -1, while HighlightPhrase, BoldPhrase and their
        /// undo methods take box first with no default. Because box and occurrence are both int,
        /// passing them in the wrong order still compiles.
        /// </summary>
        bool AddSelectablePhrase(string phrase, int occurrence, int box = -1, bool wholeInstance = true, bool ignoreCase = false);

        bool RemoveSelectablePhrase(string phrase, int occurrence, int box = -1, bool ignoreCase = false);

        void RemoveAllSelectablePhrases();

        bool HighlightPhrase(int box, string phrase, int occurrence, bool ignoreCase = false);

        bool UnHighlightPhrase(int box, string phrase, int occurrence, bool ignoreCase = false);

        bool BoldPhrase(int box, string phrase, int occurrence, bool ignoreCase = false);

        bool UnBoldPhrase(int box, string phrase, int occurrence, bool ignoreCase = false);

        void UnBoldAllText();

        void ClearHighlights();

        /// <summary>
        /// This overload takes a box number; the overload with no arguments has the same name, and
        /// ClearHighlights(0) binds to this one.
        /// </summary>
        void ClearHighlights(int box);

        /// <summary>
        /// ReadLine and ReadTextBox return an AudioWaitEvent, while ReadPage returns a
        /// PageReadWaitEvent.
        /// </summary>
        AudioWaitEvent ReadLine(int box, int line, AudioHighlightOption audioHighlightOption);

        PageReadWaitEvent ReadPage(AudioHighlightOption audioHighlightOption);

        AudioWaitEvent ReadTextBox(int box, AudioHighlightOption audioHighlightOption);

        void InterruptPageAudio();

        /// <summary>
        /// Leaving out instance passes 1, whereas GetWordLocation and GetEndOfWordLocation require
        /// an instance.
        /// </summary>
        Rect[] GetWordRects(string word, int instance = 1);

        IGraphic TitleGraphic { get; }

        IGraphic AuthorGraphic { get; }

        IGraphic IllustratorGraphic { get; }
    }
}
