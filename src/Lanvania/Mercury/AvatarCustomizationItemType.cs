/*
 * Kinds of avatar item a customizer can switch: hair, glasses, pattern and logo.
 */
namespace Lanvania.Mercury
{
	public enum AvatarCustomizationItemType
	{
		Hair,
		Glasses,
		Pattern,
		Logo
	}
}
