/*
 * Menu item built only from the text factory; graying leaves it unchanged.
 */
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.ActivityMenu
{
	public class Header : ActivityMenuItem
	{
		public Header(ITextFactory textFactory, IRectangleFactory rectangleFactory)
			: base(textFactory)
		{
		}

		public override void Gray()
		{
		}
	}
}
