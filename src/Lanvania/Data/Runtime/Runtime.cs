namespace Lanvania.Data.Runtime
{

    /// <summary>
    /// Disabled is a user type rather than a separate flag, so a disabled account no longer reads
    /// as an administrator or a teacher.
    /// </summary>
    public enum UserType : byte
    {
        /// <summary>
        /// Administrator is 0, so an unset user type reads as an administrator.
        /// </summary>
        Administrator = 0,
        Teacher       = 1,
        Disabled      = 2,
    }

    /// <summary>
    /// Numbers 3, 21, 23 and 34 to 46 have no member, and there is no 0, so an unset strand field
    /// holds a value with no name.
    /// </summary>
    public enum Strand : short {
        FirstTimeUserStrand = 1,
        EndOfLevelStrand = 2,
        LetterRecognitionStrand = 4,
        Level2ChantsStrand = 5,
        Level2PhonemicAwarenessStrand = 6,
        Level2VocabularyStrand = 7,
        Level2WordRecReadingStrand = 8,
        ListeningComprehensionStrand = 9,
        PhonemicAwarenessStrand = 10,
        SpeechConversationStrand = 11,
        SpeechSongsAndChantsStrand = 12,
        VocabularyStrand = 13,
        Level2GrammarStrand = 14,
        Grade1ReadingStrand = 15,
        Grade2ReadingStrand = 16,
        Grade3ReadingStrand = 17,
        Grade4ReadingStrand = 18,
        Grade5ReadingStrand = 19,
        Grade6ReadingStrand = 20,
        ListeningComprehensionForEnglishLearnersStrand = 22,
        GradeLevelPlacementStrand = 24,
        OnDemandTestStrand = 25,
        SpanishStrand1 = 26,
        TestStrand1 = 27,
        LetterRecognitionForOlderStudentsStrand = 28,
        CommunicationTestStrand1 = 29,
        ClaimsStrand = 30,
        LexileTestStrand = 31,
        FigurativeLanguageStrand = 32,
        GrowthTestStrand = 33,
        UniversalScreenerStrand1 = 47,
        HasPlayedDatasetTestStrand = 48,
    }

    /// <summary>
    /// There is no member at 0, so the default value of this type names no column.
    /// </summary>
    public enum StudentHistoryColumn : byte
    {
        FirstName        = 1,
        LastName         = 2,
        NickName         = 3,
        StudentNumber    = 4,
        FirstLanguage    = 5,
        WrittenLanguage  = 6,
        GradeLevel       = 7,
        AccountName      = 8,
    }

    /// <summary>
    /// Each member's number is its hex code, 0x00 to 0x03; Mastery is 0, so an unset skill type
    /// reads as Mastery.
    /// </summary>
    public enum SkillType : byte
    {
        /// <summary>
        /// Inference from general context of activities. Once satisfied, we assume that the
        /// skill score is correct across the board. Think 'Mastery' test.
        /// </summary>
        Mastery = 0x00,

        /// <summary>
        /// Inference from general context of activities. As the activity is presented more
        /// the possibility for (10) more scores. This allows for the scoring manager to have a vote
        /// and scale up the score as the correct responses are collected. The scale will be
        /// incremental, meaning if 7 of 10 is needed for this skill to have a good score with
        /// respect to the meaning of the skill.
        /// </summary>
        Percentage = 0x01,

        /// <summary>
        /// This skill is a 'counter' for which any activity that references this skill will
        /// increment by 1 or 2 or 3, depending on configuration in the lesson. This is used
        /// primarily as references for evaluations and not necessarily scored one way or the other.
        /// </summary>
        Counted = 0x02,

        /// <summary>
        /// This is a skill for non-tracking of data. When activities are set to this skill, they
        /// will only be used for context.
        /// </summary>
        NonAssessed = 0x03,
    }


}
