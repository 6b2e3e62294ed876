/*
 * An assessment item that can be selected, unselected and marked correct.
 */
using ValneRex.Sprites;

namespace ValneRex.Components.CommonData
{
	public interface IAnswer: IAssessmentItem
	{
		bool IsSelected { get; }
		bool IsCorrect { get; }
		void Select();
		void Unselect();
		IButtonSprite TestSelectorButton { get; }
	}
}
