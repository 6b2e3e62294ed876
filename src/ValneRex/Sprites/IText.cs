using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A text sprite. Parts of the text are picked by the phrase and its occurrence (1 is the
    /// first) and can be highlighted, bolded, underlined or grayed on their own.
    /// </summary>
    public interface IText : ISprite, IHighlightable, IGrayable, IBlinkable
    {
        double FontSize { get; set; }

        FontFamily FontFamily { get; set; }

        TextAlignment TextAlignment { get; set; }

        VerticalContentAlignment VerticalContentAlignment { get; set; }

        bool WordWrap { get; set; }

        bool IsWrapped { get; }

        Color BackgroundColor { get; set; }

        double Scale { get; set; }

        TextPressEventRegionType PressEventRegionType { get; set; }

        string GetText();

        void SetText(string text);

        /// <summary>
        /// The text as the text mesh shows it, with the markup tags when withTags is true.
        /// </summary>
        string GetTextMeshText(bool withTags = false);

        void SetColor(int r, int g, int b, int a = 255);

        void SetHighlightColor(Color color);

        void SetHighlightColor(int r, int g, int b);

        Color GetHighlightColor();

        void SetGrayColor(Color color);

        Color GetGrayColor();

        void HighlightAllText();

        void UnHighlightAllText();

        bool HighlightText(string text, int occurrence = 1, bool ignoreCase = false, bool wholeWord = false, bool audioHighlight = false, int startIndex = 0);

        bool UnHighlightText(string text, int occurrence = 1, bool ignoreCase = false, bool wholeWord = false, int startIndex = 0);

        bool HideWord(string text, int occurrence = 1, bool ignoreCase = false, bool wholeWord = false, bool audioHighlight = false, int startIndex = 0);

        bool ShowWord(string text, int occurrence = 1, bool ignoreCase = false, bool wholeWord = false, int startIndex = 0, bool audioHighlight = false);

        bool IsTextHighlighted(string text, int occurrence = 1, bool ignoreCase = false, bool audioHighlight = false);

        void HighlightSubstring(int startIndex, int length);

        /// <summary>
        /// Marks the phrase with a coloured box behind it.
        /// </summary>
        void BackdropHighlight(string text, int occurrence, Color color);

        void BackdropUnhighlight(string text, int occurrence);

        bool BoldText(string text, int occurrence = 1, bool whiteBoldText = false, bool wholeWordOnly = false);

        void BoldAllText();

        bool UnBoldText(string text, int occurrence = 1, bool ignoreCase = false);

        void UnBoldAllText();

        bool IsBolded(string text, int occurrence = 1, bool ignoreCase = false);

        void UnderlineText(string text, int occurrence = 1, Color? color = null);

        void GrayText(string text, int occurrence = 1, bool ignoreCase = false);

        bool IsTextGrayed(string text, int occurrence = 1, bool ignoreCase = false);

        /// <summary>
        /// Words that are disabled do not respond to presses.
        /// </summary>
        void EnableWord(string word, int occurrence = 1);

        void DisableWord(string word, int occurrence = 1);

        bool IsWordEnabled(string word, int occurrence = 1);

        void EnableAllWords();

        void DisableAllWords();

        void SizeText(string text, int occurrence, int fontSize);

        void ChangeFontSizeForSubstring(int startIndex, int length, double fontSize);

        Point ConvertPositionToLocation(int charIndex);

        int ConvertLocationToCharacterPosition(Point location);

        TextInstance GetTextInstanceAtPoint(Point point);

        Rect[] GetTextRects(string text, int occurrence = 1, int startIndex = 0, bool ignoreCase = false);

        double GetHeight();

        void FitTextToHeight(double height);

        /// <summary>
        /// Sets the font size so the text fits the width; returns that font size.
        /// </summary>
        double FitTextToWidth(double width = 0);

        void Center();

        void CenterOnParent();

        void CenterAndLeftJustifyOnParent(int leftMargin = 0);

        WaitEvent ScaleTo(double scale, float milliseconds = 1000, EaseType easeType = EaseType.Linear);
    }
}
