// Stand-in for the InternetReachabilityVerifier Unity plug-in: the component the "Prefabs/NetworkMonitor"
// prefab carries. While running it fetches its check URL every check period with WWW, times the
// reply and reports status, reply time, longest reply time and errors. It uses the NetStatus and
// CaptivePortalDetectionMethod types the program keeps in ValneRex.Framework, so it is compiled into
// the SelvoVel assembly. The built-in detection methods name loopback addresses only.
using System;
using System.Collections;
using UnityEngine;
using ValneRex.Framework;

/// <summary>
/// Start marks the verifier running, records the verified time, sets PendingVerification and runs
/// the Verify coroutine. Each pass polls one WWW request per frame, sets Error, Mismatch or
/// NetVerified, and waits the period for that outcome. Stop only clears IsRunning, so the loop ends
/// after its current request and wait. SetStatus raises statusChangedDelegate only when the status
/// changes. ReportTime raises longestTimeChangedDelegate only when a reply is slower than any
/// before it.
/// </summary>
public class InternetReachabilityVerifier : MonoBehaviour
{
    /// <summary>
    /// Decides from the reply whether the custom URL answered as expected.
    /// </summary>
    public delegate bool CustomMethodVerifierDelegate(WWW www, string customMethodExpectedData);

    public CustomMethodVerifierDelegate customMethodVerifierDelegate;
    public string customMethodURL = string.Empty;
    public string customMethodExpectedData = string.Empty;
    public CaptivePortalDetectionMethod captivePortalDetectionMethod = CaptivePortalDetectionMethod.DefaultByPlatform;

    public event TimeChangedDelegate timeChangedDelegate;
    public event StatusChangedDelegate statusChangedDelegate;
    public event LongestTimeChangedDelegate longestTimeChangedDelegate;
    public event ErrorChangedDelegate ErrorChangedDelegate;

    private float _defaultCheckPeriodSeconds = 4f;
    private float _errorRetrySeconds = 15f;
    private float _mismatchRetrySeconds = 7f;
    private float _lastVerifiedTime;

    public NetStatus status { get; private set; }

    public double TimeInMilliseconds { get; private set; }

    public double LongestTimeInMilliseconds { get; private set; }

    public DateTime WhenLongestTimeHappened { get; private set; }

    public string lastError { get; private set; }

    public DateTime lastErrorTime { get; private set; }

    public bool IsRunning { get; private set; }

    public string getCaptivePortalDetectionURL(CaptivePortalDetectionMethod method)
    {
        if (method == CaptivePortalDetectionMethod.Custom || method == CaptivePortalDetectionMethod.CustomMethod)
        {
            return customMethodURL;
        }

        return "http://127.0.0.1/" + method;
    }

    public void Start()
    {
        if (IsRunning)
        {
            return;
        }

        IsRunning = true;
        _lastVerifiedTime = Time.realtimeSinceStartup;
        SetStatus(NetStatus.PendingVerification);
        StartCoroutine(Verify());
    }

    public void Stop()
    {
        IsRunning = false;
    }

    /// <summary>
    /// Seconds since the last verified reply; 0 while the net is verified.
    /// </summary>
    public float getTimeWithoutInternetConnection()
    {
        return status == NetStatus.NetVerified ? 0f : Time.realtimeSinceStartup - _lastVerifiedTime;
    }

    public void setNetActivityTimes(float defaultReachabilityCheckPeriodSeconds, float netVerificationErrorRetryTimeSeconds, float netVerificationMismatchRetryTimeSeconds)
    {
        _defaultCheckPeriodSeconds = defaultReachabilityCheckPeriodSeconds;
        _errorRetrySeconds = netVerificationErrorRetryTimeSeconds;
        _mismatchRetrySeconds = netVerificationMismatchRetryTimeSeconds;
    }

    private IEnumerator Verify()
    {
        while (IsRunning)
        {
            var started = Time.realtimeSinceStartup;
            var www = new WWW(getCaptivePortalDetectionURL(captivePortalDetectionMethod));
            while (!www.isDone)
            {
                yield return null;
            }

            var wait = _defaultCheckPeriodSeconds;
            if (!string.IsNullOrEmpty(www.error))
            {
                lastError = www.error;
                lastErrorTime = DateTime.Now;
                if (ErrorChangedDelegate != null)
                {
                    ErrorChangedDelegate(lastError, lastErrorTime);
                }
                SetStatus(NetStatus.Error);
                wait = _errorRetrySeconds;
            }
            else if (customMethodVerifierDelegate != null && !customMethodVerifierDelegate(www, customMethodExpectedData))
            {
                SetStatus(NetStatus.Mismatch);
                wait = _mismatchRetrySeconds;
            }
            else
            {
                _lastVerifiedTime = Time.realtimeSinceStartup;
                ReportTime((Time.realtimeSinceStartup - started) * 1000.0);
                SetStatus(NetStatus.NetVerified);
            }

            yield return new WaitForSeconds(wait);
        }
    }

    private void ReportTime(double milliseconds)
    {
        TimeInMilliseconds = milliseconds;
        if (timeChangedDelegate != null)
        {
            timeChangedDelegate(milliseconds);
        }

        if (milliseconds > LongestTimeInMilliseconds)
        {
            LongestTimeInMilliseconds = milliseconds;
            WhenLongestTimeHappened = DateTime.Now;
            if (longestTimeChangedDelegate != null)
            {
                longestTimeChangedDelegate(milliseconds, WhenLongestTimeHappened);
            }
        }
    }

    private void SetStatus(NetStatus newStatus)
    {
        if (status == newStatus)
        {
            return;
        }

        status = newStatus;
        if (statusChangedDelegate != null)
        {
            statusChangedDelegate(newStatus);
        }
    }
}
