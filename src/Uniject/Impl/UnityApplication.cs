using System;
using ValneRex.Enum;
using ValneRex.Framework;
using UnityEngine;
using NetworkReachability = ValneRex.Enum.NetworkReachability;

namespace Uniject.Impl
{
    /// <summary>
    /// The application as the Unity standalone player runs it: the platform flags come from
    /// Application.platform, and AbsoluteUrl starts as the URL the player was launched with
    /// (Application.absoluteURL). There is no web page, so the JavaScript calls do nothing.
    /// </summary>
    public class UnityApplication : IApplication
    {
        public UnityApplication()
        {
            AbsoluteUrl = UnityEngine.Application.absoluteURL;
        }

        public event EventHandler BeforeLoad;

        /// <summary>
        /// Raised when the player's window is activated again; the standalone player does not
        /// report it.
        /// </summary>
        public event EventHandler WindowActivated;

        /// <summary>
        /// Tells the listeners that the application is about to load.
        /// </summary>
        public void Load()
        {
            var beforeLoad = BeforeLoad;
            if (beforeLoad != null)
            {
                beforeLoad(this, EventArgs.Empty);
            }
        }

        public void QuitApplication()
        {
            UnityEngine.Application.Quit();
        }

        public bool IsMacAppstoreRelease()
        {
            return false;
        }

        public string Platform
        {
            get { return UnityEngine.Application.platform.ToString(); }
        }

        public string OperatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }

        public int SystemMemorySize
        {
            get { return SystemInfo.systemMemorySize; }
        }

        public string DeviceModel
        {
            get { return Environment.MachineName; }
        }

        public bool HasMicrophone
        {
            get { return false; }
        }

        public bool IsEditor
        {
            get { return false; }
        }

        public bool IsStandaloneWindows
        {
            get { return UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer; }
        }

        public bool IsStandaloneOSX
        {
            get { return UnityEngine.Application.platform == RuntimePlatform.OSXPlayer; }
        }

        public bool IsTouchScreen
        {
            get { return false; }
        }

        public bool HasPhysicalKeyboard
        {
            get { return true; }
        }

        public bool IsWebPlayer
        {
            get { return false; }
        }

        public bool IsChromeBook
        {
            get { return false; }
        }

        public bool IsIPad
        {
            get { return false; }
        }

        public bool IsAndroid
        {
            get { return false; }
        }

        public bool IsMetro
        {
            get { return UnityEngine.Application.platform == RuntimePlatform.MetroPlayerX64; }
        }

        public bool IsWebGL
        {
            get { return false; }
        }

        /// <summary>
        /// Media is streamed from the media server as it is needed.
        /// </summary>
        public CachingMode CachingMode
        {
            get { return CachingMode.Streaming; }
        }

        public void OpenUrl(string url)
        {
            UnityEngine.Application.OpenURL(url);
        }

        public void ExternalCall(string function, params object[] data)
        {
        }

        public void ExternalEval(string script)
        {
        }

        public string DataPath
        {
            get { return UnityEngine.Application.dataPath; }
        }

        public string PersistentDataPath
        {
            get { return UnityEngine.Application.persistentDataPath; }
        }

        /// <summary>
        /// Only a web page has a src= variable.
        /// </summary>
        public string SrcValue
        {
            get { return string.Empty; }
        }

        public string AbsoluteUrl { get; set; }

        public string UnityVersion
        {
            get { return UnityEngine.Application.unityVersion; }
        }

        public int MajorUnityVersion
        {
            get { return int.Parse(UnityVersion.Split('.')[0]); }
        }

        public int MinorUnityVersion
        {
            get { return int.Parse(UnityVersion.Split('.')[1]); }
        }

        public NetworkReachability InternetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public string IPAddress
        {
            get { return new NetworkPlayer().ipAddress; }
        }

        /// <summary>
        /// The player's command line after the program's own name.
        /// </summary>
        public string Arguments
        {
            get { return string.Join(" ", Environment.GetCommandLineArgs(), 1, Environment.GetCommandLineArgs().Length - 1); }
        }

        public bool ForceHttps
        {
            get { return false; }
        }
    }
}
