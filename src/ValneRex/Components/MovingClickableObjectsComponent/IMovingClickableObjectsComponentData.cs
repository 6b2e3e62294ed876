using System.Collections.Generic;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
	/// <summary>
	/// How often the attached sprite is shown on a moving object.
	/// </summary>
	public enum AttachedSpriteFrequency
	{
		Never,
		FirstTimeOnly,
		FirstOnly
	}

	/// <summary>
	/// Configuration for a moving-clickable-objects activity: seed, distribution, click actions,
	/// timing and limits.
	/// </summary>
	public interface IMovingClickableObjectsComponentData
	{
		IMovingClickableObjectSeed SeedObject { get; }

		IDistributionBehavior DistributionBehavior { get; }

		List<ISequentialAction> CorrectObjectClickedActions { get; }

		List<ISequentialAction> IncorrectObjectClickedActions { get; }

		float Velocity { get; }

		int TimeBetweenObjects {get;}

		/// <summary>
		/// The activity's timer interval.
		/// </summary>
		int TimerIntervalInMs { get; }

		/// <summary>
		/// Null means no maximum active time is set.
		/// </summary>
		int? MaxActiveTime { get; }

		uint MaxObjectsOnScreen { get; }

		uint MaxObjectsBetweenCorrects { get; }

        /// <summary>
        /// When true every launched object counts as correct.
        /// </summary>
        bool AllTargetsAreCorrect { get; }

		/// <summary>
		/// Gets the frequency with which the attached sprite should appear. The attached sprite was intended for "Stickers" (Hopscotch Achievement Site)
		/// or other static sprite items associated with the moving clickable object; however now it is used only for the background of a MovingClickableObject, so if it is null, we should NOT use a background.
		/// </summary>
		/// <value>
		/// The frequency with which the attached sprite should appear.
		/// </value>
		AttachedSpriteFrequency AttachedSpriteFrequency { get; }
	}
}
