using ValneRex.Sprites;

namespace SelvoVel.Passage
{
	/// <summary>
	/// Provides graphics for a glossary.
	/// </summary>
	public class GlossaryBoxPassageGraphics
	{
		/// <summary>
		/// Gets a graphic representing the glossary.
		/// </summary>
		public IGraphic Glossary { get; set; }
		
		/// <summary>
		/// Gets a graphic representing the close button on the glossary.
		/// </summary>
		public IGraphic CloseGlossary { get; set; }
		
		/// <summary>
		/// Gets the highlighted close button graphic.
		/// </summary>
		public IGraphic CloseGlossaryHighlight { get; set; }		
	}
}
