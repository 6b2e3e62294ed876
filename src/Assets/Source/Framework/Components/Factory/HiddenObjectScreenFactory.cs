/*
 * Builds a hidden-object screen from a top and a bottom graphic; the factory keeps no state, so
 * each call just wraps the two graphics passed in.
 */
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Factory
{
    public class HiddenObjectScreenFactory : IHiddenObjectScreenFactory
    {
        public HiddenObjectScreenFactory()
        {
        }

        public IHiddenObjectScreen Create(IGraphic topScreen, IGraphic btmScreen)
        {
            return new Implementation.HiddenObjectScreen(topScreen, btmScreen);
        }
    }
}
