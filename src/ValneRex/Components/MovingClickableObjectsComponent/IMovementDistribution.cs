namespace ValneRex.Components.MovingClickableObjectsComponent
{
    /// <summary>
    /// Where moving objects travel; the horizontal and vertical distributions say how.
    /// </summary>
    public interface IMovementDistribution
    {
    }
}
