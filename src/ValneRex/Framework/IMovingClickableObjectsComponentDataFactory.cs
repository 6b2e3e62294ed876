/*
 * Builds the moving clickable objects component data from a JSON string.
 */
using ValneRex.Components.MovingClickableObjectsComponent;

namespace ValneRex.Framework
{
    public interface IMovingClickableObjectsComponentDataFactory
    {
        IMovingClickableObjectsComponentData Create(string json);
    }
}
