/*
 * Waits while the page reports that it is being read. Interrupt does nothing, so only ReadingPage
 * turning false ends the wait.
 */
using ValneRex.Event;

namespace ValneRex.Framework
{
    public class PageReadWaitEvent : WaitEvent
    {
        private readonly IPage _page;

        public PageReadWaitEvent(IPage page)
        {
            _page = page;
        }

        public override bool IsFinished
        {
            get { return !_page.ReadingPage; }
        }

        public override void Interrupt()
        {
        }
    }
}
