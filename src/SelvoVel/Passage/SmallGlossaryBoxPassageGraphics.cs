using ValneRex.Sprites;

namespace SelvoVel.Passage
{
	/// <summary>
	/// Provides graphics for a glossary.
	/// </summary>
	public class SmallGlossaryBoxPassageGraphics
	{
		/// <summary>
		/// Gets a graphic representing the glossary.
		/// </summary>
		public IGraphic Glossary { get; set; }
		
		/// <summary>
		/// Gets a graphic representing the close button on the glossary.
		/// </summary>
		public IButtonSprite CloseGlossaryButton { get; set; }
		
		/// <summary>
		/// Gets a graphic representing the translate button on the glossary
		/// </summary>
		public IButtonSprite TranslateGlossaryButton {get; set;}
	}
}
