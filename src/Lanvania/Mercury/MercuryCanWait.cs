/*
 * Reports a wait state that is always Inactive.
 */
using ValneRex.Framework;

namespace Lanvania.Mercury
{
	public class MercuryCanWait : ICanWait
	{
		public WaitState WaitState
		{
			get { return WaitState.Inactive; }
		}
	}
}
