using System;
using ValneRex.Sprites;
using QuaviTix;
using SelvoVel;
using System.Collections.Generic;
using ValneRex.Media;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
	/// <summary>
	/// An object that moves between points, can be clicked, and runs its audio and sequential
	/// actions.
	/// </summary>
	public interface IMovingClickableObject: IDisposable, IDownloadable
	{
		bool Visible { get; set; }

		IAudioManager AudioManager { get; }

		IList<AudioSequence> AudioSequences { get; }

		ISequentialActionManager SequentialActionManager { get; }

		IGraphic BackgroundGraphic { get; }
		IAnimation Animation { get; }
		ISprite ForegroundSprite { get; }
		IRectangleSprite HitBox { get; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
		Point Location { get; set; }

        /// <summary>
        /// Gets or sets the start location.
        /// </summary>
        /// <value>
        /// The start location.
        /// </value>
		Point StartLocation { get; set; }

        /// <summary>
        /// Gets or sets the end location.
        /// </summary>
        /// <value>
        /// The end location.
        /// </value>
		Point EndLocation { get; set; }

		bool IsMoving { get; }

		bool IsCorrect{ get; set; }
		
		/// <summary>
        /// Determines whether this is valid. This is to be used in cases where we may reuse objects and need to
        /// know whether they should be reused. For instance, if the user presses an IsCorrect object, the
        /// object is no longer valid as it should not just be lumped in with other incorrect objects.
        /// </summary>
		bool IsValid { get; set; }
		
		string ObjectId { get; }

		event EventHandler<EventArgs> Clicked;

		event EventHandler<EventArgs> MoveCompleted;

		event EventHandler<EventArgs> Downloaded;

		/// <summary>
		/// Moves from start to end at the given velocity; MoveCompleted is raised when done.
		/// </summary>
		void StartMoving(float velocity, Point start, Point end);
		void StopMoving();
		/// <summary>
		/// Puts the object back so it can be reused.
		/// </summary>
		void Reset();
		void ClearAttachedGraphic();
	}
}
