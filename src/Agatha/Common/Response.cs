/*
 * Base data-contract response carrying exception details, an exception type and a cache flag.
 */
using System.Runtime.Serialization;

namespace Agatha.Common
{
	[DataContract]
	public class Response
	{
		#region Properties

		[DataMember]
		public ExceptionInfo Exception { get; set; }

		[DataMember]
		public ExceptionType ExceptionType { get; set; }


		[DataMember]
		public bool IsCached { get; set; }

		#endregion

		#region Public Methods and Operators


		public Response GetShallowCopy()
		{
			// MemberwiseClone copies field references, so the copy shares the same ExceptionInfo
			// instance.
			return (Response)MemberwiseClone();
		}

		#endregion
	}
}
