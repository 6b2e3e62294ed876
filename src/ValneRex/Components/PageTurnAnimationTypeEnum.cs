using System;

namespace ValneRex.Components
{
    /// <summary>
    /// Types of page turn animations.
    /// </summary>
    public enum PageTurnAnimationType
    {
        /// <summary>
        /// No page turn animation
        /// </summary>
        None,

        /// <summary>
        /// The back cover of the BookContainer is animated to the left, back into view
        /// </summary>
        Flip,
        
        /// <summary>
        /// Turns the pages of the book, flipping from the side
        /// </summary>
        Turn,
    }
    
    /// <summary>
    /// Specifies which pages are visible on a bookshelf.
    /// </summary>
    [Flags]
    public enum PageVisibilityOptions
    {
        /// <summary>
        /// No pages are visible.
        /// </summary>
        None = 0x01,
        
        /// <summary>
        /// All added pages are visible.
        /// </summary>
        AllPages = 0x02,
        
        /// <summary>
        /// Only the cover is visible of a book shelf.
        /// </summary>
        Cover = 0x04,
        
        /// <summary>
        /// Only the current, next, and previous pages are visible.
        /// </summary>
        CurrNextPrev = 0x08,

		/// <summary>
        /// Covers cover and all pages.
        /// </summary>
        CoverAllPages = Cover | AllPages,
        Pager = 0x10,
        Single = 0x20,
        Double = 0x40,
        BufferEnabled = 0x80,
        /// <summary>
        /// A book that opens on its cover and turns a page at a time to its last and back
        /// (ComponentTester's book).
        /// </summary>
        Default = Cover | Single | 0x100,
        Enabled = 0x200,
        LeftPage = 0x400,
        /// <summary>
        /// A paged book that opens on its cover (ListenToAStory's): the current page and its
        /// neighbours are loaded, and the user turns.
        /// </summary>
        OnlyCurrentAndNext = Cover | Pager | 0x800,
        RightPage = 0x1000,
        /// <summary>
        /// A single-page book with its cover, its left and right borders shown (MisPrimerosLibritos'
        /// book, which opens on the cover and turns a page at a time up to its last).
        /// </summary>
        ShowLeftRightBorders = Cover | Single | 0x2000,
        VisiblePages = 0x4000
    }
}
