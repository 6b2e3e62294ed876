using System;
using ValneRex.Sprites;
using QuaviTix;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
	/// <summary>
	/// Launches a single moving clickable object from its location towards an end location at its
	/// velocity.
	/// </summary>
	public interface ILaunchPad: IDownloadable, IDisposable
	{
        /// <summary>
        /// Launches an object using an upward velocity along the LaunchPad's Y-axis.
        /// </summary>
        void Launch();

        /// <summary>
        /// Sets a MovingClickableObject to launch.
        /// </summary>
        /// <param name="movingClickableObject">The moving clickable object.</param>
        void SetObjectToLaunch(IMovingClickableObject movingClickableObject);

        /// <summary>
        /// Gets or sets the velocity that moving clickable objects launched by this launch pad will move at.
        /// </summary>
        /// <value>
        /// The velocity.
        /// </value>
		float Velocity { get; set; }

        /// <summary>
        /// Gets or sets the launch pad location.
        /// </summary>
        /// <value>
        /// The launch pad location.
        /// </value>
		Point LaunchPadLocation { get; set; }

        /// <summary>
        /// Gets or sets the object start location.
        /// </summary>
        /// <value>
        /// The object start location.
        /// </value>
		Point ObjectStartLocation { get; set; }

        /// <summary>
        /// Gets or sets the object end location.
        /// </summary>
        /// <value>
        /// The object end location.
        /// </value>
		Point ObjectEndLocation { get; set; }

        /// <summary>
        /// Occurs when the object to be launched by this launch pad has finished downloading.
        /// </summary>
        event EventHandler<EventArgs> Downloaded;
	}
}
