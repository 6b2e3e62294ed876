using System;

namespace QuaviTix.Extensions
{
    public static class EventExtensions
    {
        /// <summary>
        /// Raises the event when it has subscribers; a null handler is a no-op.
        /// </summary>
        public static void RaiseEvent(this EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Raises the event when it has subscribers; a null handler is a no-op.
        /// </summary>
        public static void RaiseEvent<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Raises an Action event when it has subscribers; a null action is a no-op.
        /// </summary>
        public static void RaiseAction(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }
    }
}
