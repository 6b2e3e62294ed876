/*
 * Flags and layout settings shared by assessment components: check mark use, audio on click,
 * graying on incorrect, shuffling, scoring, and rectangle layout.
 */
using QuaviTix;

namespace ValneRex.Components.CommonData
{
	public interface IAssessmentComponentOptionsData
	{
		bool EndAssessmentOnIncorrect { get; set; }
		bool UseCheckMark { get; set; }
		/// <summary>
		/// Nullable, so the check mark location may be left unset.
		/// </summary>
		Point? CheckMarkLocation { get; set; }
		bool PlayTargetAudioOnClick { get; set;}
		bool PlayOptionAudioOnClick { get; set;}
		bool GrayAndDisableOptionsOnIncorrect { get; set;}
		bool ShuffleAnswers { get; set; }
		bool EachOptionAsQuestion { get; set; }
		bool ScoreAgainstOptionSkills { get; set; }
		bool LayoutInRectangle { get; set; }
		bool CenterItemsInRectangle { get; set; }
		int MaxItemColumns {get;set;}
		Rect OptionsRect { get; set; }
		Rect TargetsRect { get; set; }
	}
}
