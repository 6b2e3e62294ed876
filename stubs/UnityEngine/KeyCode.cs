// Stand-in for Unity 5's UnityEngine.KeyCode: keyboard keys, named (and numbered) as QuaviTix.KeyCode converts them by name.
namespace UnityEngine
{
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
        LeftArrow
    }
}
