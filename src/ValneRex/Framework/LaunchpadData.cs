using QuaviTix;

namespace ValneRex.Framework
{
	/// <summary>
	/// Data used to trigger an animation to be played on a launchpad.  A launchpad is an element,
	/// such as a button, that causes a game piece to travel the game board.
	/// </summary>
	public class LaunchPadData
	{
		/// <summary>
		/// The point on the game board to position the launch pad so that the object to launch
		/// can have the same Location as the launchpad.
		/// </summary>
		public Point Location { get; set; }

		/// <summary>
		/// The start position for a game piece to be animated before the game piece moves on to
		/// the game board.
		/// </summary>
		public Point ObjectToLaunchStartLocation { get; set; }

		/// <summary>
		/// The end position for a game piece that was animated and has now reached the game board.
		/// </summary>
		public Point ObjectToLaunchEndLocation { get; set; }

		/// <summary>
		/// The name of an animation asset to be played after a game piece has been launched and
		/// has reached its ending location.
		/// </summary>
		public string AnimationName { get; set; }

		/// <summary>
		/// An audio clip to be played after a game piece has been launched and has reached its
		/// ending location.
		/// </summary>
		public AudioMedia AudioMedia { get; set; }
	}
}
