using System;
using System.Text;

namespace Lanvania.Framework.ServerCommunication
{
    /// <summary>
    /// Used to store information retrieved from a sitecode.  This will be shared by Engine and the website.  
    /// Currently, the Website produces the site code in the form 'SiteCode@MachineName'.
    /// The job of Engine is to parse out the Site code and use 'SiteCode' in its calls to the Cloud.
    /// </summary>
    public class SiteCodeInfo
    {
        public SiteCodeInfo()
        {
        }

        /// <summary>
        /// The site code (without the environment).
        /// </summary>
        public string SiteCode { get; set; }

        /// <summary>
        /// The environment.
        /// </summary>
        public string EnvironmentPrefix { get; set; }

        /// <summary>
        /// Parse out the site code.
        /// </summary>
        /// <param name="siteCodeString">The site code.</param>
        /// <returns>Returns a <see cref="SiteCodeInfo"/>.</returns>
        public static SiteCodeInfo Parse(string siteCodeString)
        {
            // Null input throws. "ABC@dev" gives SiteCode "ABC" and EnvironmentPrefix "dev". "ABC"
            // gives an empty prefix. "@dev" gives an empty SiteCode. Two or more '@' throw.
            var items = siteCodeString.Split('@');
            if (items.Length > 2)
            {
                throw new ArgumentException(string.Format("SiteCode '{0}' has more than one @", siteCodeString));
            }

            return new SiteCodeInfo { SiteCode = items[0], EnvironmentPrefix = items.Length > 1 ? items[1] : string.Empty };
        }

        /// <summary>
        /// Formats the SiteCodeInfo to its string representation.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(SiteCode);
            // An empty prefix omits the '@'. So "ABC@" parses and then formats back as "ABC".
            if (!string.IsNullOrEmpty(EnvironmentPrefix))
            {
                sb.Append("@");
                sb.Append(EnvironmentPrefix);
            }

            return sb.ToString();
        }
    }
}
