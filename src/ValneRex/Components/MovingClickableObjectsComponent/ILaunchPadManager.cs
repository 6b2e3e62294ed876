using System;
using System.Collections.Generic;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
	/// <summary>
	/// Runs a set of launch pads and decides which object goes next, limited by the number on
	/// screen and the gap between correct objects.
	/// </summary>
	public interface ILaunchPadManager
	{
        /// <summary>
        /// Adds a launch pad
        /// </summary>
        /// <param name="launchPad">Launch pad to add.</param>
		void AddLaunchPad(ILaunchPad launchPad);

        /// <summary>
        /// Launches the next available available object.
        /// </summary>
        /// <returns>
        ///     Returns whether the launch was able to occur.
        /// </returns>
		bool LaunchNextObject();

        /// <summary>
        /// Sets the objects to be launched.
        /// </summary>
        /// <param name="objects">The objects to launch.</param>
		void SetLaunchObjects(IList<IMovingClickableObject> objects);

        /// <summary>
        /// Disables all launched objects.
        /// </summary>
		void DisableAllObjects();

        /// <summary>
        /// Disposes all launched objects.
        /// </summary>
		void DisposeAllObjects();

        /// <summary>
        /// Gets or sets the maximum number of objects that can be active on screen at any one time.
        /// </summary>
        /// <value>
        /// The max objects on screen.
        /// </value>
		uint MaxObjectsOnScreen { get; set; }

        /// <summary>
        /// Gets or sets the maximum hits before the next "correct" object appears.
        /// </summary>
        /// <value>
        /// The max objects between corrects.
        /// </value>
		uint MaxObjectsBetweenCorrects { get; set; }

        /// <summary>
        /// Occurs when the next object is ready to be launched.
        /// </summary>
		event EventHandler<EventArgs> ReadyToLaunch;
	}
}
