using System;
using QuaviTix;
using ValneRex.Primitives;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A one-line box the user types text into.
    /// </summary>
    public interface ITextInput : ISprite
    {
        string Text { get; }

        string StartText { get; set; }

        /// <summary>
        /// The kind of text taken, which picks the on-screen keyboard and whether the text is
        /// masked.
        /// </summary>
        KeyboardType Mode { get; set; }

        /// <summary>
        /// Order in which the tab key moves between inputs.
        /// </summary>
        int TabOrder { get; set; }

        double FontSize { get; set; }

        Color BackgroundColor { get; set; }

        Color ActiveColor { get; set; }

        Color ActiveTextColor { get; set; }

        Color InactiveTextColor { get; set; }

        event EventHandler InputChanged;

        event EventHandler InputComplete;

        event EventHandler OnKeyboardScreenShown;

        event EventHandler OnKeyboardScreenHidden;

        void SetText(string text, bool raiseInputChanged = true);

        void HighlightTextOnceOff();

        void RemoveFocus();
    }
}
