/*
 * Drives an on-screen monster whose phases each have five action animations and a highlight
 * graphic, all parented to one transparent rectangle that carries position, z-order and input. A
 * phase must be loaded with InitializeMonsterPhase, and its returned downloads awaited, before
 * Location is set or any action runs on that phase. Each action swaps the visible animation
 * through the CurrentMonsterSprite setter. The action's Completed handler then switches back to
 * Idle, and after Transform it advances CurrentPhaseNum. Presses on the rectangle toggle the
 * highlight and are re-raised through the class's own events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix.Extensions;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Event;


namespace SelvoVel.MonsterBlend
{
	[ProductFeature(Product.Child)]
	public class Monster : IDisposable
	{
		/// <summary>
		/// First Animation is idle, second is jump, third is shake head, fourth is open mouth, fifth is transform
		/// </summary>

		public enum MonsterAction
		{
			/// <summary>
			/// Values double as the first index into _allAnimations, so Idle is 0 and Transform is
			/// 4.
			/// </summary>
			Idle, Jump, ShakeHead, OpenMouth, Transform
		}
		
		private readonly IAnimationFactory _animationFactory;
		private readonly IGraphicFactory _graphicFactory;
		
		private readonly IMediaSet _mediaSet;

		public IRectangleSprite ParentRect { get { return _parentRectangleSprite; } }
		/// <summary>
		/// Every animation and highlight is created as a child of this rectangle, so moving,
		/// enabling or reparenting it carries them all along.
		/// </summary>
		private readonly IRectangleSprite _parentRectangleSprite;
		/// <summary>
		/// Indexed by phase number, like each row of _allAnimations.
		/// </summary>
		private readonly IGraphic[] _highlightSprites;
		private readonly IAnimation[] _idleSprites;
		private readonly IAnimation[] _jumpSprites;
		private readonly IAnimation[] _shakeHeadSprites;
		private readonly IAnimation[] _openMouthSprites;
		private readonly IAnimation[] _transformSprites;
		/// <summary>
		/// Outer index is a MonsterAction value and inner index is a phase number, so
		/// [(int)Jump][2] is phase 2's jump animation.
		/// </summary>
		private readonly IAnimation[][] _allAnimations;

		private IAnimation _currentMonsterSprite;
		public IAnimation CurrentMonsterSprite
		{
			get { return _currentMonsterSprite; }
			// Hides and stops every animation, then shows the new one and starts it only if it is
			// not already playing; a null value just leaves everything hidden.
			private set 
			{
				_currentMonsterSprite = value;
				
				//stop all animations 
				foreach (var animations in _allAnimations)
				{
					foreach (var animation in animations)
					{
						if (animation != null)
						{
							animation.Visible = false;
							animation.Stop();
						}
					}
				}
				if (_currentMonsterSprite != null) 
				{
					_currentMonsterSprite.Visible = true;
					if (!_currentMonsterSprite.IsPlaying)
						_currentAnimationWaitEvent = _currentMonsterSprite.Play(true);
				}
			}
		}
		/// <summary>
		/// Refreshed only when the setter starts playback, so it still holds the previous wait if
		/// the new sprite was already playing.
		/// </summary>
		private WaitEvent _currentAnimationWaitEvent;

		public int CurrentPhaseNum { get; private set; }

		public Point Location
		{
			get { return _parentRectangleSprite.Location; }
			set 
			{
				_parentRectangleSprite.Location = value;
				// The constructor runs before any phase exists and leaves the sprite null, so the
				// first Location set after loading picks up the current action's animation.
				if (CurrentMonsterSprite == null)
					CurrentMonsterSprite = _allAnimations[(int)_action][CurrentPhaseNum];
			}
		}
		/// <summary>
		/// Highlight offsets per phase, read by Highlight using CurrentPhaseNum.
		/// </summary>
		Point[] MonsterHighlightLocs = new Point[]
		{
			new Point(0,0), new Point(-15,-12), new Point(-10, -6), new Point(0,0), new Point(0,0) 
		};

		public Stage ParentStage { get { return _parentStage; } }
		private Stage _parentStage;
		public void ChangeParentStage(Stage stage)
		{
			_parentStage = stage;
			_parentRectangleSprite.ChangeParentTo(stage.Background, false);
			// Restarts the current animation if it is not playing after the reparent.
			if (CurrentMonsterSprite != null && !CurrentMonsterSprite.IsPlaying)
				CurrentMonsterSprite.Play(true);
		}

		/// <summary>
		/// Index of the stage jump point the monster last jumped to, where 0 is the stage's entry
		/// point.
		/// </summary>
		public int CurrentJumpPoint { get; private set; }
		public void Enable() { _parentRectangleSprite.Enable(); }
		public void Disable() { _parentRectangleSprite.Disable(); }

		public int ZIndex
		{
			get 
			{
				return _parentRectangleSprite.ZIndex;
			}
			set
			{
				_parentRectangleSprite.ZIndex = value;
			}
		}
		public Monster(IAnimationFactory animationFactory, IRectangleFactory rectFactory, IGraphicFactory graphicFactory, IMediaSet mediaSet)
		{
			_animationFactory = animationFactory;
			_graphicFactory = graphicFactory;
			_mediaSet = mediaSet;

			// Alpha 0 makes the rectangle invisible while it still positions children and receives
			// presses.
			_parentRectangleSprite = rectFactory.Create(new Rect(0, 0, 300, 275)); 
			_parentRectangleSprite.SetColor(new Color(255, 255, 255, 0));
			_parentRectangleSprite.Pressed += SpritePressed;
			_parentRectangleSprite.PressBegan += SpritePressBegan;
			_parentRectangleSprite.PressEnded += SpritePressEnded;

			// Five slots per action allow phase numbers 0 through 4.
			_idleSprites = new IAnimation[5];
			_jumpSprites = new IAnimation[5];
			_shakeHeadSprites = new IAnimation[5];
			_openMouthSprites = new IAnimation[5];
			_transformSprites = new IAnimation[5];
			_highlightSprites = new IGraphic[5];
			_allAnimations = new IAnimation[5][];
			_allAnimations[(int)MonsterAction.Idle] = _idleSprites;
			_allAnimations[(int)MonsterAction.Jump] = _jumpSprites;
			_allAnimations[(int)MonsterAction.ShakeHead] = _shakeHeadSprites;
			_allAnimations[(int)MonsterAction.OpenMouth] = _openMouthSprites;
			_allAnimations[(int)MonsterAction.Transform] = _transformSprites;

			_action = MonsterAction.Idle;
			CurrentJumpPoint = 0;
			CurrentPhaseNum = 0;
			// Every slot is still null here, so this only leaves the current sprite null.
			CurrentMonsterSprite = _allAnimations[(int)_action][0];

		}

		public void DisposePreviousPhase()
		{
			// Disposes the slot one below the current phase; at CurrentPhaseNum 2 it frees phase
			// 1, and at 0 it does nothing.
			if (CurrentPhaseNum > 0 && CurrentPhaseNum <= _idleSprites.Length)
			{
				_idleSprites[CurrentPhaseNum - 1].Dispose();
				_jumpSprites[CurrentPhaseNum - 1].Dispose();
				_shakeHeadSprites[CurrentPhaseNum - 1].Dispose();
				_openMouthSprites[CurrentPhaseNum - 1].Dispose();
				_transformSprites[CurrentPhaseNum - 1].Dispose();
				_highlightSprites[CurrentPhaseNum - 1].Dispose();
			}
		}

		public WaitEvent[] InitializeNextPhase()
		{
			// With CurrentPhaseNum 1 this loads phase 2, whose asset names start with "phase3_".
			return InitializeMonsterPhase(CurrentPhaseNum + 1);
		}

		public WaitEvent[] InitializeMonsterPhase(int phaseNumber)
		{
			var waits = new List<WaitEvent>();
			// Asset names are one-based, so phase 0 loads "phase1_idle". Only idle loops; the
			// other actions play once so their Completed can return the monster to idle.
			_idleSprites[phaseNumber] = _animationFactory.Create(_mediaSet, "phase"+(phaseNumber+1)+"_idle", _parentRectangleSprite);
			_idleSprites[phaseNumber].Loop = true;
			waits.Add(_idleSprites[phaseNumber].Download());
			
			_jumpSprites[phaseNumber] = _animationFactory.Create(_mediaSet, "phase"+(phaseNumber+1)+"_jump", _parentRectangleSprite);
			waits.Add(_jumpSprites[phaseNumber].Download());
			
			_shakeHeadSprites[phaseNumber] = _animationFactory.Create(_mediaSet, "phase"+(phaseNumber+1)+"_incorrect", _parentRectangleSprite);
			waits.Add(_shakeHeadSprites[phaseNumber].Download());
			
			_openMouthSprites[phaseNumber] = _animationFactory.Create(_mediaSet, "phase"+(phaseNumber+1)+"_eating", _parentRectangleSprite);
			waits.Add(_openMouthSprites[phaseNumber].Download());
			
			_transformSprites[phaseNumber] = _animationFactory.Create(_mediaSet, "phase"+(phaseNumber+1)+"_levelup", _parentRectangleSprite);
			waits.Add(_transformSprites[phaseNumber].Download());
			
			// The highlight is a still graphic, hidden until a press begins.
			_highlightSprites[phaseNumber] = _graphicFactory.Create(_mediaSet, "phase"+(phaseNumber+1)+"_hi", _parentRectangleSprite);
			waits.Add(_highlightSprites[phaseNumber].Download());
			_highlightSprites[phaseNumber].Visible = false;

			// Resets every live animation in every phase to the parent's origin and hides it,
			// which also hides the animation currently shown; disposed earlier-phase slots are
			// skipped.
			foreach (var animations in _allAnimations)
			{
				foreach (var animation in animations)
				{
					if (animation != null && !animation.IsDisposed)
					{
						animation.Location = new Point(0, 0);
						animation.Visible = false;
					}
				}
			}
			// Callers wait on these downloads before using the new phase.
			return waits.ToArray();
		}

		public WaitEvent JumpToNextStop(int milliseconds = 1000)
		{
			// The pre-increment means the first call after entering a stage targets point 1. On
			// the offscreen sentinel it returns null, yet the counter has still advanced.
			var pt = ParentStage.GetMonsterJumpPoint(++CurrentJumpPoint);
			if (pt != SpriteConstants.OffscreenLocation)
			{
				// The arc peaks halfway across and 130 above the start; from X 100 to X 300 the
				// midpoint X is 200.
				Point midpoint = new Point(Location.X + (pt.X - Location.X) / 2, Location.Y - 130);
				ChangeMonsterPhase(MonsterAction.Jump);
				return _parentRectangleSprite.ArcTo( pt, midpoint, milliseconds, 200);
			}
			return null;
		}

		public WaitEvent EatItem()
		{
			return ChangeMonsterPhase(MonsterAction.OpenMouth);
		}

		public WaitEvent ShakeHead()
		{
			return ChangeMonsterPhase(MonsterAction.ShakeHead);
		}

		public WaitEvent MoveToNextStage(Stage nextStage, int milliseconds = 1000)
		{
			var currentLoc = Location;
			ChangeParentStage(nextStage);
			// Shifting 800 to the left makes the entry jump begin off the left edge.
			Location = currentLoc - new Point(800, 0); //start offscreen
			Point pt = nextStage.GetMonsterJumpPoint(0);
			if (pt != SpriteConstants.OffscreenLocation)
			{
				Point midpoint = new Point(Location.X + (pt.X - Location.X) / 2, Location.Y - 130);
				// Reset so the next JumpToNextStop targets point 1.
				CurrentJumpPoint = 0;
				ChangeMonsterPhase(MonsterAction.Jump);
				return _parentRectangleSprite.ArcTo(pt, midpoint, milliseconds, 400);
			}
			return null;
		}

		public WaitEvent ChangeToNextMonsterPhase()
		{
			return ChangeMonsterPhase(MonsterAction.Transform);
		}

		void SpritePressed(object sender, PressEventArgs args)
		{
			_pressed.RaiseEvent(sender, args);
		}

		void SpritePressBegan(object sender, PressEventArgs args)
		{
			// Highlights before subscribers are notified, so they see IsHighlighted already true.
			Highlight();
			_pressBegan.RaiseEvent(sender, args);
		}

		void SpritePressEnded(object sender, PressEventArgs args)
		{
			Unhighlight();
			_pressEnded.RaiseEvent(sender, args);
		}

		MonsterAction _action;
		public WaitEvent ChangeMonsterPhase(MonsterAction action)
		{
			//Start the new action animation & immediately switch to the new action
			_action = action;
			// The action's animation for the current phase; the setter hides the rest and starts
			// it.
			CurrentMonsterSprite = _allAnimations[(int)_action][CurrentPhaseNum];

			//Switch back to idle when the new action completes
			CurrentMonsterSprite.Completed += anim_Completed;

			return _currentAnimationWaitEvent;
		}

		void anim_Completed(object sender, EventArgs e)
		{
			// Unsubscribes so the handler does not run again on later plays of the same animation.
			var anim = sender as IAnimation;
			if (anim != null)
			{
				anim.Completed -= anim_Completed;
			}

			//Moving to next phase, increment curr phase number
			if (_action == MonsterAction.Transform && CurrentPhaseNum < _allAnimations[0].Length - 1)
				CurrentPhaseNum += 1;

			// Returns to the looping idle animation of the possibly new phase.
			ChangeMonsterPhase(MonsterAction.Idle);
		}

		/// <summary>
		/// Explicit accessors keep backing delegates so the rectangle's press events can be
		/// re-raised with their original sender.
		/// </summary>
		public event EventHandler<PressEventArgs> PressBegan { add { _pressBegan += value; } remove { _pressBegan -= value; } }
		private EventHandler<PressEventArgs> _pressBegan;
		public event EventHandler<PressEventArgs> PressEnded { add { _pressEnded += value; } remove { _pressEnded -= value; } }
		private EventHandler<PressEventArgs> _pressEnded;
		public event EventHandler<PressEventArgs> Pressed { add { _pressed += value; } remove { _pressed -= value; } }
		private EventHandler<PressEventArgs> _pressed;

		public void Dispose()
		{
			// Null slots belong to phases that were never initialized.
			foreach (var animations in _allAnimations)
			{
				foreach (var animation in animations)
				{
					if (animation != null)
						animation.Dispose();
				}
			}
		}


		public bool IsHighlighted { get; set; }
		public void Highlight()
		{
			// Positions the highlight with the current phase's offset, for example (-15,-12) at
			// phase 1.
			_highlightSprites[CurrentPhaseNum].Location = MonsterHighlightLocs[CurrentPhaseNum];
			_highlightSprites[CurrentPhaseNum].Visible = true;
			IsHighlighted = true;
		}

		public void Unhighlight()
		{
			// Hides only the current phase's highlight.
			_highlightSprites[CurrentPhaseNum].Visible = false;
			IsHighlighted = false;
		}
	}
}
