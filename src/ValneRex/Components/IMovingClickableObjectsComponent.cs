/*
 * Declares a disposable component of moving clickable objects. It has Start, Stop and
 * GracefulStop, and raises ObjectClicked, Stopped and ActionsCompleted. Two unsigned limits cover
 * objects on screen and objects between corrects. ChangeMovingObjects takes a new object list. The
 * launch pad manager, the object collection and a click method are exposed with test-prefixed
 * names or types.
 */
using System;
using QuaviTix;

namespace ValneRex.Components
{
    public interface IMovingClickableObjectsComponent : IDisposable
    {
        uint MaxObjectsBetweenCorrects { get; set; }
        uint MaxObjectsOnScreen { get; set; }

        void ChangeMovingObjects(
            System.Collections.Generic.IList<MovingClickableObjectsComponent.IMovingClickableObject> movingClickableObjects);

        event EventHandler<System.EventArgs> ObjectClicked;
        event EventHandler<System.EventArgs> Stopped;
        event EventHandler<System.EventArgs> ActionsCompleted;

        void Start();
        void Stop();
        void GracefulStop();

        MovingClickableObjectsComponent.ILaunchPadManagerForTest LaunchPadManager { get; }
        System.Collections.Generic.IList<MovingClickableObjectsComponent.IMovingClickableObject>
            Test_ObjectCollection { get; }

        void Test_ClickOnObject(
            MovingClickableObjectsComponent.IMovingClickableObject movingClickableObject);

    }
}
