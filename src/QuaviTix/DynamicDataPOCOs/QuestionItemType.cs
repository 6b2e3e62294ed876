/*
 * Labels question items; members number implicitly from 0, so a default value is Question, not
 * Unknown.
 */
namespace QuaviTix.DynamicDataPOCOs
{
    public enum QuestionItemType
    {
        Question,
        Answer,
        CorrectChoice,
        DistractorChoice,
        Scaffolding,
        Unknown,
        SkillName,
        DatasetName,
        TargetWord,
        Stem
    }
}
