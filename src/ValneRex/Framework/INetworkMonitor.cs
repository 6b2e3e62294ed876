/*
 * Defines the status values, change callbacks and service categories for a network monitor. The
 * monitor can be started and stopped. It reports reply time, status, the last error with its time
 * and the longest latency with its time, and it raises an event for changes to each of these.
 */
using System;

namespace ValneRex.Framework
{
    /// <summary>
    /// Offline is value 0, so an unset NetStatus reads as Offline, not Unknown (9).
    /// </summary>
    public enum NetStatus
    {
        Offline,
        PendingVerification,
        Error,
        Mismatch,
        NetVerified,
        Down,
        Up,
        OK,
        RESTRICTED,
        Unknown
    }

    public delegate void StatusChangedDelegate(NetStatus newStatus);

    public delegate void TimeChangedDelegate(double newTime);

    /// <summary>
    /// Carries the new longest time together with the moment it was reached, which matches the
    /// LongestLatency and WhenLongestLatencyHappened pair.
    /// </summary>
    public delegate void LongestTimeChangedDelegate(double newTime, DateTime when);

    /// <summary>
    /// Undefined is value 0 and is what an unset ServiceType holds.
    /// </summary>
    public enum ServiceType
    {
        Undefined,
        ILEngine,
        ILCloud,
        ILMedia,
        ThirdParty,
        BusinessLogic,
        Logging,
        MediaServer,
        Syncronization
    }

    public interface INetworkMonitor : IDisposable
    {
        CaptivePortalDetectionMethod CaptivePortalDetectionMethod { get; set; }

        double ReplyTimeInMilliseconds { get; }

        NetStatus Status { get; }

        Uri Uri { get; }

        string LastError { get; }

        DateTime WhenErrorHappened { get; }

        double LongestLatency { get; }

        DateTime WhenLongestLatencyHappened { get; }

        bool IsRunning { get; }

        ServiceType ServiceType { get; set; }

        void Stop();

        void Start();

        float GetTimeWithoutInternetConnection();

        /// <summary>
        /// All three periods are floats in seconds, while ReplyTimeInMilliseconds is a double in
        /// milliseconds, so convert units when passing values between them.
        /// </summary>
        void SetNetActivityTimes(
            float defaultReachabilityCheckPeriodSeconds,
            float netVerificationErrorRetryTimeSeconds,
            float netVerificationMismatchRetryTimeSeconds);

        event StatusChangedDelegate StatusChangedDelegate;
        event TimeChangedDelegate TimeChangedDelegate;
        event ErrorChangedDelegate ErrorChangedDelegate;
        event LongestTimeChangedDelegate LongestTimeChangedDelegate;
    }
}
