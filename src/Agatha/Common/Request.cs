/*
 * Abstract, memberless data-contract base class for request messages.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace Agatha.Common
{
	[DataContract]
	public abstract class Request
	{
	}
}
