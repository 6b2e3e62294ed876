/*
 * Copies an activity question's attempt number, question number and response into a new
 * ResponseData, which the engine conversion uses to build completed-activity scoring.
 */
using Lanvania.Business.Model;
using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    public static class PercentageDataExtensions
    {
        public static ResponseData ToResponseData(this ActivityQuestionInfo activityQuestionInfo)
        {
            return new ResponseData { AttemptNumber = activityQuestionInfo.AttemptNumber, QuestionNumber = activityQuestionInfo.QuestionNumber, Response = activityQuestionInfo.Response };
        }
    }
}
