/*
 * Moves this object's local position between From and To with iTween, ignoring the time scale.
 * Start snaps the object to From and caches the transform, so the tween methods need Start to have
 * run. TweenIn and TweenOut do nothing when already within 0.01 units of their target, and a time
 * of 0 jumps straight there. The loop ping-pongs from From to To until StopTween, which puts the
 * object back at From.
 */
using UnityEngine;

public class TweenableTransformPosition : MonoBehaviour, ITweenable
{
    /// <summary>
    /// Duration in seconds used by the overloads that take no time argument.
    /// </summary>
    public float TweenTime;
    public iTween.EaseType EaseType = iTween.EaseType.linear;

    public Vector3 From = Vector3.zero;
    public Vector3 To = Vector3.zero;

    private Transform _trans;

    public void Start()
    {
        _trans = transform;
        _trans.localPosition = From;
    }

    public void TweenIn()
    {
        TweenIn(TweenTime);
    }

    public void TweenIn(float time, float delay = 0)
    {
        // Already at the target means no new tween; for example, a local position 0.005 units from
        // To gives a distance below 0.01 and the method returns.
        if (Vector3.Distance(_trans.localPosition, To) < 0.01f)
            return;

        // Only an exact zero snaps the position; any positive time goes through iTween, with the
        // optional delay.
        if (time == 0)
        {
            _trans.localPosition = To;
        }
        else
        {
            // islocal makes iTween move localPosition, matching From and To, and ignoretimescale
            // keeps it moving while Time.timeScale is 0.
            iTween.MoveTo(gameObject, iTween.Hash("position", To,
                                                    "islocal", true,
                                                    "time", time,
                                                    "easetype", EaseType,
                                                    "delay", delay,
                                                    "ignoretimescale", true));
        }
    }

    public void TweenOut()
    {
        TweenOut(TweenTime);
    }

    public void TweenOut(float time, float delay = 0)
    {
        if (Vector3.Distance(_trans.localPosition, From) < 0.01f)
            return;

        if (time == 0)
        {
            _trans.localPosition = From;
        }
        else
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", From,
                                                    "islocal", true,
                                                    "time", time,
                                                    "easetype", EaseType,
                                                    "delay", delay,
                                                    "ignoretimescale", true));
        }
    }

    public void StartTweenLoop()
    {
        StartTweenLoop(TweenTime);
    }

    /// <summary>
    /// Slides from From to To and back until StopTween.
    /// </summary>
    public void StartTweenLoop(float time)
    {
        // Snapping to From first makes each ping-pong cycle start from the same end, whatever the
        // current position.
        _trans.localPosition = From;
        iTween.MoveTo(gameObject, iTween.Hash("position", To,
                                                "islocal", true,
                                                "time", time,
                                                "easetype", EaseType,
                                                "looptype", "pingpong",
                                                "ignoretimescale", true));
    }

    public void StopTween()
    {
        // The position is reset to From and then every iTween on this object is stopped.
        _trans.localPosition = From;
        iTween.Stop(gameObject);
    }
}
