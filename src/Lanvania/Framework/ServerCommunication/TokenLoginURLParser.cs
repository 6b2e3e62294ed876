/*
 * Reads a teacher token from the query string of an absolute URL, base64-decodes it, and stores
 * the bytes in the teacher session data. Several inputs are ignored and leave any stored token
 * unchanged: a null, malformed or relative URL, a URL with no "teachertoken" parameter, and a
 * token that is not valid base64.
 */
namespace Lanvania.Framework.ServerCommunication
{
    using ValneRex.Framework;

    using Uniject;
    using System.Collections.Generic;
    using QuaviTix.Web;
    using System;

    public class TokenLoginURLParser : IUrlHandler
    {

        private readonly ITeacherSessionData _teacherSessionData;
        private readonly ILogger _logger;


        public TokenLoginURLParser(ILogger logger, ITeacherSessionData teacherSessionData)
        {
            this._teacherSessionData = teacherSessionData;
            this._logger = logger;
        }

        public void HandleUrl(string url)
        {
            if (url == null || !Uri.IsWellFormedUriString(url, UriKind.Absolute))
                return;
            Dictionary<string, string> parseQueryString = HttpUtility.ParseQueryString(new Uri(url).Query);
            string teacherTokenString;
            parseQueryString.TryGetValue("teachertoken", out teacherTokenString);
            _logger.Debug("parsed data " + parseQueryString + " and " + (teacherTokenString != null ? "a teacher token" : "no teacher token"));
            if (teacherTokenString == null)
                return;
            // Base64 text can contain '+', which query-string decoding commonly turns into a
            // space; putting the '+' back lets the decode succeed.
            teacherTokenString = teacherTokenString.Replace(" ", "+");
            try
            {
                _teacherSessionData.Token = Convert.FromBase64String(teacherTokenString);
            }
            catch (FormatException)
            {
                _logger.Debug("Ignoring teacherToken because it could not be parsed");
            }
        
        }
    }
}
