/*
 * Creates selectable text from a string.
 */
using ValneRex.Components;

namespace ValneRex.Factory
{
    public interface ISelectableTextFactory
    {
    	ISelectableText Create(string txt);
    }
}
