using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.CommonData
{
    /// <summary>
    /// This is a Question in a multiple-choice AssessmentComponent
    /// </summary>
    public class QuestionItemData : AssessmentItemData, IQuestionData
    {

    }
}
