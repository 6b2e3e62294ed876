/*
 * Kinds of sequencing choice and node, each with an explicit value from 0 to 34 with no gaps or
 * repeats. A stored number therefore maps to exactly one member, and a new member needs an unused
 * value to keep that true.
 */
namespace ValneRex.Enum
{
    public enum SequenceChoiceType
    {
        StrandChoice = 0,
        LessonChoice = 1,
        PostStrand = 2,
        PostLesson = 3,
        PostActivity = 4,
        ActivityNode = 5,
        EndLessonNode = 6,
        EvaluationNode = 7,
        GetActivitySavedDataNode = 8,
        LessonNode = 9,
        ReviewMenuNode = 10,
        SetActivitySavedDataNode = 11,
        SkillMasteryNode = 12,
        SpokenLanguageNode = 13,
        YieldNode = 14,
        /// <summary>
        /// Error sits at 15 among the node kinds, not at 0, so a default value reads as
        /// StrandChoice.
        /// </summary>
        Error = 15,
        LessonEvaluation = 16,
        Daily = 17,
        SetTheStage = 18,
        BookmarkUtility = 19,
        SessionStart = 20,
        TestResponse = 21,
        TestQuestionChoice = 22,
        TestPlacement = 23,
        AgeNode = 24,
        LessonStateNode = 25,
        Placement = 26,
        DBUpdate = 27,
        AdaptiveTestMasteryNode = 28,
        GetConfigurationValueNode = 29,
        HasTakenTestNode = 30,
        MarkLessonsNode = 31,
        MDTPredictionNode = 32,
        TestEvaluationNode = 33,
        TestNode = 34,
    };
}
