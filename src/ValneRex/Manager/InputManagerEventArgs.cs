using System;

namespace ValneRex.Manager
{
	public class ProtectedKeysToggledEventArgs : EventArgs
	{
		public bool NewValue { get; set; }
	}

	/// <summary>
	/// Carries how many times the page has timed out.
	/// </summary>
	public class TimedOutEventArgs : EventArgs
	{
		private int _times;
        
		/// <summary>
		/// how often we timed out for this page
		/// </summary>
		public int Times
		{
			get { return _times; }
			set { _times = value; }
		}


	}
}
