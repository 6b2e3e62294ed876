/*
 * Parses an OAuth token response and exposes the token, user and role. Token state lives in static
 * fields, so every instance reads and writes the same values. The parsed dictionary behind the
 * indexer belongs to the instance that called ParseJson.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    public class OAuthTokenInfo : IAuthenticationInfo, IOAuthTokenInfo
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        private static string _accessToken;
        private static string _refreshToken;
        private static string _username;
        private static TimeSpan _expiresIn;
        private static DateTime _issueTime;
        private static bool _isStudentLoggedIn;

        Dictionary<string, object> _jsonDictionary;

        public OAuthTokenInfo(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public string AccessToken {
            get { return _accessToken; }
            private set { _accessToken = value; }
        }

        public bool IsStudentLoggedIn
        {
            get { return _isStudentLoggedIn; }
            set { _isStudentLoggedIn = value; }
        }

        public string Username {
            get { return _username; }
            private set { _username = value; }
        }

        public string RefreshToken {
            get { return _refreshToken; }
            private set { _refreshToken = value; }
        }

        public DateTime IssueTime {
            get { return _issueTime; }
            private set { _issueTime = value; }
        }

        public TimeSpan ExpiresIn {
            get { return _expiresIn; }
            private set { _expiresIn = value; }
        }

        /// <summary>
        /// Requires access_token, refresh_token, username, role and expires_in; a missing key
        /// throws KeyNotFoundException from the dictionary lookup.
        /// </summary>
        public void ParseJson(string json)
        {
            _jsonDictionary = _dynamicDataProvider.GetFromJson<Dictionary<string, object>>(json);
            AccessToken = _jsonDictionary["access_token"].ToString();
            RefreshToken = _jsonDictionary["refresh_token"].ToString();
            Username = _jsonDictionary["username"].ToString();
            // The role must equal Student exactly, including case.
            IsStudentLoggedIn = _jsonDictionary["role"].ToString() == "Student";
            _isStudentLoggedIn = _jsonDictionary["role"].ToString() == "Student";
            // expires_in is read as whole seconds; for example 3600 gives a one-hour TimeSpan.
            ExpiresIn = TimeSpan.FromSeconds(Convert.ToInt32(_jsonDictionary["expires_in"]));
            // IssueTime is the local time of parsing, not a value taken from the response.
            IssueTime = DateTime.Now;
        }

        public string this[string key]
        {
            // Returns null for keys absent from the response this instance last parsed.
            get { return _jsonDictionary.ContainsKey(key) ? _jsonDictionary[key].ToString() : null; }
        }

        public string LoggedInUser
        {
            get
            {
                return Username;
            }
        }

        public void Reset()
        {
            // Username is not cleared here, so LoggedInUser keeps returning the last name.
            AccessToken = null;
            RefreshToken = null;
            IssueTime = DateTime.MinValue;
            ExpiresIn = TimeSpan.Zero;
            IsStudentLoggedIn = false;
        }
    }
}
