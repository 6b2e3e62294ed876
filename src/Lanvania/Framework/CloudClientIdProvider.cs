/*
 * Maps the platform flags reported by the injected application to a client id and secret pair. The
 * pair is recomputed on every property read.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;

namespace Lanvania.Framework
{
    public class CloudClientIdProvider : ICloudClientIdProvider
    {
        private readonly IApplication _application;


        public CloudClientIdProvider(IApplication application)
        {
            _application = application;
        }



        /// <summary>
        /// Flags are checked in a fixed order and the first true one wins. An editor session that
        /// also reports another platform therefore gets the editor pair.
        /// </summary>
        private KeyValuePair<string, string> GetPlatformId()
        {
            if (_application.IsEditor)
            {
                return new KeyValuePair<string, string>("UnityEditor", "EDITOR_CLIENT_SECRET");
            }
            if (_application.IsIPad)
            {
                return new KeyValuePair<string, string>("iPadClient", "IPAD_CLIENT_SECRET");
            }
            if (_application.IsChromeBook)
            {
                return new KeyValuePair<string, string>("ChromebookClient", "CHROMEBOOK_CLIENT_SECRET");
            }
            if (_application.IsAndroid)
            {
                return new KeyValuePair<string, string>("AndroidClient", "ANDROID_CLIENT_SECRET");
            }
            if (_application.IsStandaloneWindows)
            {
                return new KeyValuePair<string, string>("WindowsClient", "WINDOWS_CLIENT_SECRET");
            }
            if (_application.IsMetro)
            {
                return new KeyValuePair<string, string>("WinRTClient", "WINRT_CLIENT_SECRET");
            }
            if (_application.IsStandaloneOSX)
            {
                return new KeyValuePair<string, string>("OSXClient", "OSX_CLIENT_SECRET");
            }
            if (_application.IsWebPlayer)
            {
                return new KeyValuePair<string, string>("UnityWebClient", "WEBPLAYER_CLIENT_SECRET");
            }

            if (_application.IsWebGL)
            {
                // WebGL carries no secret, so Secret returns null on that platform.
                return new KeyValuePair<string, string>("WebGLClient", null);
            }

            // Both Id and Secret throw ArgumentException on any platform not listed above.
            throw new ArgumentException("No clientid found for unity platform: " + _application.Platform);
        }

        public string Id
        {
            // Id and Secret each evaluate the platform checks separately. Nothing is cached
            // between reads.
            get { return GetPlatformId().Key; }
        }

        public string Secret
        {
            get { return GetPlatformId().Value; }
        }
    }
}
