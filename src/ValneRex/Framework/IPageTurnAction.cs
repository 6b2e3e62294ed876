/*
 * Turns the page, or curls it partway, from a current page to a next page in a given direction,
 * optionally interrupting page audio. It can finish a partial curl at a point, and it raises
 * events while a page is turning and after it has turned.
 */
using System;
using QuaviTix;
using ValneRex.Event;

namespace ValneRex.Framework
{
    /// <summary>
    /// Back (2) is a value of its own, distinct from Backward (1), so code that tests for Backward
    /// does not match Back.
    /// </summary>
    public enum PageTurnDirection
    {
        Forward,
        Backward,
        Back
    }

    public enum TurnType
    {
        Press,
        Swipe
    }

    public interface IPageTurnAction
    {
        void TurnPage(PageTurnDirection turnDirection, IPage currentPage, IPage nextPage, bool interruptPageAudio);

        void CurlPage(PageTurnDirection turnDirection, IPage currentPage, IPage nextPage, bool interruptPageAudio, float curlAmount);

        bool FinishPartialPageCurl(QuaviTix.Point point);

        event EventHandler<PageTurnedEventArgs> PageTurned;

        event EventHandler<PageTurnedEventArgs> PageTurning;
    }
}
