using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Factory;
using ValneRex.Enum;
using System;

namespace ValneRex.Framework
{
    /// <summary>
    /// Carries the error text and the time it happened.
    /// </summary>
    public delegate void ErrorChangedDelegate(string error, DateTime when);

    public interface IAnalytics
    {
        /// <summary>
        /// Events are interactive by default, with a zero value and no label.
        /// </summary>
        void Event(string category, string action, string label = null, int value = 0, bool interactive = true);
        void AddDimension(AnalyticsDimension dimension, string text);
        void Timing(string category, string name, int time, string label = null);
    }

    /// <summary>
    /// Dimension numbers start at 1; they are set by hand and must not change.
    /// </summary>
    public enum AnalyticsDimension
    {
        Server = 1,
        MediaServer = 2
    }

    /// <summary>
    /// Saved under the file name "Preferences".
    /// </summary>
    [QuaviTix.Serialization.ClassFileName("Preferences")]
    public interface IApplication
    {
        // this method loads the application
        void Load();
        void QuitApplication();
        /// <summary>
        /// True only for the Mac App Store release.
        /// </summary>
        bool IsMacAppstoreRelease();

        string Platform { get; }
        string OperatingSystem { get; }
        int SystemMemorySize { get; }
        string DeviceModel { get; }
        bool HasMicrophone { get; }

        bool IsEditor { get; }
        bool IsStandaloneWindows { get; }
        bool IsStandaloneOSX { get; }
        bool IsTouchScreen { get; }
        bool HasPhysicalKeyboard { get; }
        bool IsWebPlayer { get; }
        bool IsChromeBook { get; }
        bool IsIPad { get; }
        bool IsAndroid { get; }
        bool IsMetro { get; }
        bool IsWebGL { get; }
        /// <summary>
        /// Caching mode is read only here.
        /// </summary>
        CachingMode CachingMode { get; }

        event EventHandler BeforeLoad;
        void OpenUrl(string url);

        /// <summary> 
        /// Calls an external javascript function. This is a NOP for non webgl builds.
        /// </summary>
        void ExternalCall(string function, params object[] data); 

        /// <summary> 
        /// Runs javascript that you pass to it on the main webgl window. This is a NOP for non webgl builds.
        /// </summary>
        void ExternalEval(string script);

        string DataPath { get; }
        string PersistentDataPath { get; }

        /// <summary>
        /// The src= querystring variable.
        /// </summary>
        string SrcValue { get; }

        string AbsoluteUrl { get; set; }
        string UnityVersion { get; }
        /// <summary>
        /// Major and minor versions are kept apart from the UnityVersion string so they can be
        /// compared as numbers.
        /// </summary>
        int MajorUnityVersion { get; }
        int MinorUnityVersion { get; }
        /// <summary>
        /// Uses Unity's NetworkReachability values.
        /// </summary>
        NetworkReachability InternetReachability { get; }
        string IPAddress { get; }
        string Arguments { get; }
        event EventHandler WindowActivated;
        /// <summary>
        /// When true, https is forced.
        /// </summary>
        bool ForceHttps { get; }
    }

    public interface IWindowsApplication : IApplication
    {
        /// <summary>
        /// Allows setting the display resolution and window mode or query capability.
        /// </summary>
        void SetScreenProperties(int width, int height, bool fullscreen);
        /// <summary>
        /// Returns false when the display at index can't be queried; the out values are set either
        /// way, as C# requires.
        /// </summary>
        bool GetScreenProperties(
            int index, // must be less than number of available display surfaces, on WebGL this should always be 0
            out int width,
            out int height,
            out bool windowIsMaximized,
            out bool fullscreenIsPossible
        );
    }

    
}
