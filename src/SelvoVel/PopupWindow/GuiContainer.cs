using System.Collections.Generic;
using QuaviTix;
using ValneRex.Primitives;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// A popup object that holds others. The children's rects are relative to this object's rect.
    /// </summary>
    public abstract class GuiContainer : GuiObject
    {
        public readonly List<GuiObject> Children = new List<GuiObject>();

        /// <summary>
        /// A close button ("X") for the top-right corner of a container of the given rect, in the
        /// container's own coordinates: a square of a twentieth of its width, one spacing in from the
        /// right edge.
        /// </summary>
        protected static Button CloseButton(Rect containerRect)
        {
            var size = containerRect.Width / 20;
            var spacing = size / 2;
            return new Button
            {
                Name = "CloseButton",
                Content = new GuiContent { Text = "X" },
                Rect = new Rect(containerRect.Width - size - spacing, 0, size, size),
                Enabled = true
            };
        }
    }
}
