namespace QuaviTix
{
    /// <summary>
    /// A keyboard key. Uniject converts to and from the engine's key codes by member name, so
    /// the names follow the engine's; UP_ARROW, DOWN_ARROW and SPACE are other names of the same keys.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Space = 32,
        A = 97,
        B,
        C,
        D,
        E,
        F,
        G,
        H,
        I,
        J,
        K,
        L,
        M,
        N,
        O,
        P,
        Q,
        R,
        S,
        T,
        U,
        V,
        W,
        X,
        Y,
        Z,
        UpArrow = 273,
        DownArrow,
        RightArrow,
        LeftArrow,
        UP,
        DOWN,
        LEFT,
        RIGHT,
        KeyUp,
        KeyDown,
        KeyRight,
        UP_ARROW = UpArrow,
        DOWN_ARROW = DownArrow,
        SPACE = Space
    }
}
