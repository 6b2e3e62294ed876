/*
 * Runs a round of moving clickable objects. A launch pad manager launches objects on a timer, and
 * each click runs the correct or incorrect action sequence on the clicked object. The round ends
 * through a max-time timer, Stop or GracefulStop. The constructor builds launch pads from the
 * optional pad data and the distribution behavior, subscribes to clicks and creates the timers,
 * but nothing moves until Start. A count of running action sequences lets GracefulStop wait for
 * them before Stop disposes the objects.
 */
using System;
using System.Collections.Generic;
using Assets.Source.Framework.Components.Implementation;
using Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Components;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Factory.MovingClickableObjectsComponent;
using ValneRex.Framework;
using ValneRex.Media;

namespace Lanvania.Framework.Components.Implementation
{
   public class MovingClickableObjectsComponent : IDisposable, IMovingClickableObjectsComponent
   {
      #region Protected Fields
      private readonly IMovingClickableObjectsComponentData _data;
      private readonly IActivityTimerFactory _activityTimerFactory;
      protected readonly ILaunchPadManager _launchPadManager;
      private readonly ILaunchPadFactory _launchPadFactory;
      private ILogger _logger;

      protected IList<IMovingClickableObject> ObjectCollection {get;set;}
      #endregion

      #region Private Fields

      private uint _maxObjectsOnScreen;
      private uint _maxObjectsBetweenCorrects;
      private IActivityTimer _maxActiveTimer;
      private IActivityTimer _activityTimer;
      /// <summary>
      /// Milliseconds since the last launch; it grows by TimerIntervalInMs on each tick and is
      /// reset to zero after a successful launch.
      /// </summary>
      private int _currentCount;
      /// <summary>
      /// Set once the launch pad manager raises ReadyToLaunch; until then, ticks never launch.
      /// </summary>
      private bool _readyToLaunch;
      #endregion

      #region Constructors
      public MovingClickableObjectsComponent (IMovingClickableObjectsComponentData data, IMediaSet mediaSet, IActivityTimerFactory activityTimerFactory, ILaunchPadManagerFactory launchPadManagerFactory, ILaunchPadFactory launchPadFactory, ILogger logger, IList<IMovingClickableObject> nextItems, IDistributionBehavior distributionBehavior, IList<LaunchPadData> launchPadDatas = null)
      {
         if (data == null) { throw new ArgumentNullException("data"); }
         if (mediaSet == null) { throw new ArgumentNullException("mediaSet"); }
         if (activityTimerFactory == null) { throw new ArgumentNullException("activityTimerFactory"); }
         if (launchPadManagerFactory == null) { throw new ArgumentNullException("launchPadManagerFactory"); }
         if (launchPadFactory == null) { throw new ArgumentNullException("launchPadFactory"); }
         if (logger == null) { throw new ArgumentNullException("logger"); }

         _data = data;
         _activityTimerFactory = activityTimerFactory;
         _launchPadFactory = launchPadFactory;
         _logger = logger;

         // The setters skip the launch pad manager here because it is still null.
         MaxObjectsOnScreen = data.MaxObjectsOnScreen;
         MaxObjectsBetweenCorrects = data.MaxObjectsBetweenCorrects;
         // This is a copy, so clearing ObjectCollection later does not clear the caller's
         // nextItems.
         ObjectCollection = new List<IMovingClickableObject>(nextItems);
         _launchPadManager = launchPadManagerFactory.Create(data, nextItems);
         _launchPadManager.ReadyToLaunch += (sender, args)=>_readyToLaunch = true;
         // Exact type check: any other behavior, including a subclass of
         // StaticDistributionBehavior, gets one start and end pair per object.
         if (distributionBehavior.GetType() != typeof(StaticDistributionBehavior))
         {
            var positions = distributionBehavior.CalculateStartEndLocations(nextItems.Count);
            foreach (var position in positions)
            {
               // Pads are added to the caller's launchPadDatas list only when one was passed;
               // otherwise the computed pairs are not used.
               if (launchPadDatas!= null)
               {
                  launchPadDatas.Add(new LaunchPadData
                     {
                        AnimationName = null, 
                        AudioMedia = null, 
                        Location = position.StartLocation,
                        ObjectToLaunchStartLocation = position.StartLocation,
                        ObjectToLaunchEndLocation = position.EndLocation
                     });
               }
            }
         }
         if (launchPadDatas != null)
         {
            foreach (var launchPadData in launchPadDatas)
            {
               // Each pad gets the shared media set and the velocity from the data.
               _launchPadManager.AddLaunchPad(_launchPadFactory.Create(mediaSet, data.Velocity, launchPadData, null));
            }
         }

         // Counts completed sequences from every clicked object, since each manager's
         // CompletedAllActions is relayed through ActionsCompleted.
         ActionsCompleted+=UpdateOnActionsComplete;
         Initialize();
      }

