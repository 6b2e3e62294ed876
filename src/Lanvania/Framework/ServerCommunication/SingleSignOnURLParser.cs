/*
 * Handles an incoming URL that carries single sign-on details. HandleUrl checks that the URL is
 * absolute and well formed, then reads responsedetails, signature and role from its query, and
 * goes on only when both signature and token are non-empty. It then writes the engine address, the
 * HTTPS flag and the site code from the same query into preferences. Next it stores the login
 * type, signature and token on the shared sign-on details object and starts the login activity. If
 * a user or student is already logged in, that session is terminated first, and login begins only
 * after termination completes without faulting.
 */
using System;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using QuaviTix;
using QuaviTix.Tasks;
using Uniject;
   
namespace Lanvania.Framework.ServerCommunication
{
    /// <summary>
    /// Determines If the url is a sungel sign on request, and handles it.
    /// </summary>
    public class SingleSignOnURLParser : IUrlHandler
    {
        private readonly ILogger _logger;
        private readonly IServerCommunication _serverCommunication;
        private readonly IAuthenticationInfo _authenticationInfo;
        /// <summary>
        /// Written only by PersistSingleSignOnDetails; this object is where the parsed sign-on
        /// result is kept for use after BeginLogin.
        /// </summary>
        private readonly ISingleSignOnLoginDetails _singleSignOn;

        /// <summary>
        /// Present for setting the engine address from the sso request.
        /// </summary>
        private readonly IPreferences _preferences;

        /// <summary>
        /// Reset only when a non-empty site code arrives in the URL.
        /// </summary>
        private readonly ISessionData _sessionData;
        private readonly IActivityLoader _activityLoader;

        /// <summary>
        /// In the constructor we initialize the dependecies in the constructor.
        /// </summary>
        /// <param name="activityLoader"></param>
        /// <param name="logger"></param>
        /// <param name="serverCommunication"></param>
        /// <param name="authenticationInfo"></param>
        /// <param name="singleSignOn"></param>
        /// <param name="preferences"></param>
        /// <param name="sessionData"></param>
        public SingleSignOnURLParser(IActivityLoader activityLoader, ILogger logger, IServerCommunication serverCommunication,
            IAuthenticationInfo authenticationInfo, ISingleSignOnLoginDetails singleSignOn, IPreferences preferences,
            ISessionData sessionData)
        {
            _logger = logger;
            _serverCommunication = serverCommunication;
            _authenticationInfo = authenticationInfo;
            _singleSignOn = singleSignOn;
            _preferences = preferences;
            _activityLoader = activityLoader;
            _sessionData = sessionData;
        }
       
       
        /// <summary>
        /// Handles the single sign on request.
        /// </summary>
        /// <param name="url"></param>
        public void HandleUrl(string url)
        {
            // The query is stripped before logging so that the token and signature it carries stay
            // out of the log.
            _logger.Debug("Parsing url: " + RemoveQuery(url));
            // A null or empty url makes IsUrlValid throw rather than return false, so that
            // exception propagates out of HandleUrl.
            if (IsUrlValid(url))
            {
                _logger.Debug("Getting response details");
                string responseDetails, signature, role;
                // Role is not checked here; a missing or unknown role later becomes LoginType.None
                // through StringToLoginType.
                ParseUrlForSsoDetails(url, out responseDetails, out signature, out role);
                _logger.Debug($"Response details found for role: {role} ");

                // Only presence is checked: a signature with an empty responsedetails fails, and
                // then nothing is changed, not even preferences.
                if (SsoDetailsAreValid(signature, responseDetails))
                {
                    _logger.Debug("setting engine preferences.");
                    // Preferences are written before the sign-on details are stored and before any
                    // existing session is terminated.
                    SetEnginePrefences(url);
                    _logger.Debug("finished setting engine preferneces.");

                    _logger.Debug("Persisting single sign on details.");
                    PersistSingleSignOnDetails(responseDetails, signature, role);
                    _logger.Debug("Finsihed Persisting single sign on details.");

                    // Either a signed-in user or a student session counts as logged in and must be
                    // ended first.
                    if (_authenticationInfo.LoggedInUser != null || _authenticationInfo.IsStudentLoggedIn)
                    {
                        _logger.Debug("User is logged in logging out.");
                        // Because of NotOnFaulted, a failed termination skips the continuation, so
                        // BeginLogin is never called, while the preferences and sign-on details
                        // written above stay in place.
                        _serverCommunication.TerminateSession(SessionEndingStatus.SwitchedUser)
                            .ContinueWith(task =>
                            {
                                _logger.Debug("logout successful.");
                                BeginLogin();
                            }, TaskContinuationOptions.NotOnFaulted);
                    }
                    else
                    {
                        BeginLogin();
                    }
                }
                else
                {
                    _logger.Info("Ignoring Single sign on request since it is missing either the signature or the token.");
                }
            }
            else
            {
                _logger.Info("Invalid url passed to be parsed for sso login: " + RemoveQuery(url));
            }
        }

        /// <summary>
        /// Progresses the app to the login screen.
        /// </summary>
        public void BeginLogin()
        {
            _logger.Debug("Initaiating sso login.");
            // Called only after PersistSingleSignOnDetails, so the next activity can find the new
            // details on the shared object.
            _activityLoader.GetNextActivity("Initial", 0);
            _logger.Debug("Finished getting next activity.");
        }

