/*
 * Avatar parts that carry a color, from skin through hat.
 */
namespace Lanvania.Mercury
{
	public enum ColorType
	{
		Skin,
		Hair,
		Eye,
		Shirt,
		Pants,
		Shoes,
		Hat
	}
}
