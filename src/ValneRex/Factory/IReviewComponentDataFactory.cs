/*
 * Parses a JSON string into review component settings.
 */
using ValneRex.Components;
using ValneRex.Components.CommonData;

namespace ValneRex.Factory
{
	public interface IReviewComponentDataFactory
	{
		IReviewComponentData Create(string json);
	}
}
