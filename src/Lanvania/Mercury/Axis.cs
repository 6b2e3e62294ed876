/*
 * The three coordinate axes, for picking one dimension.
 */
namespace Lanvania.Mercury
{
	public enum Axis { X, Y, Z }
}
