using QuaviTix.DynamicDataPOCOs;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Framework;

namespace SelvoVel.ActivityTemplates.AssessmentTemplate
{
    /// <summary>
    /// The assessment template's settings from its activity file: the kind of assessment, its
    /// component, the instruction sets of its parts and what the review shows. A part without its
    /// instruction set (null) is skipped.
    /// </summary>
    public class AssessmentActivityData
    {
        public AssessmentType AssessmentType { get; set; }
        public IAssessmentComponentData AssessmentComponentData { get; set; }
        public IReviewComponentData ReviewComponentData { get; set; }
        public DisplayReviewType DisplayReviewType { get; set; }
        public string Background { get; set; }
        public string LetsGoAudio { get; set; }
        public InstructionSet IntroInstructionSet { get; set; }
        public InstructionSet AssessmentInstructionSet { get; set; }
        public InstructionSet ReviewInstructionSet { get; set; }
        public InstructionSet RewardInstructionSet { get; set; }
        public CommonTemplateActivityData CommonTemplateActivityData { get; set; }
    }
}
