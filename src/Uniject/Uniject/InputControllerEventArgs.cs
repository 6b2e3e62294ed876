using System;
using QuaviTix;

namespace Uniject
{
    public class InputControllerEventArgs : EventArgs
    {
        public InputControllerEventArgs(Point position)
        {
            Position = position;
        }

        /// <summary>
        /// Where the input is, in screen units (800 by 600, from the top left).
        /// </summary>
        public Point Position { get; private set; }
    }
}
