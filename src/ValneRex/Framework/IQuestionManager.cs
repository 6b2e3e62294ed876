/*
 * Given a correct-answer count, says whether a next question exists and gives its number, and also
 * exposes an expected-question estimate and the question list for tests.
 */
using System.Collections.Generic;

namespace ValneRex.Framework
{
    public interface IQuestionManager
    {
        List<int> QuestionArrayForTest { get; }

        int EstimateOfExpectedQuestions { get; }

        bool NextQuestionExists(int correctAnswerCount);

        int NextQuestionNumber(int correctAnswerCount);
    }
}
