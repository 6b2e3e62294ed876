/*
 * Creates a multiple choice from its data and returns a TaskWaitEvent, not the item.
 */
using ValneRex.Components;
using ValneRex.Event;

namespace ValneRex.Factory
{
    public interface IMultipleChoiceFactory
    {
		TaskWaitEvent<IMultipleChoice> Create(MultChoiceData data);
    }
}
