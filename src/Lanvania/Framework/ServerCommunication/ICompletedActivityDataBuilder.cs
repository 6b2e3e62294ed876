/*
 * Builds the CompletedActivityData payload in a single call.
 */
using ValneRex.WireEntities.ActivityCompleted;

namespace Lanvania.Framework.ServerCommunication
{
	public interface ICompletedActivityDataBuilder
	{
		CompletedActivityData Build();
	}
}
