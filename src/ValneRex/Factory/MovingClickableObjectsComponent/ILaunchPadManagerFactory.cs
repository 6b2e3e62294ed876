/*
 * Creates a launch pad manager from the moving-objects component settings and the list of moving
 * clickable objects.
 */
using ValneRex.Components.MovingClickableObjectsComponent;
using System.Collections.Generic;

namespace ValneRex.Factory.MovingClickableObjectsComponent
{
    public interface ILaunchPadManagerFactory
    {
        ILaunchPadManager Create(IMovingClickableObjectsComponentData componentData, IList<IMovingClickableObject> movingClickableObjects);
    }
}
