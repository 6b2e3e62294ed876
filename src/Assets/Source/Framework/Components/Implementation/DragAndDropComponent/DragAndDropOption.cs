/*
 * A draggable option that can also bounce inside a rectangle on a timer. AddMovementBounds sets
 * the rectangle, step and starting direction. StartMovement then builds MoveTimer, either straight
 * away or through a delay timer whose Delay callback swaps in the Move timer. Each Move call steps
 * x sideways, turning at the rectangle's edges, and alternates between the top and the bottom of
 * the rectangle, raising Bounced on each rise. MovingMillis is passed both to the timer and to
 * each tween. Pressing the sprite stops the movement, and ResumeMovement restarts it.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.DragAndDropComponent
{
	public class DragAndDropOption : DragAndDropItem, IDragAndDropOption
	{
		private Rect _bounceBounds;
		private int _xMovement;
		private bool _moveRight;
		private bool _externalMovementStarted;
		private int _delay;

		/// <summary>
		/// Index 0 eases the rise to the top of the bounds, and index 1 eases the fall to the
		/// bottom.
		/// </summary>
		private readonly EaseType[] _easeTypes = {EaseType.EaseInOutQuad, EaseType.EaseOutQuad};
		public event EventHandler<EventArgs> Bounced;

		public DragAndDropOption(
			GameObjectBase gameObject, 
			IMediaSet mediaSet, 
			IAudioFactory audioFactory, 
			IRectangleFactory rectangleFactory, 
			IGraphicFactory graphicFactory, 
			IAnimationFactory animationFactory, 
			ITextFactory textFactory, 
			IDragAndDropOptionData data, 
			ITextFormattingData textFormattingData, 
			ITextFormattingData additionalTextFormattingData,
			IActivityTimerFactory activityTimerFactory,
			ISprite parent = null) : 
				base(gameObject, mediaSet, audioFactory, rectangleFactory, graphicFactory, animationFactory, textFactory, data, textFormattingData, additionalTextFormattingData, activityTimerFactory, parent)
		{
			this.InputSprite.Dragging.IsEnabled = true;
			this.StartLocation = data.StartLocation;
			this.TargetID = data.TargetID;

			this.InputSprite.PressBegan += this.InputSpriteOnPressBegan;
			this.InputSprite.PressEnded += this.InputSpriteOnPressEnded;
		}

		#region Properties

		public string TargetID { get; set; }
		public string SelectedTargetID { get; set; }
		public int MovingMillis { get; set; }
		public IActivityTimer MoveTimer { get; set; }
		public bool RecentlyDeselected { get; set; }

		#endregion

		#region public methods

		public override void Enable()
		{
			base.Enable();
			this.InputSprite.Dragging.IsEnabled = true;
		}

		public override void Disable()
		{
			base.Disable();
			this.InputSprite.Dragging.IsEnabled = false;
		}

		/// <summary>
		/// Unlike Disable, this leaves the item enabled and only blocks dragging.
		/// </summary>
		public override void DisableDragging()
		{
			this.InputSprite.Dragging.IsEnabled = false;
		}

		/// <summary>
		/// Call this before StartMovement, because Move reads these fields; startRight sets the
		/// first direction.
		/// </summary>
		public void AddMovementBounds(Rect bounceBounds, int xMovement, bool startRight)
		{
			this._bounceBounds = bounceBounds;
			this._xMovement = xMovement;
			this._moveRight = startRight;
		}

		internal void Move(object sender, ActivityTimerEventArgs e)
		{
			var x = this.Location.X;
			// Direction flips only at or past an edge while heading outward. For example, with X
			// 100, Right 500 and a step of 20, an x of 100 while moving left turns right and goes
			// to 120.
			if(x <= this._bounceBounds.X && !this._moveRight)
			{
				this._moveRight = true;
			}
			if(x >= this._bounceBounds.Right && this._moveRight)
			{
				this._moveRight = false;
			}

			x += (this._moveRight ? this._xMovement : -this._xMovement);

			// More than 1 below the top counts as low, so the sprite goes to the top and Bounced
			// fires; otherwise it goes to Bottom minus Height. For example, with Top 0, Bottom 300
			// and Height 50, a sprite at y 250 rises to 0, and on the next tick it falls back to
			// 250.
			var yOverlap = this.Location.Y - this._bounceBounds.Top;
			var overlap = yOverlap > 1;

			var y = overlap ? this._bounceBounds.Top : this._bounceBounds.Bottom - this.Height;
			this.InputSprite.MoveTo(new Point(x, y), this.MovingMillis, this._easeTypes[overlap ? 0 : 1]);

			if (overlap)
			{
				// Raised with a null sender.
				this.Bounced.RaiseEvent(null, EventArgs.Empty);
			}
		}

		public void AdjustLocation(int lowY, int milliseconds = 0)
		{
			// Finished items keep their position and enabled state.
			if (IsFinished)
			{
				return;
			}
			
			this.Disable();
			// The sprite only ever moves down. With lowY 600 and Height 80 the target is 520, so a
			// sprite at screen y 400 drops to 520 and one at 550 stays put.
			var y = lowY - this.Height;
			if (this.Container.ScreenY < y)
			{
				this.Container.MoveTo(new Point(this.Container.X, y), milliseconds);
			}
		}

		public void StartMovement(int delay = 0)
		{
			this._delay = delay;
			this._externalMovementStarted = true;

			// A nonzero delay first runs a timer whose Delay callback then creates the Move timer;
			// with zero, Move is scheduled at once.
			this.MoveTimer = this._delay != 0 ? 
				this._activityTimerFactory.Create(delay, this.Delay, false) : 
				this._activityTimerFactory.Create(MovingMillis, this.Move);

			this.MoveTimer.Start();
		}

		public void ResumeMovement()
		{
			// This needs a MoveTimer from an earlier StartMovement. It also turns dragging back on
			// after AdjustLocation or Disable switched it off.
			this._externalMovementStarted = true;

			this.MoveTimer.Resume();

			this.Enable();
		}

		public void StopMovement()
		{
			this._externalMovementStarted = false;
			this.InputSprite.StopMovement();

			// The timer is null if movement never started, and it is skipped if it is already
			// paused.
			if (this.MoveTimer != null && !this.MoveTimer.IsPaused)
			{
				this.MoveTimer.Pause();
			}
		}

		public WaitEvent MoveTo(Point point, float millis, EaseType easeType = EaseType.Linear, int delay = 0)
		{
			return this.InputSprite.MoveTo(point, millis, easeType, delay);
		}

		#endregion // public methods

		#region private methods

		private void InputSpriteOnPressBegan(object sender, PressEventArgs pressEventArgs)
		{
			// Presses only stop movement that was started externally. StopMovement clears the
			// started flag, so movement stays halted until ResumeMovement or StartMovement runs
			// again.
			if (!this._externalMovementStarted || this.MoveTimer == null)
			{
				return;
			}

			this.StopMovement();
		}
		
		private void InputSpriteOnPressEnded(object sender, PressEventArgs pressEventArgs)
		{
			if (!this._externalMovementStarted || this.MoveTimer == null)
			{
				return;
			}

			this.MoveTimer.Resume();
		}

		internal void Delay(object sender, ActivityTimerEventArgs e)
		{
			// This replaces the delay timer held in MoveTimer, so StopMovement and ResumeMovement
			// act on the movement timer from here on.
			this.MoveTimer = this._activityTimerFactory.Create(MovingMillis, this.Move);
			this.MoveTimer.Start();
		}

		#endregion // private methods
	}
}
