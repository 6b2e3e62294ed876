/*
 * Reports login state for the engine: a student counts as logged in when the shared session
 * variables hold a "StartStudentResponse" entry, and the user name is read from the
 * "StudentNumber" preference.
 */
using ValneRex.Static;
using ValneRex.Primitives;

namespace Lanvania.Framework.ServerCommunication
{
    public class EngineAuthenticationInfo : IAuthenticationInfo
    {
        private readonly IPreferences _preferences;

        public EngineAuthenticationInfo(IPreferences preferences)
        {
            _preferences = preferences;
        }

        public bool IsStudentLoggedIn
        {
            get { return Persistent.SessionVariables.ContainsKey("StartStudentResponse"); }
        }

        public string LoggedInUser
        {
            get { return _preferences.GetString("StudentNumber"); }
        }
    }
}
