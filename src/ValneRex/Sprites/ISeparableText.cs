using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Event;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A word laid out as one text sprite per letter, so each letter can be pressed and moved on
    /// its own. The letters are indexed from 0.
    /// </summary>
    public interface ISeparableText : IDisposable
    {
        IText this[int index] { get; }

        int Count { get; }

        IEnumerable<IText> Letters { get; }

        Point Location { get; set; }

        bool Visible { get; set; }

        int ZIndex { get; set; }

        /// <summary>
        /// Offset of each letter from its place in the word.
        /// </summary>
        Point LocationOffset { get; set; }

        double Width { get; }

        FontFamily TextFontFamily { get; set; }

        event EventHandler<LetterPressEventArgs> LetterPressed;

        event EventHandler<LetterPressEventArgs> LetterPressBegan;

        event EventHandler<LetterPressEventArgs> LetterPressEnded;

        string GetText();

        void SetText(string text);

        void Enable();

        void Disable();

        void Highlight();

        void Unhighlight();

        void SetColor(Color color);

        void SetHighlightColor(Color color);

        void SetGrayColor(Color color);

        /// <summary>
        /// Moves every letter back to its place in the word.
        /// </summary>
        WaitEvent SlideAllLettersHome(float milliseconds);
    }
}
