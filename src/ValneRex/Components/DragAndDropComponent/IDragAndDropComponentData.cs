/*
 * Component data for drag and drop: item, additional and target text formats, plus template data
 * for targets and options.
 */
using QuaviTix;
using ValneRex.Components.CommonData;

namespace ValneRex.Components.DragAndDropComponent
{
	public interface IDragAndDropComponentData: IAssessmentComponentData
	{
		CommonData.ITextFormattingData TextFormattingData { get; set; }
		CommonData.ITextFormattingData AdditionalTextFormattingData { get; set; }
		CommonData.ITextFormattingData TargetTextFormattingData { get; set; }
		/// <summary>
		/// TargetOptions and OptionOptions hold item data, not option flags.
		/// </summary>
		IDragAndDropTargetData TargetOptions { get; set; }

		IDragAndDropOptionData OptionOptions { get; set; }

	}
}
