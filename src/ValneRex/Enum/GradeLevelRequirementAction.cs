/*
 * Says whether a lesson plays, is skipped or is paused; PlayLesson is 0 and the default.
 */
namespace ValneRex.Enum
{
    public enum GradeLevelRequirementAction
    {
        PlayLesson = 0,
        SkipLesson = 1,
        PauseLesson = 2
    }
}