      #endregion

      #region IMovingClickableObjectsComponent Implementation
      public event EventHandler<EventArgs> ObjectClicked;

      protected void RaiseObjectClicked (object sender, EventArgs args)
      {
         // sender must be an IMovingClickableObject; anything else gives null, and the next line
         // throws.
         var clickable = sender as IMovingClickableObject;
         var actions = clickable.IsCorrect
                          ? _data.CorrectObjectClickedActions
                          : _data.IncorrectObjectClickedActions;

         // With an empty list, the manager raises CompletedAllActions at once, and the counter is
         // decremented without a matching increment. The <= 0 checks treat a negative count as
         // idle.
         if (actions.Count > 0)
         {
            ++_actionsPendingCount;
         }
            // Removing before adding keeps one subscription per object when it is clicked more
            // than once.
            clickable.SequentialActionManager.CompletedAllActions -= RaiseActionsCompleted;
            clickable.SequentialActionManager.CompletedAllActions += RaiseActionsCompleted;
            // Replaces any sequence still running on this object with the new one.
            clickable.SequentialActionManager.AddRangeOfSequentialActions(actions);
            clickable.SequentialActionManager.ExecuteSequenceOfActions();
         ObjectClicked.RaiseEvent(sender, EventArgs.Empty);
      }

      private void RaiseActionsCompleted(object o, EventArgs eventArgs)
      {
         if (ActionsCompleted != null)
         {
            ActionsCompleted.RaiseEvent(this, eventArgs);
         }
      }

      public event EventHandler<EventArgs> Stopped;
      public event EventHandler<EventArgs> ActionsCompleted;

      public uint MaxObjectsOnScreen
      {
         get { return _maxObjectsOnScreen; }
         // Also forwarded to the launch pad manager once it exists.
         set { _maxObjectsOnScreen = value; if (_launchPadManager != null) { _launchPadManager.MaxObjectsOnScreen = value; }}
      }
      public uint MaxObjectsBetweenCorrects
      {
         get { return _maxObjectsBetweenCorrects; }
         set { _maxObjectsBetweenCorrects = value; if (_launchPadManager != null) { _launchPadManager.MaxObjectsBetweenCorrects = value; }}
      }

      private void OnTimeCompleted(object sender, ActivityTimerEventArgs args)
      {
         Stop();
      }

      /// <summary>
      /// Runs for each relayed completion; after GracefulStop, the last one to finish calls Stop.
      /// </summary>
      private void UpdateOnActionsComplete(object sender, EventArgs eventArgs)
      {
         --_actionsPendingCount;
         if (_actionsPendingCount <= 0 && _stopActivity)
         {
            Stop();
         }
      }

      private void HandleLaunchOfNextObject(object sender, ActivityTimerEventArgs args)
      {
        // Example: with TimerIntervalInMs 10 and TimeBetweenObjects 500, a launch is tried from
        // the 50th tick on.
        _currentCount += _data.TimerIntervalInMs;
        if (_currentCount < _data.TimeBetweenObjects) { return; }
        
        if (!_readyToLaunch) { return; }

         // If no object launches, the count is not reset, so every later tick tries again.
         if (_launchPadManager.LaunchNextObject())
         {
            _currentCount = 0;
         }
      }

