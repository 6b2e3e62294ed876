/*
 * Visual states a button can show; IAssetLoader has a sprite name property for each.
 */
namespace Lanvania.Mercury
{
	public enum ButtonState
	{
		Active,
		Inactive,
		Pressed,
		Highlight
	}
}
