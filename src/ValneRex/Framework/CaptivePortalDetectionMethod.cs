/*
 * Names the captive-portal detection methods that the network monitor factory accepts.
 */
namespace ValneRex.Framework
{
    public enum CaptivePortalDetectionMethod
    {
        DefaultByPlatform = 0,
        Google204 = 1,
        GoogleBlank = 2,
        MicrosoftNCSI = 3,
        Apple = 4,
        Ubuntu = 5,
        Custom = 6,
        Apple2 = 7,
        Google204s = 8,
        GoogleBlanks = 9,
        MicrosoftNCSIs = 10,
        Apples = 11,
        Ubuntus = 12,
        /// <summary>
        /// The members from here on have no explicit value and count on from 12: CustomMethod is
        /// 13, AppleHTTPS 14, Google 15, HalfOpenTcp 16, Microsoft 17 and MicrosoftHTTPS 18.
        /// </summary>
        CustomMethod,
        AppleHTTPS,
        Google,
        HalfOpenTcp,
        Microsoft,
        MicrosoftHTTPS
    }
}
