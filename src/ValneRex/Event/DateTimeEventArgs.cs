/*
 * Event data holding a single settable DateTime.
 */
using System;

namespace ValneRex.Event
{
	public class DateTimeEventArgs : EventArgs
	{
		public DateTime DateTime { get; set; }

		public DateTimeEventArgs(DateTime dateTime)
		{
			this.DateTime = dateTime;
		}
	}
}
