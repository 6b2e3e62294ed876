/*
 * Holds the settings that drive the moving clickable objects component: spawn timing, speed,
 * screen limits and the action lists run when an object is clicked. The setters are internal, so
 * code outside this assembly can only read the values.
 */
using System.Collections.Generic;
using Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent;
using ValneRex.Components;
using ValneRex.Components.MovingClickableObjectsComponent;

namespace Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent
{
   public class MovingClickableObjectsComponentData : IMovingClickableObjectsComponentData
   {
      #region Constructors

      public MovingClickableObjectsComponentData ()
      {
         // Both action lists start empty, never null, so readers can test Count without a null
         // check.
         CorrectObjectClickedActions = new List<ISequentialAction>();
         IncorrectObjectClickedActions = new List<ISequentialAction>();
      }
      #endregion

      #region Properties
      /// <summary>
      /// The constructor does not assign these defaults; the matching properties stay zero until
      /// set.
      /// </summary>
      public static readonly int DefaultTimerIntervalInMs = 10;
      public static readonly uint DefaultMaxObjectsOnScreen = 10;
      public static readonly uint DefaultMaxObjectsBetweenCorrects = 3;
      #endregion

      #region IMovingClickableObjectsComponentData Implementation

      public IMovingClickableObjectSeed SeedObject { get; internal set; }

      public IDistributionBehavior DistributionBehavior { get; internal set; }
      public List<ISequentialAction> CorrectObjectClickedActions { get; internal set; }
      public List<ISequentialAction> IncorrectObjectClickedActions { get; internal set; }

      public float Velocity { get; internal set; }

      /// <summary>
      /// The component compares this with a count that grows by TimerIntervalInMs on each timer
      /// tick.
      /// </summary>
      public int TimeBetweenObjects { get; internal set; }

      public int TimerIntervalInMs { get; internal set; }

      public int? MaxActiveTime { get; internal set; }

      public uint MaxObjectsOnScreen { get; internal set; }

      public uint MaxObjectsBetweenCorrects { get; internal set; }

      public bool AllTargetsAreCorrect { get; internal set; }

      public AttachedSpriteFrequency AttachedSpriteFrequency { get; internal set; }

      #endregion
   }
}
