using System;
using QuaviTix;

namespace ValneRex.Manager
{
    /// <summary>
    /// Event data of a press on a sprite: where it happened and which sprites lie under that point.
    /// </summary>
    public class PressEventArgs : EventArgs
    {
        public Point Point { get; set; }

        public SpritesUnderPoint SpritesUnderPoint { get; set; }

        public bool PressIsInside { get; set; }

        public bool PressLeft { get; set; }

        public bool PressEntered { get; set; }

        /// <summary>
        /// Set false by a handler that has dealt with the press.
        /// </summary>
        public bool Continue { get; set; }
    }
}
