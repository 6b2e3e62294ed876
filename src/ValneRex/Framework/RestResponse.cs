namespace ValneRex.Framework
{
	/// <summary>
	/// A wrapper for the response to a REST request.
	/// </summary>
	public class RestResponse
	{
		/// <summary>
		/// Set separately from StatusCode; nothing here keeps the two consistent.
		/// </summary>
		public bool IsSuccess { get; set; }
		public int StatusCode { get; set; }
		public string Content { get; set; }
		public string ErrorDetails { get; set; }
		public System.Collections.Generic.Dictionary<string, string> Headers { get; set; }
	}
}
