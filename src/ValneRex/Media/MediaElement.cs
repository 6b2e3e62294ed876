/*
 * Public Dispose calls Dispose(true) for subclass cleanup, then suppresses finalization.
 */
using System;

namespace ValneRex.Media
{
  public abstract class MediaElement: IDisposable
  {
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected abstract void Dispose(bool disposing);
  }
}
