/*
 * Reward game timer that also sends an analytics event when the lets-go is forced.
 */
using ValneRex.Framework;
using Lanvania.Mercury;
using Zenject;

namespace Lanvania.Mercury
{
	public class JungleHabitRewardGameTimer : DefaultRewardGameTimer
	{
		/// <summary>
		/// Zenject fills this after construction; it is read only when the force timer completes,
		/// never during the base constructor.
		/// </summary>
		[Inject]
		private IAnalytics _analytics;

		public JungleHabitRewardGameTimer(ITimerFactory timerFactory, BoosterMessages boosterMessages, [Inject("LetsGo")] INavMenuControl letsGoButton, IPauseableManager pauseableManager)
			: base(timerFactory, boosterMessages, letsGoButton, pauseableManager) { }

		protected override void ForceLetsGoTimerComplete()
		{
			_analytics.Event(MuseumRewardsAnalyticsEventCategory.JungleHabitatNavBar.ToString(),
			                 MuseumRewardsAnalyticsEventAction.LetsGoForced.ToString(), null, 0, true);

			base.ForceLetsGoTimerComplete();
		}
	}
}
