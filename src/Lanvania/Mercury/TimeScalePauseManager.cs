/*
 * Pauses its registered pauseables and then sets Unity's time scale to 0; Unpause sets it to 1,
 * not to any earlier scale.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
	public class TimeScalePauseManager : PauseableManager, IPauseable
	{
		public TimeScalePauseManager()
		{ }

		#region IPauseable implementation

		public override void Pause()
		{
			base.Pause();
			Time.timeScale = 0f;
		}

		public override void Unpause()
		{
			base.Unpause();
			Time.timeScale = 1f;
		}

		#endregion
	}
}
