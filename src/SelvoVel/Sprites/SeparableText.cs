/*
 * Splits a string into one text sprite per character and keeps them in a row: Measure turns each
 * letter's width into a running x offset, and PlaceLettersHome puts letter i at Home(i) whenever
 * the location, location offset or font changes. Settings set on the word (visibility, z-order,
 * colours, font, enabled) are stored as well as pushed to the current letters, so SetText can give
 * replacement letters the same look. Letter press events are raised again from the word with the
 * letter's index and character. The letters are owned here: replacing the text or disposing
 * unsubscribes and disposes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Sprites
{
    /// <summary>
    /// A word made of one text sprite per letter, laid side by side, so each letter can be
    /// pressed, coloured and moved on its own. A letter's home is the word's location plus the
    /// location offset plus its place in the word.
    /// </summary>
    public class SeparableText : ISeparableText
    {
        private readonly TextFactory _textFactory;
        /// <summary>
        /// The font size is fixed at construction; every letter of every later SetText gets it.
        /// </summary>
        private readonly int _fontSize;
        /// <summary>
        /// _letters and _offsets stay parallel: _offsets[i] is the x of letter i relative to the
        /// start of the word.
        /// </summary>
        private readonly List<IText> _letters = new List<IText>();
        private readonly List<double> _offsets = new List<double>();

        private string _text = string.Empty;
        private Point _location;
        private Point _locationOffset;
        private bool _visible = true;
        private int _zIndex;
        private bool _enabled;
        private FontFamily _fontFamily = FontFamily.Default;
        /// <summary>
        /// Null means never set, so new letters keep whatever colour they were created with instead
        /// of a default.
        /// </summary>
        private Color? _color;
        private Color? _highlightColor;
        private Color? _grayColor;

        public SeparableText(TextFactory textFactory, string text, int fontSize)
        {
            _textFactory = textFactory;
            _fontSize = fontSize;
            SetText(text);
        }

        public event EventHandler<LetterPressEventArgs> LetterPressed;

        public event EventHandler<LetterPressEventArgs> LetterPressBegan;

        public event EventHandler<LetterPressEventArgs> LetterPressEnded;

        public IText this[int index]
        {
            get { return _letters[index]; }
        }

        public int Count
        {
            get { return _letters.Count; }
        }

        public IEnumerable<IText> Letters
        {
            get { return _letters; }
        }

        public Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                PlaceLettersHome();
            }
        }

        public Point LocationOffset
        {
            get { return _locationOffset; }
            set
            {
                _locationOffset = value;
                PlaceLettersHome();
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                _letters.ForEach(letter => letter.Visible = value);
            }
        }

        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                _zIndex = value;
                _letters.ForEach(letter => letter.ZIndex = value);
            }
        }

        /// <summary>
        /// Width of the whole word.
        /// </summary>
        public double Width
        {
            // Example: letter widths 10, 12 and 8 give offsets 0, 10 and 22 and a width of 22 + 8
            // = 30; a word with no letters is 0 wide.
            get { return _letters.Count == 0 ? 0 : _offsets.Last() + _letters.Last().Width; }
        }

        public FontFamily TextFontFamily
        {
            get { return _fontFamily; }
            set
            {
                _fontFamily = value;
                _letters.ForEach(letter => letter.FontFamily = value);
                // A new font changes the letters' widths, so the offsets are measured again and
                // the letters moved to their new homes.
                Measure();
            }
        }

        public string GetText()
        {
            return _text;
        }

        /// <summary>
        /// Replaces the letters with new ones for the text, keeping the word's settings.
        /// </summary>
        public void SetText(string text)
        {
            RemoveLetters();
            // Null is treated as an empty word, which makes no letters.
            _text = text ?? string.Empty;

            for (int i = 0; i < _text.Length; i++)
            {
                var letter = _textFactory.Create(_text[i].ToString());
                letter.FontSize = _fontSize;
                letter.FontFamily = _fontFamily;
                letter.ZIndex = _zIndex;
                letter.Visible = _visible;
                if (_color.HasValue) letter.SetColor(_color.Value);
                if (_highlightColor.HasValue) letter.SetHighlightColor(_highlightColor.Value);
                if (_grayColor.HasValue) letter.SetGrayColor(_grayColor.Value);
                if (_enabled) letter.Enable();

                letter.Pressed += OnLetterPressed;
                letter.PressBegan += OnLetterPressBegan;
                letter.PressEnded += OnLetterPressEnded;
                _letters.Add(letter);
            }

            // Measuring runs only after every letter exists, since each offset needs the widths of
            // all the letters before it.
            Measure();
        }

        public void Enable()
        {
            _enabled = true;
            _letters.ForEach(letter => letter.Enable());
        }

        public void Disable()
        {
            _enabled = false;
            _letters.ForEach(letter => letter.Disable());
        }

        public void Highlight()
        {
            // Highlight is not stored on the word, so letters made by a later SetText start
            // without it.
            _letters.ForEach(letter => letter.Highlight());
        }

        public void Unhighlight()
        {
            _letters.ForEach(letter => letter.Unhighlight());
        }

        public void SetColor(Color color)
        {
            _color = color;
            _letters.ForEach(letter => letter.SetColor(color));
        }

        public void SetHighlightColor(Color color)
        {
            _highlightColor = color;
            _letters.ForEach(letter => letter.SetHighlightColor(color));
        }

        public void SetGrayColor(Color color)
        {
            _grayColor = color;
            _letters.ForEach(letter => letter.SetGrayColor(color));
        }

        /// <summary>
        /// Slides every letter back to its home over milliseconds.
        /// </summary>
        public WaitEvent SlideAllLettersHome(float milliseconds)
        {
            var waits = new List<WaitEvent>();
            for (int i = 0; i < _letters.Count; i++)
            {
                // Each letter slides on its own; the per-letter waits are gathered into one
                // ConsolidatedWaitEvent for the caller, with an empty list for a word without
                // letters.
                waits.Add(_letters[i].SlideTo(Home(i), milliseconds));
            }
            return new ConsolidatedWaitEvent(waits);
        }

        private Point Home(int index)
        {
            // Example: location (100, 50), location offset (5, -2) and a letter offset of 22 give
            // home (127, 48); every letter shares the same y.
            return new Point(_location.X + _locationOffset.X + _offsets[index], _location.Y + _locationOffset.Y);
        }

        /// <summary>
        /// Each letter starts where the one before it ends.
        /// </summary>
        private void Measure()
        {
            // Offsets are rebuilt from nothing out of the letters' current widths, and the letters
            // are placed at once.
            _offsets.Clear();
            var x = 0.0;
            foreach (var letter in _letters)
            {
                _offsets.Add(x);
                x += letter.Width;
            }
            PlaceLettersHome();
        }

        private void PlaceLettersHome()
        {
            for (int i = 0; i < _letters.Count; i++)
            {
                _letters[i].Location = Home(i);
            }
        }

        private LetterPressEventArgs LetterArgs(object sender, PressEventArgs e)
        {
            // IndexOf finds the letter that raised the press; a sender that is not one of the
            // current letters gives index -1 and an empty Letter.
            var index = _letters.IndexOf(sender as IText);
            return new LetterPressEventArgs
            {
                Index = index,
                Letter = index >= 0 ? _text[index].ToString() : string.Empty,
                Point = e.Point,
                SpritesUnderPoint = e.SpritesUnderPoint,
                PressIsInside = e.PressIsInside,
                PressLeft = e.PressLeft,
                PressEntered = e.PressEntered
            };
        }

        private void OnLetterPressed(object sender, PressEventArgs e)
        {
            // The word, not the letter, is passed on as the sender, so subscribers see the
            // SeparableText.
            LetterPressed.RaiseEvent(this, LetterArgs(sender, e));
        }

        private void OnLetterPressBegan(object sender, PressEventArgs e)
        {
            LetterPressBegan.RaiseEvent(this, LetterArgs(sender, e));
        }

        private void OnLetterPressEnded(object sender, PressEventArgs e)
        {
            LetterPressEnded.RaiseEvent(this, LetterArgs(sender, e));
        }

        private void RemoveLetters()
        {
            foreach (var letter in _letters)
            {
                // Unsubscribing before Dispose keeps a discarded letter from reaching this word's
                // handlers.
                letter.Pressed -= OnLetterPressed;
                letter.PressBegan -= OnLetterPressBegan;
                letter.PressEnded -= OnLetterPressEnded;
                letter.Dispose();
            }
            // Both lists are emptied so Count and Width read as an empty word until new letters
            // are added.
            _letters.Clear();
            _offsets.Clear();
        }

        public void Dispose()
        {
            // Disposing the word disposes every letter it owns.
            RemoveLetters();
        }
    }
}
