/*
 * One step for SequentialActionManager. ActionName picks the operation from a fixed set of
 * strings, ActionParameter carries the number that playAudio and playSfx need, and GoToNextAction
 * lets the next step start without waiting.
 */
using System;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
    public class SequentialAction : ISequentialAction
    {
        #region Constructors

        public SequentialAction()
        {
        }

        #endregion

        #region IAction Implementation

        public string ActionName {
            get;
            set;
        }

        public Nullable<int> ActionParameter {
            get;
            set;
        }

        public bool GoToNextAction
        {
            get;
            set;
        }

        #endregion
    }
}
