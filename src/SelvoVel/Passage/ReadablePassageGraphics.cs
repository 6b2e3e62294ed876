using ValneRex.Sprites;

namespace SelvoVel.Passage
{
	/// <summary>
	/// Provides the graphics for a readable passage.
	/// </summary>
	public class ReadablePassageGraphics : SimplePassageGraphics
	{
		/// <summary>
		/// gets a graphic representing the background of the left page corner.
		/// </summary>
		public IGraphic LeftCornerCurl { get; set; }
		
		/// <summary>
		/// Gets a graphic representing the highlight of the left page corner.
		/// </summary>
		public IGraphic LeftCornerHighlight { get; set; }	
	}
}
