using System.ComponentModel;

namespace Lanvania.Data.Static
{
    /// <summary>
    /// Used to specify Activity GradeLevels
    /// </summary>
    public enum ContentLevel : byte
    {
        /// <summary>
        /// Used to ensure that this value has been set
        /// at design so it won't used inadvertantly.
        /// </summary>
        None = 0,
        /// <summary>
        /// None at 0 exists so that a level left unset can be told apart from Level1.
        /// </summary>
        Level1 = 1,
        Level2 = 2,
        /// <summary>
        /// All is a value of its own, 3, and not Level1 combined with Level2 as flags; bitwise
        /// tests against it will not work.
        /// </summary>
        All = 3,
        /// <summary>
        /// Spanish follows All at 4, so the numbers do not rise in level order.
        /// </summary>
        Spanish = 4
    }

    /// <summary>
    /// Each value names the comparison a check applies; Equal is 0, so an unset criterion means an
    /// equality check.
    /// </summary>
    public enum EvaluationCriteria : byte
    {
        Equal = 0x00,
        LessThan = 0x01,
        LessThanOrEqual = 0x02,
        GreaterThan = 0x03,
        GreaterThanOrEqual = 0x04,
    }

    /// <summary>
    /// MostRecentSkillScores is 0, so a setting left unset uses the most recent skill scores.
    /// </summary>
    public enum ScoreUseAlgorithm : byte
    {
        MostRecentSkillScores = 0,
        MostRecentActivityDatasetSkillScores = 1,
    }

    /// <summary>
    /// Numbered from 1, unlike SkillType whose Mastery is 0 and Percentage 1; converting between
    /// the two by number maps Mastery to Percentage.
    /// </summary>
    public enum TestScoreType : int
    {
        Mastery = 1,
        Percentage = 2,
    }
    
    /// <summary>
    /// DoesNotScore is 0, so an activity left unset is treated as not scoring.
    /// </summary>
    public enum ActivityScoringClassification : byte
    {
        DoesNotScore = 0x00,
        Scores = 0x01,
        SpecialCase = 0x02
    }

    /// <summary>
    /// No numbers are given, so the members take 0 and 1 by position; inserting a member above
    /// Played changes its stored number.
    /// </summary>
    public enum PrerequisiteType : byte
    {
        PassedOrREOS,
        Played
    }

    /// <summary>
    /// A match of Lanvania.Data.Runtime.StudentLessonStateSatisfiedReason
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

        SkippedDueToIneligibleLanguage  = 20,
        RemediationExhausted            = 21,

