using System;

namespace QuaviTix.Diagnostics
{
	#region SerializableException

	/// <summary>
	/// Wrapper for an exception which can be serialized
	/// </summary>
	public class SerializableException
	{
		#region Fields and Properties

		/// <summary>
		/// The type of the original exception
		/// </summary>
		public string ExceptionType { get; set; }

		/// <summary>
		/// The message of the original exception
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// The stack trace of the original exception
		/// </summary>
		public string StackTrace { get; set; }

		/// <summary>
		/// The inner exception (recursive)
		/// </summary>
		public SerializableException InnerException { get; set; }


		/// <summary>
		/// Contains the .ToString() off the root exception.
		/// </summary>
		public string FullDetails { get; set; }

		#endregion

		#region constructors

		/// <summary>
		/// Only used for serialization
		/// </summary>
		public SerializableException()
		{
		}

		/// <summary>
		/// Creates a new serializable exception based off another exception
		/// </summary>
		/// <param name="e">The exception to create the serializable exception from</param>
		public SerializableException(Exception e, bool root = true)
		{
			// A null e throws NullReferenceException. Type.ToString gives the namespace-qualified
			// name.
			ExceptionType = e.GetType().ToString();
			Message = e.Message;
			StackTrace = e.StackTrace;
			// Only the single InnerException chain is copied, one level per inner exception. Other
			// inner exceptions of an AggregateException survive only in FullDetails.
			InnerException = e.InnerException == null ? null : new SerializableException(e.InnerException, false);

			if (root) // this tostring is expensive, so only do it once, doesn't need to know it's own details
				FullDetails = e.ToString();
		}

		#endregion
	}

	#endregion
}
