/*
 * Extends the hotspot paragraph with word boxes that raise BoxPressed. Separate colors cover
 * blanks, boxes, the selected box and incorrect entries. Counts split boxes into empty, filled and
 * correctly filled. DropWordOnSelectedBox returns a bool. Boxes can be enabled or disabled singly,
 * all together, or by correctness.
 */
using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IParagraphWithBoxes : IParagraphWithHotspots
    {
        event EventHandler<BoxPressedEventArgs> BoxPressed;

        Color BlankColor { get; set; }

        Color BoxColor { get; set; }

        Color SelectedBoxColor { get; set; }

        Color IncorrectColor { get; set; }

        int NumBoxes { get; }

        int NumEmptyBoxes { get; }

        int NumFilledBoxes { get; }

        int NumCorrectlyFilledBoxes { get; }

        int SelectedHotSpot { get; }

        double BoxHeightAdjust { get; set; }

        void DisableBox(int box);

        void EnableBox(int box);

        bool DropWordOnSelectedBox(string word);

        void ClearHotSpot(int hotSpot);

        void UnhighlightBoxes();

        /// <summary>
        /// forceImmediateSpriteReorder defaults to false.
        /// </summary>
        void ChangeParentTo(ISprite parentSprite, bool forceImmediateSpriteReorder = false);

        /// <summary>
        /// Pass the same handler to RemoveScrollWheelEvent that was given here.
        /// </summary>
        void AttachScrollWheelEvent(EventHandler<ScrollWheelEventArgs> handler);

        void RemoveScrollWheelEvent(EventHandler<ScrollWheelEventArgs> handler);

        void HighlightUnanswered();

        void HighlightSelectedBox();

        void DisableBoxes();

        void EnableBoxes();

        void DisableCorrect();

        void EnableCorrect();

        void DisableIncorrect();

        void EnableIncorrect();

        void StartFlashingUnanswered();

        void StopFlashingUnanswered();

        double GetScreenYOfFirstUnanswered();

        /// <summary>
        /// Returns the rectangle sprite of the box at index i.
        /// </summary>
        IRectangleSprite GetWordBoxAtIndex(int i);
    }
}
