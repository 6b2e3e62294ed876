namespace ValneRex.Components.MovingClickableObjectsComponent
{
	/// <summary>
	/// Defines a single sequential action.
	/// </summary>
	public interface ISequentialAction
	{
		/// <summary>
		/// An action is named, takes an optional integer parameter, and says whether to go on to
		/// the next action.
		/// </summary>
		string ActionName
		{
			get;
			set;
		}

		int? ActionParameter
		{
			get;
			set;
		}

		bool GoToNextAction
		{
			get;
			set;
		}
	}
}
