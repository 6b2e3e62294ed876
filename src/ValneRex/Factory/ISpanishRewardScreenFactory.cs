/*
 * Creates a reward screen from a media set and points correct out of a points total;
 * progressDotActivity defaults to true.
 */
using ValneRex.Components;
using ValneRex.Media;

namespace ValneRex.Factory
{
	public interface ISpanishRewardScreenFactory
	{
		ISpanishRewardScreen Create(IMediaSet mediaSet, int pointsCorrect, int pointsTotal, bool progressDotActivity = true);
    }
}
