/*
 * Holds a settable error text.
 */
namespace ValneRex.Framework
{
	public interface IErrorMessage
	{
        string Error { get; set; }
    }
}
