/*
 * Moves a set of flying objects at one shared velocity on a repeating timer, scaling each step by
 * the real time elapsed since the previous tick. Objects are added with AddFlyingObject, and each
 * tick moves only those whose MovementEnabled is set. The manager registers itself with the pause
 * manager, which calls OnStart, OnPause, OnResume and OnStop to drive the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;

namespace Lanvania.Espanol.Espanol_Activity.VocabularioAcademicoPractica
{
    public class FlyingObjectManager : IPausable, IDisposable
    {
        #region Fields
        private readonly IActivityTimer _updateTimer;
        private readonly ITime _time;

        private readonly IList<IFlyingObject> _flyingObjects;
        /// <summary>
        /// Real time at the previous tick, start or resume; the next tick measures its step from
        /// this value.
        /// </summary>
        private float _lastTime;

        #endregion

        #region Propeties

        public bool Enabled { get; set; }
        #region OldVelocityGetMethods

        /// <summary>
        /// One velocity for every object, in units per unit of RealtimeSinceStartup.
        /// </summary>
        public Point Velocity { get; set; }

        public bool IsMoving => _updateTimer.IsPlaying;

        public double X_Velocity
        {
            get => Velocity.X;
            set => Velocity = new Point(value, Velocity.Y);
        }

        public double Y_Velocity
        {
            get => Velocity.Y;
            set => Velocity = new Point(Velocity.X, value);
        }

        #endregion
        #region NewVelocityGetMethods

        public IFlyingObject this[int key] => _flyingObjects[key];

        //Get list of all flying objects
        //Get list of only enabled Flying Objects
        public IEnumerable<IFlyingObject> AllFlyingObjects => _flyingObjects;
        /// <summary>
        /// Filtered lazily, so each enumeration reflects the objects' current MovementEnabled
        /// flags.
        /// </summary>
        public IEnumerable<IFlyingObject> EnabledFlyingObjects => _flyingObjects.Where(f => f.MovementEnabled);
        #endregion
        
        #endregion

        #region Constuctors

        public FlyingObjectManager(ITime time, IActivityTimerFactory timerFactory, IPauseManager pauseManager, int updateInterval)
        {
            _time = time;
            // The timer calls UpdateTimerEventHandler once per updateInterval while it runs.
            _updateTimer = timerFactory.Create(updateInterval, UpdateTimerEventHandler, true);

            _flyingObjects = new List<IFlyingObject>();
            // Registering here is what lets the pause manager call OnStart, OnPause and OnResume
            // later.
            pauseManager.Add(this);
        }

        #endregion
        
        #region PublicMethods

        public void Start() => this._internal_Start();
        #endregion

        #region PrivateMethods

        private void StartMoving()
        {
            Enabled = true;
            // Reset before the timer starts so the first tick's delta does not include time spent
            // before starting.
            _lastTime = _time.RealtimeSinceStartup;
            _updateTimer.Start();
        }
        #endregion

        public void AddFlyingObject(IFlyingObject f)
        {
            _flyingObjects.Add(f);

        }

        private void UpdateTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            // Ticks still arrive while Enabled is false but move nothing and leave _lastTime
            // unchanged.
            if (!Enabled)
            {
                return;
            }

            var time = _time.RealtimeSinceStartup;
            // Real elapsed time, not the nominal interval, so late ticks still give the right
            // distance; e.g. ticks at 2.00 and 2.05 give 0.05.
            var delta = time - _lastTime;
            _lastTime = time;

            MoveObjects(delta);
        }

        private void MoveObjects(float delta)
        {
            foreach (var flyingObject in _flyingObjects.Where(o=>o.MovementEnabled))
            {
                // With Velocity (100, 0) and delta 0.05 each enabled object moves by (5, 0).
                var moveAmount = Velocity.Scale(delta);
                flyingObject.Location += moveAmount;
            }
        }
        #region MethodsFrom_IPausable

        public bool HasStartBeenCalled { get; set; }
        public bool HasOnStartedBeenCalled { get; set; }
        public int PauseCount { get; set; }
        public bool IsPaused => _updateTimer.IsPaused;

        public bool IsPlaying => _updateTimer.IsPlaying;

        public void OnStart() => StartMoving();

        public void OnStop() => _updateTimer.Stop();

        public void OnPause() => _updateTimer.Pause();

        public void OnResume()
        {
            // Reset on resume so the paused time is not counted as movement on the next tick.
            _lastTime = _time.RealtimeSinceStartup;
            _updateTimer.Resume();
        }

        #endregion

        public void Dispose()
        {
            _updateTimer.Dispose();
            // Only objects that implement IDisposable are disposed; the rest are left as they are.
            foreach(var flyingObject in _flyingObjects.OfType<IDisposable>())
            {
                flyingObject.Dispose();
            }
        }
    }
}
