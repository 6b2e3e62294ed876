using System;
using System.Collections.Generic;


namespace ValneRex.Components.MovingClickableObjectsComponent
{
	/// <summary>
	/// Defines an interface for controlling the behavior of objects.
	/// </summary>
	public interface ISequentialActionManager: IDisposable
	{
		/// <summary>
		/// Occurs when done completing all actions.
		/// </summary>
		event EventHandler<EventArgs> CompletedAllActions;

		/// <summary>
		/// Gets or sets the on object.
		/// </summary>
		/// <value>
		/// The on object.
		/// </value>
		IMovingClickableObject OnObject{ get; set; }

		/// <summary>
		/// Adds the sequential action to the stored buffer of actions to execute.
		/// </summary>
		/// <param name='action'>
		/// Action.
		/// </param>
		void AddSequentialAction(ISequentialAction action);
		/// <summary>
		/// Adds actions in the order they are enumerated, as repeated AddSequentialAction calls
		/// would.
		/// </summary>
		void AddRangeOfSequentialActions(IEnumerable<ISequentialAction> actions);

		/// <summary>
		/// Executes the sequence of actions.
		/// </summary>
		void ExecuteSequenceOfActions();
	}
}
