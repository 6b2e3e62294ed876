// Stand-in for the iTween plug-in: ValueTo and MoveTo tweens that run frame by frame as a component
// on their target, with the stop, pause, resume and count calls the code makes. A tween follows its
// "easetype" curve (linear, spring, punch, and easeIn/easeOut/easeInOut of quad, cubic, quart, quint,
// sine, expo, circ, bounce, back and elastic); an ease of another name is linear.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running tween. ValueTo tweens a float, Vector2 or Vector3 from "from" to "to" and hands each
/// value to "onupdate" (a method name sent to "onupdatetarget", or an Action&lt;object&gt;); MoveTo
/// moves the transform to "position" ("islocal" for the local position). Both take "time" (1 s by
/// default), "delay", "ignoretimescale", "name", "looptype" (none, loop, pingpong) and "oncomplete"
/// with "oncompletetarget" and "oncompleteparams". A tween's type is "value" plus its value kind
/// (e.g. "valuefloat"), or "moveto"; a type given to Stop, Pause, Resume and Count matches its
/// start.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>
    /// This stub's EaseType defines only linear, while iTween's own enum names every curve
    /// (easeInQuad, easeOutExpo, spring, punch and the rest). Here, other curves can be asked for
    /// only by name as a string.
    /// </summary>
    public enum EaseType
    {
        linear
    }

    private string _type;
    private string _name;
    private object _from;
    private object _to;
    private float _time;
    private float _delay;
    private float _elapsed;
    private float _lastRealtime;
    private bool _ignoreTimeScale;
    private bool _isLocal;
    private string _loopType;
    private string _easeType;
    private object _onUpdate;
    private GameObject _onUpdateTarget;
    private object _onComplete;
    private GameObject _onCompleteTarget;
    private object _onCompleteParams;
    private bool _paused;
    private bool _stopped;

    public static Hashtable Hash(params object[] args)
    {
        var hashtable = new Hashtable();
        // An odd number of arguments drops the last one here, whereas iTween logs an error and
        // returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hashtable[args[i]] = args[i + 1];
        }

        return hashtable;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var from = Lowered(args)["from"];
        // Any "from" that is not a Vector2 or Vector3 is taken as a float here. So a Color or
        // Rect, which iTween's ValueTo tweens, throws in Convert.ToSingle in Launch.
        Launch(target, args, "value" + (from is Vector2 ? "vector2" : from is Vector3 ? "vector3" : "float"));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "moveto");
    }

    public static int Count(GameObject target, string type)
    {
        int count = 0;
        foreach (var tween in target.GetComponents<iTween>())
        {
            if (!tween._stopped && tween.IsOfType(type))
            {
                count++;
            }
        }

        return count;
    }

    public static void Stop()
    {
        foreach (var tween in FindObjectsOfType<iTween>())
        {
            tween.Halt();
        }
    }

    public static void Stop(GameObject target)
    {
        Stop(target, null, false);
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        Stop(target, null, includechildren);
    }

    public static void Stop(GameObject target, string type)
    {
        Stop(target, type, false);
    }

    public static void Stop(GameObject target, string type, bool includechildren)
    {
        foreach (var tween in Tweens(target, includechildren))
        {
            if (tween.IsOfType(type))
            {
                tween.Halt();
            }
        }
    }

    public static void StopByName(string name)
    {
        foreach (var tween in FindObjectsOfType<iTween>())
        {
            if (tween._name == name)
            {
                tween.Halt();
            }
        }
    }

    public static void StopByName(GameObject target, string name)
    {
        StopByName(target, name, false);
    }

    public static void StopByName(GameObject target, string name, bool includechildren)
    {
        foreach (var tween in Tweens(target, includechildren))
        {
            if (tween._name == name)
            {
                tween.Halt();
            }
        }
    }

    public static void Pause(GameObject target, string type)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            if (tween.IsOfType(type))
            {
                tween._paused = true;
            }
        }
    }

    public static void Resume(GameObject target, string type)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            if (tween.IsOfType(type))
            {
                tween._paused = false;
            }
        }
    }

    public void Update()
    {
        var realtime = Time.realtimeSinceStartup;
        var realDelta = realtime - _lastRealtime;
        _lastRealtime = realtime;

        if (_paused || _stopped)
        {
            return;
        }

        _elapsed += _ignoreTimeScale ? realDelta : Time.deltaTime;
        if (_elapsed < _delay)
        {
            return;
        }

        var progress = _time <= 0 ? 1f : Mathf.Clamp01((_elapsed - _delay) / _time);
        Apply(progress);

        if (progress < 1f)
        {
            return;
        }

        if (_loopType == "loop" || _loopType == "pingpong")
        {
            if (_loopType == "pingpong")
            {
                var from = _from;
                _from = _to;
                _to = from;
            }

            _elapsed = _delay;
            return;
        }

        Halt();
        Call(_onComplete, _onCompleteTarget, _onCompleteParams);
    }

    private static void Launch(GameObject target, Hashtable args, string type)
    {
        var lowered = Lowered(args);
        var tween = target.AddComponent<iTween>();

        tween._type = type;
        tween._name = lowered["name"] as string;
        tween._time = lowered["time"] != null ? Convert.ToSingle(lowered["time"]) : 1f;
        tween._delay = lowered["delay"] != null ? Convert.ToSingle(lowered["delay"]) : 0f;
        tween._ignoreTimeScale = lowered["ignoretimescale"] != null && (bool)lowered["ignoretimescale"];
        tween._isLocal = lowered["islocal"] != null && (bool)lowered["islocal"];
        tween._loopType = lowered["looptype"] != null ? lowered["looptype"].ToString().ToLower() : "none";
        // A tween given no easetype is linear here, whereas iTween's default ease is easeOutExpo.
        tween._easeType = lowered["easetype"] != null ? lowered["easetype"].ToString().ToLower() : "linear";
        tween._onUpdate = lowered["onupdate"];
        tween._onUpdateTarget = lowered["onupdatetarget"] as GameObject ?? target;
        tween._onComplete = lowered["oncomplete"];
        tween._onCompleteTarget = lowered["oncompletetarget"] as GameObject ?? target;
        tween._onCompleteParams = lowered["oncompleteparams"];
        tween._lastRealtime = Time.realtimeSinceStartup;

        if (type == "moveto")
        {
            tween._from = tween._isLocal ? target.transform.localPosition : target.transform.position;
            tween._to = lowered["position"];
        }
        else
        {
            tween._from = type == "valuefloat" ? (object)Convert.ToSingle(lowered["from"]) : lowered["from"];
            tween._to = type == "valuefloat" ? (object)Convert.ToSingle(lowered["to"]) : lowered["to"];
        }
    }

    private static Hashtable Lowered(Hashtable args)
    {
        var lowered = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            lowered[entry.Key.ToString().ToLower()] = entry.Value;
        }

        return lowered;
    }

    private static iTween[] Tweens(GameObject target, bool includeChildren)
    {
        return includeChildren ? target.GetComponentsInChildren<iTween>() : target.GetComponents<iTween>();
    }

    private static void Call(object callback, GameObject target, object argument)
    {
        var action = callback as Action<object>;
        if (action != null)
        {
            action(argument);
        }
        else if (callback != null)
        {
            target.SendMessage(callback.ToString(), argument, SendMessageOptions.DontRequireReceiver);
        }
    }

    private bool IsOfType(string type)
    {
        return type == null || _type.StartsWith(type.ToLower(), StringComparison.Ordinal);
    }

    /// <summary>
    /// How far along its way the tween is at the share t of its time: 0 at the start, 1 at the end,
    /// beyond them where the curve overshoots.
    /// </summary>
    private static float Ease(string easeType, float t)
    {
        if (easeType == "spring")
        {
            return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
        }
        if (easeType == "punch")
        {
            return t == 0f || t == 1f ? 0f : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f);
        }

        Func<float, float> easeIn;
        var curve = easeType.Replace("easeinout", string.Empty).Replace("easein", string.Empty).Replace("easeout", string.Empty);
        switch (curve)
        {
            case "quad": easeIn = x => x * x; break;
            case "cubic": easeIn = x => x * x * x; break;
            case "quart": easeIn = x => x * x * x * x; break;
            case "quint": easeIn = x => x * x * x * x * x; break;
            case "sine": easeIn = x => 1f - Mathf.Cos(x * Mathf.PI / 2f); break;
            case "expo": easeIn = x => x == 0f ? 0f : Mathf.Pow(2f, 10f * (x - 1f)); break;
            case "circ": easeIn = x => 1f - Mathf.Sqrt(1f - x * x); break;
            case "back": easeIn = x => x * x * (2.70158f * x - 1.70158f); break;
            case "elastic": easeIn = x => x == 0f || x == 1f ? x : -Mathf.Pow(2f, 10f * (x - 1f)) * Mathf.Sin((x - 1.075f) * 2f * Mathf.PI / 0.3f); break;
            case "bounce": easeIn = x => 1f - BounceOut(1f - x); break;
            default: return t;
        }

        if (easeType.StartsWith("easeinout", StringComparison.Ordinal))
        {
            return t < 0.5f ? easeIn(2f * t) / 2f : 1f - easeIn(2f - 2f * t) / 2f;
        }
        if (easeType.StartsWith("easeout", StringComparison.Ordinal))
        {
            return 1f - easeIn(1f - t);
        }
        return easeType.StartsWith("easein", StringComparison.Ordinal) ? easeIn(t) : t;
    }

    /// <summary>
    /// A ball dropped from 0 to 1 that bounces three times, smaller each time.
    /// </summary>
    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    private void Apply(float progress)
    {
        // A finished tween lands on its end value exactly.
        var ended = progress >= 1f && _easeType != "punch";
        progress = Ease(_easeType, progress);
        object value;
        if (ended)
        {
            value = _to;
        }
        else if (_from is Vector3)
        {
            value = (Vector3)_from + ((Vector3)_to - (Vector3)_from) * progress;
        }
        else if (_from is Vector2)
        {
            var from = (Vector2)_from;
            var to = (Vector2)_to;
            value = new Vector2(from.x + (to.x - from.x) * progress, from.y + (to.y - from.y) * progress);
        }
        else
        {
            value = (float)_from + ((float)_to - (float)_from) * progress;
        }

        if (_type == "moveto")
        {
            if (_isLocal)
            {
                transform.localPosition = (Vector3)value;
            }
            else
            {
                transform.position = (Vector3)value;
            }
        }
        else
        {
            Call(_onUpdate, _onUpdateTarget, value);
        }
    }

    private void Halt()
    {
        _stopped = true;
        Destroy(this);
    }
}
