using System;

namespace ValneRex.Event
{
    /// <summary>
    /// Event data of a page turn: the page shown before the turn and the page turned to.
    /// </summary>
    public class PageTurnedEventArgs : EventArgs
    {
        public PageTurnedEventArgs(int currentPage, int selectedPage)
        {
            CurrentPage = currentPage;
            SelectedPage = selectedPage;
        }

        public int CurrentPage { get; private set; }

        public int SelectedPage { get; private set; }
    }
}
