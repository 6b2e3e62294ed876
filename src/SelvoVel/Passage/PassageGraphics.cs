using QuaviTix;
using ValneRex;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.Passage
{
	/// <summary>
	/// Represents all of the graphics on the first page of a passage.
	/// </summary>
	public class PassageGraphics
	{
		/// <summary>
		/// A graphic representing everything on the first page that is below everything
		/// on the second.
		/// </summary>
		public IGraphic FirstPageBkgd { get; set; }
		
		/// <summary>
		/// A graphic representing the background of the second page of a two-page passage.
		/// </summary>
		public IGraphic TwoPageBkgd { get; set; }
	}
}
