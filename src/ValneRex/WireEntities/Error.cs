/*
 * Pairs an integer code with a message typed as object, so the message can hold any value, not
 * only text.
 */
namespace ValneRex.WireEntities
{
	public class Error
	{
		private int code;
		public int Code
		{
			get { return this.code; }
			set { this.code = value; }
		}

		private object message;
		public object Message
		{
			get { return this.message; }
			set { this.message = value; }
		}
	}
}
