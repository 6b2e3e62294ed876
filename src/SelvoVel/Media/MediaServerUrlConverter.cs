/*
 * Rewrites a media server URL into an https address on port 443 under media.example. It tries, in
 * order, an existing https URL, an IPv4 address, a general host name, and finally any string
 * without spaces, and throws for anything else.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace SelvoVel.Media
{
    public class MediaServerUrlConverter
    {
        public readonly Regex IpBasedMediaServer = new Regex(@"(http://)?(\d\d?\d?)\.(\d\d?\d?)\.(\d\d?\d?)\.(\d\d?\d?)(?:\:(\d+))?((?:/\w+)+/?)?");
        public readonly Regex GeneralUrlRegex = new Regex(@"^(https?://)?([\da-z\.-]+)(?:\.([a-z\.]{2,6}))?(?:\:(\d+))?([/\w\.-]*)?/?$");

        /// <summary>
        /// Convert an HTTP based media server URL to an HTTPS based one.
        /// This conversion should be exclusiely used for media servers
        /// and should not be used for arbitrary HTTP URLs.
        /// </summary>
        public string ConvertHttpMediaServerToHttps(string httpUrl)
        {
            if (httpUrl.StartsWith("https://"))
            {
                return httpUrl;
            }

            var match = IpBasedMediaServer.Match(httpUrl);

            if (match.Success)
            {
                return string.Format("https://{0}-{1}-{2}-{3}.media.example:443{4}",
                                     match.Groups[2].Value, match.Groups[3].Value, match.Groups[4].Value,
                                     match.Groups[5].Value, match.Groups[7].Value);
            }

            match = GeneralUrlRegex.Match(httpUrl);

            if (match.Success)
            {
                var stringBuilder = new StringBuilder();

                stringBuilder.Append("https://").Append(match.Groups[2].Value.Replace(".", "-"));

                if (!string.IsNullOrEmpty(match.Groups[3].Value))
                {
                    stringBuilder.Append("-").Append(match.Groups[3].Value);
                }

                stringBuilder.Append(".media.example:443").Append(match.Groups[5].Value);

                return stringBuilder.ToString();
            }

            // Anything else without spaces, such as a host with uppercase letters, only has its
            // scheme switched to or prefixed with https, keeping its host and port.
            if (!httpUrl.Contains(" ")) {
                if (httpUrl.StartsWith("http://"))
                {
                    return httpUrl.Replace("http://" , "https://");
                }
                return "https://" + httpUrl;
                
            }

            throw new ArgumentException(string.Format("Argument {0} does not look like a url. Can't convert it.", httpUrl));
        }
    }
}
