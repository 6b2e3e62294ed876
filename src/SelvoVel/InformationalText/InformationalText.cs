/*
 * Defines three EventArgs types, each carrying one settable value to event handlers.
 */
using System;
using ValneRex;

namespace SelvoVel.InformationalText
{
	public class TitleEventArgs : EventArgs
	{
		public string Title {
			get;set;
		}
	}

	public class SubTitleEventArgs : EventArgs
	{
		public string SubTitle {
			get;set;
		}
	}

	public class PageNumberEventArgs : EventArgs
	{
		/// <summary>
		/// Any int is accepted, zero or negative included; nothing checks the range.
		/// </summary>
		public int PageNumber {
			get;set;
		}
	}
}
