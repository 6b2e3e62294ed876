using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    /// <summary>
    /// Objects do not move along computed paths; they stay where their launch pads put them.
    /// </summary>
    public class StaticDistribution : IMovementDistribution
    {
        public StaticDistribution() { }
    }
}
