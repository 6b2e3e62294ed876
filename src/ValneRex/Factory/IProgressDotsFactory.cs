/*
 * Creates progress dots; by default there are twelve dots with a gap of zero.
 */
using ValneRex.Sprites;

namespace ValneRex.Factory
{
	public interface IProgressDotsFactory
	{
        IProgressDots Create(int numberDots = 12, int dotGap = 0);
	}
}
