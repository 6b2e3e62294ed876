/*
 * Hat choices for an avatar; None is value 0, so it is the enum's default.
 */
namespace Lanvania.Mercury
{
	public enum HatType
	{
		None,
		Tophat,
		Fez,
		VikingHelmet,
		CowboyHat,
		FootballHelmet,
		Pinwheel,
		RomanHelmet,
		ScubaHelmet,
		SpaceHelmet
	}
}
