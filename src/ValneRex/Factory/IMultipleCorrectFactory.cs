/*
 * Creates a multiple-correct item, either wrapped in a TaskWaitEvent or returned directly by
 * CreateWithMediaset.
 */
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Primitives;

namespace ValneRex.Factory
{
    public interface IMultipleCorrectFactory
    {
        TaskWaitEvent<IMultipleCorrect> Create(MultCorrectData data);
        IMultipleCorrect CreateWithMediaset(MultCorrectData data);
    }
}
