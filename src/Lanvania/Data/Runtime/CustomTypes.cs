namespace Lanvania.Data.Runtime
{
    #region Begin Code
    /// <summary>
    /// Values are stored and exchanged as numbers, so an existing member must keep its number;
    /// numbers 36 and 37 are unused and new members should take a number not already listed.
    /// </summary>
    public enum SkillGroup : short
    {
        /// <summary>
        /// Kept at 0 so that stored records holding this number still map to a name; this is also
        /// the default value of an unset field of this type.
        /// </summary>
        LettersDONOTUSE = 0,
        Comprehension = 1,
        /// <summary>
        /// Kept at 2 for the same reason as the entry at 0; removing it would leave stored records
        /// with a bare number.
        /// </summary>
        PhonemicAwarenessDONOTUSE = 2,
        VocabularyVerbs = 3,
        VocabularyAdjectives = 4,
        VocabularyNouns = 5,
        VideoPhrases = 6,
        LettersUpperCase = 7,
        LettersLowerCase = 8,
        PhonemicAwarenessBlending = 9,
        PhonemicAwarenessDifferentSound = 10,
        PhonemicAwarenessRhyming = 11,
        PhonemicAwarenessSameSound = 12,
        WordFamilyPatterns = 13,
        WordFamilySorting = 14,
        VocabularyAdverbs = 15,
        PhonemesFinalPhoneme = 16,
        PhonemesMeetThePhoneme = 17,
        PhonemesMedialPhoneme = 18,
        PhonemesInitialPhoneme = 19,
        VocabularyPrepositions = 20,
        DecodableWords = 21,
        LetterSounds = 22,
        SightWords = 23,
        Punctuation = 24,
        PhonemesGeneral = 25,
        WordForm = 26,
        Songs = 27,
        DecodableBooks = 28,
        L2Comprehension = 29,
        ReadableBooks = 30,
        GlossaryWords = 31,
        Chants = 32,
        Affixes = 33,
        VocabularyPhrase = 34,
        GrammarLanguageConventions = 35,
        /// <summary>
        /// The numbering jumps from 35 to 38 here, so a loop from 0 to the highest value would meet
        /// numbers that no member carries.
        /// </summary>
        PhonemicAwarenessSegmentation = 38,
        ComprehensionEL = 39,
        ReadingVocabulary = 40,
        SpellRegularWords = 41,
        ReadingB = 42,
        ReadingBB = 43,
        ReadingP = 44,
        SpanishLetterRecognition = 45,
        SpanishSyllables = 46,
        SpanishVocabulary = 47,
        SpanishComprehension = 48,
        SpanishDecoding = 49,
        ContextStrategies = 50,
        ResponseToText = 51,
        AudioToText = 52,
        VowelSounds = 53,
        ClozeComprehension = 54,
        UnderstandingClaims = 55,
        Syllables = 56,
        Contractions = 57,
        CompoundWords = 58,
        DividingMultisyllabicWords = 59,
        Prepositions = 60,
        SpanishCognates = 61,
        TestReadiness = 62,
        SpanishReadingVocabulary = 63,
        SpanishSyllableBlending = 64,
        SpanishSyllableRecognition = 65,
        VocabSelfReport = 66,
        SpanishRhyme = 67,
        SpanishStoryMap = 68,
        ActivityInfo = 69,
        FigurativeLanguage = 70,
        LettersSummary = 71,
        VocabularySummary = 72,
        ListeningComp = 73,
        SpanishCompoundWords = 74,
        IdentifyingFigurativeLanguage = 75,
        SpanishVowelsSounds = 76,
        SpanishPhonemicAwarenessSyllableMatching = 77,
        SpanishLanguageConventionsVerbConjugation = 78,
        IdentifyCauseAndEffect = 79,
        VocabularySorting = 80,
        SpanishHighFrequencyWords = 81,
        SpanishPhonemicAwarenessDeletingSounds = 82,
        SpanishPhonemicAwarenessDeletingSyllables = 83,
        SpanishAcademicVocabulary = 84,
        Alliteration = 85,
        SequencingStory = 86,
        Sorting = 87,
    }

    /// <summary>
    /// The underlying type is byte and every number from 0 to 15 is taken, so the list fills one
    /// hex digit; a sixteenth language would need 0x10.
    /// </summary>
    public enum WrittenLanguage : byte
    {
        /// <summary>
        /// English is 0, so an unset language field reads as English rather than as an error.
        /// </summary>
        English = 0x0,
        Japanese = 0x1,
        Spanish = 0x2,
        ChineseTraditional = 0x3,
        ChineseSimplified = 0x4,
        Korean = 0x5,
        PortugueseBrazil = 0x6,
        French = 0x7,
        HaitianCreole = 0x8,
        Arabic = 0x9,
        Marshallese = 0xA,
        Vietnamese = 0xB,
        Russian = 0xC,
        Tagalog = 0xD,
        Hmong = 0xE,
        Somali = 0xF,
    }

    /// <summary>
    /// Number 4 is not used, so a stored 4 converts to this type without error but has no name.
    /// </summary>
    public enum TerminationMethod : byte
    {
        /// <summary>
        /// Zero is the default, so a record whose ending was never set reads as a normal
        /// completion.
        /// </summary>
        Normal                     = 0, // Activity Ran to Completion
        TimedOut                   = 1,
        Interrupted                = 2,
        UserTerminated             = 3,
        Level2Termination          = 5,
        StoppedOneSessionToRunAnother = 6,
    }

    /// <summary>
    /// The Static namespace holds a copy with the same names and numbers; the two convert to each
    /// other by number, so any change here must be made there too.
    /// </summary>
    public enum StudentLessonStateSatisfiedReason : byte
    {
        StudentAchievement              = 0,     //Software awarded lesson
        BookmarkUtility                 = 1,     //Student awarded lesson (using the "bookmark utility")
        LevelChooser                    = 2,     //Student awarded (and chose) a lesson - placed them into the lesson if history existed
        TestPlacement                   = 3,     //Student satisfied lessons due to tests
        DBUpdate                        = 4,     //Database update software awarded logged-in student.
        GradeLevelChange                = 5,     //Software awarded lesson due to grade level.
        PlacementGradeLevelAdjustment   = 6,     //Software awarded lessons due to a more appropriate grade level deemed by testing.

        //Reserved for future, but is 'StudentAchievement' when used
        SkippedByESL                    = 7,     //Deprecated
        SkippedByEFL                    = 8,     //Deprecated
        SkippedByPretest                = 9,     //Deprecated
        SkippedByPretestPrediction      = 10,    //Deprecated
        SkippedByGradeLevel             = 11,    //Deprecated

        /// <summary>
        /// Numbers 12 to 19 are unused, so a stored value in that range has no name.
        /// </summary>
        SkippedDueToIneligibleLanguage  = 20,
        RemediationExhausted            = 21,

        /// <summary>
        /// One lesson marked satisfied because another was "satisfied" (ex Vocabulary2 -> Vocabulary1)
        /// </summary>
        SatisfiedByAlternateLesson      = 22,
    }

    /// <summary>
    /// There is no member with value 0, so the default of an unset field of this type is not a
    /// named test type.
    /// </summary>
    public enum TestType : int
    {
        /// <summary>
        /// A general test designed to roughly determine placement prior to curriculum instruction
        /// </summary>
        [System.ComponentModel.Description("A general test designed to roughly determine placement prior to curriculum instruction")]
        PlacementTest = 1,

        /// <summary>
        /// A test designed to predict proficiency within a particular sub-section of a specific curriculum area
        /// </summary>
        [System.ComponentModel.Description("A test designed to predict proficiency within a particular sub-section of a specific curriculum area")]
        Pretest = 2,

        /// <summary>
        /// A general test that can be assigned at any time during curriculum instruction
        /// </summary>
        [System.ComponentModel.Description("A general test that can be assigned at any time during curriculum instruction")]
        OnDemandTest = 3,

        /// <summary>
        /// A general test designed to be taken after completing curriculum instruction
        /// </summary>
        [System.ComponentModel.Description("A general test designed to be taken after completing curriculum instruction")]
        PostTest = 4,

        /// <summary>
        /// A test designed to determine retention within a particular sub-section of a specific curriculum area
        /// </summary>
        [System.ComponentModel.Description("A test designed to determine retention within a particular sub-section of a specific curriculum area")]
        RetentionTest = 5,

        /// <summary>
        /// A test designed to determine reading proficiency level.
        /// </summary>
        [System.ComponentModel.Description("A test designed to determine reading proficiency level.")]
        LexileTest = 6,

        /// <summary>
        /// A test designed to measure student growth.
        /// </summary>
        [System.ComponentModel.Description("A test designed to measure student growth.")]
        GrowthTest = 7

    }
    #endregion


}
