/*
 * Moves a RectTransform's anchored position between From and To in one of three ways: a one-way
 * tween in or out, an endless ping-pong tween, or a blink loop that snaps between the two points.
 * Tweens run through iTween with ignoretimescale set, so they keep moving when Time.timeScale is
 * 0. The blink loop waits with WaitForSeconds, which uses scaled time and stalls then.
 */
using System.Collections;
using UnityEngine;

public class TweenableRectTransformPosition : MonoBehaviour, ITweenable
{
	public float TweenTime;
	public iTween.EaseType EaseType = iTween.EaseType.linear;
	public Vector2 From = Vector2.zero;
	public Vector2 To = Vector2.zero;

	private RectTransform _rectTrans;
	/// <summary>
	/// Initialises on first read, which also moves the object to From, so calling TweenIn before
	/// Start still begins at From.
	/// </summary>
	private RectTransform RectTrans{ get { if(_rectTrans == null){Initialize();} return _rectTrans;}}

	public void Start()
	{
		if(_rectTrans == null)
		{
			Initialize();
		}
	}

	public void Initialize()
	{
		_rectTrans = transform as RectTransform;
		RectTrans.anchoredPosition = From;
	}

	public void TweenIn()
	{
		TweenIn(TweenTime);
	}

	public void TweenIn(float time, float delay = 0)
	{
		// Within 0.01 of To there is nothing to do. The tween itself starts at From, not at the
		// current position, so a call made half-way out jumps back to From first.
		if(Vector3.Distance(RectTrans.anchoredPosition, To) < 0.01f)
		{
			return;
		}

		// A zero time snaps straight to the end position without a tween.
		if(time == 0.0f)
		{
			RectTrans.anchoredPosition = To;
		}
		else
		{
			iTween.ValueTo( gameObject, iTween.Hash( "from", From, 
			                                         "to", To, 
			                                         "time", time, 
			                                         "easetype", EaseType, 
			                                         "delay", delay,
			                                         "onupdate", "OnPositionUpdate", 
			                                         "onupdatetarget", gameObject,
			                                         "ignoretimescale", true 
			                                         ) );
		}
	}

	public void TweenOut()
	{
		TweenOut(TweenTime);
	}

	public void TweenOut(float time, float delay = 0)
	{
		if(Vector3.Distance(RectTrans.anchoredPosition, From) < 0.01f)
		{
			return;
		}

		if(time == 0.0f)
		{
			RectTrans.anchoredPosition = From;
		}
		else
		{
			iTween.ValueTo( gameObject, iTween.Hash( "from", To, 
			                                         "to", From, 
			                                         "time", time, 
			                                         "easetype", EaseType, 
			                                         "delay", delay,
			                                         "onupdate", "OnPositionUpdate", 
			                                         "onupdatetarget", gameObject,
			                                         "ignoretimescale", true 
			                                         ) );
		}
	}

	public void StartTweenLoop()
	{
		StartTweenLoop(TweenTime);
	}

	public void StartTweenLoop(float time)
	{
		RectTrans.anchoredPosition = From;

		// A zero time picks the blink loop, with a period of TweenTime, or 0.5 seconds when
		// TweenTime is also 0. Otherwise the ping-pong tween starts with its From-to-To leg.
		if(time == 0.0f)
		{
			if(TweenTime == 0)
				StartCoroutine("WaitForBlinkIn", 0.5f);
			else
				StartCoroutine("WaitForBlinkIn", TweenTime);
		}
		else
		{
			OnLoopOutComplete(time);
		}
	}

	IEnumerator WaitForBlinkIn(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		RectTrans.anchoredPosition = To;
		// Started by name so StopTween can end it with StopCoroutine(string), which only stops
		// coroutines started by name; the two coroutines restart each other until then.
		StartCoroutine("WaitForBlinkOut", seconds);

	}

	IEnumerator WaitForBlinkOut(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		RectTrans.anchoredPosition = From;
		StartCoroutine("WaitForBlinkIn", seconds);
	}

	public void StopTween()
	{
		RectTrans.anchoredPosition = From;
		StopCoroutine("WaitForBlinkIn");
		StopCoroutine("WaitForBlinkOut");
		// iTween.Stop ends every iTween on this GameObject, not just the ones started here.
		iTween.Stop(gameObject);
	}

	public void OnPositionUpdate(Vector2 position)
	{
		RectTrans.anchoredPosition = position;
	}

	public void OnLoopInComplete(float time)
	{
		// Runs the To-to-From leg and passes the same time on through oncompleteparams.
		// OnLoopOutComplete then starts the next From-to-To leg of equal length, and the loop
		// continues until StopTween.
		iTween.ValueTo( gameObject, iTween.Hash( "from", To, 
		                                        "to", From, 
		                                        "time", time, 
		                                        "easetype", EaseType, 
		                                        "onupdate", "OnPositionUpdate", 
		                                        "onupdatetarget", gameObject,
		                                        "ignoretimescale", true,
		                                        "oncomplete", "OnLoopOutComplete",
		                                        "oncompletetarget", gameObject,
		                                        "oncompleteparams", time
		                                       ) );
	}

	public void OnLoopOutComplete(float time)
	{
		iTween.ValueTo( gameObject, iTween.Hash( "from", From, 
		                                        "to", To, 
		                                        "time", time, 
		                                        "easetype", EaseType, 
		                                        "onupdate", "OnPositionUpdate", 
		                                        "onupdatetarget", gameObject,
		                                        "ignoretimescale", true,
		                                        "oncomplete", "OnLoopInComplete",
		                                        "oncompletetarget", gameObject,
		                                        "oncompleteparams", time
		                                        ) );
	}

}
