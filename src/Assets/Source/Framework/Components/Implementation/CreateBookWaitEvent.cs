/*
 * Wait event that finishes as soon as the wrapped book reports IsDownloaded; it holds no other
 * state, and interrupting it does nothing.
 */
using ValneRex.Components;
using ValneRex.Event;

namespace Assets.Source.Framework.Components.Implementation
{
  public class CreateBookWaitEvent : WaitEvent
  {
    private readonly IBook _book;

    public CreateBookWaitEvent(IBook book)
    {
      _book = book;
    }

    public override bool IsFinished
    {
      get
      {
        if (_book.IsDownloaded) return true;
        return false;
      }
    }

    public override void Interrupt()
    {
    }
  }
}
