/*
 * Builds a multi-line troubleshooting report about the running client, the session and, when
 * someone is logged in, the student. Required services come in through the constructor, while the
 * recording and state managers are assigned afterwards through setter-only properties and may be
 * absent. Each read of Info assembles a fresh string with one "<b>Label: </b>value" line per fact,
 * each ending in "\n". Some lines are included only under conditions such as a current activity, a
 * non-Chromebook device, cloud mode or a logged-in student.
 */
using System.Text;
using SelvoVel;
using Lanvania.Framework;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;
using ValneRex.Manager;

namespace Assets.Source.Framework
{
    public class ClientDebugInfo : ITroubleshootingInfo
    {
        readonly IPreferences _preferences;
        readonly IApplication _application;
        readonly ISessionData _sessionData;
        readonly IAuthenticationInfo _authenticationInfo;
        readonly ISessionTimes _sessionTimes;
        readonly ICloudDetector _cloudDetector;
        readonly ProductConfigurator _configurator;
        /// <summary>
        /// Dependencies are stored without checks, and Info dereferences each of the seven without
        /// a null test, so every one must be non-null before Info is read.
        /// </summary>
        public ClientDebugInfo(IApplication application,
                               IPreferences preferences,
                               ISessionData sessionData,
                               IAuthenticationInfo authenticationInfo,
                               ISessionTimes sessionTimes,
                               ICloudDetector cloudDetector,
                               ProductConfigurator configurator)
        {
            _preferences = preferences;
            _application = application;
            _sessionData = sessionData;
            _authenticationInfo = authenticationInfo;
            _sessionTimes = sessionTimes;
            _cloudDetector = cloudDetector;

            _configurator = configurator;
        }

        /// <summary>
        /// Both of these managers are assigned after construction and can be read only inside this
        /// class; Info tests each for null, so a report built before they are set simply leaves out
        /// the activity, interaction and microphone-permission lines.
        /// </summary>
        public IRecordingManager _recordingManager { private get; set; }
        public IStateManager _stateManager { private get; set; }

        /// <summary>
        /// Formats a session duration as whole total minutes, a colon and the seconds part, each
        /// padded to at least two digits; minutes are not wrapped at an hour. For example, 1 h 5
        /// min 7 s has TotalMinutes 65.12, which floors to 65 and gives "65:07"; 90 s gives
        /// "01:30".
        /// </summary>
        private string ReadableTimeSpan(System.TimeSpan timespan)
        {
            // TimeSpan.MaxValue serves as the no-limit marker and is shown as a word rather than
            // an enormous minute count.
            if (timespan == System.TimeSpan.MaxValue)
            {
                return "Unlimited";
            }
            else
            {
                return System.Math.Floor(timespan.TotalMinutes).ToString("00") + ":" + timespan.Seconds.ToString("00");
            }
        }

        public string Info
        {
            get
            {
                // A new builder is made on every read, so the report reflects the current state
                // each time the property is accessed.
                var result = new StringBuilder();
                // Activity is checked as well because its name and data set are read; the
                // interaction line shares this guard even though it reads only the state manager.
                if (_stateManager != null && _stateManager.Activity != null)
                {
                    result.Append("<b>Activity: </b>")
                          .Append(_stateManager.Activity.ActivityName)
                          .Append(": ")
                          .Append(_stateManager.Activity.DataSet)
                          .Append("\n");
                    result.Append("<b>Interaction: </b>")
                          .Append(_stateManager.State)
                          .Append(".")
                          .Append(_stateManager.WaitInteraction)
                          .Append("\n");
                }

                result.Append("<b>Platform: </b>").Append(_application.Platform).Append("\n");
                result.Append("<b>Operating System: </b>").Append(_application.OperatingSystem).Append("\n");
                result.Append("<b>Device Model: </b>").Append(_application.DeviceModel).Append("\n");
                result.Append("<b>System Memory: </b>").Append(_application.SystemMemorySize).Append(" MB").Append("\n");
                result.Append("<b>Is Touch Screen Device: </b>").Append(_application.IsTouchScreen ? "Yes" : "No").Append("\n");
                // Chromebooks get no microphone-presence line at all, rather than a Yes or No.
                if (!_application.IsChromeBook)
                {
                    result.Append("<b>Microphone Present: </b>")
                          .Append(_application.HasMicrophone ? "Yes" : "No")
                          .Append("\n");
                }
                // Permission is asked of the recording manager on every read, independently of the
                // presence check above, so both lines can appear together.
                if (_recordingManager != null)
                {
                    result.Append("<b>Microphone Has Permission: </b>")
                          .Append(_recordingManager.HasPermission() ? "Yes" : "No")
                          .Append("\n");
                }

                // MediaServerInfo is dereferenced directly, so the session data must already carry
                // it when the report is built.
                result.Append("<b>Current Media Server: </b>").Append(_sessionData.MediaServerInfo.BestMediaServer).Append("\n");
                result.Append("<b>Caching Mode: </b>").Append(_application.CachingMode).Append("\n");

                // Cloud mode reports the site code and local mode reports the engine address, so
                // exactly one of the two preference values appears.
                if (_cloudDetector.UseCloud)
                {
                    result.Append("<b>Site Code: </b>").Append(_preferences.GetString("CloudSiteCode_sync")).Append("\n");
                }
                else
                {
                    result.Append("<b>Engine address: </b>").Append(_preferences.GetString("EngineAddress_sync")).Append("\n");
                }

                result.Append("<b>Times Through: </b>").Append(Persistent.TimesThrough).Append("\n");
                result.Append("<b>IP Address: </b>").Append(_application.IPAddress).Append("\n");
                result.Append("<b>Client Version: </b>").Append(_preferences.GetString("AppVersion")).Append("\n");
                // The stored preference default and the configurator's current feature come from
                // separate sources, so both are printed side by side.
                result.Append("<b>Default Product Feature: </b>").Append(_preferences.GetString("ProductFeature")).Append("\n");
                //Log actual product feature
                result.Append("<b>Current Product Feature: </b>").Append(_configurator.ProductFeature).Append("\n");

                // The student language and time lines read static Student data and the session
                // timers, and they appear only while a student is logged in.
                if (_authenticationInfo.IsStudentLoggedIn)
                {
                    result.Append("<b>Oral Language: </b>").Append(Student.L1).Append("\n");
                    result.Append("<b>Written Language: </b>").Append(Student.WrittenLanguage).Append("\n");
                    result.Append("<b>Elapsed/Prescribed Time: </b>")
                          .Append(ReadableTimeSpan(_sessionTimes.SessionElapsedTime))
                          .Append("/")
                          .Append(ReadableTimeSpan(_sessionTimes.SessionPrescribedTime))
                          .Append("\n");
                }
                // The result ends with a trailing newline, because every appended line includes
                // one.
                return result.ToString();
            }
        }
    }
}
