using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;
using Uniject.Impl;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// A widget for reordering words. Note this widget has an unusual structure. The <c>DraggableOrderedText</c>s are
    /// both the view and the model. The only thing on this class is generic code for dragging stuff around and reorganizing
    /// the list.
    /// </summary>
    /// <remarks>
    /// Binds the user's dragging of a <c>DraggableOrderedText</c> around within a column of <c>DraggableOrderedText</c>s.
    /// </remarks>
    public class DragToOrder : IDisposable, IDownloadable, IDragToOrder
    {
        #region Fields
        // ReSharper disable FieldCanBeMadeReadOnly.Local
        protected bool _modified;
        protected List<DraggableOrderedText> _draggableOrderedTexts;
        // ReSharper restore FieldCanBeMadeReadOnly.Local
        private readonly IGraphicFactory _graphicFactory;
        private readonly IRectangleFactory _rectangleFactory;
        private readonly ITextFactory _textFactory;
        private readonly IMediaSet _mediaSet;
        protected DraggableOrderedText _draggingText;
        protected int _textCount;
        private EventHandler _pressBegan;
        private EventHandler _pressEnded;
        private Point _location;
        private Point _initialDragLocation;
        private int _lineSpacing = 2;
        private Color _backgroundColor = Colors.White;
        private Color _textColor = Colors.Black;
        private Color _highlightColor;
        private bool _visible = true;
        private readonly string _correctMarkName;
        private readonly string _incorrectMarkName;
        #endregion

        #region Constructors and destructor
        /// <summary>
        /// Constructs a <c>DragToOrder</c>.
        /// </summary>
        /// <param name="graphicFactory">A constructor of graphics</param>
        /// <param name="rectangleFactory">A constructor of rectangles</param>
        /// <param name="textFactory">A constructor of textboxes</param>
        /// <param name="stringOrderPairs">A list of pairs of strings and their correct index</param>
        /// <param name="mediaSet">A set of media elements</param>
        /// <param name="location">Location of the <c>DragToOrder</c></param>
        /// <param name="width">Width of the column</param>
        /// <param name="correctMarkName">Resource name of the mark shown when the user arranges the two items
        /// correctly</param>
        /// <param name="incorrectMarkName">Resource name of the mark shown when the user arranges the two items
        /// incorrectly</param>
        /// <param name="fontSize">The size of the font in the column</param>
        /// <param name="fontFamily">The font family of the column</param>
        /// <exception cref="ArgumentException"><paramref name="stringOrderPairs"></paramref> cannot have any pairs with
        /// the same correct index<br></br><paramref name="stringOrderPairs"></paramref> cannot have any pairs with a 
        /// correct index greater than the number of items in <paramref name="stringOrderPairs"></paramref>
        /// <paramref name="stringOrderPairs"></paramref> cannot have any pairs with a correct index less than 0</exception>
        public DragToOrder(IGraphicFactory graphicFactory, IRectangleFactory rectangleFactory, ITextFactory textFactory, IEnumerable<StringOrderPair> stringOrderPairs, IMediaSet mediaSet, Point location, double width, string correctMarkName = "CorrectMark", string incorrectMarkName = "IncorrectMark", double fontSize = 24.0, FontFamily fontFamily = default(FontFamily))
        {
            HighlightOnDrag = false;
            _graphicFactory = graphicFactory;
            _rectangleFactory = rectangleFactory;
            _textFactory = textFactory;
            _location = location;
            _mediaSet = mediaSet;
            _correctMarkName = correctMarkName;
            _incorrectMarkName = incorrectMarkName;
            Width = width;
            FontSize = fontSize;
            Font = fontFamily;
            _draggableOrderedTexts = new List<DraggableOrderedText>();
            InitTexts(stringOrderPairs);
        }

        /// <summary>
        /// Disposes all resources.
        /// </summary>
        public void Dispose()
        {
            // Only the texts are disposed here. Each one owns its own graphics.
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                draggableOrderedText.Dispose();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Called when the user presses the mouse button (or touches the screen) and begins dragging a part of this
        /// widget
        /// </summary>
        public event EventHandler PressBegan
        {
            add
            {
                _pressBegan += value;
            }
            remove
            {
                _pressBegan -= value;
            }
        }

        /// <summary>
        /// Called when the user releases the mouse button (or touches the screen) after dragging a part of this widget
        /// </summary>
        public event EventHandler PressEnded
        {
            add
            {
                _pressEnded += value;
            }
            remove
            {
                _pressEnded -= value;
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Width of the <c>DragToOrder</c>
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Height of the <c>DragToOrder</c>, set each time the texts are put in their slots.
        /// </summary>
        public double Height { get; private set; }

        /// <summary>
        /// The size of the font in the column
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// The family of the font in the column
        /// </summary>
        public FontFamily Font { get; set; }

        /// <summary>
        /// Waits to all of the words to display the feedback animation and layout the words
        /// </summary>
        public List<WaitEvent> ShiftingWaitEventList { get; private set; }

        /// <summary>
        /// Location of the <c>DragToOrder</c>. Setting it lays out the widget again.
        /// </summary>
        public Point Location
        {
            get
            {
                return _location;
            }
            set
            {
                // Every text is re-placed relative to the new location at once, without animation,
                // and the drag bounds are recomputed.
                _location = value;
                Layout();
            }
        }

        /// <summary>
        /// Space between the texts. Setting it lays out the widget again.
        /// </summary>
        public int LineSpacing
        {
            get
            {
                return _lineSpacing;
            }
            set
            {
                _lineSpacing = value;
                Layout();
            }
        }
        #endregion

        /// <summary>
        /// Moves all of the strings in this <c>DragToOrder</c> back to their correct order
        /// </summary>
        /// <returns>An animation where the correct strings snap back to their correct position</returns>
        public List<WaitEvent> MoveAllToCorrectOrder()
        {
            // Because the correct indexes are exactly 0..count-1, each text's list position after
            // sorting equals its CorrectIndex. OrderIsFixed flags are left as they were.
            _draggableOrderedTexts = _draggableOrderedTexts.OrderBy(x => x.CorrectIndex).ToList();
            return MoveTextToPositions();
        }

        /// <summary>
        /// Returns the list of the correct indexes of each <c>DraggableOrderedText</c> in this <c>DragToOrder</c>. The
        /// top item in the list has index 0, the second index 1 and so on.
        /// </summary>
        /// <returns>The correct indexes of the <c>DraggableOrderedText</c>s in this <c>DragToOrder</c></returns>
        public List<int> ReportCurrentOrder()
        {
            // Each entry is the correct index of the text shown in that row. For example, [2,0,1]
            // means the top text belongs third.
            return _draggableOrderedTexts.Select(x => x.CorrectIndex).ToList();
        }

        /// <summary>
        /// Returns true if the user has dragged any items in this <c>DragToOrder</c>
        /// </summary>
        /// <returns>True if the user has dragged anything in this <c>DragToOrder</c></returns>
        public bool UserHasModifiedOrder()
        {
            return _modified;
        }

        /// <summary>
        /// Checks if the <c>DraggableOrderedText</c>s are in the correct order and fixes them in place.
        /// </summary>
        /// <param name="showFeedback">Toggle whether <c>DraggableOrderedText</c> should give feedback based on whether
        /// the text is in the correct order</param>
        /// <returns>True if all of the texts are in the correct order</returns>
        public bool CheckAnswers(bool showFeedback = true, bool disableCorrectText = true)
        {
            var allCorrect = true;
            for (var i = 0; i < _draggableOrderedTexts.Count; i++)
            {
                // A text counts as correct when its list position equals its CorrectIndex.
                if (i == _draggableOrderedTexts[i].CorrectIndex)
                {
                    if (showFeedback)
                    {
                        _draggableOrderedTexts[i].DisplayCorrectFeedback();
                    }
                    // Correct texts are locked only when disableCorrectText is true, while
                    // incorrect texts are always unlocked. This lets ShowFeedback mark answers
                    // without freezing anything.
                    _draggableOrderedTexts[i].OrderIsFixed = disableCorrectText;
                }
                else
                {
                    if (showFeedback)
                    {
                        _draggableOrderedTexts[i].DisplayIncorrectFeedback();
                    }
                    _draggableOrderedTexts[i].OrderIsFixed = false;
                    allCorrect = false;
                }
            }
            // Reset so that UserHasModifiedOrder reports only drags made since the last check.
            _modified = false;
            return allCorrect;
        }

        /// <summary>
        /// Removes all <c>DraggableOrderedText</c>s' feedback images
        /// </summary>
        public void HideFeedback()
        {
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                draggableOrderedText.HideFeedback();
            }
        }

        /// <summary>
        /// Removes all incorrect <c>DraggableOrderedText</c>s' feedback images
        /// </summary>
        public void HideIncorrectFeedback()
        {
            for (var i = 0; i < _draggableOrderedTexts.Count; i++)
            {
                // Texts already in their correct slot keep their feedback mark.
                if (i == _draggableOrderedTexts[i].CorrectIndex)
                {
                    continue;
                }
                _draggableOrderedTexts[i].HideFeedback();
            }
        }

        /// <summary>
        /// Calls CheckAnswers, but does not fix the texts in place.
        /// </summary>
        public void ShowFeedback()
        {
            CheckAnswers(true, false);
        }

        /// <summary>
        /// Adds an order feedback Sprite behind each DraggableOrderedText that hasn't been checked
        /// </summary>
        /// <param name="showAll">If this is true, all or DraggableOrderedTexts will show an order feedback
        /// Sprite. Otherwise, only the ones that aren't in the correct space will show an order feedback Sprite.</param>
        public void ShowOrderFeedback(bool showAll = false)
        {
            for (var i = 0; i < _draggableOrderedTexts.Count; i++)
            {
                // Unless showAll is set, texts already in their correct slot are skipped.
                if (!showAll && i == _draggableOrderedTexts[i].CorrectIndex)
                {
                    continue;
                }
                _draggableOrderedTexts[i].DisplayOrderFeedback();
            }
        }

        /// <summary>
        /// Enables this <c>DragToOrder</c> to respond to user gestures.
        /// </summary>
        public void Enable()
        {
            IsEnabled = true;
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                draggableOrderedText.Enable();
            }
        }

        /// <summary>
        /// Disables this <c>DragToOrder</c> from responding to user gestures.
        /// </summary>
        public void Disable()
        {
            IsEnabled = false;
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                draggableOrderedText.Disable();
            }
        }

        /// <summary>
        /// Layout all of the parts of this <c>DragToOrder</c>.
        /// </summary>
        public void Layout()
        {
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                draggableOrderedText.LayoutFeedback();
            }
            // This must run before SetDragRect, because it is what sets Height.
            MoveTextToPositions(0);
            SetDragRect();
        }

        /// <summary>
        /// Animates all of the <c>DraggableOrderedText</c>s toward their correct positions within this widget.
        /// </summary>
        /// <param name="delay">Time in milliseconds that it will take for all the texts to animate.</param>
        private List<WaitEvent> MoveTextToPositions(int delay = 500)
        {
            var result = new List<WaitEvent>();
            var height = 0.0;
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                // Slots stack downward from Location. For example, texts 40 high with spacing 2
                // sit at offsets 0, 42 and 84.
                var newLocation = new Point(Location.X, Location.Y + height);
                // With a delay of 0 the texts are placed at once and the returned list stays
                // empty. Otherwise each MoveTo wait event is collected so callers can wait for the
                // animation.
                if (delay == 0)
                {
                    draggableOrderedText.Location = newLocation;
                }
                else
                {
                    result.Add(draggableOrderedText.MoveTo(newLocation, delay));
                }
                // The spacing is added after every text, the last one included, so Height includes
                // one trailing LineSpacing.
                height += draggableOrderedText.Height + _lineSpacing;
            }
            Height = height;
            return result;
        }
        
        /// <summary>
        /// Is this <c>DragToOrder</c> drag-and-droppable
        /// </summary>
        public bool IsEnabled { get; private set; }
        
        /// <summary>
        /// The background color of the text
        /// </summary>
        public Color TextBackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                // Stored as well as applied, because PressEnded restores this color after a
                // highlighted drag.
                _backgroundColor = value;
                foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
                {
                    draggableOrderedText.SetBackgroudColor(value);
                }
            }
        }

        /// <summary>
        /// The font color of the text
        /// </summary>
        public Color TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
                {
                    draggableOrderedText.SetFontColor(value);
                }
            }
        }

        /// <summary>
        /// Changes the highlight color of the DraggableOrderedText being dragged
        /// </summary>
        public Color HighlightColor
        {
            get
            {
                return _highlightColor;
            }
            set
            {
                _highlightColor = value;
            }
        }

        /// <summary>
        /// Choose whether the DraggableOrderedText changes color when dragged
        /// </summary>
        public bool HighlightOnDrag { get; set; }
        
        /// <summary>
        /// Toggles whether any of the strings are visible to the user
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
                {
                    draggableOrderedText.Visible = value;
                }
            }
        }
        
        /// <summary>
        /// Scramble the order of the strings and fix any in the correct place
        /// </summary>
        public List<WaitEvent> Shuffle()
        {
            var successfulShuffle = false;
            // The loop repeats until at least one text is out of place, so the activity never
            // starts already solved. A single text is always at index 0, so with fewer than two
            // texts no shuffling is attempted.
            while (!successfulShuffle && _draggableOrderedTexts.Count > 1)
            {
                _draggableOrderedTexts.Shuffle(new RandomFactory());
                if (_draggableOrderedTexts.Where((t, i) => t.CorrectIndex != i).Any())
                {
                    successfulShuffle = true;
                }
            }
            // Every position may have changed, so earlier locks and marks no longer apply.
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                draggableOrderedText.OrderIsFixed = false;
                draggableOrderedText.HideFeedback();
            }
            return MoveTextToPositions();
        }

        /// <summary>
        /// Gets text at the specified index.
        /// </summary>
        /// <param name="index">Index of the text</param>
        /// <returns>The string at the specified index</returns>
        public string GetText(int index)
        {
            return _draggableOrderedTexts[index].Text;
        }

        /// <summary>
        /// Reparents each individual DraggableOrderedText to the target parent
        /// </summary>
        /// <param name="parent">The ISprite to reparent DraggableOrderedText on this widget to</param>
        public void ChangeParentTo(ISprite parent)
        {
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                draggableOrderedText.ChangeParentTo(parent);
            }
        }

        /// <summary>
        /// Adds the initial texts and sets up their events
        /// </summary>
        /// <param name="stringOrderPairs">A list of pairs of strings and their correct index</param>
        /// <exception cref="ArgumentException"><paramref name="stringOrderPairs"></paramref> cannot have any pairs with
        /// the same correct index<br></br><paramref name="stringOrderPairs"></paramref> cannot have any pairs with a 
        /// correct index greater than the number of items in <paramref name="stringOrderPairs"></paramref>
        /// <paramref name="stringOrderPairs"></paramref> cannot have any pairs with a correct index less than 0</exception>
        private void InitTexts(IEnumerable<StringOrderPair> stringOrderPairs)
        {
            // The input is enumerated only once, here, so duplicates are caught while building the
            // texts and ranges are checked after the count is known. Unique indexes that all fall
            // in [0, count) mean the correct indexes are exactly 0..count-1.
            var correctIndexMap = new Dictionary<int, StringOrderPair>();
            foreach (StringOrderPair pair in stringOrderPairs)
            {
                if (!correctIndexMap.ContainsKey(pair.CorrectIndex))
                {
                    correctIndexMap[pair.CorrectIndex] = pair;
                }
                else
                {
                    throw new ArgumentException("Two strings cannot have the same correct index");
                }

                // Every text starts at the widget's Location and is put in its slot once all are
                // made. Layout or Shuffle place them again later.
                var draggableOrderedText = new DraggableOrderedText(_rectangleFactory, _textFactory, _mediaSet, _graphicFactory, pair.Text, pair.CorrectIndex, Width, _correctMarkName, _incorrectMarkName, FontSize, Font)
                {
                    Location = new Point(Location.X, Location.Y)
                };
                draggableOrderedText.Enable();
                draggableOrderedText.SetBackgroudColor(_backgroundColor);
                draggableOrderedText.SetFontColor(_textColor);
                draggableOrderedText.PressBegan += draggableOrderedText_PressBegan;
                draggableOrderedText.PressEnded += draggableOrderedText_PressEnded;
                draggableOrderedText.MoveCompleted += draggableOrderedText_MoveCompleted;
                _draggableOrderedTexts.Add(draggableOrderedText);
            }
            // Together with the duplicate check, this ensures that sorting by CorrectIndex puts
            // every text at the position equal to its index.
            foreach (var i in correctIndexMap.Keys)
            {
                if (i < 0)
                {
                    throw new ArgumentException("A correct index cannot be less than 0");
                }
                if (i >= _draggableOrderedTexts.Count)
                {
                    throw new ArgumentException("And index cannot be greater than or equal to the number of items in the list");
                }
            }
            // This sets Height, which SetDragRect reads.
            MoveTextToPositions(0);
            SetDragRect();
        }

        /// <summary>
        /// Defines the bounds of the drag rectangle based on the number of DraggableOrderedTexts
        /// </summary>
        protected void SetDragRect()
        {
            // This is the top edge of the last slot. For example, three texts 40 high with spacing
            // 2 give Height 126, so 126 - 40 - 2 = 84, the y offset of the third slot. It reads
            // Height, which MoveTextToPositions sets, and it needs at least one text.
            var height = Height - _draggableOrderedTexts[_draggableOrderedTexts.Count - 1].Height - _lineSpacing;
            // A zero width gives the drag bounds no horizontal extent, so only the vertical range
            // comes from the layout.
            DragRect = new Rect(Location.X, Location.Y, 0, height);
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                draggableOrderedText.DraggingRectBounds = DragRect;
            }
        }

        /// <summary>
        /// Inserts a droppedText at a specified index of the _orderedTexts list and reorganizes all
        /// of the texts in the correct index that aren't being swapped
        /// </summary>
        /// <param name="index">Desired index of droppedText in the _orderedTexts list</param>
        /// <param name="droppedText">The DraggableOrderedText to insert</param>
        protected void InsertAtIndex(int index, DraggableOrderedText droppedText)
        {
            // The array is sized before the dropped text is removed, so it has one slot per text
            // and index refers to the dropped text's place in the finished order. For example,
            // with texts A,B,C,D, C fixed at index 2 and A dropped at index 3, A goes to slot 3, C
            // to slot 2, and B and D fill slots 0 and 1, giving B,D,C,A.
            var newList = new DraggableOrderedText[_draggableOrderedTexts.Count];

            // Taken out first so the gap-filling loop below never places it a second time.
            _draggableOrderedTexts.Remove(droppedText);
            // Fixed texts go back to their CorrectIndex slot. OrderIsFixed is only set by
            // CheckAnswers when a text already sits at its CorrectIndex, so they do not move.
            var fixedTexts = _draggableOrderedTexts.Where(draggableOrderedText => draggableOrderedText.OrderIsFixed).ToList();
            foreach (DraggableOrderedText draggableOrderedText in fixedTexts)
            {
                _draggableOrderedTexts.Remove(draggableOrderedText);
            }
            newList[index] = droppedText;
            foreach (DraggableOrderedText draggableOrderedText in fixedTexts)
            {
                newList[draggableOrderedText.CorrectIndex] = draggableOrderedText;
            }
            // The remaining texts fill the empty slots from top to bottom, keeping their previous
            // relative order.
            foreach (DraggableOrderedText draggableOrderedText in _draggableOrderedTexts)
            {
                for (int i = 0; i < newList.Length; i++)
                {
                    if (newList[i] != null)
                    {
                        continue;
                    }
                    newList[i] = draggableOrderedText;
                    break;
                }
            }
            _draggableOrderedTexts = new List<DraggableOrderedText>(newList);
        }
        
        /// <summary>
        /// Method called when the user presses a particular <c>DraggableOrderedText</c> in this widget
        /// </summary>
        /// <param name="sender">The <c>DraggableOrderedText</c> whose gesture animated the graphic</param>
        /// <param name="e">Event data of the gesture</param>
        private void draggableOrderedText_PressBegan(object sender, EventArgs e)
        {
            var text = (DraggableOrderedText)sender;
            // A locked text starts no drag. PressBegan is not raised and no dragging state is
            // recorded.
            if (text.OrderIsFixed)
            {
                return;
            }
            _pressBegan.RaiseEvent(this, e);
            // Kept so that PressEnded can tell whether the text ended up somewhere other than
            // where it started.
            _initialDragLocation = text.Location;
            _draggingText = text;
            // Lifts the dragged text above its neighbours while it moves. MoveCompleted lowers it
            // again once every text has finished moving.
            text.ZIndex++;
            if (HighlightOnDrag)
            {
                // The default color means no highlight has been set, so the background stays as it
                // is.
                if (HighlightColor != default(Color))
                {
                    _draggingText.SetBackgroudColor(HighlightColor);
                }

            }
        }

        /// <summary>
        /// Inserts the dropped DraggableOrderedText into the order based on its horizontal collision(s) and moves all
        /// of the texts into their correct position
        /// </summary>
        /// <param name="sender">The <c>DraggableOrderedText</c> whose gesture animated the graphic</param>
        /// <param name="e">Event data of the gesture</param>
        private void draggableOrderedText_PressEnded(object sender, EventArgs e)
        {
            var droppedText = (DraggableOrderedText)sender;
            // The normal background is restored before the locked check, so a highlight never
            // stays on a dropped text.
            droppedText.SetBackgroudColor(_backgroundColor);
            if (droppedText.OrderIsFixed)
            {
                return;
            }
            _pressEnded.RaiseEvent(this, e);
            // Only unlocked texts other than the dropped one can be drop targets, which keeps a
            // dropped text from taking a locked slot.
            List<DraggableOrderedText> collisions = _draggableOrderedTexts.Where(draggableOrderedText => !draggableOrderedText.OrderIsFixed && draggableOrderedText != droppedText).Where(droppedText.IsCollidingWith).ToList();
            int insertIndex = 0;
            // If the text overlaps nothing, it keeps its current index and simply snaps back to
            // its own slot.
            if (collisions.Count == 0)
            {
                insertIndex = _draggableOrderedTexts.IndexOf(droppedText);
            }
            else
            {
                var minYDistance = Double.MaxValue;
                foreach (DraggableOrderedText collidingText in collisions)
                {
                    var yDistance = Math.Abs(collidingText.Location.Y - droppedText.Location.Y);
                    // The nearest overlap by vertical distance wins. On a tie, the earlier text in
                    // the list is kept because the comparison is >=.
                    if (yDistance >= minYDistance)
                    {
                        continue;
                    }
                    minYDistance = yDistance;
                    insertIndex = _draggableOrderedTexts.IndexOf(collidingText);
                }
            }
            InsertAtIndex(insertIndex, droppedText);
            ShiftingWaitEventList = MoveTextToPositions();
            // The flag is set only when the text's location differs from the one recorded in
            // PressBegan, so a press and release in place does not count as a change.
            if (droppedText.Location != _initialDragLocation)
            {
                _modified = true;
            }
        }

        /// <summary>
        /// Moves the selected DraggableOrderedText back to its default zindex after all of the Textobjects have moved
        /// </summary>
        /// <param name="sender">The <c>DraggableOrderedText</c> whose gesture animated the graphic</param>
        /// <param name="e">Event data of the gesture</param>
        private void draggableOrderedText_MoveCompleted(object sender, EventArgs e)
        {
            // Moves that do not follow a drag, such as those from Shuffle or
            // MoveAllToCorrectOrder, are ignored here.
            if (_draggingText == null)
            {
                return;
            }
            _textCount++;
            // One completion is expected per text. Only after all texts report does the dragged
            // text drop back to its original ZIndex and the counter reset.
            if (_textCount != _draggableOrderedTexts.Count)
            {
                return;
            }
            _draggingText.ZIndex--;
            _textCount = 0;
            _draggingText = null;
        }

        #region IDownloadable impelmentation

        /// <summary>
        /// Are all the assets downloaded
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                // Both the correct and the incorrect mark graphic of every text must be
                // downloaded.
                return _draggableOrderedTexts.All(draggableOrderedText =>
                    draggableOrderedText.CorrectMarkGraphic.IsDownloaded && draggableOrderedText.IncorrectMarkGraphic.IsDownloaded);
            }
        }

        /// <summary>
        /// Returns a <c>DownloadWaitEvent</c> 
        /// </summary>
        /// <returns>A wait event</returns>
        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }
        #endregion
        /// <summary>
        /// The current strategy used to render media
        /// </summary>
        public IMediaElementLoader MediaElementLoader { get; private set; }
        
        /// <summary>
        /// The dragging rectangle of this widget
        /// </summary>
        public Rect DragRect { get; set; }

        /// <summary>
        /// The list of texts on this widget
        /// </summary>
        /// <returns>The list of <c>DraggableOrderedText</c>s</returns>
        public List<DraggableOrderedText> TextList()
        {
            return _draggableOrderedTexts;
        }
    }
}
