using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Carries a colour, the two-tone slot it belongs to and whether it comes from a drag that is
    /// still going on.
    /// </summary>
    public class ColorEventArgs : EventArgs
    {
        public ColorEventArgs(Color color, TwoToneColorType colorType)
        {
            Color = color;
            ColorType = colorType;
        }

        /// <summary>
        /// A pick from a colour picker; it goes to the first slot.
        /// </summary>
        public ColorEventArgs(Color color, bool dragging)
            : this(color, TwoToneColorType.Color1)
        {
            Dragging = dragging;
        }

        public Color Color { get; private set; }

        public TwoToneColorType ColorType { get; private set; }

        public bool Dragging { get; private set; }
    }
}
