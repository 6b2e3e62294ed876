namespace ValneRex.Components
{
		/// <summary>
		/// Represents the press types for an option.  This can be used throughout
		/// the press events to determine which event is being triggered.
		/// </summary>
		public enum PressType
		{
				/// <summary>
				/// Is it begining of press.  This generally happens when the user has pressed
				/// the option for the first time (mouse has first clicked down).
				/// </summary>
				PressBegin,

				/// <summary>
				/// Is it end of press.  This generally happens when the mouse has been released off the
				/// option, or dragged off of the option.
				/// </summary>
				PressEnded,

				/// <summary>
				/// Is it pressed.  This indicates that the mouse down -> mouse up combination was successful
				/// and the option has been pressed.
				/// </summary>
				Pressed
		}
}
