/*
 * Declares a disposable, downloadable review component that needs layout. It holds its data and a
 * list of review blocks, and raises Downloaded.
 */
using System;
using System.Collections.Generic;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IReviewComponent : IDisposable, IDownloadable, ILayoutRequired

    {
        event EventHandler<EventArgs> Downloaded;
        IReviewComponentData ReviewComponentData { get; set; }
        List<IReviewBlock> ReviewBlocks { get; set; }
    }
}
