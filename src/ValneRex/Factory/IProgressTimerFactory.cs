/*
 * Creates a progress timer from a media set; vertical defaults to true.
 */
using ValneRex.Components;
using ValneRex.Media;

namespace ValneRex.Factory
{
    public interface IProgressTimerFactory
    {
        IProgressTimer Create(IMediaSet mediaSet, bool vertical = true);
    }
}
