/*
 * Placement and size of a component plus its shared option flags.
 */
using QuaviTix;

namespace ValneRex.Components.CommonData
{
	public interface IAssessmentComponentData
	{
		Point Location { get; set; }

		Point Size { get; set; }

		IAssessmentComponentOptionsData ComponentOptionsData { get; set; }
	}
}
