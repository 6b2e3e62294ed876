using ValneRex.Primitives;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// A popup window: a titled container with a close button, shown by the popup window manager,
    /// which removes the window when its close button is pressed.
    /// </summary>
    public class Window : GuiContainer, IWindow
    {
        /// <summary>
        /// The window's title.
        /// </summary>
        public GuiContent Content = new GuiContent();

        /// <summary>
        /// Placed for the window's rect at construction; a subclass that sets its rect later places
        /// it again.
        /// </summary>
        public Button CloseButton;

        public Window()
        {
            GuiObjectType = GuiObjectType.Window;
            CloseButton = CloseButton(Rect);
        }
    }
}
