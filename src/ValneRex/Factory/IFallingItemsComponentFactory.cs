/*
 * Creates falling-items components with a graphic, text or animation foreground.
 */
using ValneRex.Components;

namespace ValneRex.Factory
{
    public interface IFallingItemsComponentFactory
    {
        IFallingItemsComponent CreateWithGraphicForeground();
        IFallingItemsComponent CreateWithTextForeground();
        IFallingItemsComponent CreateWithAnimationForeground();
    }
}
