using QuaviTix;
using System.Collections.Generic;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
	/// <summary>
	/// Interface for calculating where to place objects given the number of objects.
	/// The behavior is to first set the MovementDistribution variable (derived
	/// from IMovementDistribution, which below, might indicate where to restrict the
	/// vertical movements to) and then to calculate the relevant locations based
	/// on the number of objects.
	/// </summary>
	public interface IDistributionBehavior
	{
		/// <summary>
		/// Set this first; CalculateStartEndLocations depends on it.
		/// </summary>
		IMovementDistribution MovementDistribution { get; set; }

		/// <summary>
		/// Returns one start and end location pair for each object to be placed.
		/// </summary>
		List<IStartEndLocation> CalculateStartEndLocations(int numberOfObjects);
	}

}
