/*
 * Runs a queue of named actions against one moving clickable object, one step at a time. Actions
 * are queued with AddSequentialAction or AddRangeOfSequentialActions. ExecuteSequenceOfActions
 * then hands OnObject to the ISequentialActions instance made by the factory and starts the first
 * step. Each step maps its name to one call on that instance, and its OnCompleted event clears the
 * current step and starts the next; when the queue is empty, CompletedAllActions is raised.
 * Dispose detaches both event links.
 */
using System;
using System.Collections.Generic;
using QuaviTix.Extensions;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Factory;
using ValneRex.Factory.MovingClickableObjectsComponent;
using ValneRex.Framework;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
   public class SequentialActionManager : IDisposable, ISequentialActionManager
   {
      #region Private Fields
      private readonly ISequentialActions _sequentialActions;
      /// <summary>
      /// Non-null while a step is running; it blocks HandleSequenceOfActions from starting another
      /// step until OnCompleted clears it.
      /// </summary>
      private ISequentialAction _currentAction;
      private readonly ILogger _logger;
      private readonly Queue< ISequentialAction > _actions;
      #endregion

      #region Constructors
      public SequentialActionManager (ILogger logger, ISequentialActionsFactory sequentialActionsFactory)
      {
         if (logger == null)
         {
            throw new ArgumentNullException("logger");
         }

         if (sequentialActionsFactory == null)
         {
            throw new ArgumentNullException( "sequentialActionsFactory" );
         }

         _logger = logger;
         _sequentialActions = sequentialActionsFactory.Create();
         // Every step after the first is started from this handler, so this subscription is what
         // keeps the queue moving.
         _sequentialActions.OnCompleted += HandleOnCompletedAction;

         _actions = new Queue< ISequentialAction >();
      }
      #endregion

      #region ISequentialActionManager Implementation

      public IMovingClickableObject OnObject { get; set; }

      public event EventHandler<EventArgs> CompletedAllActions;

      private void HandleSequenceOfActions()
      {
         // A step is still running, so wait for its OnCompleted.
         if (_currentAction != null)
         {
            return;
         }
         if (_actions.Count > 0)
         {
            ExecuteAction();
         }
         else if (CompletedAllActions != null)
         {
            // Reached when no step is running and the queue is empty. This includes
            // ExecuteSequenceOfActions on an empty queue, which raises the event at once.
            CompletedAllActions.RaiseEvent(this, EventArgs.Empty);
         }
      }

      private void ExecuteAction()
      {
         _currentAction = _actions.Dequeue();
         ISequentialAction action = _currentAction;
         // With no target object, the dequeued step is not run but stays current, which blocks
         // later steps until OnCompleted or AddRangeOfSequentialActions clears it.
         if (_sequentialActions.OnObject != null)
         {
            ExecuteOnObject(action);
            // An action with GoToNextAction starts the next one at once. After the last action,
            // CompletedAllActions waits for its OnCompleted.
            if (action.GoToNextAction && _actions.Count > 0)
            {
               ExecuteAction();
            }
         }
      }      

      private void ExecuteOnObject(ISequentialAction action)
      {
         // Names are matched exactly and case-sensitively, and each name calls one method on the
         // ISequentialActions instance.
         switch (action.ActionName)
         {
            case "hideBackgroundGraphic":
               _sequentialActions.HideBackgroundGraphic();
               break;
            case "hideAnimation":
               _sequentialActions.HideAnimation();
               break;
            case "hideForegroundSprite":
               _sequentialActions.HideForegroundSprite();
               break;
            case "showBackgroundGraphic":
               _sequentialActions.ShowBackgroundGraphic();
               break;
            case "showAnimation":
               _sequentialActions.ShowAnimation();
               break;
            case "showForegroundSprite":
               _sequentialActions.ShowForegroundSprite();
               break;
            case "playAnimation":
               _sequentialActions.PlayAnimation();
               break;
            case "grayBackgroundGraphic":
               _sequentialActions.GrayBackgroundGraphic();
               break;
            case "ungrayBackgroundGraphic":
               _sequentialActions.UngrayBackgroundGraphic();
               break;
            case "grayForegroundSprite":
               _sequentialActions.GrayForegroundSprite();
               break;
            case "ungrayForegroundSprite":
               _sequentialActions.UngrayForegroundSprite();
               break;
            case "highlightForegroundSprite":
               _sequentialActions.HighlightForegroundSprite();
               break;
            case "unhighlightForegroundSprite":
               _sequentialActions.UnhighlightForegroundSprite();
               break;
            case "enableHitBox":
               _sequentialActions.EnableHitBox();
               break;
            case "disableHitBox":
               _sequentialActions.DisableHitBox();
               break;
            case "playAudio":
               // Without a parameter the problem is only logged, and no call is made for this
               // step.
               if (!action.ActionParameter.HasValue)
               {
                  _logger.ErrorFormat("No ActionParameter on action: {0}. It requires a parameter.",
                                      action.ActionName); 
                  break;
               }
               _sequentialActions.PlayAudio(action.ActionParameter.Value);
               break;
            case "playSfx":
               if (!action.ActionParameter.HasValue)
               {
                  _logger.ErrorFormat("No ActionParameter on action: {0}. It requires a parameter.",
                                      action.ActionName);
                  break;
               }
               _sequentialActions.PlaySfx(action.ActionParameter.Value);
               break;
            case "disposeObject":
               _sequentialActions.DisposeObject();
               break;
            default:
               // An unknown name is logged, and no call is made for it either.
               _logger.ErrorFormat("Action: {0} is not supported", action);
               break;
         }
      }

      /// <summary>
      /// Called by ISequentialActions when a step finishes: it clears the current step, then either
      /// starts the next one or raises CompletedAllActions.
      /// </summary>
      private void HandleOnCompletedAction(object sender, EventArgs args)
      {
         _currentAction = null;
         HandleSequenceOfActions();
      }

      public void AddSequentialAction(ISequentialAction action)
      {
         _actions.Enqueue(action);
      }

      /// <summary>
      /// Replaces any queued steps and forgets the running one, so a new sequence starts fresh even
      /// if the old one never finished.
      /// </summary>
      public void AddRangeOfSequentialActions(IEnumerable< ISequentialAction > actions)
      {
         _actions.Clear();
         _currentAction = null;
         foreach (var action in actions)
         {
            AddSequentialAction(action);
         }
      }

      public void ExecuteSequenceOfActions()
      {
         // OnObject is passed on only here, so setting it after this call does not affect the
         // running sequence until the next call.
         _sequentialActions.OnObject = OnObject;
         HandleSequenceOfActions();
      }
      #endregion

      #region Implementation of IDisposable
      public void Dispose()
      {
         // Dropping all subscribers and the OnCompleted handler keeps any late completion from
         // moving this manager.
         CompletedAllActions = null;
         _sequentialActions.OnCompleted -= HandleOnCompletedAction;
      }
      #endregion
   }
}
