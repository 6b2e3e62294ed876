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
		CorrentOn2ndAttempt,
		Wrong,
		ActiveIncorrect,
		Close,
		Failed,
		FirstTry,
		Focus,
		IncorrectFirstIncorrect,
		PartiallyPassed,
		Passed,
		SecondTry,
		Checked,
		CorrectOnSecondAttempt,
		Error,
		Filled,
		IncorrectCurrentIssue,
		IncorrectSingle,
		NeedsImprovement,
		OnePlay,
		Pending,
		Sad,
		Yellow,
		Attempted,
		Blue,
		CORRECT_ON_2ND,
		Collected,
		Correct2,
		CorrectAfterIncorrect,
		CorrectAfterOneError,
		CorrectAfterOneTry,
		CorrectAfterTwoTries,
		CorrectAfterTwoTry,
		CorrectAfterWrongAnswer,
		CorrectSecondTry,
		CorrectWithErrors,
		CorrectWithNoErrors,
		Dim,
		Dimmed,
		Fail,
		Good,
		Green,
		Happy,
		Highlighted,
		IncorrectMultiple,
		IncorrectPersisted,
		NeedsHelpGetting,
		NeedsHelpGettingCorrect,
		OhNo,
		Partial,
		Pass,
		Repaired,
		Repeat,
		Required,
		TwoIncorrectAttemps,
		NEUTRAL = Neutral,
		CORRECT = Correct,
		INCORRECT = Incorrect
	}
}
