/*
 * Waits on a booster and counts as finished once Interrupt has set the flag or the booster stops
 * reporting Waiting. A booster that is never waiting ends the wait on the first check.
 */
using ValneRex.Event;
using ValneRex.Sprites;

public class BoosterWaitEvent : WaitEvent
{
    private IBooster _booster;

    protected IBooster Booster
    {
        get { return _booster; }
        set { _booster = value; }
    }

    private bool _interrupted;

    public bool Interrupted
    {
        get { return _interrupted; }
        set { _interrupted = value; }
    }

    public BoosterWaitEvent(IBooster booster)
    {
        Booster = booster;
    }

    public override bool IsFinished
    {
        get
        {
            return Interrupted || !Booster.Waiting;
        }
    }

    public override void Interrupt()
    {
        Interrupted = true;
    }
}
