/*
 * Callback signature that the activity timer factory takes for timer events.
 */
using ValneRex.Event;

namespace ValneRex.Factory
{
    public delegate void ActivityTimerEventHandler(object sender, ActivityTimerEventArgs e);
}
