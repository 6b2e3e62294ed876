/*
 * Lists the downloadable sprites an object uses; the pause, preference, reward and time-out screen
 * interfaces extend it.
 */
using System.Collections.Generic;
using ValneRex.Sprites;

namespace ValneRex.Manager
{
    public interface ISpritesUsed
    {
        List<IDownloadable> GetSpritesUsed();
    }
}
