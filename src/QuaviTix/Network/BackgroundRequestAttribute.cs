using System;

namespace QuaviTix.Network
{
    /// <summary>
    /// Denotes whether a Request is sent in the background when MakeBackgroundRequest is called.
    /// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class BackgroundRequestAttribute : Attribute
	{}
}
