/*
 * Pairs every hot spot of the base paragraph with a rectangle box kept in _boxes at the same
 * index, so box i always belongs to HotSpots[i]. SetUpHotSpots rebuilds that pairing. PlaceBoxes
 * sizes each box to its hot spot's rectangle. ColorBoxes picks each box's colour from whether its
 * hot spot is blank and whether its index is in _markedIncorrect. A change to a colour, the height
 * adjustment, the wrong-word marks or the base layout reruns the matching step. SelectedHotSpot is
 * the only selection state: presses set it and UnhighlightBoxes clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Effects;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// A paragraph with hot spots where each blank sits in a box behind the text. A press on an
    /// enabled box selects it and raises BoxPressed; a word then goes into the selected box. A box
    /// shows BlankColor while empty and BoxColor once filled, IncorrectColor while its wrong word
    /// is marked, and is highlighted in SelectedBoxColor while selected or flashed. BoxHeightAdjust
    /// pixels are added above and below each box.
    /// </summary>
    public class ParagraphWithBoxes : ParagraphWithHotspots, IParagraphWithBoxes
    {
        private readonly List<IRectangleSprite> _boxes = new List<IRectangleSprite>();
        /// <summary>
        /// Indices of hot spots whose wrong word is shown in IncorrectColor. The set is cleared
        /// whenever the boxes are rebuilt or the marks are taken off.
        /// </summary>
        private readonly HashSet<int> _markedIncorrect = new HashSet<int>();
        private Color _blankColor = new Color(230, 230, 230);
        private Color _boxColor = new Color(210, 230, 250);
        private Color _selectedBoxColor = new Color(255, 240, 150);
        private Color _incorrectColor = new Color(255, 170, 170);
        /// <summary>
        /// The extra height in pixels added above and below each box; 0 makes each box exactly as
        /// tall as its hot spot.
        /// </summary>
        private double _boxHeightAdjust;

        public event EventHandler<BoxPressedEventArgs> BoxPressed;

        /// <summary>
        /// currentAnswers holds the words the boxes start with, one per blank; an empty one leaves
        /// its box empty.
        /// </summary>
        public ParagraphWithBoxes(ITextFactory textFactory, IRectangleFactory rectangleFactory, ILogger logger,
            string sentenceWithBlanks, List<string> correctAnswers, List<string> currentAnswers, int fontSize, int width, int height)
            : base(textFactory, rectangleFactory, logger, sentenceWithBlanks, correctAnswers, null, fontSize, width, height)
        {
            // Set before the hot spots are built, so no box counts as selected.
            SelectedHotSpot = -1;
            SetUpHotSpots();
            // Stops at the shorter of the two lists, so extra answers are ignored and missing ones
            // leave their boxes empty.
            for (int i = 0; i < currentAnswers.Count && i < HotSpots.Count; i++)
            {
                if (!string.IsNullOrEmpty(currentAnswers[i]))
                {
                    AddWord(i, currentAnswers[i]);
                }
            }
        }

        #region Properties

        public Color BlankColor
        {
            get { return _blankColor; }
            set
            {
                _blankColor = value;
                // Every colour setter recolours at once, so the new value shows without another
                // call.
                ColorBoxes();
            }
        }

        public Color BoxColor
        {
            get { return _boxColor; }
            set
            {
                _boxColor = value;
                ColorBoxes();
            }
        }

        public Color SelectedBoxColor
        {
            get { return _selectedBoxColor; }
            set
            {
                _selectedBoxColor = value;
                ColorBoxes();
            }
        }

        public Color IncorrectColor
        {
            get { return _incorrectColor; }
            set
            {
                _incorrectColor = value;
                ColorBoxes();
            }
        }

        public int NumBoxes
        {
            get { return HotSpots.Count; }
        }

        public int NumEmptyBoxes
        {
            get { return HotSpots.Count(IsBlank); }
        }

        public int NumFilledBoxes
        {
            get { return NumBoxes - NumEmptyBoxes; }
        }

        public int NumCorrectlyFilledBoxes
        {
            // A box counts only if it holds a word and that word is correct.
            get { return HotSpots.Count(h => !IsBlank(h) && h.IsCorrect); }
        }

        /// <summary>
        /// Index of the selected box, or -1.
        /// </summary>
        public int SelectedHotSpot { get; private set; }

        public double BoxHeightAdjust
        {
            get { return _boxHeightAdjust; }
            set
            {
                _boxHeightAdjust = value;
                PlaceBoxes();
            }
        }

        #endregion

        /// <summary>
        /// Builds the hot spots and one box for each.
        /// </summary>
        public override void SetUpHotSpots()
        {
            // Old boxes are disposed and the marks cleared first, because the rebuilt hot spots
            // may differ in number and order, and old indices would no longer match.
            foreach (var box in _boxes)
            {
                box.Dispose();
            }
            _boxes.Clear();
            _markedIncorrect.Clear();

            base.SetUpHotSpots();

            for (int i = 0; i < HotSpots.Count; i++)
            {
                // Copied on each pass because a for variable is shared across iterations;
                // capturing i itself would give every handler the final count.
                var index = i;
                var box = RectangleFactory.Create(CurrentParagraph);
                box.ZIndex = -1;
                box.Pressed += (sender, args) => OnBoxPressed(index, args);
                box.Enable();
                _boxes.Add(box);
            }
            PlaceBoxes();
            ColorBoxes();
        }

        public void DisableBox(int box)
        {
            _boxes[box].Disable();
        }

        public void EnableBox(int box)
        {
            _boxes[box].Enable();
        }

        /// <summary>
        /// False when no box is selected or the selected one is locked.
        /// </summary>
        public bool DropWordOnSelectedBox(string word)
        {
            // CanChange is checked on the hot spot, so a box can be enabled and pressable yet
            // still refuse a word.
            if (SelectedHotSpot < 0 || !HotSpots[SelectedHotSpot].CanChange)
            {
                return false;
            }

            AddWord(SelectedHotSpot, word);
            return true;
        }

        public void ClearHotSpot(int hotSpot)
        {
            RemoveWord(hotSpot);
        }

        /// <summary>
        /// Takes off the selection, the flashing and the wrong-word marks.
        /// </summary>
        public void UnhighlightBoxes()
        {
            // Resetting to -1 means DropWordOnSelectedBox refuses words until another box is
            // pressed.
            SelectedHotSpot = -1;
            _markedIncorrect.Clear();
            foreach (var box in _boxes)
            {
                box.StopFlashing();
                box.Unhighlight();
            }
            // Recoloured after the marks are cleared, so boxes that were marked wrong go back to
            // BlankColor or BoxColor.
            ColorBoxes();
        }

        public void ChangeParentTo(ISprite parentSprite, bool forceImmediateSpriteReorder = false)
        {
            CurrentParagraph.ChangeParentTo(parentSprite, forceImmediateSpriteReorder);
        }

        /// <summary>
        /// The wheel turned over the paragraph or any of its boxes.
        /// </summary>
        public void AttachScrollWheelEvent(EventHandler<ScrollWheelEventArgs> handler)
        {
            CurrentParagraph.ScrollWheelMoved += handler;
            // Only boxes that exist now get the handler; boxes rebuilt by a later SetUpHotSpots do
            // not. RemoveScrollWheelEvent likewise reaches only the current boxes.
            foreach (var box in _boxes)
            {
                box.ScrollWheelMoved += handler;
            }
        }

        public void RemoveScrollWheelEvent(EventHandler<ScrollWheelEventArgs> handler)
        {
            CurrentParagraph.ScrollWheelMoved -= handler;
            foreach (var box in _boxes)
            {
                box.ScrollWheelMoved -= handler;
            }
        }

        public void HighlightUnanswered()
        {
            for (int i = 0; i < _boxes.Count; i++)
            {
                if (IsBlank(HotSpots[i]))
                {
                    // Filled boxes are left as they are, highlighted or not.
                    _boxes[i].Highlight();
                }
            }
        }

        public void HighlightSelectedBox()
        {
            if (SelectedHotSpot >= 0)
            {
                _boxes[SelectedHotSpot].Highlight();
            }
        }

        public void DisableBoxes()
        {
            _boxes.ForEach(b => b.Disable());
        }

        public void EnableBoxes()
        {
            _boxes.ForEach(b => b.Enable());
        }

        public void DisableCorrect()
        {
            // Selects boxes by their hot spot's IsCorrect; boxes that fail the test keep their
            // current state.
            SetEnabled(h => h.IsCorrect, false);
        }

        public void EnableCorrect()
        {
            SetEnabled(h => h.IsCorrect, true);
        }

        public void DisableIncorrect()
        {
            SetEnabled(h => !h.IsCorrect, false);
        }

        public void EnableIncorrect()
        {
            SetEnabled(h => !h.IsCorrect, true);
        }

        public void StartFlashingUnanswered()
        {
            for (int i = 0; i < _boxes.Count; i++)
            {
                if (IsBlank(HotSpots[i]))
                {
                    _boxes[i].StartFlashing();
                }
            }
        }

        public void StopFlashingUnanswered()
        {
            // Stops every box, not only the empty ones, so boxes filled since flashing began stop
            // too.
            _boxes.ForEach(b => b.StopFlashing());
        }

        /// <summary>
        /// Screen y of the first empty box; the paragraph's when every box is filled.
        /// </summary>
        public double GetScreenYOfFirstUnanswered()
        {
            // The first blank by index; -1 means every box is filled.
            var index = HotSpots.FindIndex(IsBlank);
            return index >= 0 ? _boxes[index].ScreenY : CurrentParagraph.ScreenY;
        }

        public IRectangleSprite GetWordBoxAtIndex(int i)
        {
            return _boxes[i];
        }

        /// <summary>
        /// Colours the boxes of wrong words in IncorrectColor, in place of rectangles.
        /// </summary>
        public override void HighlightWrongWords()
        {
            for (int i = 0; i < HotSpots.Count; i++)
            {
                if (!IsBlank(HotSpots[i]) && !HotSpots[i].IsCorrect)
                {
                    // Marks accumulate. A box stays marked after its word is fixed, until
                    // UnhighlightBoxes, ClearRectangles or SetUpHotSpots clears the set.
                    _markedIncorrect.Add(i);
                }
            }
            ColorBoxes();
        }

        public override void ClearRectangles()
        {
            // The base clears its own rectangles first; the box marks are then dropped and the
            // colours redone.
            base.ClearRectangles();
            _markedIncorrect.Clear();
            ColorBoxes();
        }

        public override void Dispose()
        {
            foreach (var box in _boxes)
            {
                box.Dispose();
            }
            // Emptying the list keeps a later pass over _boxes from touching disposed boxes.
            _boxes.Clear();
            base.Dispose();
        }

        protected override void OnHotSpotsLaidOut()
        {
            // Whenever this runs, the boxes are moved and recoloured to match the current hot
            // spots.
            PlaceBoxes();
            ColorBoxes();
        }

        private void PlaceBoxes()
        {
            for (int i = 0; i < _boxes.Count && i < HotSpots.Count; i++)
            {
                var rect = HotSpots[i].Rect;
                // For a hot spot at (100, 40) that is 80 by 30, with BoxHeightAdjust 5, the box
                // goes to (100, 35) and is 80 by 40.
                _boxes[i].Location = new Point(rect.X, rect.Y - _boxHeightAdjust);
                _boxes[i].Width = rect.Width;
                _boxes[i].Height = rect.Height + 2 * _boxHeightAdjust;
            }
        }

        private void ColorBoxes()
        {
            for (int i = 0; i < _boxes.Count && i < HotSpots.Count; i++)
            {
                var box = _boxes[i];
                // The highlight effect is rebuilt on each pass, so a new SelectedBoxColor applies
                // to later highlights.
                box.HighlightEffect = new FillEffect { FillColor = _selectedBoxColor };
                // A wrong-word mark takes priority over the blank and filled colours.
                if (_markedIncorrect.Contains(i))
                {
                    box.SetColor(_incorrectColor);
                }
                else
                {
                    box.SetColor(IsBlank(HotSpots[i]) ? _blankColor : _boxColor);
                }
            }
        }

        private void SetEnabled(Func<ParagraphHotSpot, bool> which, bool enabled)
        {
            for (int i = 0; i < _boxes.Count; i++)
            {
                if (!which(HotSpots[i]))
                {
                    continue;
                }
                if (enabled)
                {
                    _boxes[i].Enable();
                }
                else
                {
                    _boxes[i].Disable();
                }
            }
        }

        /// <summary>
        /// Selects the box, highlighted alone, and tells of it with what it holds.
        /// </summary>
        private void OnBoxPressed(int index, PressEventArgs args)
        {
            if (SelectedHotSpot >= 0)
            {
                // Only the previously selected box loses its highlight; highlights that
                // HighlightUnanswered put on other boxes remain.
                _boxes[SelectedHotSpot].Unhighlight();
            }
            SelectedHotSpot = index;
            _boxes[index].Highlight();

            // BoxContents is the hot spot's current value at the moment of the press.
            BoxPressed.RaiseEvent(this, new BoxPressedEventArgs
            {
                Point = args.Point,
                SpritesUnderPoint = args.SpritesUnderPoint,
                PressIsInside = args.PressIsInside,
                BoxIndex = index,
                BoxContents = HotSpots[index].CurrentValue
            });
        }
    }
}
