using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.UI;

namespace SelvoVel.FluentReader {
    /// <summary>
    /// This is a module to dispose sprites.
    /// 	-a null Sprites array is skipped.
    /// <example>
    /// DisposeSpritesModule mod = new DisposeSpritesModule(stateManager, audioManager, timeoutManager, navbar)
    /// {
    /// 	Sprites = new ISprite[] {sprite},
    /// };
    /// </example>
    /// </summary>
    class DisposeSpritesModule : BaseMultiStateActivityModule {

        /// <summary>
        /// Sprites are disposed in array order; a null entry in the array throws.
        /// </summary>
        ISprite[] _sprites;

        public ISprite[] Sprites {
            get => _sprites;
            set => _sprites = value;
        }

        /// <summary>
        /// Stored in Connections under "OnSpritesDisposed"; read before it is set, the getter
        /// throws KeyNotFoundException.
        /// </summary>
        public IActivityModule OnSpritesDisposed {
            get {
                return Connections["OnSpritesDisposed"];
            }
            set {
                Connections["OnSpritesDisposed"] = value;
            }
        }

        public DisposeSpritesModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar) : base(stateManager, audioManager, timeoutManager, navbar) {
        }

        ///<summary>Disposes the sprites</summary>
        protected override void InternalRun() {
            switch (_stateManager.Interaction) {
            case 0:
                if (Sprites != null) {
                    foreach (ISprite sprite in Sprites) {
                        sprite.Dispose();
                    }
                }
                break;
            case 1:
                FinishModule(OnSpritesDisposed);
                break;
            default:
                _stateManager.RepeatInteraction();
                break;
            }
        }
    }
}
