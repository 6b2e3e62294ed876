/*
 * Runs the reward game's three timed stages: a warning, an out-of-time prompt and a forced
 * lets-go. The constructor creates one timer per stage through the timer factory, at 75, 90 and
 * 100 seconds. It also registers the instance with the pauseable manager, so all three timers
 * pause and resume together. Each completion handler updates the booster messages or the LetsGo
 * button and raises the matching event.
 */
using QuaviTix.Extensions;
using Lanvania.Mercury;
using Zenject;

public class DefaultRewardGameTimer : IPauseable, IRewardGameTimer
{
	protected ITimerFactory _timerFactory;
	protected BoosterMessages _boosterMessages;
	private INavMenuControl _letsGoButton;
	private IPauseableManager _pauseableManager;

	private ITimer _warningTimer;
	private ITimer _outOfTimeTimer;
	private ITimer _forceLetsGoTimer;
	public event System.Action Warning;
	public event System.Action OutOfTime;
	public event System.Action ForceLetsGo;

	/// <summary>
	/// These are read only when the constructor creates the timers, and a subclass constructor runs
	/// after that, so assigning them there does not change the intervals.
	/// </summary>
	protected float WARNING_SECONDS = 75.0f;
	protected float OUT_OF_TIME_SECONDS = 90.0f;
	protected float MAX_SECONDS = 100.0f;

	public DefaultRewardGameTimer(ITimerFactory timerFactory, BoosterMessages boosterMessages, [Inject("LetsGo")] INavMenuControl letsGoButton, IPauseableManager pauseableManager)
	{
		_timerFactory = timerFactory;
		_boosterMessages = boosterMessages;
		_letsGoButton = letsGoButton;
		_pauseableManager = pauseableManager;

		_warningTimer = _timerFactory.Create(WarningTimerComplete, WARNING_SECONDS);
		_outOfTimeTimer = _timerFactory.Create(OutOfTimeTimerComplete, OUT_OF_TIME_SECONDS);
		_forceLetsGoTimer = _timerFactory.Create(ForceLetsGoTimerComplete, MAX_SECONDS);

		_pauseableManager.Register(this);
	}

	public virtual void Pause()
	{
		_warningTimer.Pause();
		_outOfTimeTimer.Pause();
		_forceLetsGoTimer.Pause();
	}

	public virtual void Unpause()
	{
		_warningTimer.Unpause();
		_outOfTimeTimer.Unpause();
		_forceLetsGoTimer.Unpause();
	}

	protected virtual void WarningTimerComplete()
	{
		_boosterMessages.TimeToGo();

		RaiseWarning();
	}

	protected virtual void OutOfTimeTimerComplete()
	{
		OutOfTime.RaiseAction();

		// The button keeps blinking until the force handler stops it.
		_letsGoButton.Blink();
		_boosterMessages.ClickLetsGo();
	}

	protected virtual void ForceLetsGoTimerComplete()
	{
		_letsGoButton.StopBlink();
		ForceLetsGo.RaiseAction();
	}

	/// <summary>
	/// Only the declaring class can invoke an event, so these helpers let subclasses raise each
	/// one.
	/// </summary>
	protected void RaiseWarning()
	{
		Warning.RaiseAction();
	}

	protected void RaiseOutOfTime()
	{
		OutOfTime.RaiseAction();
	}

	protected void RaiseForceLetsGo()
	{
		ForceLetsGo.RaiseAction();
	}
}
