/*
 * Holds three related colors, dark, light and base, as public fields of a value type.
 */
using QuaviTix;

namespace SelvoVel.ActivityMenu
{
	public struct ColorTrio
	{
		public Color DarkColor;
		public Color LightColor;
		public Color Color;


		public ColorTrio(Color darkColor, Color lightColor, Color color)
		{
			this.DarkColor = darkColor;
			this.LightColor = lightColor;
			this.Color = color;
		}
	}
}
