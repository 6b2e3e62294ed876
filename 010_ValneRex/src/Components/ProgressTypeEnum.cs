using System;

namespace ValneRex.Components
{
	/// <summary>
	/// Progress type.
	/// </summary>
	public enum ProgressType
	{
		/// <summary>
		/// The none.
		/// </summary>
		None,
		/// <summary>
		/// The dots.
		/// </summary>
		Dots,
		/// <summary>
		/// The bar.
		/// </summary>
		Bar,
		/// <summary>
		/// The custom.
		/// </summary>
		Custom
	}
	
	/// <summary>
	/// Progress status.
	/// </summary>
	public enum ProgressStatus
	{
		/// <summary>
		/// The neutral.
		/// </summary>
		Neutral,
		/// <summary>
		/// The correct.
		/// </summary>
		Correct,
		/// <summary>
		/// The incorrect.
		/// </summary>
		Incorrect,
		/// <summary>
		/// The correnton2 ndattempt.
		/// </summary>
		CorrentOn2ndAttempt
	}
}
