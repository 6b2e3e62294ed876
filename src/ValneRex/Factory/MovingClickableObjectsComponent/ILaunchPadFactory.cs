/*
 * Creates a launch pad from a media set, a velocity and launch pad data, optionally given a
 * current object.
 */
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Media;

namespace ValneRex.Factory.MovingClickableObjectsComponent
{
    public interface ILaunchPadFactory
    {
        ILaunchPad Create(IMediaSet mediaSet, float velocity, Framework.LaunchPadData launchPadData, IMovingClickableObject currentObject = null);
    }
}
