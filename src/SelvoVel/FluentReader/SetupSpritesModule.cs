using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;
using System.Linq;
using System;
using ValneRex.Manager;

namespace SelvoVel.FluentReader {
	/// <summary>
	/// This is a module to setup the locations for sprites.
	/// 	-All sprite data is optional.
	/// 	-Only non-null data will be set to the appropriate sprites.
	/// 	-Data is applied in index order.
	/// <example>
	/// SetupSpritesModule mod = new SetupSpritesModule(stateManager, audioManager, timeoutManager, navbar)
	/// {
	/// 	Sprites = new ISprite[] {sprite},
	/// 	SpriteLocations = new Point[] {point},
	/// 	SpriteZIndicies = new int[] {index},
	/// 	SpriteVisibilities = new bool[] {visible}
	/// };
	/// </example>
	/// </summary>
	internal class SetupSpritesModule : BaseMultiStateActivityModule {

		private ISprite[] _sprites;
		private Point[] _spriteLocations;
		private int[] _spriteZIndicies;
		private bool[] _spriteVisibilities;

		public ISprite[] Sprites {
			get {
				return _sprites;
			}
			set {
				// Sprites can be set only once because its downloads are registered when it is
				// set.
				if (_sprites != null) throw new InvalidOperationException("Cannot change Sprites after it has been set the first time.");
				_sprites = value;
				if (_sprites == null) return;
				foreach (IDownloadable downloadable in _sprites.OfType<IDownloadable>()) {
					AddDownloadable(downloadable);
				}
			}
		}

		public Point[] SpriteLocations {
			get => _spriteLocations;
			set => _spriteLocations = value;
		}

		public int[] SpriteZIndicies {
			get => _spriteZIndicies;
			set => _spriteZIndicies = value;
		}

		public bool[] SpriteVisibilities {
			get => _spriteVisibilities;
			set => _spriteVisibilities = value;
		}

		public IActivityModule OnSpritesSetUp {
			get {
				return Connections["OnSpritesSetup"];
			}
			set {
				Connections["OnSpritesSetup"] = value;
			}
		}

		public SetupSpritesModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar) : base(stateManager, audioManager, timeoutManager, navbar) {
			// set list properties to null
			Sprites = null;
			SpriteLocations = null;
			SpriteZIndicies = null;
			SpriteVisibilities = null;
		}

		///<summary>Sets any non-null sprite properties to their specified values</summary>
		protected override void InternalRun() {
			switch (_stateManager.Interaction) {
			case 0:
				// A null Sprites array is treated as empty so the loop below can run.
				if (Sprites == null) Sprites = new ISprite[0];
				for (int i = 0; i < Sprites.Length; ++i) {
					ISprite sprite = Sprites[i];
					// set any properties
					if (SpriteLocations != null && i < SpriteLocations.Length) sprite.Location = SpriteLocations[i];
					if (SpriteZIndicies != null && i < SpriteZIndicies.Length) sprite.ZIndex = SpriteZIndicies[i];
					if (SpriteVisibilities != null && i < SpriteVisibilities.Length) sprite.Visible = SpriteVisibilities[i];
				}
				break;
			case 1:
				// FinishModule is called in its own interaction, after the sprite changes of
				// interaction 0 are done.
				FinishModule(OnSpritesSetUp);
				break;
			default:
				_stateManager.RepeatInteraction();
				break;
			}
		}
	}
}
