/*
 * Moves each sprite to a destination over a time with an easing, as one step of the multi-state
 * activity flow. Destinations, Times and EaseTypes are matched to Sprites by index. In interaction
 * 0 each move and the optional move audio are handed to the state manager as waits. The next
 * interaction then finishes with the OnSpritesMoveEnded connection.
 */
using QuaviTix;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;
using System;
using ValneRex.Enum;
using ValneRex.Event;

namespace SelvoVel.FluentReader {
	/// <summary>
	/// This is a module to move sprites over time.
	/// </summary>
	class MoveSpritesModule : BaseMultiStateActivityModule {

		private ISprite[] _sprites;
		private Point[] _destinations;
		private int[] _times;
		private EaseType[] _easeTypes;
		private IAudio _moveAudio;

		public ISprite[] Sprites {
			get { 
				return _sprites;
			}
			set {
				// Once Sprites is non-null it can't be replaced, but a null assignment can still
				// be followed by a real one.
				if (_sprites != null) throw new InvalidOperationException("Cannot change Sprites after it has been set the first time.");
				_sprites = value;
			}
		}

		public Point[] Destinations {
			get => _destinations;
			set => _destinations = value;
		}

		public int[] Times {
			get => _times;
			set => _times = value;
		}

		public EaseType[] EaseTypes {
			get => _easeTypes;
			set => _easeTypes = value;
		}

		public IAudio MoveAudio {
			get {
				return _moveAudio;
			}
			set {
				if (_moveAudio == null) {
					_moveAudio = value;
					// The audio's download joins the waits the base setup state checks before the
					// module's own states run.
					if (_moveAudio != null) AddDownloadable(_moveAudio);
				} else throw new Exception("MoveAudio cannot be changed once set.");
			}
		}

		public IActivityModule OnSpritesMoveEnded {
			get {
				// Reading this before it is assigned throws KeyNotFoundException, because only the
				// setter adds the key.
				return Connections["OnSpritesMoveEnded"];
			}
			set {
				Connections["OnSpritesMoveEnded"] = value;
			}
		}

		public MoveSpritesModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar) 
		: base(stateManager, audioManager, timeoutManager, navbar) {
			
		}

		///<summary>Moves the sprites to their destinations and waits for the moves and the move audio to end</summary>
		protected override void InternalRun() {
			switch (_stateManager.Interaction) {
			case 0:
				// An unset Sprites becomes an empty array, so the loop does nothing and only the
				// move audio, if any, is waited on.
				if (Sprites == null) Sprites = new ISprite[0];
				for (int i = 0; i < Sprites.Length; ++i)
				{
					ISprite sprite = Sprites[i];
					// Missing entries fall back per sprite. With three sprites and Times of length
					// 1, sprites 1 and 2 get time 0, and a missing destination keeps the sprite at
					// its location.
					Point dest = (Destinations != null && i < Destinations.Length) ? Destinations[i] : sprite.Location;
					int time = (Times != null && i < Times.Length) ? Times[i] : 0;
					EaseType easeType = (EaseTypes != null && i < EaseTypes.Length) ? EaseTypes[i] : EaseType.LINEAR;
					_stateManager.WaitFor(sprite.MoveTo(dest, time, easeType));
				}
				if (MoveAudio != null) _stateManager.WaitFor(_audioManager.Play(MoveAudio, false));
				break;
			case 1:
				FinishModule(OnSpritesMoveEnded);
				break;
			default:
				_stateManager.RepeatInteraction();
				break;
			}
		}
	}
}