        /// <summary>
        /// One lesson marked satisfied because another was "satisfied" (ex Vocabulary2 -> Vocabulary1)
        /// </summary>
        SatisfiedByAlternateLesson      = 22,
    }

    /// <summary>
    /// These numbers form their own list and are not the same as the satisfied reason numbers;
    /// SatisfiedByAlternateLesson is 4 here but 22 there, so never cast one to the other.
    /// </summary>
    public enum LessonStateCriteria : byte
    {
        PassedOnFirstAttempt = 0,
        Satisfied = 1,
        SkippedByTestPlacement  = 2,
        SatisfiedByGradeLevel   = 3,

        SatisfiedByAlternateLesson      = 4,
        SkippedByPretest                = 5,

        Played = 6,
        EverFailed = 7,
    }

    /// <summary>
    /// The Description texts are what a reader sees; changing a member's name leaves that text as
    /// it is.
    /// </summary>
    public enum MarkLessonsFlowType : byte
    {
        /// <summary>
        /// ContinueLesson is 0, so a node with no flow type set keeps going inside the current
        /// lesson.
        /// </summary>
        [Description("Follows the connector to the next node in the current lesson")]
        ContinueLesson = 0,

        [Description("Normal end of lesson behavior for the current lesson")]
        EndLessonWithYield = 1,

        [Description("Continue to the next available lesson in the current strand without yielding to another strand")]
        EndLessonWithoutYield = 2
    }

    /// <summary>
    /// Number 12 is not used; stored node types that read 12 convert without error but have no
    /// name.
    /// </summary>
    public enum NodeType : byte
    {
        ActivityNode                =  0,
        AgeNode                     =  1,
        EndLessonNode               =  2,
        EvaluationNode              =  3,
        GetActivitySavedDataNode    =  4,
        LessonNode                  =  5,
        LessonStateNode             =  6,
        ReviewMenuNode              =  7,
        SetActivitySavedDataNode    =  8,
        SkillMasteryNode            =  9,
        SpokenLanguageNode          = 10,
        YieldNode                   = 11,
        GetConfigurationValueNode   = 13,
        TestNode                    = 14,
        MDTPredictionNode           = 15,
        TestEvaluationNode          = 16,
        HasTakenTestNode            = 17,
        MarkLessonsNode             = 18,
        ExperimentNode              = 19,
        ClientCanPlayDatasetNode    = 20,
        HasPlayedDatasetNode        = 21,
        GradeRangeNode              = 22,
    }

    /// <summary>
    /// None at 0 marks an activity whose purpose was never set.
    /// </summary>
    public enum ActivityPurpose : byte
    {
        None = 0x00,
        Practice = 0x01,
        Teach = 0x02,
        Assess = 0x03,
        SupplementalExposure = 0x04,
        ChosenFromReviewMenu = 0x05
    }

    /// <summary>
    /// None at 0 means no staging; TakeATest at 8 is the last value.
    /// </summary>
    public enum SetTheStageType : byte
    {
        None            = 0x00,
        LibraryWords    = 0x01,
        LibraryLetters  = 0x02,
        ConcertHall     = 0x03,
        StartTheDay     = 0x04,
        BookNook        = 0x05,
        GameRoom        = 0x06,
        ArtGallery      = 0x07,
        TakeATest       = 0x08
    }

    /// <summary>
    /// This list mirrors the Runtime TestType with the same numbers and texts; a change to one must
    /// be made in the other.
    /// </summary>
    public enum TestType : int
    {
        /// <summary>
        /// A general test designed to roughly determine placement prior to curriculum instruction
        /// </summary>
        [Description("A general test designed to roughly determine placement prior to curriculum instruction")]
        PlacementTest   = 1,

        /// <summary>
        /// A test designed to predict proficiency within a particular sub-section of a specific curriculum area
        /// </summary>
        [Description("A test designed to predict proficiency within a particular sub-section of a specific curriculum area")]
        Pretest         = 2,

        /// <summary>
        /// A general test that can be assigned at any time during curriculum instruction
        /// </summary>
        [Description("A general test that can be assigned at any time during curriculum instruction")]
        OnDemandTest    = 3,

        /// <summary>
        /// A general test designed to be taken after completing curriculum instruction
        /// </summary>
        [Description("A general test designed to be taken after completing curriculum instruction")]
        PostTest        = 4,

        /// <summary>
        /// A test designed to determine retention within a particular sub-section of a specific curriculum area
        /// </summary>
        [Description("A test designed to determine retention within a particular sub-section of a specific curriculum area")]
        RetentionTest   = 5,

        /// <summary>
        /// A test designed to determine reading proficiency level.
        /// </summary>
        [Description("A test designed to determine reading proficiency level.")]
        LexileTest   = 6,

        /// <summary>
        /// A test designed to measure student growth.
        /// </summary>
        [Description("A test designed to measure student growth.")]
        GrowthTest   = 7
    }

    #region Test

    /// <summary>
    /// A description of the difficulty of a test item.
    /// </summary>
    public enum TestDifficulty : int
    {
        /// <summary>
        /// Very few test items are this easy.
        /// </summary>
        [Description("Very few test items are this easy")]
        ExtremelyEasy = 1,

        /// <summary>
        /// Some test items are this easy.
        /// </summary>
        [Description("Some test items are this easy")]
        VeryEasy = 2,

        /// <summary>
        /// Easier than average.
        /// </summary>
        [Description("Easier than average")]
        Easy = 3,

        /// <summary>
        /// Most test items are of average difficulty.
        /// </summary>
        [Description("Most test items are of average difficulty")]
        Average = 4,

        /// <summary>
        /// More difficult than average.
        /// </summary>
        [Description("More difficult than average")]
        Difficult = 5,

        /// <summary>
        /// Some test itmes are this difficult.
        /// </summary>
        [Description("Some test itmes are this difficult")]
        VeryDifficult = 6,

        /// <summary>
        /// Very few test items are this difficult.
        /// </summary>
        [Description("Very few test items are this difficult")]
        ExtremelyDifficult = 7
    }

    /// <summary>
    /// A description of how a test item is assessed in the content.
    /// </summary>
    public enum TestFormatType : int
    {
        /// <summary>
        /// Multiple choice Academic Vocabulary video question.
        /// </summary>
        [Description("Multiple choice Academic Vocabulary video question")]
        MultipleChoiceAcademicVocabVideo = 1,

        /// <summary>
        /// Multiple choice Academic Vocabulary graphic question.
        /// </summary>
        [Description("Multiple choice Academic Vocabulary graphic question")]
        MultipleChoiceAcademicVocabGraphic = 2,

        /// <summary>
        /// Multiple choice Academic Vocabulary audio question.
        /// </summary>
        [Description("Multiple choice Academic Vocabulary audio question")]
        MultipleChoiceAcademicVocabAudio = 3,

        /// <summary>
        /// Multiple choice Basic Vocabulary audio question.
        /// </summary>
        [Description("Multiple choice Basic Vocabulary audio question")]
        MultipleChoiceBasicVocabAudio = 4,

        /// <summary>
        /// Multiple choice Listening Comprehension graphic question.
        /// </summary>
        [Description("Multiple choice Listening Comprehension graphic question")]
        MultipleChoiceListeningCompGraphic = 5,

        /// <summary>
        /// Multiple choice Listening Comprehension audio question.
        /// </summary>
        [Description("Multiple choice Listening Comprehension audio question")]
        MultipleChoiceListeningCompAudio = 6,

        /// <summary>
        /// Yes/No Grammar audio question.
        /// </summary>
        [Description("Yes/No Grammar audio question")]
        YesNoGrammarAudio = 7,

        /// <summary>
        /// Yes/No Grammar graphic question.
        /// </summary>
        [Description("Yes/No Grammar graphic question")]
        YesNoGrammarGraphic = 8,

        /// <summary>
        /// Multiple choice Grammar audio question.
        /// </summary>
        [Description("Multiple choice Grammar audio question")]
        MultipleChoiceGrammarAudio = 9,

        /// <summary>
        /// Multiple choice Grammar text question.
        /// </summary>
        [Description("Multiple choice Grammar text question")]
        MultipleChoiceGrammarText = 10,

        /// <summary>
        /// Multiple choice Letter Recognition question.
        /// </summary>
        [Description("Multiple choice Letter Recognition question")]
        MultipleChoiceLetterRecognition = 11,

        /// <summary>
        /// Multiple choice Word Recognition question.
        /// </summary>
        [Description("Multiple choice Word Recognition question")]
        MultipleChoiceWordRecognition = 12,

        /// <summary>
        /// Multiple choice Leveled Book question.
        /// </summary>
        [Description("Multiple choice Leveled Book question")]
        MultipleChoiceLeveledBook = 13,

        /// <summary>
        /// Multiple choice Beginning Book audio question.
        /// </summary>
        [Description("Multiple choice Beginning Book audio question")]
        MultipleChoiceBeginningBookAudio = 14,

        /// <summary>
        /// Multiple choice Beginning Book question.
        /// </summary>
        [Description("Multiple choice Beginning Book question")]
        MultipleChoiceBeginningBook = 15,

        /// <summary>
        /// Multiple choice Grammar Subject question.
        /// </summary>
        [Description("Multiple choice Grammar Subject question")]
        MultipleChoiceGrammarSubject = 16,

        /// <summary>
        /// Fill in the blank in the sentence.
        /// </summary>
        [Description("Fill in the blank in the sentence.")]
        MultipleChoiceOSRSentenceCompletion = 17,

        /// <summary>
        /// OSR Word Recognition Item.
        /// </summary>
        [Description("OSR Word Recognition Item.")]
        MultipleChoiceOSRWordRecognition = 18,

        /// <summary>
        /// Lexile Test Native (Passage) Item.
        /// </summary>
        [Description("Lexile Test Native (Passage) Item")]
        MultipleChoiceLexileNative = 19,

        /// <summary>
        /// Letter recognition item with audio.
        /// </summary>
        [Description("Letter recognition item with audio.")]
        SelectLetters = 20,

        /// <summary>
        /// Sound recognition and word identification with graphic.
        /// </summary>
        [Description("Sound recognition and word identification with graphic.")]
        AudioPictureMatch = 21,

        /// <summary>
        /// Letter recognition item with text stem and audio options.
        /// </summary>
        [Description("Letter recognition item with text stem and audio options.")]
        IdentifyAudio = 22,

        /// <summary>
        /// Letter sound recognition item with audio stem and text options.
        /// </summary>
        [Description("Letter sound recognition item with audio stem and text options.")]
        IdentifyLettersFromSound = 23,

        /// <summary>
        /// Word recognition item with audio stem and text options.
        /// </summary>
        [Description("Word recognition item with audio stem and text options.")]
        IdentifyWords = 24,

        /// <summary>
        /// Initial, medial, and final phoneme recognition with audio and graphic stem and series options.
        /// </summary>
        [Description("Initial, medial, and final phoneme recognition with audio and graphic stem and series options.")]
        IdentifySoundLocation = 25,

        /// <summary>
        /// Phoneme and syllable recognition item with audio and icon stem and series options.
        /// </summary>
        [Description("Phoneme and syllable recognition item with audio and icon stem and series options.")]
        SyllableCount = 26,

        /// <summary>
        /// Feedback.
        /// </summary>
        [Description("Feedback.")]
        SectionFeedback = 27,

        /// <summary>
        /// Passage comprehension item with multiple choice and audio support.
        /// </summary>
        [Description("Passage comprehension item with multiple choice and audio support.")]
        PassageComprehension = 28,

        /// <summary>
        /// Passage comprehension item with multiple choice where multiple answers can be correct.
        /// </summary>
        [Description("Passage comprehension item with multiple choice where multiple answers can be correct.")]
        PassageComprehensionMultCorrect = 29,

        /// <summary>
        /// Passage comprehension item with selectable text in a stem passage.
        /// </summary>
        [Description("Passage comprehension item with selectable text in a stem passage.")]
        PassageComprehensionSelectText = 30,

        /// <summary>
        /// Passage comprehension item with dragging items to the correct order.
        /// </summary>
        [Description("Passage comprehension item with dragging items to the correct order.")]
        PassageComprehensionDragToOrder = 31,

        /// <summary>
        /// Passage comprehension item with the ability switch between two passages.
        /// </summary>
        [Description("Passage comprehension item with the ability switch between two passages.")]
        PassageComprehensionCompareContrast = 32,

        /// <summary>
        /// Fill in the blank in the sentence (option appears in sentence upon selection).
        /// </summary>
        [Description("Fill in the blank in the sentence (option appears in sentence upon selection).")]
        SentenceCompletion = 33,

        /// <summary>
        /// Choose the picture that most closely matches the sentence.
        /// </summary>
        [Description("Choose the picture that most closely matches the sentence.")]
        WordMeaning = 34,

        /// <summary>
        /// Shows a title-like piece of text and plays the first media entry as an audio.
        /// </summary>
        [Description("Shows a title-like piece of text and plays the first media entry as an audio.")]
        TestIntro = 35,

        /// <summary>
        /// Introduction for syllable count activity
        /// </summary>
        [Description("Introduction for syllable count activity")]
        SyllableCountIntroduction = 36,
    }

    /// <summary>
    /// A description of the primary issue addressed by the test item.
    /// </summary>
    public enum TestMediaType : int
    {
        /// <summary>
        /// Audio/Video file.
        /// </summary>
        [Description("Audio/Video file")]
        Clip = 1,

        /// <summary>
        /// Animation file.
        /// </summary>
        [Description("Animation file")]
        Animation = 2,

        /// <summary>
        /// Image or Graphic file.
        /// </summary>
        [Description("Image or Graphic file")]
        Image = 3,

        /// <summary>
        /// Audio-only file.
        /// </summary>
        [Description("Audio-only file")]
        Audio = 4,

        /// <summary>
        /// Text-only file.
        /// </summary>
        [Description("Text-only file")]
        Text = 5,
    }

    #endregion
}
