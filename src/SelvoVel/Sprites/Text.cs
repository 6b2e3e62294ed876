/*
 * Keeps a string in two forms: the text as set, rich text tags included, and the plain characters
 * with a parallel array of per-character marks. Layout measures every character through the text
 * controller and records its line, its x, its width and where lines break; Render then rebuilds
 * the tagged string the mesh shows from those breaks and from each character's colour, bold and
 * size. Find locates the n-th match of a substring, and the highlight, bold, gray, hide, disable
 * and size operations mark that range: marks re-render, while size changes lay the text out again.
 * The recorded geometry answers hit tests, position lookups, backdrop rectangles and font fitting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using QuaviTix;
using QuaviTix.Effects;
using Uniject.ActivityFramework;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A text sprite. It lays its text out itself, from the character widths and line height of
    /// its controller: lines break at newlines and, once a width is set, before the word that
    /// would overflow (WordWrap starts on; code that wants one long line turns it off). Width
    /// and Height, once set, give the box the lines are aligned in; until then they are the
    /// text's own size. Each character keeps its marks (highlight, audio highlight, bold, gray,
    /// underline, colour), which become rich text tags on the mesh.
    /// </summary>
    public class Text : Sprite, IText
    {
        /// <summary>
        /// Only b and color change marks in SetText; i, size, material and quad tags are matched so
        /// they are removed from the plain text but otherwise dropped, and any other tag stays in
        /// as plain characters. Example: "&lt;i&gt;x&lt;/i&gt;" gives plain "x".
        /// </summary>
        private const string TagPattern = "<(/?)(b|i|color|size|material|quad)(=[^>]*)?>";

        private readonly ITextController _textController;
        private readonly BlinkManager _blinkManager;
        private readonly FlashManager _flashManager;
        private readonly RectangleFactory _rectangleFactory;

        /// <summary>
        /// _text is the plain text with the tags removed, and every character index in this class
        /// refers to it; _textAsSet keeps the tags for GetText.
        /// </summary>
        private string _text = string.Empty;
        private string _textAsSet = string.Empty;
        /// <summary>
        /// One entry per character of _text; SetText rebuilds both together, so _marks[i] always
        /// describes _text[i].
        /// </summary>
        private CharacterMarks[] _marks = new CharacterMarks[0];

        private double _fontSize = 20;
        private FontFamily _fontFamily = FontFamily.Default;
        private TextAlignment _textAlignment = TextAlignment.Left;
        private VerticalContentAlignment _verticalContentAlignment = VerticalContentAlignment.Top;
        private bool _wordWrap = true;
        private double _scale = 1;
        /// <summary>
        /// Zero or less means no box was set: Width and Height then fall back to the natural size,
        /// and no line wraps.
        /// </summary>
        private double _boxWidth;
        private double _boxHeight;

        private Color _highlightColor = new Color(255, 165, 0);
        private Color _grayColor = new Color(128, 128, 128);
        private Color _backgroundColor = new Color(0, 0, 0, 0);
        private IRectangleSprite _background;
        /// <summary>
        /// Keyed by the matched text and the occurrence joined with a newline, so each highlighted
        /// occurrence has its own list of rectangles.
        /// </summary>
        private readonly Dictionary<string, List<IRectangleSprite>> _backdrops = new Dictionary<string, List<IRectangleSprite>>();

        /// <summary>
        /// Filled by Layout with one entry per character of _text: its line, its x within the line,
        /// its measured width and whether a line starts at it.
        /// </summary>
        private int[] _lineOf = new int[0];
        private double[] _xOf = new double[0];
        private double[] _widthOf = new double[0];
        /// <summary>
        /// Width of each line from its left edge to the end of its last character that is not a
        /// space or newline; there is always at least one entry, so Max and Count work for empty
        /// text.
        /// </summary>
        private List<double> _lineWidths = new List<double> { 0 };
        private bool[] _breakBefore = new bool[0];
        private double _lineHeight;

        public Text(string text, ISprite parentSprite, ITextController textController, ILayoutManager layoutManager, BlinkManager blinkManager, FlashManager flashManager, RectangleFactory rectangleFactory, TweenFactory tweenFactory, StateManager stateManager)
            : base(text, parentSprite, textController, layoutManager, tweenFactory, stateManager)
        {
            _textController = textController;
            _blinkManager = blinkManager;
            _flashManager = flashManager;
            _rectangleFactory = rectangleFactory;
            // Black by default, sent to the controller before SetText renders, so characters in
            // the text's own colour need no color tag.
            _color = new Color(0, 0, 0);

            PressEventRegionType = TextPressEventRegionType.FullRegion;
            this.SetHighlightEffectToDefault();
            this.SetGrayEffectToDefault();
            SetDefaultBlinkAction();

            _textController.SetColor(_color);
            SetText(text);
        }

        /// <summary>
        /// What is known of one character besides the character.
        /// </summary>
        private struct CharacterMarks
        {
            /// <summary>
            /// Highlighted and AudioHighlighted are kept apart so each can be cleared on its own,
            /// while ColorOf treats them alike.
            /// </summary>
            public bool Highlighted;
            public bool AudioHighlighted;
            public bool Bold;
            public bool WhiteBold;
            public bool Grayed;
            public Color? Underline;
            public Color? Color;
            public bool Hidden;
            public bool Disabled;
            /// <summary>
            /// A font size in the text's own units: SizeFactor scales the measured width by it, and
            /// the mesh tag multiplies it by Scale.
            /// </summary>
            public double? Size;
        }

        public override SpriteType SpriteType
        {
            get { return SpriteType.Text; }
        }

        #region Text and look

        public string GetText()
        {
            return _textAsSet;
        }

        /// <summary>
        /// Rich text tags in the text (bold, colour) become marks of the characters they enclose;
        /// GetText gives the text as set, its tags kept.
        /// </summary>
        public void SetText(string text)
        {
            var plain = new StringBuilder();
            var marks = new List<CharacterMarks>();
            // Bold is a depth counter, so nested b tags stay bold until the last one closes, and a
            // stray closing tag cannot push it below zero. Colours nest on a stack, and each
            // character takes the innermost open colour.
            var bold = 0;
            var colors = new Stack<Color>();
            var position = 0;
            text = text ?? string.Empty;
            _textAsSet = text;

            // Each match first flushes the plain text between the previous tag and this one, with
            // the marks open at that moment. Example: "a<b>bc</b>d" gives plain "abcd" with b and
            // c bold.
            foreach (Match match in Regex.Matches(text, TagPattern))
            {
                AppendPlain(text.Substring(position, match.Index - position), plain, marks, bold > 0, colors);
                position = match.Index + match.Length;

                var closing = match.Groups[1].Value == "/";
                switch (match.Groups[2].Value)
                {
                    case "b":
                        bold = Math.Max(0, bold + (closing ? -1 : 1));
                        break;
                    case "color":
                        if (closing)
                        {
                            if (colors.Count > 0) colors.Pop();
                        }
                        else
                        {
                            colors.Push(ParseColor(match.Groups[3].Value.TrimStart('=')));
                        }
                        break;
                }
            }
            // The tail after the last tag is flushed too; with no tags at all this is the whole
            // text.
            AppendPlain(text.Substring(position), plain, marks, bold > 0, colors);

            _text = plain.ToString();
            _marks = marks.ToArray();
            // The controller is named after the plain text, then Layout recomputes every position
            // and renders.
            SpriteController.Name = "Sprite_" + _text;
            Layout();
        }

        private static void AppendPlain(string part, StringBuilder plain, List<CharacterMarks> marks, bool bold, Stack<Color> colors)
        {
            plain.Append(part);
            foreach (var character in part)
            {
                // New marks carry only bold and colour, so setting a new text drops every earlier
                // highlight, size, hide and disable.
                marks.Add(new CharacterMarks { Bold = bold, Color = colors.Count > 0 ? colors.Peek() : (Color?)null });
            }
        }

        private static Color ParseColor(string value)
        {
            // Quotes and spaces around the value are stripped first. Six hex digits get an opaque
            // alpha appended, so "#102030" becomes 16, 32, 48, 255; anything other than six or
            // eight hex digits after a # gives black.
            value = value.Trim('"', '\'', ' ');
            if (value.StartsWith("#"))
            {
                var hex = value.Substring(1);
                if (hex.Length == 6)
                {
                    hex += "FF";
                }
                if (hex.Length == 8)
                {
                    return new Color(
                        int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber),
                        int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber),
                        int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber),
                        int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber));
                }
            }
            return new Color(0, 0, 0);
        }

        /// <summary>
        /// The lines as the mesh shows them, joined by newlines; with tags, the marks as rich
        /// text tags.
        /// </summary>
        public string GetTextMeshText(bool withTags = false)
        {
            var builder = new StringBuilder();
            // The open* variables hold the tags currently open in the builder, so tags are written
            // only where a character's colour, bold or size differs from the one before.
            string openColor = null;
            var openBold = false;
            double? openSize = null;

            for (int i = 0; i < _text.Length; i++)
            {
                // A wrap puts its line break where the space was (after a newline of the text
                // there is nothing to add), so the mesh text's indices are the text's.
                if (_breakBefore[i] && _text[i - 1] == ' ')
                {
                    // Example: "ab cd" wrapped before c gives mesh text "ab\ncd".
                    builder[builder.Length - 1] = '\n';
                }
                else if (_breakBefore[i] && _text[i - 1] != '\n')
                {
                    // Reached for a break with no space before it, where Layout split a word too
                    // long for the line.
                    builder.Append('\n');
                }

                var character = _text[i];
                if (withTags && character != '\n')
                {
                    var color = ColorOf(i);
                    // A character in the text's own colour gets no tag, since the controller
                    // already draws in EffectiveColor(_color).
                    var colorTag = color == EffectiveColor(_color) ? null : color.ToHexColor();
                    var bold = _marks[i].Bold || _marks[i].WhiteBold;
                    var size = _marks[i].Size;

                    // On any change every open tag is closed and the new set opened again, so the
                    // tags always nest; plain, bold, plain gives "a<b>b</b>c".
                    if (colorTag != openColor || bold != openBold || size != openSize)
                    {
                        if (openBold) builder.Append("</b>");
                        if (openColor != null) builder.Append("</color>");
                        if (openSize.HasValue) builder.Append("</size>");
                        if (size.HasValue) builder.Append("<size=").Append((int)Math.Round(size.Value * _scale)).Append(">");
                        if (colorTag != null) builder.Append("<color=").Append(colorTag).Append(">");
                        if (bold) builder.Append("<b>");
                        openColor = colorTag;
                        openBold = bold;
                        openSize = size;
                    }
                }

                builder.Append(character);
            }

            // Whatever is still open at the end is closed, so the mesh never gets an unclosed tag.
            if (openBold) builder.Append("</b>");
            if (openColor != null) builder.Append("</color>");
            if (openSize.HasValue) builder.Append("</size>");

            return builder.ToString();
        }

        private Color ColorOf(int index)
        {
            // Precedence: hidden, then gray (whole text or this character), then any highlight,
            // then white bold, then the tag colour, then the text colour. Hidden returns fully
            // transparent without going through opacity.
            var marks = _marks[index];
            Color color;
            if (marks.Hidden)
            {
                return new Color(0, 0, 0, 0);
            }
            if (IsGrayed || marks.Grayed)
            {
                color = _grayColor;
            }
            else if (_highlighted || marks.Highlighted || marks.AudioHighlighted)
            {
                color = _highlightColor;
            }
            else if (marks.WhiteBold)
            {
                color = new Color(255, 255, 255);
            }
            else
            {
                color = marks.Color ?? _color;
            }
            return EffectiveColor(color);
        }

        private Color EffectiveColor(Color color)
        {
            // Only alpha is scaled by Opacity: alpha 255 at opacity 0.4 becomes 102.
            return new Color(color.R, color.G, color.B, (int)(color.A * Opacity));
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                // Font size, family, word wrap and scale all change widths or wrapping, so each
                // setter reruns Layout; alignment needs only a render.
                Layout();
            }
        }

        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                _fontFamily = value;
                Layout();
            }
        }

        public TextAlignment TextAlignment
        {
            get { return _textAlignment; }
            set
            {
                _textAlignment = value;
                _textController.SetAlignment(value);
                Render();
            }
        }

        public VerticalContentAlignment VerticalContentAlignment
        {
            get { return _verticalContentAlignment; }
            // Vertical alignment is read when needed by TopOffset, so setting it needs no layout
            // or render here.
            set { _verticalContentAlignment = value; }
        }

        public bool WordWrap
        {
            get { return _wordWrap; }
            set
            {
                _wordWrap = value;
                Layout();
            }
        }

        /// <summary>
        /// True when word wrap broke a line.
        /// </summary>
        public bool IsWrapped
        {
            // Breaks that follow a newline of the text are not wraps; only breaks Layout made for
            // width count.
            get { return _breakBefore.Where((b, i) => b && (i == 0 || _text[i - 1] != '\n')).Any(); }
        }

        /// <summary>
        /// Scales the font size shown.
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set
            {
                _scale = value;
                Layout();
            }
        }

        public TextPressEventRegionType PressEventRegionType { get; set; }

        /// <summary>
        /// A coloured rectangle behind the text, the size of its box.
        /// </summary>
        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                // The rectangle is made on first use as a child at z-index -1, behind the text,
                // and reused after that.
                if (_background == null)
                {
                    _background = _rectangleFactory.Create(this);
                    _background.ZIndex = -1;
                }
                _background.SetColor(value);
                SizeBackground();
            }
        }

        private void SizeBackground()
        {
            if (_background != null)
            {
                // The background sits at RegPoint at the box size, so it follows Width and Height
                // as set, or the natural size.
                _background.Location = RegPoint;
                _background.Width = Width;
                _background.Height = Height;
            }
        }

        public override void SetColor(Color color)
        {
            base.SetColor(color);
            // The controller's base colour is kept at the effective colour so untagged characters
            // match it, and Render rewrites the tags against it.
            _textController.SetColor(EffectiveColor(color));
            Render();
        }

        public void SetColor(int r, int g, int b, int a = 255)
        {
            SetColor(new Color(r, g, b, a));
        }

        public override double Opacity
        {
            get { return base.Opacity; }
            set
            {
                base.Opacity = value;
                // Opacity feeds EffectiveColor, so both the base colour and every tag colour are
                // worked out again.
                _textController.SetColor(EffectiveColor(_color));
                Render();
            }
        }

        public void SetHighlightColor(Color color)
        {
            _highlightColor = color;
            Render();
        }

        public void SetHighlightColor(int r, int g, int b)
        {
            SetHighlightColor(new Color(r, g, b));
        }

        public Color GetHighlightColor()
        {
            return _highlightColor;
        }

        public void SetGrayColor(Color color)
        {
            _grayColor = color;
            Render();
        }

        public Color GetGrayColor()
        {
            return _grayColor;
        }

        #endregion

        #region Marks

        public void HighlightAllText()
        {
            // Like every mark operation here, Mark clamps the range to the text and renders again.
            Mark(0, _text.Length, (ref CharacterMarks m) => m.Highlighted = true);
        }

        public void UnHighlightAllText()
        {
            Mark(0, _text.Length, (ref CharacterMarks m) =>
            {
                m.Highlighted = false;
                m.AudioHighlighted = false;
            });
        }

        /// <summary>
        /// Highlights the occurrence-th match of text (counted from startIndex); false when there
        /// is none. An audio highlight is kept apart from the others.
        /// </summary>
        public bool HighlightText(string text, int occurrence = 1, bool ignoreCase = false, bool wholeWord = false, bool audioHighlight = false, int startIndex = 0)
        {
            var index = Find(text, occurrence, ignoreCase, wholeWord, startIndex);
            if (index < 0)
            {
                return false;
            }

            if (audioHighlight)
            {
                // An audio highlight sets only AudioHighlighted; UnHighlightText clears both
                // flags, so it removes either kind.
                Mark(index, text.Length, (ref CharacterMarks m) => m.AudioHighlighted = true);
            }
            else
            {
                Mark(index, text.Length, (ref CharacterMarks m) => m.Highlighted = true);
            }
            return true;
        }

        public bool UnHighlightText(string text, int occurrence = 1, bool ignoreCase = false, bool wholeWord = false, int startIndex = 0)
        {
            var index = Find(text, occurrence, ignoreCase, wholeWord, startIndex);
            if (index < 0)
            {
                return false;
            }

            Mark(index, text.Length, (ref CharacterMarks m) =>
            {
                m.Highlighted = false;
                m.AudioHighlighted = false;
            });
            return true;
        }

        public bool IsTextHighlighted(string text, int occurrence = 1, bool ignoreCase = false, bool audioHighlight = false)
        {
            // Always searches from the start and for substrings, not whole words.
            var index = Find(text, occurrence, ignoreCase, false, 0);
            if (index < 0 || text.Length == 0)
            {
                return false;
            }

            for (int i = index; i < index + text.Length; i++)
            {
                if (!(audioHighlight ? _marks[i].AudioHighlighted : _marks[i].Highlighted))
                {
                    return false;
                }
            }
            return true;
        }

        public void HighlightSubstring(int startIndex, int length)
        {
            Mark(startIndex, length, (ref CharacterMarks m) => m.Highlighted = true);
        }

        /// <summary>
        /// White bold shows the bold characters in white.
        /// </summary>
        public bool BoldText(string text, int occurrence = 1, bool whiteBoldText = false, bool wholeWordOnly = false)
        {
            var index = Find(text, occurrence, false, wholeWordOnly, 0);
            if (index < 0)
            {
                return false;
            }

            Mark(index, text.Length, (ref CharacterMarks m) =>
            {
                m.Bold = true;
                // WhiteBold is set to the flag either way, so bolding the same text again without
                // it turns white bold off.
                m.WhiteBold = whiteBoldText;
            });
            return true;
        }

        public void BoldAllText()
        {
            Mark(0, _text.Length, (ref CharacterMarks m) => m.Bold = true);
        }

        public bool UnBoldText(string text, int occurrence = 1, bool ignoreCase = false)
        {
            var index = Find(text, occurrence, ignoreCase, false, 0);
            if (index < 0)
            {
                return false;
            }

            Mark(index, text.Length, (ref CharacterMarks m) =>
            {
                m.Bold = false;
                m.WhiteBold = false;
            });
            return true;
        }

        public void UnBoldAllText()
        {
            Mark(0, _text.Length, (ref CharacterMarks m) =>
            {
                m.Bold = false;
                m.WhiteBold = false;
            });
        }

        public bool IsBolded(string text, int occurrence = 1, bool ignoreCase = false)
        {
            var index = Find(text, occurrence, ignoreCase, false, 0);
            if (index < 0 || text.Length == 0)
            {
                return false;
            }

            for (int i = index; i < index + text.Length; i++)
            {
                // Only Bold is checked, so white bold text counts too, since BoldText sets both.
                if (!_marks[i].Bold)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Underlines the match, in the text's colour unless a colour is given.
        /// </summary>
        public void UnderlineText(string text, int occurrence = 1, Color? color = null)
        {
            var index = Find(text, occurrence, false, false, 0);
            if (index >= 0)
            {
                // The colour is fixed at call time; a later SetColor does not change this
                // underline.
                var underline = color ?? _color;
                Mark(index, text.Length, (ref CharacterMarks m) => m.Underline = underline);
            }
        }

        public void GrayText(string text, int occurrence = 1, bool ignoreCase = false)
        {
            var index = Find(text, occurrence, ignoreCase, false, 0);
            if (index >= 0)
            {
                Mark(index, text.Length, (ref CharacterMarks m) => m.Grayed = true);
            }
        }

        public bool IsTextGrayed(string text, int occurrence = 1, bool ignoreCase = false)
        {
            // AllMarked gives false when there is no match.
            return AllMarked(Find(text, occurrence, ignoreCase, false, 0), text, m => m.Grayed);
        }

        /// <summary>
        /// Makes the match invisible, keeping its room in the line.
        /// </summary>
        public bool HideWord(string text, int occurrence = 1, bool ignoreCase = false, bool wholeWord = false, bool audioHighlight = false, int startIndex = 0)
        {
            var index = Find(text, occurrence, ignoreCase, wholeWord, startIndex);
            if (index < 0)
            {
                return false;
            }

            Mark(index, text.Length, (ref CharacterMarks m) =>
            {
                m.Hidden = true;
                // With audioHighlight, hiding also clears the match's audio highlight; otherwise
                // that is left as it was. ShowWord does the reverse and can set it.
                m.AudioHighlighted = m.AudioHighlighted && !audioHighlight;
            });
            return true;
        }

        public bool ShowWord(string text, int occurrence = 1, bool ignoreCase = false, bool wholeWord = false, int startIndex = 0, bool audioHighlight = false)
        {
            var index = Find(text, occurrence, ignoreCase, wholeWord, startIndex);
            if (index < 0)
            {
                return false;
            }

            Mark(index, text.Length, (ref CharacterMarks m) =>
            {
                m.Hidden = false;
                m.AudioHighlighted = m.AudioHighlighted || audioHighlight;
            });
            return true;
        }

        /// <summary>
        /// A coloured rectangle behind the match, one per line it spans.
        /// </summary>
        public void BackdropHighlight(string text, int occurrence, Color color)
        {
            // Any earlier backdrop for the same text and occurrence is disposed first, so repeated
            // calls do not stack rectangles.
            BackdropUnhighlight(text, occurrence);

            var backdrops = new List<IRectangleSprite>();
            foreach (var rect in GetTextRects(text, occurrence))
            {
                var backdrop = _rectangleFactory.Create(rect, this);
                // RegPoint is added to the relative rect, the same shift SizeBackground gives the
                // background.
                backdrop.Location = new Point(rect.X + RegPoint.X, rect.Y + RegPoint.Y);
                backdrop.ZIndex = -1;
                backdrop.SetColor(color);
                backdrops.Add(backdrop);
            }
            _backdrops[text + "\n" + occurrence] = backdrops;
        }

        public void BackdropUnhighlight(string text, int occurrence)
        {
            List<IRectangleSprite> backdrops;
            if (_backdrops.TryGetValue(text + "\n" + occurrence, out backdrops))
            {
                backdrops.ForEach(backdrop => backdrop.Dispose());
                _backdrops.Remove(text + "\n" + occurrence);
            }
        }

        /// <summary>
        /// A disabled word takes no presses.
        /// </summary>
        public void EnableWord(string word, int occurrence = 1)
        {
            // Words are matched case-sensitively and as whole words only.
            var index = Find(word, occurrence, false, true, 0);
            if (index >= 0)
            {
                Mark(index, word.Length, (ref CharacterMarks m) => m.Disabled = false);
            }
        }

        public void DisableWord(string word, int occurrence = 1)
        {
            var index = Find(word, occurrence, false, true, 0);
            if (index >= 0)
            {
                Mark(index, word.Length, (ref CharacterMarks m) => m.Disabled = true);
            }
        }

        public bool IsWordEnabled(string word, int occurrence = 1)
        {
            var index = Find(word, occurrence, false, true, 0);
            // A word counts as enabled unless every one of its characters is disabled; a word that
            // is not found is not enabled.
            return index >= 0 && !AllMarked(index, word, m => m.Disabled);
        }

        public void EnableAllWords()
        {
            // Every character is marked, spaces and newlines included.
            Mark(0, _text.Length, (ref CharacterMarks m) => m.Disabled = false);
        }

        public void DisableAllWords()
        {
            Mark(0, _text.Length, (ref CharacterMarks m) => m.Disabled = true);
        }

        public void SizeText(string text, int occurrence, int fontSize)
        {
            var index = Find(text, occurrence, false, false, 0);
            if (index >= 0)
            {
                ChangeFontSizeForSubstring(index, text.Length, fontSize);
            }
        }

        public void ChangeFontSizeForSubstring(int startIndex, int length, double fontSize)
        {
            // The range is clamped like Mark's, but sizes change widths, so this lays the text out
            // again instead of only rendering.
            var end = Math.Min(_text.Length, startIndex + length);
            for (int i = Math.Max(0, startIndex); i < end; i++)
            {
                _marks[i].Size = fontSize;
            }
            Layout();
        }

        private bool AllMarked(int index, string text, Func<CharacterMarks, bool> isMarked)
        {
            if (index < 0 || string.IsNullOrEmpty(text))
            {
                return false;
            }

            for (int i = index; i < index + text.Length; i++)
            {
                if (!isMarked(_marks[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The mark is passed by ref so the lambda changes the array element in place rather than a
        /// copy of the struct.
        /// </summary>
        private delegate void MarkAction(ref CharacterMarks marks);

        private void Mark(int startIndex, int length, MarkAction action)
        {
            // Example: startIndex -2 and length 5 on a 10-character text mark indices 0 to 2; a
            // range wholly outside marks nothing but still renders.
            var end = Math.Min(_text.Length, startIndex + length);
            for (int i = Math.Max(0, startIndex); i < end; i++)
            {
                action(ref _marks[i]);
            }
            Render();
        }

        /// <summary>
        /// Index of the occurrence-th match (1 the first) at or after startIndex; -1 for none. A
        /// whole word has no letter or digit on either side.
        /// </summary>
        private int Find(string text, int occurrence, bool ignoreCase, bool wholeWord, int startIndex)
        {
            if (string.IsNullOrEmpty(text))
            {
                return -1;
            }

            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var found = 0;
            // Starting one before startIndex lets the first IndexOf begin exactly at startIndex.
            var index = Math.Max(0, startIndex) - 1;
            while (true)
            {
                // Stops before String.IndexOf would be asked to start past the end of the text,
                // which it rejects.
                if (index + 1 > _text.Length)
                {
                    return -1;
                }

                index = _text.IndexOf(text, index + 1, comparison);
                if (index < 0)
                {
                    return -1;
                }

                if (wholeWord && !IsWholeWord(index, text.Length))
                {
                    // Matches that are not whole words are skipped without counting toward
                    // occurrence.
                    continue;
                }

                found++;
                // Overlapping matches count: for "aa" in "aaa", occurrence 2 is index 1. An
                // occurrence of zero or less is treated as 1.
                if (found >= Math.Max(1, occurrence))
                {
                    return index;
                }
            }
        }

        private bool IsWholeWord(int index, int length)
        {
            // Only letters and digits bound a word, so "cat" is a whole word in "cat's" and in
            // "(cat)".
            var before = index == 0 || !char.IsLetterOrDigit(_text[index - 1]);
            var after = index + length >= _text.Length || !char.IsLetterOrDigit(_text[index + length]);
            return before && after;
        }

        #endregion

        #region Layout

        public override int NaturalWidth
        {
            // The ceiling of the widest line, whose trailing spaces Layout leaves out.
            get { return (int)Math.Ceiling(_lineWidths.Max()); }
        }

        public override int NaturalHeight
        {
            // Lines times line height: 3 lines at 18.5 give 55.5, rounded up to 56.
            get { return (int)Math.Ceiling(_lineWidths.Count * _lineHeight); }
        }

        /// <summary>
        /// The box width once set (the width lines wrap at), else the text's own width.
        /// </summary>
        public override double Width
        {
            get { return _boxWidth > 0 ? _boxWidth : NaturalWidth; }
            set
            {
                // A box width makes lines wrap at it while WordWrap is on; setting 0 or less goes
                // back to the natural width.
                _boxWidth = value;
                base.Width = value;
                Layout();
            }
        }

        public override double Height
        {
            get { return _boxHeight > 0 ? _boxHeight : NaturalHeight; }
            set
            {
                // Height needs no new layout: it only moves TopOffset and resizes the background.
                _boxHeight = value;
                base.Height = value;
                SizeBackground();
            }
        }

        /// <summary>
        /// Places every character: x on its line and the line it is on.
        /// </summary>
        private void Layout()
        {
            var count = _text.Length;
            _lineOf = new int[count];
            _xOf = new double[count];
            _widthOf = new double[count];
            _breakBefore = new bool[count];

            // The font is set before measuring and at the scaled size, so the widths and
            // LineHeight match what the mesh draws.
            _textController.SetFont(_fontFamily, (int)Math.Round(_fontSize * _scale));
            _lineHeight = _textController.LineHeight;

            // Lines wrap only when WordWrap is on and a box width is set.
            var wrapWidth = _wordWrap && _boxWidth > 0 ? _boxWidth : 0;
            var line = 0;
            var lineStart = 0;
            var x = 0.0;

            for (int i = 0; i < count; i++)
            {
                var character = _text[i];
                if (character == '\n')
                {
                    // A newline takes no width: it keeps the x where its line ended, and the next
                    // character starts a new line.
                    _lineOf[i] = line;
                    _xOf[i] = x;
                    line++;
                    lineStart = i + 1;
                    x = 0;
                    if (i + 1 < count)
                    {
                        _breakBefore[i + 1] = true;
                    }
                    continue;
                }

                var width = _textController.GetCharacterWidth(character) * SizeFactor(i);
                if (wrapWidth > 0 && x + width > wrapWidth && character != ' ' && i > lineStart)
                {
                    // The line breaks after its last space, or before this character when the
                    // word alone is too wide.
                    var space = _text.LastIndexOf(' ', i - 1, i - lineStart);
                    var newStart = space >= lineStart ? space + 1 : i;
                    if (newStart < count && newStart > lineStart)
                    {
                        line++;
                        lineStart = newStart;
                        _breakBefore[newStart] = true;
                        x = 0;
                        // Characters already placed after the break move to the new line, their
                        // widths taken from _widthOf, so x ends where this character starts.
                        for (int j = newStart; j < i; j++)
                        {
                            _lineOf[j] = line;
                            _xOf[j] = x;
                            x += _widthOf[j];
                        }
                    }
                }

                _lineOf[i] = line;
                _xOf[i] = x;
                _widthOf[i] = width;
                x += width;
            }

            _lineWidths = new List<double>();
            for (int l = 0; l <= line; l++)
            {
                _lineWidths.Add(0);
            }
            for (int i = 0; i < count; i++)
            {
                if (_text[i] != ' ' && _text[i] != '\n')
                {
                    // A line's width is the far edge of its last visible character, so a space
                    // hanging at the end of a wrapped line does not widen it.
                    _lineWidths[_lineOf[i]] = Math.Max(_lineWidths[_lineOf[i]], _xOf[i] + _widthOf[i]);
                }
            }

            if (_boxWidth <= 0)
            {
                // Without a box, the base size follows the natural size after every layout.
                base.Width = NaturalWidth;
            }
            if (_boxHeight <= 0)
            {
                base.Height = NaturalHeight;
            }

            SizeBackground();
            Render();
        }

        /// <summary>
        /// The character's own size against the text's font size.
        /// </summary>
        private double SizeFactor(int index)
        {
            var size = _marks[index].Size;
            // Example: a character sized 30 in 20-point text is measured 1.5 times as wide; a font
            // size of zero keeps the factor at 1.
            return size.HasValue && _fontSize > 0 ? size.Value / _fontSize : 1;
        }

        private void Render()
        {
            // Renders only when the layout arrays match the current text length, since
            // GetTextMeshText reads _breakBefore for every character.
            if (_breakBefore.Length == _text.Length)
            {
                _textController.Text = GetTextMeshText(true);
            }
        }

        private double LineOffset(int line)
        {
            var free = Width - _lineWidths[line];
            switch (_textAlignment)
            {
                case TextAlignment.Center:
                case TextAlignment.Centered:
                case TextAlignment.CENTER:
                case TextAlignment.HorizontalCenter:
                case TextAlignment.Middle:
                    return free / 2;
                case TextAlignment.Right:
                    return free;
                default:
                    return 0;
            }
        }

        private double TopOffset
        {
            get
            {
                // Only the centre values move the lines, by half the free height; any other value
                // keeps them at the top.
                var free = Height - NaturalHeight;
                switch (_verticalContentAlignment)
                {
                    case VerticalContentAlignment.Center:
                    case VerticalContentAlignment.Centered:
                    case VerticalContentAlignment.Middle:
                    case VerticalContentAlignment.MIDDLE:
                        return free / 2;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// The character's box, relative to the text's top-left corner.
        /// </summary>
        private Rect CharacterRect(int index)
        {
            var line = _lineOf[index];
            // Every character on a line shares its y and its height, so a line of mixed sizes
            // still takes one line height.
            return new Rect(LineOffset(line) + _xOf[index], TopOffset + line * _lineHeight, _widthOf[index], _lineHeight);
        }

        /// <summary>
        /// Top-left corner of the character, relative to the text's; the end of the text for an
        /// index past it.
        /// </summary>
        public Point ConvertPositionToLocation(int charIndex)
        {
            if (_text.Length == 0)
            {
                // Empty text gives the point where the first line would start under the current
                // alignment.
                return new Point(LineOffset(0), TopOffset);
            }

            if (charIndex >= _text.Length)
            {
                var last = CharacterRect(_text.Length - 1);
                // An index past the end gives the right edge of the last character, on its line.
                return new Point(last.X + last.Width, last.Y);
            }

            var rect = CharacterRect(Math.Max(0, charIndex));
            return new Point(rect.X, rect.Y);
        }

        /// <summary>
        /// Index of the character at the location (relative to the text's top-left corner); the
        /// nearest on the line, -1 off every line.
        /// </summary>
        public int ConvertLocationToCharacterPosition(Point location)
        {
            if (_text.Length == 0 || _lineHeight <= 0)
            {
                // Empty text or a zero line height has no character to find.
                return -1;
            }

            var line = (int)Math.Floor((location.Y - TopOffset) / _lineHeight);
            if (line < 0 || line >= _lineWidths.Count)
            {
                return -1;
            }

            var best = -1;
            var bestDistance = double.MaxValue;
            for (int i = 0; i < _text.Length; i++)
            {
                if (_lineOf[i] != line || _text[i] == '\n')
                {
                    continue;
                }

                var rect = CharacterRect(i);
                // A point inside a character's box returns it at once; otherwise the character
                // whose nearer edge is closest wins, the first one on a tie.
                if (location.X >= rect.X && location.X < rect.X + rect.Width)
                {
                    return i;
                }

                var distance = Math.Min(Math.Abs(location.X - rect.X), Math.Abs(location.X - rect.X - rect.Width));
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i;
                }
            }
            return best;
        }

        /// <summary>
        /// The word at the point (stage coordinates): its text, which occurrence of that text it
        /// is (as a substring and as a whole word) and its place among the words.
        /// </summary>
        public TextInstance GetTextInstanceAtPoint(Point point)
        {
            var instance = new TextInstance();
            // ScreenX and ScreenY turn the stage point into the text-relative point that
            // ConvertLocationToCharacterPosition expects.
            var index = ConvertLocationToCharacterPosition(new Point(point.X - ScreenX, point.Y - ScreenY));
            if (index < 0 || char.IsWhiteSpace(_text[index]))
            {
                // An empty TextInstance comes back for a point off the text, on whitespace or on a
                // word made only of punctuation.
                return instance;
            }

            var start = index;
            // The word runs out to whitespace on both sides, then the punctuation in the trim list
            // is removed from its ends.
            while (start > 0 && !char.IsWhiteSpace(_text[start - 1]))
            {
                start--;
            }
            var end = index;
            while (end + 1 < _text.Length && !char.IsWhiteSpace(_text[end + 1]))
            {
                end++;
            }

            var word = _text.Substring(start, end - start + 1).Trim(',', '.', '!', '?', ';', ':', '"', '(', ')');
            if (word.Length == 0)
            {
                return instance;
            }

            var wordStart = _text.IndexOf(word, start, StringComparison.Ordinal);
            instance.Text = word;
            // Counts every substring match from the start up to this word's position, overlapping
            // ones included, and among them the whole words: "the" in "other the" is instance 2
            // but whole instance 1.
            for (var i = _text.IndexOf(word, StringComparison.Ordinal); i >= 0 && i <= wordStart; i = _text.IndexOf(word, i + 1, StringComparison.Ordinal))
            {
                instance.Instance++;
                if (IsWholeWord(i, word.Length))
                {
                    instance.WholeInstance++;
                }
            }
            // The index among words is the number of whitespace-separated pieces before the word's
            // start.
            instance.IndexOfWord = _text.Substring(0, start).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
            return instance;
        }

        /// <summary>
        /// The boxes of the match, one per line it spans, relative to the text's top-left corner.
        /// </summary>
        public Rect[] GetTextRects(string text, int occurrence = 1, int startIndex = 0, bool ignoreCase = false)
        {
            // Matches are substrings, not whole words, and the result is empty when there is no
            // match.
            var index = Find(text, occurrence, ignoreCase, false, startIndex);
            if (index < 0)
            {
                return new Rect[0];
            }

            var rects = new List<Rect>();
            for (int i = index; i < index + text.Length; i++)
            {
                if (_text[i] == '\n')
                {
                    continue;
                }

                var rect = CharacterRect(i);
                // A character on the same line as the one before widens the last rect; a new line,
                // including one after a skipped newline, starts a new rect.
                if (rects.Count > 0 && _lineOf[i] == _lineOf[i - 1])
                {
                    var last = rects[rects.Count - 1];
                    rects[rects.Count - 1] = new Rect(last.X, last.Y, rect.X + rect.Width - last.X, last.Height);
                }
                else
                {
                    rects.Add(rect);
                }
            }
            return rects.ToArray();
        }

        /// <summary>
        /// Makes the font smaller until the text is no higher than height.
        /// </summary>
        public void FitTextToHeight(double height)
        {
            // Each step sets FontSize, which lays the text out again; the loop stops at size 1
            // even if the text still does not fit.
            while (NaturalHeight > height && _fontSize > 1)
            {
                FontSize = _fontSize - 1;
            }
        }

        /// <summary>
        /// Makes the font smaller until the text is no wider than width (0: the box width) and
        /// its box width wraps none of its lines; returns the font size it ends at.
        /// </summary>
        public double FitTextToWidth(double width = 0)
        {
            if (width <= 0)
            {
                // With no width given the current Width is used, which is the natural width when
                // no box is set.
                width = Width;
            }

            // IsWrapped can be true only with a box width and WordWrap, so without them only the
            // natural width is checked.
            while ((NaturalWidth > width || IsWrapped) && _fontSize > 1)
            {
                FontSize = _fontSize - 1;
            }
            return _fontSize;
        }

        /// <summary>
        /// Height of the lines of text.
        /// </summary>
        public double GetHeight()
        {
            // Unlike Height, this ignores any box height.
            return NaturalHeight;
        }

        /// <summary>
        /// Centres the lines in the box, both ways.
        /// </summary>
        public void Center()
        {
            TextAlignment = TextAlignment.Center;
            VerticalContentAlignment = VerticalContentAlignment.Center;
        }

        /// <summary>
        /// Places the text in the middle of its parent, with the lines centred.
        /// </summary>
        public void CenterOnParent()
        {
            TextAlignment = TextAlignment.Center;
            if (ParentSprite != null)
            {
                // Only the horizontal alignment changes; the position centres the current Width
                // and Height in the parent, shifted by RegPoint, and without a parent nothing
                // moves.
                Location = new Point((ParentSprite.Width - Width) / 2 + RegPoint.X, (ParentSprite.Height - Height) / 2 + RegPoint.Y);
            }
        }

        /// <summary>
        /// Gives the text its parent's box, less leftMargin at each side: the lines wrap at that
        /// width, left-aligned, and stand in the middle of the parent's height.
        /// </summary>
        public void CenterAndLeftJustifyOnParent(int leftMargin = 0)
        {
            TextAlignment = TextAlignment.Left;
            VerticalContentAlignment = VerticalContentAlignment.Center;
            if (ParentSprite != null)
            {
                // Because Height becomes the parent's height, the y term is 0, and the vertical
                // centring comes from VerticalContentAlignment inside that box.
                Width = ParentSprite.Width - 2 * leftMargin;
                Height = ParentSprite.Height;
                Location = new Point(leftMargin + RegPoint.X, (ParentSprite.Height - Height) / 2 + RegPoint.Y);
            }
        }

        /// <summary>
        /// Grows or shrinks the shown font to scale over milliseconds.
        /// </summary>
        public WaitEvent ScaleTo(double scale, float milliseconds = 1000, EaseType easeType = EaseType.Linear)
        {
            // Each tween step sets Scale, which lays the text out again; the duration is passed in
            // seconds.
            var tween = TweenFactory.CreateResizeTween(SpriteController, value => Scale = Convert.ToDouble(value), milliseconds / 1000f, Scale, scale, easeType, false);
            return tween.BeginAndWait();
        }

        /// <summary>
        /// With the Sprite region only the characters take presses; with FullRegion (the default)
        /// the whole box as the code sized or widened it (the table of contents' page numbers),
        /// but on the art of an enabled sprite the text lies in only the characters (LetsBounce's
        /// card under its word). A text that takes its parent's presses leaves the parent's own
        /// art to the parent; a disabled word takes none.
        /// </summary>
        public override bool HitTest(Point point)
        {
            // Order matters: a point outside the base hit area, or one the parent takes for
            // itself, is refused first; then a disabled character under the point refuses it; only
            // after that are the full box and then the line boxes tried.
            if (!base.HitTest(point) || (TakesPressesForParent && ParentSprite.HitTest(point)))
            {
                return false;
            }

            var relative = new Point(point.X - ScreenX, point.Y - ScreenY);
            var index = ConvertLocationToCharacterPosition(relative);
            if (index >= 0 && _marks[index].Disabled && CharacterRect(index).Contains(relative))
            {
                return false;
            }

            // In FullRegion the whole box counts unless a clickable parent is also hit at this
            // point, in which case only the line boxes do.
            if (PressEventRegionType == TextPressEventRegionType.FullRegion && !(ParentSprite != null && ParentSprite.IsClickable && ParentSprite.HitTest(point)))
            {
                return true;
            }

            for (int line = 0; line < _lineWidths.Count; line++)
            {
                // Each line's box runs from its aligned start for its measured width, so the room
                // past the end of a short line does not count.
                var rect = new Rect(LineOffset(line), TopOffset + line * _lineHeight, _lineWidths[line], _lineHeight);
                if (rect.Contains(relative))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region IHighlightable, IGrayable, IBlinkable

        /// <summary>
        /// _highlighted is the whole-text highlight set by _Highlight; IsHighlighted is also true
        /// when any character has a Highlighted mark, but not for audio highlights alone.
        /// </summary>
        private bool _highlighted;

        /// <summary>
        /// The whole text is highlighted, or some of its characters are (HighlightText and the like).
        /// </summary>
        public bool IsHighlighted { get { return _highlighted || _marks.Any(m => m.Highlighted); } set { _highlighted = value; } }

        public bool IsFlashing { get; set; }

        public IEffect HighlightEffect { get; set; }

        /// <summary>
        /// The whole text in the highlight colour.
        /// </summary>
        public void _Highlight()
        {
            IsHighlighted = true;
            // Render is needed because ColorOf reads the flag when the tags are rebuilt.
            Render();
        }

        public void _Unhighlight()
        {
            IsHighlighted = false;
            Render();
        }

        public void AddToFlashManager()
        {
            _flashManager.StartFlashing(this);
        }

        public void RemoveFromFlashManager()
        {
            _flashManager.StopFlashing(this);
        }

        public bool IsGrayed { get; set; }

        public IEffect GrayEffect { get; set; }

        /// <summary>
        /// The whole text in the gray colour.
        /// </summary>
        public void _Gray()
        {
            IsGrayed = true;
            // While set, IsGrayed puts every character that is not hidden in the gray colour,
            // ahead of any highlight.
            Render();
        }

        public void _Ungray()
        {
            IsGrayed = false;
            Render();
        }

        public bool IsBlinking { get; set; }

        public bool IsOnBlink { get; set; }

        public Action<bool> BlinkAction { get; set; }

        public void AddToBlinkManager()
        {
            _blinkManager.StartBlinking(this);
        }

        public void RemoveFromBlinkManager()
        {
            _blinkManager.StopBlinking(this);
        }

        public void SetDefaultBlinkAction()
        {
            // By default blinking toggles Visible: the text is hidden while the blink flag is on.
            BlinkAction = b => Visible = !b;
        }

        #endregion

        /// <summary>
        /// Stops flashing and blinking before the sprite goes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Flashing and blinking are stopped only on an explicit dispose of a sprite not yet
            // disposed, before the base dispose runs.
            if (!IsDisposed && disposing)
            {
                if (IsFlashing)
                {
                    this.StopFlashing();
                }
                if (IsBlinking)
                {
                    this.StopBlinking();
                }
            }
            base.Dispose(disposing);
        }
    }
}
