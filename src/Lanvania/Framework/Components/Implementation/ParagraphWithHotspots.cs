using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// A paragraph whose blanks, each a single "_" in the text given, are hot spots that take
    /// words. An empty hot spot shows ParagraphBlank. The text is rebuilt whenever a word goes in
    /// or out, and every hot spot's StartIndex and Rect (relative to the paragraph) follow it.
    /// Wrong words are marked with rectangles in the highlight colour until ClearRectangles.
    /// </summary>
    public class ParagraphWithHotspots : IParagraphWithHotspots
    {
        private const char BlankMarker = '_';
        private const int DefaultBlankWidth = 10;

        protected readonly IRectangleFactory RectangleFactory;
        protected readonly ILogger Logger;

        private readonly string _withBlanks;
        private readonly List<string> _correctWords;
        private readonly List<string> _contextClues;
        private readonly List<IRectangleSprite> _rectangles = new List<IRectangleSprite>();
        private int _blankWidth = DefaultBlankWidth;
        private Color _highlightColor = Colors.Yellow;

        public event EventHandler<WordRemovedEventArgs> WordRemoved;

        /// <summary>
        /// correctWords and contextClues hold one entry per blank, in order; contextClues may be
        /// null. The hot spots are built by SetUpHotSpots.
        /// </summary>
        public ParagraphWithHotspots(ITextFactory textFactory, IRectangleFactory rectangleFactory, ILogger logger,
            string withBlanks, List<string> correctWords, List<string> contextClues, int fontSize, int width, int height)
        {
            RectangleFactory = rectangleFactory;
            Logger = logger;
            _withBlanks = withBlanks;
            _correctWords = correctWords;
            _contextClues = contextClues;
            HotSpots = new List<ParagraphHotSpot>();

            CurrentParagraph = textFactory.Create(withBlanks.Replace(BlankMarker.ToString(), ParagraphBlank));
            CurrentParagraph.FontSize = fontSize;
            CurrentParagraph.WordWrap = true;
            CurrentParagraph.Width = width;
            CurrentParagraph.Height = height;
            CurrentParagraph.SetHighlightColor(_highlightColor);
        }

        #region Properties

        public IText CurrentParagraph { get; set; }

        /// <summary>
        /// The paragraph with every blank holding its correct word.
        /// </summary>
        public string CorrectParagraph
        {
            get { return BuildText(i => HotSpots.Count > i ? HotSpots[i].CorrectValue : CorrectWordAt(i), null); }
        }

        public Color HighlightColor
        {
            get { return _highlightColor; }
            set
            {
                _highlightColor = value;
                CurrentParagraph.SetHighlightColor(value);
            }
        }

        public List<ParagraphHotSpot> HotSpots { get; private set; }

        /// <summary>
        /// BlankWidth underscores.
        /// </summary>
        public string ParagraphBlank
        {
            get { return new string(BlankMarker, _blankWidth); }
        }

        /// <summary>
        /// Setting it redraws the empty hot spots at the new width.
        /// </summary>
        public int BlankWidth
        {
            get { return _blankWidth; }
            set
            {
                var oldBlank = ParagraphBlank;
                _blankWidth = value;
                foreach (var hotSpot in HotSpots.Where(h => h.CurrentValue == oldBlank))
                {
                    hotSpot.CurrentValue = ParagraphBlank;
                }
                Render();
            }
        }

        public bool IsFull
        {
            get { return HotSpots.All(h => !IsBlank(h)); }
        }

        public bool IsCorrect
        {
            get { return HotSpots.All(h => h.IsCorrect); }
        }

        public Point Location
        {
            get { return CurrentParagraph.Location; }
            set { CurrentParagraph.Location = value; }
        }

        public bool Visible
        {
            get { return CurrentParagraph.Visible; }
            set { CurrentParagraph.Visible = value; }
        }

        public int ZIndex
        {
            get { return CurrentParagraph.ZIndex; }
            set { CurrentParagraph.ZIndex = value; }
        }

        #endregion

        public Rect getHotspotRectAtIndex(int i)
        {
            return HotSpots[i].Rect;
        }

        public void Enable()
        {
            CurrentParagraph.Enable();
        }

        public void Disable()
        {
            CurrentParagraph.Disable();
        }

        /// <summary>
        /// The point is relative to the paragraph. A locked hot spot takes no word.
        /// </summary>
        public bool DropWord(Point pressedPoint, string heldWord)
        {
            var index = DropWordHitTest(pressedPoint, heldWord);
            if (index < 0 || !HotSpots[index].CanChange)
            {
                return false;
            }

            AddWord(index, heldWord);
            return true;
        }

        /// <summary>
        /// Index of the hot spot whose rectangle holds the point (relative to the paragraph), or -1.
        /// </summary>
        public int DropWordHitTest(Point pressedPoint, string heldWord)
        {
            return HotSpots.FindIndex(h => h.Rect.Contains(pressedPoint));
        }

        /// <summary>
        /// Fills every hot spot with its correct word; a paragraph given is then shown in place of
        /// the rebuilt text.
        /// </summary>
        public void SetParagraphToCorrect(string correctParagraph = null)
        {
            foreach (var hotSpot in HotSpots)
            {
                hotSpot.CurrentValue = hotSpot.CorrectValue;
            }
            Render();

            if (correctParagraph != null)
            {
                CurrentParagraph.SetText(correctParagraph);
                UpdateHotSpotRects();
            }
        }

        /// <summary>
        /// A word already in the hot spot is taken out first, and WordRemoved tells of it.
        /// </summary>
        public void AddWord(int hotSpot, string word)
        {
            var spot = HotSpots[hotSpot];
            var removed = IsBlank(spot) ? null : spot.CurrentValue;
            var start = spot.StartIndex;

            spot.CurrentValue = word;
            Render();

            if (removed != null)
            {
                WordRemoved.RaiseEvent(this, new WordRemovedEventArgs(removed, start));
            }
        }

        /// <summary>
        /// Empties the hot spot; WordRemoved gives the word and where it started in the text.
        /// </summary>
        public void RemoveWord(int hotSpot)
        {
            var spot = HotSpots[hotSpot];
            if (IsBlank(spot))
            {
                return;
            }

            var word = spot.CurrentValue;
            spot.CurrentValue = ParagraphBlank;
            Render();
            WordRemoved.RaiseEvent(this, new WordRemovedEventArgs(word, spot.StartIndex));
        }

        public void AddWordIfCorrect(int hotSpot, string word)
        {
            if (word == HotSpots[hotSpot].CorrectValue)
            {
                AddWord(hotSpot, word);
            }
        }

        /// <summary>
        /// Builds one empty hot spot per blank and lays them out on the text.
        /// </summary>
        public virtual void SetUpHotSpots()
        {
            var blanks = _withBlanks.Count(c => c == BlankMarker);
            if (_correctWords == null || _correctWords.Count != blanks)
            {
                Logger.ErrorFormat("The paragraph has {0} blanks but {1} correct words.", blanks, _correctWords == null ? 0 : _correctWords.Count);
            }

            HotSpots = new List<ParagraphHotSpot>();
            for (int i = 0; i < blanks; i++)
            {
                var contextClue = _contextClues != null && i < _contextClues.Count ? _contextClues[i] : null;
                HotSpots.Add(new ParagraphHotSpot(i, ParagraphBlank, CorrectWordAt(i), contextClue, 0, new Rect()));
            }
            Render();
        }

        /// <summary>
        /// Marks each wrong word with a rectangle in the highlight colour.
        /// </summary>
        public virtual void HighlightWrongWords()
        {
            foreach (var hotSpot in HotSpots.Where(h => !IsBlank(h) && !h.IsCorrect))
            {
                var rectangle = RectangleFactory.Create(hotSpot.Rect, CurrentParagraph);
                rectangle.SetColor(new Color(_highlightColor.R, _highlightColor.G, _highlightColor.B, 128));
                rectangle.ZIndex = -1;
                _rectangles.Add(rectangle);
            }
        }

        /// <summary>
        /// Highlights the context clue of every hot spot and the words placed correctly.
        /// </summary>
        public void HighlightContextWordsAndCorrectlyPlacedWords()
        {
            foreach (var hotSpot in HotSpots)
            {
                if (!string.IsNullOrEmpty(hotSpot.ContextClue))
                {
                    CurrentParagraph.HighlightText(hotSpot.ContextClue, 1, false, true);
                    hotSpot.ShowingContextWords = true;
                }
                if (!IsBlank(hotSpot) && hotSpot.IsCorrect)
                {
                    CurrentParagraph.HighlightSubstring(hotSpot.StartIndex, hotSpot.CurrentValue.Length);
                }
            }
        }

        public void Unhighlight()
        {
            CurrentParagraph.UnHighlightAllText();
            foreach (var hotSpot in HotSpots)
            {
                hotSpot.ShowingContextWords = false;
            }
        }

        public void LockCorrectAnswers()
        {
            foreach (var hotSpot in HotSpots.Where(h => !IsBlank(h) && h.IsCorrect))
            {
                hotSpot.MarkAsCorrect();
            }
        }

        public void RemoveAllIncorrects()
        {
            for (int i = 0; i < HotSpots.Count; i++)
            {
                if (!IsBlank(HotSpots[i]) && !HotSpots[i].IsCorrect && HotSpots[i].CanChange)
                {
                    RemoveWord(i);
                }
            }
        }

        /// <summary>
        /// Takes away the wrong-word rectangles.
        /// </summary>
        public virtual void ClearRectangles()
        {
            foreach (var rectangle in _rectangles)
            {
                rectangle.Dispose();
            }
            _rectangles.Clear();
        }

        /// <summary>
        /// A press (relative to the paragraph) on a filled hot spot that is not locked takes its
        /// word out; false when nothing was taken out.
        /// </summary>
        public bool ClickParagraph(Point point)
        {
            var index = DropWordHitTest(point, null);
            if (index < 0 || IsBlank(HotSpots[index]) || !HotSpots[index].CanChange)
            {
                return false;
            }

            RemoveWord(index);
            return true;
        }

        /// <summary>
        /// Highlights the i-th occurrence of the word in the highlight colour.
        /// </summary>
        public void HighlightText(string currWord, int i)
        {
            CurrentParagraph.HighlightText(currWord, i);
        }

        public virtual void Dispose()
        {
            ClearRectangles();
            CurrentParagraph.Dispose();
        }

        /// <summary>
        /// Whether the hot spot holds no word.
        /// </summary>
        protected bool IsBlank(ParagraphHotSpot hotSpot)
        {
            return hotSpot.CurrentValue == ParagraphBlank;
        }

        /// <summary>
        /// Called after the text has been rebuilt and the hot spots laid out again.
        /// </summary>
        protected virtual void OnHotSpotsLaidOut()
        {
        }

        private string CorrectWordAt(int index)
        {
            return _correctWords != null && index < _correctWords.Count ? _correctWords[index] : null;
        }

        /// <summary>
        /// Rebuilds the text from the hot spots' values (blanks before they are set up) and sets
        /// where each one starts.
        /// </summary>
        private void Render()
        {
            CurrentParagraph.SetText(BuildText(
                i => i < HotSpots.Count ? HotSpots[i].CurrentValue : ParagraphBlank,
                (i, start) =>
                {
                    if (i < HotSpots.Count)
                    {
                        HotSpots[i].StartIndex = start;
                    }
                }));
            UpdateHotSpotRects();
        }

        /// <summary>
        /// The paragraph with blank i replaced by valueAt(i); startAt, when given, learns where each
        /// replacement starts.
        /// </summary>
        private string BuildText(Func<int, string> valueAt, Action<int, int> startAt)
        {
            var parts = _withBlanks.Split(BlankMarker);
            var text = new System.Text.StringBuilder(parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                if (startAt != null)
                {
                    startAt(i - 1, text.Length);
                }
                text.Append(valueAt(i - 1) ?? string.Empty);
                text.Append(parts[i]);
            }
            return text.ToString();
        }

        private void UpdateHotSpotRects()
        {
            foreach (var hotSpot in HotSpots)
            {
                var rects = string.IsNullOrEmpty(hotSpot.CurrentValue)
                    ? new Rect[0]
                    : CurrentParagraph.GetTextRects(hotSpot.CurrentValue, 1, hotSpot.StartIndex);
                var start = CurrentParagraph.ConvertPositionToLocation(hotSpot.StartIndex);
                hotSpot.Rect = rects.Length > 0 ? rects[0] : new Rect(start.X, start.Y, 0, 0);
            }
            OnHotSpotsLaidOut();
        }
    }
}
