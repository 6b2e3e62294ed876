using ValneRex.UI;
using ValneRex.Manager;

namespace SelvoVel.FluentReader {
	/// <summary>
	/// This is a module to wait at the end of activity logic, where
	/// 		the timeout should be stopping but not the data needs to stay
	/// 		so that the data can be sent afterwards.
	/// </summary>
	internal class ActivityEndModule : BaseMultiStateActivityModule {

		/// <summary>
		/// Both overrides return false, so this module never changes input at its start or end.
		/// </summary>
		public override bool EnableInputOnEnd {
			get {
				return false;
			}
		}

		public override bool DisableInputOnBeginning {
			get {
				return false;
			}
		}

		public ActivityEndModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutmanager, INavBar navbar)
			: base(stateManager, audioManager, timeoutmanager, navbar) { }

		/// <summary>
		/// Never calls FinishModule, so the module stays here and the activity waits at this point.
		/// </summary>
		protected override void InternalRun() {
			_stateManager.RepeatInteraction();
		}
	}
}
