/*
 * Which point of a collider a position check uses; ICharacterMover.At takes one.
 */
namespace Lanvania.Mercury
{
	public enum ColliderPoint { Bottom, Top, Center }
}
