using QuaviTix;

namespace ValneRex.Components.MovingClickableObjectsComponent
{
	/// <summary>
	/// Template describing the hit box, graphics, animation and foreground from which moving
	/// objects are built.
	/// </summary>
	public interface IMovingClickableObjectSeed
	{

		/// <summary>
		/// The hit box offset. This is an offset versus the activity and will never move.
		/// The star should be in the middle of the activity at all times; therefore this
		/// hit box will have an offset of (0, 0).
		/// </summary>
		/// <value>
		/// The hit box offset.
		/// </value>
		Point HitBoxOffset { get; }

		/// <summary>
		/// The hit box width.
		/// </summary>
		/// <value>
		/// The width of the hit box.
		/// </value>
		int HitBoxWidth { get; }

		/// <summary>
		/// The hit box height.
		/// </summary>
		/// <value>
		/// The height of the hit box.
		/// </value>
		int HitBoxHeight { get; }

		/// <summary>
		/// Returns whether the hit box is enabled.
		/// </summary>
		/// <value>
		/// Whether the hot box is enabled.
		/// </value>
		bool HitBoxEnabled { get; }

		/// <summary>
		/// Gets the name of the background graphic.
		/// </summary>
		/// <value>
		/// The name of the background graphic.
		/// </value>
		string BackgroundGraphicName { get; }

		/// <summary>
		/// Gets the background graphic offsets.
		/// </summary>
		/// <value>
		/// The background graphic offsets.
		/// </value>
		Point BackgroundGraphicOffset { get; }

		/// <summary>
		/// Gets a value indicating whether the background graphic is visible.
		/// </summary>
		/// <value>
		///   <c>true</c> if background graphic visible; otherwise, <c>false</c>.
		/// </value>
		bool BackgroundGraphicVisible { get; }

		/// <summary>
		/// Gets a value indicating whether the background is grayed.
		/// </summary>
		/// <value>
		/// <c>true</c> if background graphic grayed; otherwise, <c>false</c>.
		/// </value>
		bool BackgroundGraphicGrayed { get; }

		/// <summary>
		/// Gets the name of the animation.
		/// </summary>
		/// <value>
		/// The name of the animation.
		/// </value>
		string AnimationName { get; }

		/// <summary>
		/// Gets the animation offset.
		/// </summary>
		/// <value>
		/// The animation offset.
		/// </value>
		Point AnimationOffset { get; }

		/// <summary>
		/// Gets a value indicating whether the animation is visible.
		/// </summary>
		/// <value>
		///   <c>true</c> if animation is visible; otherwise, <c>false</c>.
		/// </value>
		bool AnimationVisible { get; }

		/// <summary>
		/// Gets a value indicating whether the animation is grayed.
		/// </summary>
		/// <value>
		/// <c>true</c> if animation grayed; otherwise, <c>false</c>.
		/// </value>
		bool AnimationGrayed { get; }
						
		/// <summary>
		/// Whether the foreground sprite is text or not
		/// </summary>
		bool IsForegroundText { get; }

		/// <summary>
		/// Gets the name of the foreground.
		/// </summary>
		/// <value>
		/// The name of the foreground.
		/// </value>
		string ForegroundName { get; }

		/// <summary>
		/// Returns the foreground sprite offset
		/// </summary>
		/// <value>
		/// The offset in relation to the activity from the top left corner.
		/// </value>
		Point ForegroundSpriteOffset { get; }

		/// <summary>
		/// Returns whether the foreground sprite is visible or not
		/// </summary>
		/// <value>
		/// Whether the foreground sprite is visible or not.
		/// </value>
		bool ForegroundSpriteVisible { get; }

		/// <summary>
		/// Returns whether the foregound sprite is grayed.
		/// </summary>
		/// <value>
		/// <c>true</c> if background graphic grayed; otherwise, <c>false</c>.
		/// </value>
		bool ForegroundSpriteGrayed { get; }

		/// <summary>
		/// Gets the name of the foreground highlight sprite suffix.
		/// </summary>
		/// <value>
		/// The name of the foreground highlight sprite suffix.
		/// </value>
		string ForegroundHighlightSpriteSuffix { get; }

		/// <summary>
		/// Gets the name of the attached sprite.
		/// </summary>
		/// <value>
		/// The name of the attached sprite.
		/// </value>
		string AttachedSpriteName { get; }

		/// <summary>
		/// Gets the attached sprite offset.
		/// </summary>
		/// <value>
		/// The attached sprite offset.
		/// </value>
		Point AttachedSpriteOffset { get; }
	}
}
