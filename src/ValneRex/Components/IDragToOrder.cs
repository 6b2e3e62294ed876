/*
 * Declares a disposable, downloadable component whose text items are dragged into order. Shuffle
 * and MoveAllToCorrectOrder return wait events for their moves, and ReportCurrentOrder gives the
 * order as a list of ints. PressBegan and PressEnded report presses, and color, spacing and layout
 * properties shape how the texts are drawn.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IDragToOrder : IDisposable, IDownloadable
    {
        event EventHandler PressBegan;

        event EventHandler PressEnded;

        List<WaitEvent> MoveAllToCorrectOrder();

        List<int> ReportCurrentOrder();

        bool UserHasModifiedOrder();

        /// <summary>
        /// Both flags default to true, so a call with no arguments shows feedback and disables
        /// correct text. Pass false for showFeedback to check without the default feedback.
        /// </summary>
        bool CheckAnswers(bool showFeedback = true, bool disableCorrectText = true);

        void HideFeedback();

        void HideIncorrectFeedback();

        void ShowFeedback();

        void ShowOrderFeedback(bool showAll = false);

        void Enable();

        void Disable();

        bool IsEnabled { get; }

        Color TextBackgroundColor { get; set; }

        Color TextColor { get; set; }

        Color HighlightColor { get; set; }

        bool Visible { get; set; }

        bool HighlightOnDrag { get; set; }

        List<WaitEvent> Shuffle();

        string GetText(int index);

        Point Location { get; set; }

        double Width { get; set; }

        double Height { get; }

        int LineSpacing { get; set; }

        void ChangeParentTo(ISprite parent);

        void Layout();

        List<WaitEvent> ShiftingWaitEventList { get; }

        Rect DragRect { get; set; }

        List<DraggableOrderedText> TextList();
    }
}
