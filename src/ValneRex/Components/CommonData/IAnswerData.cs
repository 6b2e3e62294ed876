/*
 * Item data for an answer, adding only whether it is correct.
 */
namespace ValneRex.Components.CommonData
{
	public interface IAnswerData: IAssessmentItemData
	{
		bool IsCorrect { get; }
	}
}
