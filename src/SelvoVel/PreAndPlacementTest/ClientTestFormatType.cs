/*
 * Gives each client test screen and question format a fixed integer, and no two members share a
 * value.
 */
namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// Negative values mark screens that are not scored questions; positive values are question
    /// formats, and zero (Default) stands for a question without a layout.
    /// </summary>
    public enum ClientTestFormatType
    {
        /// <summary>
        /// This member is declared first but numbered -13, the lowest value. Every member has an
        /// explicit number, so its position in the list does not affect any value.
        /// </summary>
        SyllableCountIntroduction = -13,
        /// <summary>
        /// Zero is also the default of any unassigned field or array element of this enum type, so
        /// such values read as Default.
        /// </summary>
        Default = 0,
        /// <summary>
        /// The other non-question screens run without gaps from -12 up to -1.
        /// </summary>
        TestIntro = -12,
        ReadPassage = -11,
        UnitTestsVideoPlayer = -10,
        TestSectionFeedback = -9,
        LexileReminder = -8,
        LexileFeedback = -7,
        LexileVideo = -6,
        PretestConclusion = -5,
        PretestIntroduction = -4,
        PlacementTestFinale = -3,
        PlacementTestIslandWalk = -2,
        PlacementTestIntroduction = -1,
        /// <summary>
        /// Question formats run without gaps from 1 to 33. Casting an integer to this type keeps
        /// the number, so renumbering a member changes which member a given integer maps to.
        /// </summary>
        MultipleChoiceAcademicVocabVideo = 1,
        MultipleChoiceAcademicVocabGraphic = 2,
        MultipleChoiceAcademicVocabAudio = 3,
        MultipleChoiceBasicVocabAudio = 4,
        MultipleChoiceListeningCompGraphic = 5,
        MultipleChoiceListeningCompAudio = 6,
        YesNoGrammarAudio = 7,
        YesNoGrammarGraphic = 8,
        MultipleChoiceGrammarAudio = 9,
        MultipleChoiceGrammarText = 10,
        MultipleChoiceLetterRecognition = 11,
        MultipleChoiceWordRecognition = 12,
        MultipleChoiceLeveledBook = 13,
        MultipleChoiceBeginningBookAudio = 14,
        MultipleChoiceBeginningBook = 15,
        MultipleChoiceGrammarSubject = 16,
        MultipleChoiceOSRSentenceCompletion = 17,
        MultipleChoiceOSRWordRecognition = 18,
        MultipleChoiceLexileNative = 19,
        SelectLetters = 20,
        AudioPictureMatch = 21,
        IdentifyAudio = 22,
        IdentifyLettersFromSound = 23,
        IdentifyWords = 24,
        IdentifySoundLocation = 25,
        SyllableCount = 26,
        PassageComprehension = 27,
        PassageComprehensionMultCorrect = 28,
        PassageComprehensionSelectText = 29,
        PassageComprehensionDragToOrder = 30,
        PassageComprehensionCompareContrast = 31,
        SentenceCompletion = 32, 
        WordMeaning = 33
    }
}
