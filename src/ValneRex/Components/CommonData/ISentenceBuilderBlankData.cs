/*
 * Target data for a sentence blank: text and audio names around it.
 */
using QuaviTix;

namespace ValneRex.Components.CommonData
{
	public interface ISentenceBuilderBlankData: IDragAndDropTargetData
	{
		string BeforeBlank { get; set; }
		string AfterBlank { get; set; }
		string AfterAudio { get; set; }
		string BeforeAudio { get; set; }
	}
}
