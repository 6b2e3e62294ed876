using System.Collections.Generic;
using ValneRex.Enum;
using ValneRex.Event;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Something scaled as a whole, at once or over a time in milliseconds.
    /// </summary>
    public interface IScalable
    {
        void Scale(double scalar);

        List<WaitEvent> ScaleTo(double scalar, int milliseconds, EaseType easeType);
    }
}
