/*
 * Authentication info that always reports a logged-in student with the fixed user name "Mercury".
 */
using UnityEngine;
using Lanvania.Framework.ServerCommunication;

public class TestStudentAuthenticationInfo : IAuthenticationInfo
{
	public TestStudentAuthenticationInfo()
	{}
	
	#region IAuthenticationInfo implementation
	public bool IsStudentLoggedIn
	{
		get { return true; }
	}

	public string LoggedInUser
	{
		get { return "Mercury"; }
	}
	#endregion
}
