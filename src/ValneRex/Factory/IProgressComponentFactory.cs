/*
 * Creates a progress component from a segment count and progress options.
 */
using ValneRex.Components;
using ValneRex.Framework;

namespace ValneRex.Factory
{
    public interface IProgressComponentFactory
    {
        IProgressComponent CreateProgressComponent(int progressSegmentCount, ProgressOptions progressOptions);
    }
}
