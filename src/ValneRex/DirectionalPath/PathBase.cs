/*
 * Base for paths that steer a position step by step. It holds the speed and the start, control and
 * end vectors. Subclasses supply the next position and the distance from any point to the path.
 * They signal completion through FirePathEndedEvent, which raises PathEnded. Reset does nothing
 * unless a subclass overrides it.
 */
using System;
using QuaviTix.Extensions;
using UnityEngine;

namespace ValneRex.DirectionalPath
{
    public abstract class PathBase
    {
        protected float Speed { get; private set; }

        public Vector3 StartVector { get; set; }
        
        public Vector3 MidVector1 { get; set; }
        
        public Vector3 MidVector2 { get; set; }
        
        public Vector3 EndVector { get; set; }

        /// <summary>
        /// The explicit backing delegate lets subclasses raise PathEnded only through
        /// FirePathEndedEvent.
        /// </summary>
        private EventHandler _pathEnded;
        public event EventHandler PathEnded
        {
            add { _pathEnded += value; }
            remove { _pathEnded -= value; }
        }

        protected PathBase(float speed, Vector3 startVector, Vector3 endVector)
        {
            Speed = speed;
            StartVector = startVector;
            EndVector = endVector;
        }

        public abstract Vector3 GetNextPosition(Vector3 currentPosition);

        public abstract float GetDistanceToClosestPoint(Vector3 currentPosition);

        protected void FirePathEndedEvent()
        {
            _pathEnded.RaiseEvent(this, new EventArgs());
        }

        public virtual void Reset() { }
    }
}
