using System.Collections.Generic;

namespace ValneRex.Components.MovingClickableObjectsComponent
{

    /// <summary>
    /// Testing manager for testing launchpad launches.
    /// </summary>
	public interface ILaunchPadManagerForTest: ILaunchPadManager
	{
        /// <summary>
        /// Gets the active moving clickable objects.
        /// </summary>
        /// <value>
        /// The active moving clickable objects.
        /// </value>
		IList<IMovingClickableObject> ActiveMovingClickableObjects { get; }
	}
}
