/*
 * Holds the old and new page size for size-change handlers, which run before the book records the
 * new size.
 */
using System;

using ValneRex;
using ValneRex.Sprites;

namespace SelvoVel.Passage
{
    public class PageSizeChangedEventArgs : EventArgs
    {
        public readonly PageSize OldSize;
        public readonly PageSize NewSize;

        public PageSizeChangedEventArgs(PageSize oldSize, PageSize newSize)
        {
            OldSize = oldSize;
            NewSize = newSize;
        }
    }
}
