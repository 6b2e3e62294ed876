using ValneRex.Sprites;

namespace SelvoVel.Passage
{
	/// <summary>
	/// Provides graphics for a simple passage.
	/// </summary>
	public class SimplePassageGraphics : PassageGraphics
	{
		/// <summary>
		/// Gets a graphic representing the background of the page corner.
		/// </summary>
		public IGraphic RightCornerCurl { get; set; }
		
		/// <summary>
		/// Gets a graphic representing the highlight of the page corner.
		/// </summary>
		public IGraphic RightCornerHighlight { get; set; }
	}
}
