/*
 * Lays out a word's characters as separate text sprites in one container and lets a draggable
 * separator pick a split point between them. Layout places the characters, sizes the container and
 * the separator's drag area, then parks the separator at gap 0. It reads the characters' current
 * widths, so it belongs after any font change. The three press handlers share _splitIndex and
 * _isSplit. A press closes any open split, each move recomputes the nearest gap, and release opens
 * a gap of moveDistance at that index and centres the separator in it. Each handler raises the
 * matching public event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// A word shown one character at a time with a separator the student drags between the
    /// characters. The split index counts the characters left of the separator. When the separator
    /// is let go it snaps to the nearest gap, and the characters right of it move moveDistance
    /// apart; picking it up again closes the gap.
    /// </summary>
    public class WordSplitter : IWordSplitter
    {
        /// <summary>
        /// Parent of the characters and the separator; its location is the word's location.
        /// </summary>
        private readonly IRectangleSprite _container;
        private readonly IGraphic _separator;
        private readonly IGraphic _separatorHighlight;
        /// <summary>
        /// Width of the gap opened at the split, in the same units as character positions.
        /// </summary>
        private readonly int _moveDistance;
        private FontFamily _fontFamily;
        private double _fontSize;
        private Color _fontColor = Colors.Black;
        /// <summary>
        /// Number of characters left of the separator, from 0 to Characters.Count.
        /// </summary>
        private int _splitIndex;
        /// <summary>
        /// True while the characters from _splitIndex on are shifted right by _moveDistance; it
        /// keeps OpenSplit from shifting them twice.
        /// </summary>
        private bool _isSplit;

        public WordSplitter(ITextFactory textFactory, IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, string word,
            Point location, IMediaSet mediaSet, string separatorName, string separatorHighlight, ISprite parent, int moveDistance, double fontSize)
        {
            _moveDistance = moveDistance;
            _container = rectangleFactory.Create(parent);
            _container.Location = location;

            Characters = new List<Character>();
            // A null word gives no characters; every method then treats the word as empty,
            // starting and ending at WordLocationAdjustment.X.
            foreach (var character in word ?? string.Empty)
            {
                var text = textFactory.Create(character.ToString(), _container);
                Characters.Add(new Character { Text = text });
            }
            // Set after the characters exist, so the setter reaches each of them.
            FontSize = fontSize;

            _separator = graphicFactory.Create(mediaSet, separatorName, _container);
            if (separatorHighlight != null)
            {
                // Created as a child of the separator and used as its highlight sprite. Without a
                // name, IsDownloaded and Download skip it.
                _separatorHighlight = graphicFactory.Create(mediaSet, separatorHighlight, _separator);
                _separator.HighlightSprite = _separatorHighlight;
            }

            _separator.Enable();
            // Dragging is turned on here, but its bounds are only set by Layout.
            _separator.Dragging.IsEnabled = true;
            _separator.PressBegan += SeparatorOnPressBegan;
            _separator.PressMoved += SeparatorOnPressMoved;
            _separator.PressEnded += SeparatorOnPressEnded;

            // Starts at the origin; Layout reads it as the top-left of the first character.
            WordLocationAdjustment = Point.Origin;
        }

        public event EventHandler<SeparatorMoveEventArgs> SeparatorPressBegan;

        public event EventHandler<SeparatorMoveEventArgs> SeparatorPressEnded;

        public event EventHandler<SeparatorMoveEventArgs> SeparatorPressMoved;

        public List<Character> Characters { get; private set; }

        /// <summary>
        /// Offset of the characters inside the container; it takes effect at the next Layout.
        /// </summary>
        public Point WordLocationAdjustment { get; set; }

        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                // The value is stored and pushed to every character; positions are not updated
                // until Layout runs.
                _fontFamily = value;
                foreach (var character in Characters)
                {
                    character.Text.FontFamily = value;
                }
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                foreach (var character in Characters)
                {
                    character.Text.FontSize = value;
                }
            }
        }

        public Color FontColor
        {
            get { return _fontColor; }
            set
            {
                _fontColor = value;
                foreach (var character in Characters)
                {
                    // Passes the components one by one to each character's SetColor.
                    character.Text.SetColor(value.R, value.G, value.B, value.A);
                }
            }
        }

        public Point SeparatorLocation
        {
            // Screen position, unlike Location, which gives the container's own location.
            get { return _separator.ScreenLocation; }
        }

        public double SeparatorWidth
        {
            get { return _separator.Width; }
        }

        public double SeparatorHeight
        {
            get { return _separator.Height; }
        }

        public Point Location
        {
            get { return _container.Location; }
            set { _container.Location = value; }
        }

        public double X
        {
            get { return _container.Location.X; }
        }

        public double Y
        {
            get { return _container.Location.Y; }
        }

        public double Width
        {
            get { return _container.Width; }
        }

        public double Height
        {
            get { return _container.Height; }
        }

        public bool Visible
        {
            get { return _container.Visible; }
            set { _container.Visible = value; }
        }

        public int ZIndex
        {
            get { return _container.ZIndex; }
            set { _container.ZIndex = value; }
        }

        public bool IsDownloaded
        {
            get { return _separator.IsDownloaded && (_separatorHighlight == null || _separatorHighlight.IsDownloaded); }
        }

        public DownloadWaitEvent Download()
        {
            _separator.Download();
            if (_separatorHighlight != null)
            {
                _separatorHighlight.Download();
            }
            return new DownloadWaitEvent(this);
        }

        /// <summary>
        /// Places the characters side by side from WordLocationAdjustment and the separator at the
        /// start of the word; the separator can be dragged along the word.
        /// </summary>
        public void Layout()
        {
            // Cleared first so the characters are placed unshifted, which leaves CloseSplit in
            // SnapSeparatorToStart with nothing to undo.
            _isSplit = false;
            PlaceCharacters();

            // An empty word gives height 0, which keeps Max from running on an empty sequence,
            // where it would throw.
            var wordHeight = Characters.Count == 0 ? 0 : Characters.Max(c => c.Text.Height);
            // Runs from the first character's left edge to the last one's right edge. Widths 10,
            // 12 and 8 placed from X = 5 give 35 − 5 = 30.
            _container.Width = WordRight() - WordLocationAdjustment.X;
            _container.Height = Math.Max(wordHeight, _separator.Height);
            // The drag area reaches half a separator past each end, so the separator's centre can
            // travel from the first gap to the last. With that 30-wide word and a 4-wide
            // separator, the area starts at 3 and is 34 wide.
            _separator.Dragging.Rect = new Rect(WordLocationAdjustment.X - _separator.Width / 2, 0, _container.Width + _separator.Width, _separator.Height);
            SnapSeparatorToStart();
        }

        public void SnapSeparatorToStart()
        {
            // Any open split is closed first, so GapX(0) reads the unshifted first character.
            CloseSplit();
            _splitIndex = 0;
            // Centres the separator on the word's start, at Y 0 in the container.
            _separator.Location = new Point(GapX(0) - _separator.Width / 2, 0);
        }

        public void StartFlashingSeparator()
        {
            _separator.StartFlashing();
        }

        public void StopFlashingSeparator()
        {
            _separator.StopFlashing();
        }

        public void HighlightSeparator()
        {
            _separator.Highlight();
        }

        public void UnhighlightSeparator()
        {
            _separator.Unhighlight();
        }

        public void ShowSeparator()
        {
            _separator.Visible = true;
        }

        public void HideSeparator()
        {
            _separator.Visible = false;
        }

        private void SeparatorOnPressBegan(object sender, PressEventArgs e)
        {
            // Closing the split on pick-up puts the characters back, so the gaps measured while
            // dragging are the unshifted ones.
            CloseSplit();
            Raise(SeparatorPressBegan, _splitIndex);
        }

        private void SeparatorOnPressMoved(object sender, PressEventArgs e)
        {
            // The separator's centre picks the gap. The index follows the drag, but the characters
            // stay put until release.
            _splitIndex = NearestGap(_separator.X + _separator.Width / 2);
            Raise(SeparatorPressMoved, _splitIndex);
        }

        private void SeparatorOnPressEnded(object sender, PressEventArgs e)
        {
            _splitIndex = NearestGap(_separator.X + _separator.Width / 2);
            // Left edge of the gap to open: the right edge of the character before the split, or
            // the word's start for index 0. OpenSplit does not move that character.
            var gapLeft = _splitIndex == 0 ? WordLocationAdjustment.X : Characters[_splitIndex - 1].Text.X + Characters[_splitIndex - 1].Text.Width;
            OpenSplit();
            // Centres the separator in the opened gap; 2.0 keeps an odd _moveDistance from losing
            // its half to integer division. With gapLeft 15 and _moveDistance 10, the centre lands
            // at 20 while the characters after the split move 10 to the right.
            _separator.Location = new Point(gapLeft + _moveDistance / 2.0 - _separator.Width / 2, _separator.Y);
            Raise(SeparatorPressEnded, _splitIndex);
        }

        private void Raise(EventHandler<SeparatorMoveEventArgs> handler, int index)
        {
            // Skips raising when no handler is attached.
            if (handler != null)
            {
                handler(this, new SeparatorMoveEventArgs(index));
            }
        }

        private void PlaceCharacters()
        {
            var x = WordLocationAdjustment.X;
            foreach (var character in Characters)
            {
                // Characters sit flush, each starting at the previous one's right edge, all on
                // WordLocationAdjustment.Y.
                character.Text.Location = new Point(x, WordLocationAdjustment.Y);
                x += character.Text.Width;
            }
        }

        /// <summary>
        /// The x of the gap before character index; the word's end for the last gap.
        /// </summary>
        private double GapX(int index)
        {
            // Gap 0 is the word's start and gap Characters.Count is its end, so a word of n
            // characters has n + 1 gaps.
            return index < Characters.Count ? Characters[index].Text.X : WordRight();
        }

        private double WordRight()
        {
            return Characters.Count == 0 ? WordLocationAdjustment.X : Characters[Characters.Count - 1].Text.X + Characters[Characters.Count - 1].Text.Width;
        }

        /// <summary>
        /// Scans every gap and keeps the one closest to x; the strict comparison gives ties to the
        /// lower index. With gaps at 5, 15, 27 and 35 and x = 20, the distances 15, 5, 7 and 15
        /// give gap 1.
        /// </summary>
        private int NearestGap(double x)
        {
            var nearest = 0;
            for (var i = 1; i <= Characters.Count; i++)
            {
                if (Math.Abs(GapX(i) - x) < Math.Abs(GapX(nearest) - x))
                {
                    nearest = i;
                }
            }
            return nearest;
        }

        private void OpenSplit()
        {
            if (_isSplit)
            {
                return;
            }

            // Shifts only the characters right of the split. When _splitIndex equals Count nothing
            // moves, though the split still counts as open.
            for (var i = _splitIndex; i < Characters.Count; i++)
            {
                Characters[i].Text.X += _moveDistance;
            }
            _isSplit = true;
        }

        private void CloseSplit()
        {
            if (_isSplit)
            {
                // Placing the characters again from the start undoes the shift without needing the
                // old split index.
                PlaceCharacters();
                _isSplit = false;
            }
        }

        public void Dispose()
        {
            // Detaches the press handlers before disposing the container that holds the separator.
            _separator.PressBegan -= SeparatorOnPressBegan;
            _separator.PressMoved -= SeparatorOnPressMoved;
            _separator.PressEnded -= SeparatorOnPressEnded;
            _container.Dispose();
        }
    }
}
