using System;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Carries a value such as a thickness and whether it comes from a drag that is still going on.
    /// </summary>
    public class FloatEventArgs : EventArgs
    {
        public FloatEventArgs(float value, bool dragging = false)
        {
            Value = value;
            Dragging = dragging;
        }

        public float Value { get; private set; }

        public bool Dragging { get; private set; }
    }
}
