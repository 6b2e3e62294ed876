// Stand-in for Unity 5's UnityEngine.Application: paths next to the program, the platform it runs on, the launch URL and quitting as the host sets and reads them, and level loading and authorization that finish at once.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class Application
    {
        /// <summary>
        /// No level is ever being loaded: the stand-in has no scene files.
        /// </summary>
        public static bool isLoadingLevel
        {
            get { return false; }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        /// <summary>
        /// The folder "PersistentData" next to the program, created when first asked for.
        /// </summary>
        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(dataPath, "PersistentData")).FullName; }
        }

        /// <summary>
        /// The URL the player was launched with, as the host set it (StandIn.PlayerLoop); empty
        /// when there is none.
        /// </summary>
        public static string absoluteURL { get; internal set; } = string.Empty;

        public static string unityVersion
        {
            get { return "5.0.0f4"; }
        }

        /// <summary>
        /// Asks the player to stop after the current frame (StandIn.PlayerLoop.QuitRequested).
        /// </summary>
        public static void Quit()
        {
            _quitRequested = true;
        }

        internal static bool _quitRequested;

        /// <summary>
        /// There is no browser: the URL is only logged.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static RuntimePlatform platform
        {
            get
            {
                return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
                    : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            return new AsyncOperation();
        }

        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            return new AsyncOperation();
        }

        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            return true;
        }
    }
}