        /// <summary>
        /// Results the response details into the SingleSignOn Object
        /// </summary>
        /// <param name="responseDetails"></param>
        /// <param name="signature"></param>
        /// <param name="role"></param>
        public void PersistSingleSignOnDetails(string responseDetails, string signature, string role)
        {
            // Role becomes the login type, and the responsedetails value is stored as the token.
            _singleSignOn.LoginType = StringToLoginType(role);
            _singleSignOn.Signature = signature;
            _singleSignOn.Token = responseDetails;
        }

        /// <summary>
        /// Parses the role into the loginType
        ///
        /// Right now only teachers actually log in, while roles 
        /// will potentially have more participants in the future,
        /// all currently known roles are mapped to the expected results.
        /// </summary>
        /// <param name="loginType"></param>
        /// <returns>LoginType of role</returns>
        public LoginType StringToLoginType(string loginType)
        {
            if (string.IsNullOrEmpty(loginType))
            {
                return LoginType.None;
            }

            // Trimming and lowercasing make the match insensitive to case and surrounding spaces:
            // " Teacher " becomes "teacher" and maps to Teacher.
            loginType = loginType.Trim().ToLower();

            // Both "user" and "teacher" map to Teacher; any role other than these and "student",
            // such as "admin", falls through to None.
            if (loginType == "user" || loginType == "teacher")
            {
                return LoginType.Teacher;
            }

            if (loginType == "student")
            {
                return LoginType.Student;
            }

            return LoginType.None;
        }

        /// <summary>
        /// Checks if the url is well formed or not.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool IsUrlValid(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                // Null or empty input throws instead of returning false, unlike malformed input
                // below.
                throw new ArgumentException("url cannot be empty or null.", url);
            }

            // Relative URLs such as "/sso?role=teacher" fail here, and HandleUrl logs and ignores
            // them.
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                _logger.DebugFormat("Ignoring URL: '{0}' because it is not well formed.", RemoveQuery(url));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines if the signatures are validOnly validates if not empty nor null for now.
        /// </summary>
        /// <param name="signature"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public bool SsoDetailsAreValid(string signature, string token)
        {
            _logger.Info("validating response details with result: " +
                                (!string.IsNullOrEmpty(signature) && !string.IsNullOrEmpty(token)));
            // This is a presence check only; the signature is not verified against the token here.
            return !string.IsNullOrEmpty(signature) && !string.IsNullOrEmpty(token);
        }

        /// <summary>
        /// Parses out the query string for the response details.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="responseDetails"></param>
        /// <param name="signature"></param>
        /// <param name="role"></param>
        public void ParseUrlForSsoDetails(string url, out string responseDetails, out string signature, out string role)
        {
            // The url is expected to have passed IsUrlValid already, since the Uri constructor
            // throws on malformed input.
            var uri = new Uri(url);
            var parsedParams = QuaviTix.Web.HttpUtility.ParseQueryString(uri.Query);

            // we can be sure these are all lowercase since unity does this for us.
            parsedParams.TryGetValue("responsedetails", out responseDetails);
            parsedParams.TryGetValue("signature", out signature);
            parsedParams.TryGetValue("role", out role);
        }

        /// <summary>
        /// Sets the engine preferences from the sso url.
        /// </summary>
        /// <param name="url"></param>
        public void SetEnginePrefences(string url)
        {
            _logger.Debug("getting query parameters");
            var uri = new Uri(url);
            // The query is parsed again rather than shared with ParseUrlForSsoDetails, so this
            // method needs nothing but the URL.
            var parsedParams = QuaviTix.Web.HttpUtility.ParseQueryString(uri.Query);
            _logger.Info("finished getting query parameters");

            _logger.Debug("getting engine address");
            string engineAddress = null;
            if (parsedParams.TryGetValue("engineaddress", out engineAddress))
            {
                _preferences.SetString("EngineAddress_sync",
                     engineAddress.ToLower().Replace("http://", string.Empty).Replace("https://", string.Empty));
            }
            _logger.Debug("finished getting engine address");

            _logger.Debug("getting https enabled");
            string useSecureConnection = null;
            if(parsedParams.TryGetValue("enablehttps", out useSecureConnection))
            {
                var enabled = false;
                // A value bool.TryParse rejects, such as "yes" or "1", leaves enabled false, so
                // HTTPS is switched off instead of the stored preference being kept.
                bool.TryParse(useSecureConnection, out enabled);
                _preferences.SetBoolean("EnableHttps", enabled);
            }
            _logger.Debug("finished getting https enabled");
       
            _logger.Debug("getting sitecode");
            // Need to check this so it doesn't keep resetting the _sessionData
            string siteCode = null;
            
            // An empty sitecode is treated like a missing one, which leaves the stored site code
            // and the session data untouched.
            if(parsedParams.TryGetValue("sitecode", out siteCode) && !string.IsNullOrEmpty(siteCode))
            {
                _preferences.SetString("CloudSiteCode_sync", siteCode);
                // Session data is reset only after the new site code has been stored.
                _sessionData.Reset();
            }
			_logger.Debug("finsihed getting sitecode");
        }

        /// <summary>
        /// Returns the url without its query string, so that tokens are kept out of the log.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static string RemoveQuery(string url)
        {
            // Null passes through so that the logging in HandleUrl does not throw before
            // IsUrlValid reports the problem.
            if (url == null)
            {
                return null;
            }
            var index = url.IndexOf('?');
            return index < 0 ? url : url.Substring(0, index);
        }
    }
}