      private void Initialize()
      {
         foreach (var item in ObjectCollection)
         {
            item.Clicked+=RaiseObjectClicked;
         }
         // Starting or resuming these timers happens only in Start.
         _activityTimer = _activityTimerFactory.Create(_data.TimerIntervalInMs, HandleLaunchOfNextObject, true);

         if (_data.MaxActiveTime.HasValue)
         {
            // When MaxActiveTime elapses, OnTimeCompleted calls Stop.
            _maxActiveTimer = _activityTimerFactory.Create(_data.MaxActiveTime.Value, OnTimeCompleted, false);
         }
      }

      public void Start()
      {
         _stopActivity = false;
         // Once the timers have been started, later calls resume them rather than starting them
         // anew.
         if (_activityTimer.HasStartBeenCalled)
         {
            _activityTimer.Resume();
            if (_maxActiveTimer != null)
            {
               _maxActiveTimer.Resume();
            }
         }
         else
         {
            _activityTimer.Start();
            if (_maxActiveTimer != null)
            {
               _maxActiveTimer.Start();
            }
         }
      }
      
      /// <summary>
      /// Number of clicked objects whose action sequence has not yet completed.
      /// </summary>
      private int _actionsPendingCount;
      private bool _stopActivity;
      /// <summary>
      /// Stops new launches at once but lets running click sequences finish;
      /// UpdateOnActionsComplete then calls Stop when the last one completes.
      /// </summary>
      public void GracefulStop()
      {
         _stopActivity = true;
         _launchPadManager.DisableAllObjects();
         _launchPadManager.SetLaunchObjects(new List<IMovingClickableObject>());
         if (_actionsPendingCount <= 0)
         {
            Stop();
         }
      }

      public void Stop()
      {
         _stopActivity = true;
         // Timers are paused, not disposed, so Start can resume them after Stop.
         _activityTimer.Pause();
         if (_maxActiveTimer != null)
         {
            _maxActiveTimer.Pause();
         }
         _launchPadManager.DisableAllObjects();
         _launchPadManager.DisposeAllObjects();
         // Raised on every call, whether it comes from GracefulStop, the max-time timer or a
         // finished sequence.
         Stopped.RaiseEvent(this, EventArgs.Empty);

      }
      
      public void ChangeMovingObjects(IList<IMovingClickableObject> movingClickableObjects)
      {
         // Old objects are disposed and the list emptied before the new list takes its place, so a
         // later call clears the list passed here.
         foreach (var currentMovingClickableObject in ObjectCollection)
         {
            currentMovingClickableObject.Dispose();
         }
         ObjectCollection.Clear();
         ObjectCollection = movingClickableObjects;
         foreach (var item in ObjectCollection)
         {
            item.Clicked+=RaiseObjectClicked;
         }
         _launchPadManager.SetLaunchObjects(movingClickableObjects);
      }
      #endregion

      #region Inherited Methods
      public void Dispose()
      {
         // Clicks are unhooked before the objects are disposed.
         foreach (var item in ObjectCollection)
         {
            item.Clicked-=RaiseObjectClicked;
         }
         _activityTimer.Dispose();
         // _maxActiveTimer is null when MaxActiveTime is unset.
         _maxActiveTimer.SafeDispose();
         
         foreach (var currentMovingClickableObject in ObjectCollection)
         {
            currentMovingClickableObject.Dispose();
         }

         ActionsCompleted-=UpdateOnActionsComplete;
      }

      #endregion

      #region Interface Members

      public ILaunchPadManagerForTest LaunchPadManager
      {
         // Null when the manager does not implement ILaunchPadManagerForTest.
         get { return _launchPadManager as ILaunchPadManagerForTest; }
      }

      public IList<IMovingClickableObject> Test_ObjectCollection
      {
         get { return ObjectCollection; }
      }

      public void Test_ClickOnObject(IMovingClickableObject movingClickableObject)
      {
         // Runs the same path as a real click, including the action sequence and ObjectClicked.
         RaiseObjectClicked(movingClickableObject, EventArgs.Empty);
      }

      #endregion
   }
}
