/*
 * Stores the test questions passed to its constructor in a private array.
 */
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
	public class TestQuestionSet
	{
		private readonly TestQuestion[] _questions;

		public TestQuestionSet(params TestQuestion[] questions)
		{
			_questions = questions;
		}
	}
}
