/*
 * Builds a hidden-object screen from a top graphic and a bottom graphic.
 */
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface IHiddenObjectScreenFactory
    {
        IHiddenObjectScreen Create(IGraphic topScreen, IGraphic btmScreen);
    }
}
