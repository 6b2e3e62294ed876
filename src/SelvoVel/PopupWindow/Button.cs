using System;
using ValneRex.Manager;
using ValneRex.Primitives;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// A popup button with a text; Press raises Pressed when the button is enabled.
    /// </summary>
    public class Button : GuiObject
    {
        public GuiContent Content = new GuiContent();

        public event EventHandler<PopupWindowButtonClickEventArgs> Pressed;

        public Button()
        {
            GuiObjectType = GuiObjectType.Button;
        }

        public void Press()
        {
            var handler = Pressed;
            if (Enabled && handler != null)
            {
                handler(this, new PopupWindowButtonClickEventArgs { Activity = Content.Text });
            }
        }
    }
}
