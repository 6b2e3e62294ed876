using ValneRex.Primitives;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// A text shown in a popup window.
    /// </summary>
    public class Label : GuiObject
    {
        public GuiContent Content = new GuiContent();

        public Label()
        {
            GuiObjectType = GuiObjectType.Label;
        }
    }
}
