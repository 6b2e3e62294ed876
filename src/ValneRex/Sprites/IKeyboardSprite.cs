/*
 * Declares an on-screen keyboard sprite: two key events carrying InputArgs, lookup of each key's
 * button by KeyCode, a grid layout of the keys, scaling, and disabling of the buttons.
 */
using System;
using QuaviTix;

namespace ValneRex.Sprites
{
    /// <summary>
    /// An on-screen keyboard of key buttons.
    /// </summary>
    public interface IKeyboardSprite : ISprite
    {
        event EventHandler<InputArgs> KeyPressed;

        event EventHandler<InputArgs> KeyPressBegan;

        IButtonSprite GetKeyButton(KeyCode key);

        void LayoutKeys(Point location, double keyWidth, double keyHeight, double horizontalGap, double verticalGap, int keysPerRow);

        void Scale(double scale);

        void DisableButtons();
    }
}
