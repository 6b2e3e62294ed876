/*
 * Builds a white box once, with a title, a message and a close X as its children, and afterwards
 * only switches it between shown and hidden. Show fills both texts and shows the box, and Hide or
 * the owner's handler for CloseButtonPressed hides it. ResizeToDefault and MoveToDefault put the
 * box back to DefaultRect after other code has resized or moved it.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.Initial
{
    /// <summary>
    /// The help box of the login's server address screen: a title and a message in a white box
    /// over the screen, with an X that raises CloseButtonPressed (the owner hides the box).
    /// </summary>
    public class HelpMessageBox
    {
        private const int BoxZIndex = 20;
        /// <summary>
        /// Children are placed relative to the box. The title is 380 wide from x 20, so it ends at
        /// 400, ten pixels before the X at 410 to 430. The message gets 400 by 130.
        /// </summary>
        private static readonly Rect DefaultRect = new Rect { X = 180, Y = 170, Width = 440, Height = 200 };

        private readonly IRectangleSprite _box;
        private readonly IText _title;
        private readonly IText _message;
        private readonly IGraphic _closeButton;

        public HelpMessageBox(IFactory factory, IMediaSet mediaSet)
        {
            _box = factory.RectangleFactory.Create(DefaultRect);
            _box.SetColor(Colors.White);
            _box.ZIndex = BoxZIndex;

            _title = factory.TextFactory.Create(string.Empty, _box);
            _title.FontSize = 20;
            _title.Location = new Point(20, 15);
            _title.Width = DefaultRect.Width - 60;

            _message = factory.TextFactory.Create(string.Empty, _box);
            _message.FontSize = 16;
            _message.Location = new Point(20, 55);
            _message.Width = DefaultRect.Width - 40;
            _message.Height = DefaultRect.Height - 70;

            _closeButton = factory.GraphicFactory.Create(mediaSet, "error_x", _box);
            _closeButton.Width = 20;
            _closeButton.Height = 21;
            _closeButton.Location = new Point(DefaultRect.Width - 30, 10);
            _closeButton.Enable();
            // The handler forwards the X graphic as sender, not this box.
            _closeButton.Pressed += (sender, args) => CloseButtonPressed.RaiseEvent(sender, args);

            _box.Visible = false;
        }

        public event EventHandler<PressEventArgs> CloseButtonPressed;

        /// <summary>
        /// Only the box is resized; its children keep the sizes the constructor gave them from
        /// DefaultRect.
        /// </summary>
        public void ResizeToDefault()
        {
            _box.Width = DefaultRect.Width;
            _box.Height = DefaultRect.Height;
        }

        public void MoveToDefault()
        {
            _box.Location = new Point(DefaultRect.X, DefaultRect.Y);
        }

        public void Show(string title, string message)
        {
            _title.SetText(title);
            _message.SetText(message);
            _box.Visible = true;
        }

        public void Hide()
        {
            _box.Visible = false;
        }
    }
}
