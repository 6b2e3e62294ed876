using System;

namespace ValneRex.Primitives
{
	/// <summary>
	/// Describes the info needed for subscribers of a <see cref="AudioPlayer.CuePointReached"/> event.
	/// </summary>
	public class CuePointReachedEventArgs : EventArgs
	{
		/// <summary>
		/// HTML formatted text attached to the cue point.
		/// </summary>
		public string Text;
		/// <summary>
		/// Position in the audio in milliseconds when the point was reached.
		/// </summary>
		public int Milliseconds;

		/// <summary>
		/// Default Constructor.
		/// </summary>
		/// <param name="text">HTML formatted text.</param>
		/// <param name="ms">Milliseconds into the audio when this point was reached.</param>
		public CuePointReachedEventArgs(string text, int ms)
		{
			Text = text;
			Milliseconds = ms;
		}
	}
}
