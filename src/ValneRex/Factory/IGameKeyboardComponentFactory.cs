/*
 * Creates a game keyboard component with no arguments.
 */
using ValneRex.Components;

namespace ValneRex.Factory
{
    public interface IGameKeyboardComponentFactory
    {
        IGameKeyboardComponent Create();
    }
}
