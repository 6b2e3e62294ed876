/*
 * Holds one recorded response for an activity question: the attempt number, the question number
 * and the response value, each stored as a short.
 */
namespace ValneRex.Framework
{
	public class ActivityQuestionInfo
	{
		public short AttemptNumber { get; set; }
		public short QuestionNumber { get; set; }
		public short Response { get; set; }

		public ActivityQuestionInfo()
		{

		}

		public ActivityQuestionInfo(short attemptNumber, short questionNumber, short response)
		{
			AttemptNumber = attemptNumber;
			QuestionNumber = questionNumber;
			Response = response;
		}
	}
}
