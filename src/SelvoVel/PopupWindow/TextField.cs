using System;
using ValneRex.Manager;
using ValneRex.Primitives;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// A one-line text input. Setting Text does not raise Changed; Enter does, when the text is new
    /// and the field is enabled.
    /// </summary>
    public class TextField : GuiObject
    {
        public string Text = string.Empty;

        public event EventHandler<PopupWindowButtonInputEventArgs> Changed;

        public TextField()
        {
            GuiObjectType = GuiObjectType.TextField;
        }

        /// <summary>
        /// Takes text typed by the user.
        /// </summary>
        public void Enter(string text)
        {
            if (!Enabled || text == Text)
            {
                return;
            }

            Text = text;
            var handler = Changed;
            if (handler != null)
            {
                handler(this, new PopupWindowButtonInputEventArgs { CurrentText = text });
            }
        }
    }
}
