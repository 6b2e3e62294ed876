/*
 * Creates resizable boxes at a location, 236 by 75 by default, or from a ResizableBoxData object.
 */
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Components;
namespace ValneRex.Factory
{
	public interface IResizableBoxFactory
	{
        IResizableBox Create(Point location, double width = 236.00, double height = 75.00, ISprite parent = null);
        IResizableBox Create(ResizableBoxData data);
	}
}
