using System;

namespace Lanvania.Framework.ServerCommunication
{
	/// <summary>
	/// OAuth token state; IssueTime plus ExpiresIn gives the expiry, so a token issued at 10:00
	/// that expires in 3600 seconds is valid until 11:00.
	/// </summary>
	public interface IOAuthTokenInfo : IAuthenticationInfo
	{
		string AccessToken { get; }

		string RefreshToken { get; }

		DateTime IssueTime { get; }

		TimeSpan ExpiresIn { get; }

		/// <summary>
		/// Sets AccessToken, RefreshToken, and ExpiresIn (which throw if the Json does not contain the data).
		/// </summary>
		/// <param name="json">Json.</param>
		void ParseJson(string json);

		/// <summary>
		/// Access to the Json data in the form of a Dictionary.
		/// </summary>
		/// <param name="key">Key.</param>
		string this[string key]{ get; }

		/// <summary>
		/// Reset this instance.
		/// </summary>
		void Reset();
	}
}
