using System;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Something the blink manager toggles on and off. BlinkableHelperMethods drives it; BlinkAction
    /// shows the given blink state.
    /// </summary>
    public interface IBlinkable
    {
        bool IsBlinking { get; set; }

        bool IsOnBlink { get; set; }

        Action<bool> BlinkAction { get; set; }

        void AddToBlinkManager();

        void RemoveFromBlinkManager();
    }
}
