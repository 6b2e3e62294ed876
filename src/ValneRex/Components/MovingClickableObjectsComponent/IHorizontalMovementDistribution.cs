/*
 * Movement distribution defined by a start point, a vertical offset and an end x.
 */
using QuaviTix;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
	public interface IHorizontalMovementDistribution: IMovementDistribution
	{
		Point StartPosition { get; }
		float YOffset { get; }
		float EndXPosition { get; }
	}
}
