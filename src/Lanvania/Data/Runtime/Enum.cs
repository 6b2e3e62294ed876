/*
 * Declares five enumerations that give fixed numeric codes to runtime data. Activity is backed by
 * short and gives each activity, media set, component and test entry an explicit id plus a
 * System.ComponentModel.Description text; ActivitySkippedType, BranchOutcome, ComputerType and
 * ContentLevel are small byte-backed code sets. The file holds no methods or state. Every member
 * has an explicit value, so reordering or inserting members leaves each existing number unchanged,
 * while renaming a member changes what ToString and Enum.Parse produce. Only ComputerType and
 * ContentLevel define a member for 0, so default(T) of the other three types names no member.
 */
namespace Lanvania.Data.Runtime
{
    /// <summary>
    /// The short underlying type holds ids up to 32767, so the highest id here, 284, leaves plenty
    /// of room. Casting any short to Activity compiles. A number with no member, such as 88, 113,
    /// 132, 140, 147, 167 to 169, 184 or 220, gives an Activity whose ToString is just the digits
    /// and for which Enum.IsDefined returns false. Several description texts repeat, and names are
    /// not derived from texts, so a display built from the attribute and one built from ToString
    /// can show different words for the same value.
    /// </summary>
    public enum Activity : short
    {
        /// <summary>
        /// Numbering starts at 1 rather than 0, so an Activity field that was never assigned holds
        /// 0, which matches no member. The text is not part of the value: it has to be read through
        /// reflection on the member's field, for example
        /// Type.GetField(name).GetCustomAttribute&lt;DescriptionAttribute&gt;().
        /// </summary>
        [System.ComponentModel.Description("Adaptive Assessment")]
        AdaptiveAssessment = 1,

        /// <summary>
        /// This text is word for word the same as the one on WordChop = 72, so the two members can
        /// be told apart only by name or number, never by description.
        /// </summary>
        [System.ComponentModel.Description("To teach students how to read and understand big, unfamiliar words by breaking them into smaller, more familiar sections.")]
        AffixAction = 2,

        [System.ComponentModel.Description("Objective: Students will learn the names of common adjectives and verbs.")]
        AnimateEverydayWords = 3,

        [System.ComponentModel.Description("Art With a Purpose")]
        ArtWithAPurpose = 4,

        [System.ComponentModel.Description("Students will practice speaking English by copying the mode.")]
        BeARecordingArtist = 5,

        /// <summary>
        /// The same text appears again on MonsterBlend = 151, so a reverse lookup from this
        /// description finds two members.
        /// </summary>
        [System.ComponentModel.Description("Objective: Student will put initial phonemes and onset rimes together to form words.")]
        BlendWordParts = 6,

        /// <summary>
        /// Development and test entries such as this one, Compatibility, Sandbox, the TestType
        /// members and TestSequence are interleaved with student-facing activities in one
        /// numbering. No range of numbers separates them, so a range check on the value cannot pick
        /// them out.
        /// </summary>
        [System.ComponentModel.Description("Test activity for development of common Booster stuff")]
        BuddyStaging = 7,

        [System.ComponentModel.Description("Activity that tests all media types and most functionality.")]
        Compatibility = 8,

        [System.ComponentModel.Description("Objective: Student will learn the basics of computer interaction and navigating through the online program.")]
        ComputerTutorial = 9,

        /// <summary>
        /// The literal text [Blank], brackets included, is a real non-empty description. It appears
        /// here and on ten other members: WordATron, TestType1 to TestType3, TestWrapAround,
        /// ActivityMenu, AutomationClientMenu, SpellMaze, TestEmpty and TestStateManager. A check
        /// for a null or empty description returns false for all eleven.
        /// </summary>
        [System.ComponentModel.Description("[Blank]")]
        CongratulationsScreen = 10,

        [System.ComponentModel.Description("Something important")]
        CrosswordCountdown = 11,

        [System.ComponentModel.Description("Objective: Students will encounter learned phrases in a new context and practice saying the words / phrases.")]
        DailyConversation = 12,

        [System.ComponentModel.Description("Used to display errors such as missing data sets, etc.")]
        DebugError = 13,

        [System.ComponentModel.Description("Decodable Books")]
        DecodableBooks = 14,

        [System.ComponentModel.Description("Objective: Student will recognize that some sounds are alike in English and in their primary language.")]
        DiscoverSimilarSounds = 15,

        [System.ComponentModel.Description("[Blank]")]
        WordATron = 16,

        [System.ComponentModel.Description("Prints End of Product Certificate")]
        EndOfProduct = 17,

        [System.ComponentModel.Description("Objective: Students color to reinforce letter and word knowledge")]
        EverydayWordsInScenes = 18,

        [System.ComponentModel.Description("Objective: Students will reinforce their knowledge of previously learned word names.")]
        ExploreEverydayWords = 19,

        /// <summary>
        /// Here the member name and the text differ entirely, as they also do for BuildAMonster,
        /// MatchingGame, MeetThePhoneme, SpaceAce and CoolCars among others. Renaming the member
        /// leaves the text untouched and vice versa; the numeric id is the only link between the
        /// two.
        /// </summary>
        [System.ComponentModel.Description("Find the Phoneme")]
        YakkityYak = 20,

        [System.ComponentModel.Description("Fix It Up")]
        FixItUp = 21,

        [System.ComponentModel.Description("To review advanced academic vocabulary in a fun way.")]
        GalacticGoal = 22,

        [System.ComponentModel.Description("How to Read a Story")]
        HowToReadAStory = 23,

        [System.ComponentModel.Description("Objecitve: Students will identify words that rhyme.")]
        IdentifyRhymingWords = 24,

        [System.ComponentModel.Description("Intro to Inferential Questions")]
        IntroToInferentialQuestions = 25,

        [System.ComponentModel.Description("Look in the Book: Introduction to Literal Questions")]
        IntroToLiteralQuestions = 26,

        [System.ComponentModel.Description("Objective: The student will become familiar with the concept of rhyme.")]
        IntroductionToRhyme = 27,

        [System.ComponentModel.Description("Word Videos: Introduction to Vocabulary")]
        IntroductionToVocabulary = 28,

        [System.ComponentModel.Description("Jazz Chants")]
        JazzChants = 29,

        [System.ComponentModel.Description("Let's Talk")]
        LetsTalk = 30,

        [System.ComponentModel.Description("Objective: Student practices letter recognition in an exploratory game.")]
        BuildAMonster = 31,

        [System.ComponentModel.Description("Letter Game 2")]
        FreeTheAliens = 32,

        [System.ComponentModel.Description("Objective: Student practices letter recognition in an automaticity game.")]
        UnderwaterAdventure = 33,

        [System.ComponentModel.Description("Letter Shapes and Sounds")]
        LetterShapesAndSounds = 34,

        [System.ComponentModel.Description("Activity Menu for Level 1")]
        ActivityMenuLevel1 = 35,

        [System.ComponentModel.Description("Listen to a Story")]
        ListenToAStory = 36,

        [System.ComponentModel.Description("Student login page")]
        Login = 37,

        [System.ComponentModel.Description("Splash screen shown when session is over.")]
        Logout = 38,

        [System.ComponentModel.Description("Silly Animals")]
        MatchingGame = 39,

        [System.ComponentModel.Description("Objective: Students will recognize sounds in English that are not in their primary language.")]
        MeetNewSounds = 40,

        [System.ComponentModel.Description("Using Alex's mystic notebook, students will learn the meaning of selected sight words.")]
        MeetSightWords = 41,

        [System.ComponentModel.Description("MakingMusic")]
        MeetThePhoneme = 42,

        [System.ComponentModel.Description("Students will review the progress they have made in each strand of the product.")]
        MonitorYourProgress = 43,

        [System.ComponentModel.Description("Objective: Student will review learned words by exploring the word book on their own.")]
        MyWordBook = 44,

        [System.ComponentModel.Description("Objective: Student will match a picture and its English name.")]
        MyWordBookReview = 45,

        [System.ComponentModel.Description("Blaster: Practice Sight Words")]
        PracticeSightWords = 46,

        [System.ComponentModel.Description("Objective: Student demonstrates knowledge of the meaning of vocabulary words previously learned.")]
        RecognizeEverydayWords = 47,

        [System.ComponentModel.Description("Video mouths on characters help students become familiar with letter sounds.")]
        RecognizeLetterSounds = 48,

        [System.ComponentModel.Description("Objective: Recognize Letters")]
        RecognizeLetters = 49,

        [System.ComponentModel.Description("Students are assessed on their sight word knowledge through a map adventure.")]
        RecognizeWords = 50,

        [System.ComponentModel.Description("Recording Studio")]
        RecordingStudio = 51,

        [System.ComponentModel.Description("Review Menu - Level 1")]
        ReviewMenuLevel1 = 52,

        /// <summary>
        /// The name says ActivityMenu while the text says Review Menu. Enum.Parse needs
        /// ActivityMenuLevel2, the attribute yields Review Menu - Level 2, and both refer to the
        /// value 53.
        /// </summary>
        [System.ComponentModel.Description("Review Menu - Level 2")]
        ActivityMenuLevel2 = 53,

        [System.ComponentModel.Description("Objective: Student will see the character nd be able to cue in to the kind of activity that will come next.")]
        SetTheStageScenes = 54,

        [System.ComponentModel.Description("Show What You Know: Vocabulary Test")]
        ShowWhatYouKnow = 55,

        [System.ComponentModel.Description("Objective: Through songs and chants, students will become familiar with English pronunciation, syntax, and cadence.")]
        SingAndChant = 56,

        [System.ComponentModel.Description("Slide show of activities found in the product.")]
        SlideShow = 57,

        [System.ComponentModel.Description("Songs")]
        Songs = 58,

        [System.ComponentModel.Description("Word Identification")]
        SpaceAce = 59,

        [System.ComponentModel.Description("[Blank]")]
        TestType1 = 60,

        [System.ComponentModel.Description("[Blank]")]
        TestType2 = 61,

        [System.ComponentModel.Description("[Blank]")]
        TestType3 = 62,

        [System.ComponentModel.Description("[Blank]")]
        TestWrapAround = 63,

        [System.ComponentModel.Description("Students will learn about the characters on Lanvania Island.")]
        ThemeSong = 64,

        [System.ComponentModel.Description("UnderstandWhatIRead")]
        UnderstandWhatIRead = 65,

        [System.ComponentModel.Description("Vocab Game 1")]
        CoolCars = 66,

        [System.ComponentModel.Description("Vocabulary Game 2 (Go for the Gold)")]
        GoForTheGold = 67,

        [System.ComponentModel.Description("Objective: Practice recognition of learned prepositions.")]
        PutItThere = 68,

        [System.ComponentModel.Description("Name That Word")]
        VocabularyReview = 69,

        [System.ComponentModel.Description("Objecitve: Students will demonstrate oral comprehension and appropriate usage of directly instructed conversational phrases is assessed.")]
        WhatShouldYouSay = 70,

        [System.ComponentModel.Description("Word Alert - Introduction to Vocabulary")]
        WordAlert = 71,

        [System.ComponentModel.Description("To teach students how to read and understand big, unfamiliar words by breaking them into smaller, more familiar sections.")]
        WordChop = 72,

        [System.ComponentModel.Description("Word Families")]
        WordFamilies = 73,

        [System.ComponentModel.Description("Objective: Students will hear target conversational phrases modeled, listen to production of those phrases, and then produce them.")]
        YourTurnToTalk = 74,

        [System.ComponentModel.Description("What's the Point - Introduction to Main Idea Questions; Introduce main idea questions and practive answering a simple one.")]
        IntroToMainIdea = 75,

        [System.ComponentModel.Description("Students are introduced to story map and practice creating one.")]
        MapItOut = 76,

        [System.ComponentModel.Description("Introduce students to English in social settings.")]
        RockNTalk = 77,

        [System.ComponentModel.Description("Students practice conversational phrases")]
        ComicTalk = 78,

        [System.ComponentModel.Description("Practice and record phrases")]
        RockNRecord = 79,

        [System.ComponentModel.Description("Test knowledge of new conversational phrases")]
        SayWhat = 80,

        /// <summary>
        /// This and MediaSetBooster, MediaSetLevel2Books and MediaSetGlobalEspanol describe media
        /// collections, not playable activities. They are still ordinary Activity values, so a
        /// single Activity variable can hold either kind, and nothing in the type distinguishes
        /// them.
        /// </summary>
        [System.ComponentModel.Description("Media for Stub, NavBar, and TimeOut screen")]
        MediaSetGlobal = 81,

        [System.ComponentModel.Description("Test Activity For Testing!")]
        Sandbox = 82,

        [System.ComponentModel.Description("Media for Booster")]
        MediaSetBooster = 83,

        [System.ComponentModel.Description("Spelling Practice")]
        SpellingPractice = 84,

        [System.ComponentModel.Description("Media for Decodable and Readable Books")]
        MediaSetLevel2Books = 85,

        [System.ComponentModel.Description("Spelling Review")]
        SpellingReview = 86,

        [System.ComponentModel.Description("Ready To Spell - Word Family Spelling")]
        WordFamilySpelling = 87,

        /// <summary>
        /// The sequence jumps from WordFamilySpelling = 87 to 89, so (Activity)88 is valid C# but
        /// not a defined member. Values are assigned by hand rather than by position, so each new
        /// member needs its own explicit number.
        /// </summary>
        [System.ComponentModel.Description("Create A Comic: Practice Conversations")]
        CreateAComic = 89,

        [System.ComponentModel.Description("Intro to Phonemic Segmentation")]
        SoundCheck = 90,

        [System.ComponentModel.Description("Phonics Commercials")]
        PhonicsCommercials = 91,

        [System.ComponentModel.Description("Time Seekers - Exploring Grammar Part 1")]
        TimeSeekers = 92,

        [System.ComponentModel.Description("Phonemic Segmentation Practice")]
        SoundPlay = 93,

        [System.ComponentModel.Description("Time Seekers 2")]
        TimeSeekers2 = 94,

        [System.ComponentModel.Description("Grammar Practice")]
        StopTheTimeBugs = 95,

        [System.ComponentModel.Description("The placement test taken at the beginning and the pre tests run before certain datasets.")]
        PreAndPlacementTest = 96,

        [System.ComponentModel.Description("Text Types- Intro to Informational Text")]
        TextTypes = 97,

        [System.ComponentModel.Description("Match It Up - Vocabulary Practice")]
        MatchItUp = 98,

        [System.ComponentModel.Description("Put It Together - Intro to Listening Comprehension")]
        PutItTogether = 99,

        [System.ComponentModel.Description("Word Warehouse: Vocabulary 1")]
        WordWarehouse = 100,

        [System.ComponentModel.Description("Intro into compare and contrast")]
        SortItOut = 101,

        [System.ComponentModel.Description("Phonemic Segmentation Assesment")]
        SoundChase = 102,

        [System.ComponentModel.Description("Phonemic Segmentation Remediation")]
        SoundStretch = 103,

        [System.ComponentModel.Description("ListenUp")]
        ListenUp = 104,

        [System.ComponentModel.Description("Compare and Contrast Activity 1")]
        StoryCircles = 105,

        [System.ComponentModel.Description("Intro activity for Context clues suite- use context clues to understand text.")]
        UnderstandingContext = 106,

        [System.ComponentModel.Description("Students read stories on their own.")]
        TimeToRead = 107,

        [System.ComponentModel.Description("Text Explorer - Informational Text Guided Practice")]
        TextExplorer = 108,

        [System.ComponentModel.Description("Text Expert - Information Text Guided Practice")]
        TextExpert = 109,

        [System.ComponentModel.Description("Whats the Story - Compare and Contrast.")]
        WhatsTheStory = 110,

        [System.ComponentModel.Description("Answer On Your Own: Passage Comprehension Questions")]
        AnswerOnYourOwn = 111,

        [System.ComponentModel.Description("My Kind of Art: Introduction to Compare and Contrast Non-Fiction")]
        MyKindOfArt = 112,

        /// <summary>
        /// This is the first member with a non-ASCII identifier. C# accepts accented letters, so
        /// ToString returns the name with its é, and Enum.Parse or a string comparison must use
        /// that exact spelling. The value 113 just before it has no member.
        /// </summary>
        [System.ComponentModel.Description("Spanish version of ListenToAStory")]
        CuéntameUnCuento = 114,

        /// <summary>
        /// This text and several nearby texts name an English counterpart, but the numbers are
        /// unrelated: BuildAMonster is 31 and this member is 115. No arithmetic maps an English
        /// activity to its Spanish one, so any pairing has to be spelled out value by value.
        /// </summary>
        [System.ComponentModel.Description("Spanish version of BuildAMonster")]
        SúperLaboratorioDeLetras = 115,

        [System.ComponentModel.Description("Spanish version of LetterShapesAndSounds")]
        LasLetrasYSusSonidos = 116,

        [System.ComponentModel.Description("Spanish intro to vocab")]
        VocabularioCómico = 117,

        [System.ComponentModel.Description("Spanish version of FreeTheAliens")]
        RescatandoLetrasYMarcianos = 118,

        [System.ComponentModel.Description("Spanish Activity Menu")]
        SpanishActivityMenu = 119,

        [System.ComponentModel.Description("Spanish version of UnderwaterAdventure")]
        TesoroDeLetrasSubmarinas = 120,

        [System.ComponentModel.Description("Words by Analogy")]
        FireBall = 121,

        /// <summary>
        /// This shares the text Words by Analogy with FireBall = 121, so the description alone
        /// cannot identify which of the two a value is.
        /// </summary>
        [System.ComponentModel.Description("Words by Analogy")]
        WordCup = 122,

        [System.ComponentModel.Description("Spanish version of Songs")]
        Canciones = 123,

        [System.ComponentModel.Description("Spanish intro to syllables")]
        ReboteDeSílabas = 124,

        [System.ComponentModel.Description("Spanish syllable practice")]
        SílabasPicaPica = 125,

        [System.ComponentModel.Description("Spanish syllable assessment")]
        Grabasílabas = 126,

        [System.ComponentModel.Description("Spanish books that teach about letters")]
        MisPrimerosLibritos = 127,

        [System.ComponentModel.Description("Spanish syllable review using videos of puppet")]
        SílabasMusicales = 128,

        [System.ComponentModel.Description("Spanish vocab practice")]
        JuegoDePalabras = 129,

        [System.ComponentModel.Description("Older ABCs - ABC activity for older children.")]
        OlderABCs = 130,

        [System.ComponentModel.Description("A collection of diagnostic tests useful in finding and resolving issues.")]
        SystemTest = 131,

        /// <summary>
        /// AnotandoPalabrasFrecuentes takes 133 and SystemTest is 131, so 132 names no member.
        /// </summary>
        [System.ComponentModel.Description("Spanish utility activity to introduce new words")]
        AnotandoPalabrasFrecuentes = 133,

        [System.ComponentModel.Description("Students will be able to decorate an habitat")]
        Reward = 134,

        [System.ComponentModel.Description("Spanish cultural activity")]
        SemillasCulturales = 135,

        [System.ComponentModel.Description("Spanish Intro Vocab")]
        PalabrasYSorpresas = 136,

        /// <summary>
        /// This text begins with a space. DescriptionAttribute.Description returns the string
        /// exactly as written, so an exact comparison against the same words without that space
        /// does not match unless one side is trimmed.
        /// </summary>
        [System.ComponentModel.Description(" Spanish Vocab assessment advanced")]
        PruebaDePalabras = 137,

        [System.ComponentModel.Description("AlphabetSearch - Alphabet intro activity")]
        AlphabetSearch = 138,

        [System.ComponentModel.Description("LetrasYColores")]
        LetrasYColores = 139,

        [System.ComponentModel.Description("Lluvia de palabras")]
        LluviaDePalabras = 141,

        [System.ComponentModel.Description("Students tell the sequence of story events")]
        StoryRetelling = 142,

        [System.ComponentModel.Description("Syllable counting")]
        CuentaSílabas = 143,

        [System.ComponentModel.Description("Evaluación Opción Múltiple")]
        EvaluaciónOpciónMúltiple = 144,

        [System.ComponentModel.Description("Velosílabas - syllable automaticity")]
        Velosílabas = 145,

        /// <summary>
        /// The text repeats the one on LasLetrasYSusSonidos = 116, so only the II suffix in the
        /// name and the value 146 tell the two apart.
        /// </summary>
        [System.ComponentModel.Description("Spanish version of LetterShapesAndSounds")]
        LasLetrasYSusSonidosII = 146,

        /// <summary>
        /// The value 147 sits between LasLetrasYSusSonidosII = 146 and this member and names no
        /// member.
        /// </summary>
        [System.ComponentModel.Description("Syllable Counting Intro")]
        SílabasYAplausos = 148,

        [System.ComponentModel.Description("Educational Notes")]
        NotitasEducativas = 149,

        [System.ComponentModel.Description("Tests comprehension of Read Alongs (Listen to a story)")]
        ReadAlongComprehension = 150,

        [System.ComponentModel.Description("Objective: Student will put initial phonemes and onset rimes together to form words.")]
        MonsterBlend = 151,

        [System.ComponentModel.Description("Alphabet for grades 3 and up")]
        AlphabetAction = 152,

        [System.ComponentModel.Description("Older ABCs Practice")]
        AlphabetBlackout = 153,

        [System.ComponentModel.Description("Older ABCs Assessment")]
        AlphabetQuiz = 154,

        [System.ComponentModel.Description("Objective: Students will encounter learneds / phrases in a new context and practice saying the words / phrases.")]
        DailyConversation2 = 155,

        [System.ComponentModel.Description("Context clues - use context clues to understand text.")]
        ContextClues = 156,

        [System.ComponentModel.Description("Word Maze: Word Identification 2")]
        WordMaze = 157,

        [System.ComponentModel.Description("Spanish Media for Stub, NavBar, and TimeOut screen")]
        MediaSetGlobalEspanol = 158,

        [System.ComponentModel.Description("Editable PDF's Worksheets")]
        ResponseToText = 159,

        [System.ComponentModel.Description("UnityReviewMenu")]
        UnityReviewMenu = 160,

        [System.ComponentModel.Description("Vowel Explorer")]
        VowelExplorer = 161,

        [System.ComponentModel.Description("Use context to determine the missing word")]
        ClozePassage = 162,

        /// <summary>
        /// The Component members take 163 to 166, 183, 190 and 194. Their values are not contiguous
        /// and are mixed in with activities, so a numeric range cannot select all of them.
        /// </summary>
        [System.ComponentModel.Description("Progress Timer component")]
        ComponentProgressTimer = 163,

        [System.ComponentModel.Description("Resizable Box component")]
        ComponentResizableBox = 164,

        [System.ComponentModel.Description("Spanish Reward Screen Component")]
        ComponentSpanishRewardScreen = 165,

        [System.ComponentModel.Description("Test area for component test scripts")]
        ComponentTester = 166,

        /// <summary>
        /// After ComponentTester = 166 the next id is 170, so the three values in between name no
        /// member.
        /// </summary>
        [System.ComponentModel.Description("An activity to help students learn vowels by clicking images as they fall.")]
        VowelDrop = 170,

        [System.ComponentModel.Description("Presenting Vowels")]
        PresentingVowels = 171,

        [System.ComponentModel.Description("Comprehending the book")]
        ComprendiendoLaLectura = 172,

        [System.ComponentModel.Description("Supporting Points with Reason")]
        PointsAndReasons = 173,

        [System.ComponentModel.Description("Counting syllables in words")]
        SyllableCount = 174,

        [System.ComponentModel.Description("Light It Up Supporting Points Suite")]
        LightItUp = 175,

        [System.ComponentModel.Description("Listen And Find")]
        ListenAndFind = 176,

        [System.ComponentModel.Description("Spanish Unity Review Menu")]
        SpanishUnityReviewMenu = 177,

        [System.ComponentModel.Description("Syllable Drop")]
        SyllableDrop = 178,

        [System.ComponentModel.Description("Intro video that teaches how to split words into syllables")]
        SyllableFun = 179,

        [System.ComponentModel.Description("Building contractions")]
        ContractionCreation = 180,

        [System.ComponentModel.Description("Identify Main Point & Reasons in a Claim")]
        ProveThePoint = 181,

        [System.ComponentModel.Description("An activity for international students to learn vocabulary.")]
        VocabDrop = 182,

        [System.ComponentModel.Description("Component for a table/grid where the row label is the question and the column labels are answers and checking the middle cells selects your answer throughout the table")]
        ComponentSelectableTable = 183,

        /// <summary>
        /// The value 184 between ComponentSelectableTable = 183 and this member names no member.
        /// </summary>
        [System.ComponentModel.Description("Students will be able to decode multisyllabic words in context and independent of context by applying common letter-sound correspondences including? single letters, consonant blends, consonant digraphs, and vowel digraphs and diphthongs.")]
        SyllableStory = 185,

        [System.ComponentModel.Description("Activity where students learn, type, and pick words out of a sentence")]
        BrilliantBugs = 186,

        [System.ComponentModel.Description("Spanish syllable blending activity")]
        CombinacionDeSilabasIntroduccion = 187,

        [System.ComponentModel.Description("A Spanish Conjugation Activity")]
        AConjugarPractica = 188,

        [System.ComponentModel.Description("Spanish Syllable Blending Assessment")]
        CombinacionDeSilabasPractica = 189,

        [System.ComponentModel.Description("Component for Text boxes that can be dragged to a correct order")]
        ComponentDragToOrder = 190,

        [System.ComponentModel.Description("Contractions Introduction")]
        ContractionAction = 191,

        [System.ComponentModel.Description("Teaches students how to identify compound words")]
        CompoundWorld = 192,

        [System.ComponentModel.Description("Phoneme Activity")]
        CombinacionDeSonidosPractica = 193,

        [System.ComponentModel.Description("MultipleChoice component")]
        ComponentMultipleChoice = 194,

        [System.ComponentModel.Description("Introduction to combining phonemes")]
        CombinacionDeSonidosIntroduccion = 195,

        [System.ComponentModel.Description("Fiction/Non-Fiction Assessment")]
        FantasiaYRealidadPractica = 196,

        [System.ComponentModel.Description("Fiction and Nonfiction Practice - Dragging Labels to Fiction and Nonfiction carts")]
        FantasiaYRelidadAssessment = 197,

        [System.ComponentModel.Description("Mapping Stories")]
        MapaParaCuentos = 198,

        [System.ComponentModel.Description("Student Engagement 3D")]
        Mercury = 199,

        [System.ComponentModel.Description("A video that introduces compound words")]
        CompoundBreakDown = 200,

        [System.ComponentModel.Description("Learn the definition of evidence and how to gather evidence to support your claim")]
        Evidence = 201,

        [System.ComponentModel.Description("Story Map practice")]
        MapaDelCuentoPractica = 202,

        [System.ComponentModel.Description("Practice Dividing Multisyllabic Words")]
        SyllableSplit = 203,

        [System.ComponentModel.Description("ActivityFrameworkTester - Activity used to sanity check framework functionality")]
        ActivityFrameworkTester = 204,

        [System.ComponentModel.Description("[Blank]")]
        ActivityMenu = 205,

        [System.ComponentModel.Description("[Blank]")]
        AutomationClientMenu = 206,

        /// <summary>
        /// The nine Books members take the consecutive values 207 to 215, so unlike the Component
        /// members they form one unbroken range, though nothing in the type marks them as a group.
        /// BooksListenToAStory = 211 is a separate value from ListenToAStory = 36.
        /// </summary>
        [System.ComponentModel.Description("Media needed for the FindAWord Mode of Decodable Books.")]
        BooksFindAWord = 207,

        [System.ComponentModel.Description("Media needed for the front pages of Decodable Books.")]
        BooksFrontPage = 208,

        [System.ComponentModel.Description("Media needed for the all modes of Decodable Books.")]
        BooksGlobal = 209,

        [System.ComponentModel.Description("All glossary media for books.")]
        BooksGlossary = 210,

        [System.ComponentModel.Description("Media needed for the ListenToAStory Mode of Decodable Books.")]
        BooksListenToAStory = 211,

        [System.ComponentModel.Description("Media needed for listening to the passages in Decodable Books")]
        BooksPassageAudio = 212,

        [System.ComponentModel.Description("Media needed for printouts in Decodable Books")]
        BooksPrintouts = 213,

        [System.ComponentModel.Description("Media needed for the ReadOnYourOwn Mode of Decodable Books.")]
        BooksReadOnYourOwn = 214,

        [System.ComponentModel.Description("Media needed for the Record Mode of Decodable Books.")]
        BooksRecord = 215,

        [System.ComponentModel.Description("Prepositional phrase introduction activity")]
        FrasesDeLugarIntroduccion = 216,

        [System.ComponentModel.Description("Students spend tokens on rewards")]
        LanvaniaRewards = 217,

        [System.ComponentModel.Description("Handles an initial login and caching of media")]
        Initial = 218,

        [System.ComponentModel.Description("Intro To Fables And Folktales")]
        IntroToFablesAndFolktales = 219,

        /// <summary>
        /// The value 220 between IntroToFablesAndFolktales = 219 and this member names no member.
        /// </summary>
        [System.ComponentModel.Description("Assessment")]
        MultiDecoder = 221,

        [System.ComponentModel.Description("Mimic standardized tests")]
        ReadingAce = 222,

        [System.ComponentModel.Description("LanvaniaIT")]
        SpeechRecognition = 223,

        [System.ComponentModel.Description("Spelling Practice New Datasets")]
        Spellball2 = 224,

        [System.ComponentModel.Description("[Blank]")]
        SpellMaze = 225,

        [System.ComponentModel.Description("[Blank]")]
        TestEmpty = 226,

        [System.ComponentModel.Description("Used for sequence automation")]
        TestSequence = 227,

        [System.ComponentModel.Description("Automation Test")]
        TestSequenceCloud = 228,

        [System.ComponentModel.Description("[Blank]")]
        TestStateManager = 229,

        [System.ComponentModel.Description("A short tutorial for our scroll pane and multiple correct answer components")]
        TutorialScrollAndMultipleCorrect = 230,

        [System.ComponentModel.Description("A testing utility to remove all downloadable media")]
        UtilityNukeMedia = 231,

        [System.ComponentModel.Description("AP Articles: Vocabulary B")]
        VocabDash = 232,

        [System.ComponentModel.Description("XYZ")]
        Xyz = 233,

        [System.ComponentModel.Description("Prepositional phrase practice activity")]
        FrasesDeLugarPractica = 234,

        [System.ComponentModel.Description("Prepositional phrase assessment activity")]
        FrasesDeLugarPrueba = 235,

        [System.ComponentModel.Description("Introduction to Cognates")]
        CognadosIntroduccion = 236,

        [System.ComponentModel.Description("Spanish cognates practice")]
        CognadosPractica = 237,

        [System.ComponentModel.Description("Evidence Needed")]
        EvidenceNeeded = 238,

        [System.ComponentModel.Description("Teaches about different kinds of evidence: facts, quotes from experts, and statistics.")]
        TypesOfEvidence = 239,

        [System.ComponentModel.Description("A simple tutorial designed to teach users how to work with the SelectableTable component")]
        TutorialSelectableTable = 240,

        [System.ComponentModel.Description("Editing")]
        ExcellentEditor = 241,

        [System.ComponentModel.Description("Intro video for Fiction/Nonfiction")]
        FiccionYNoFiccionIntroduccion = 242,

        [System.ComponentModel.Description("AP Articles: Reading the text")]
        Newsbreak = 243,

        [System.ComponentModel.Description("Spanish Vocrab Island")]
        VocabularioDeLecturaIntroduccion = 244,

        [System.ComponentModel.Description("Spanish Equivalent of Vocab Dash")]
        VocabularioDeLecturaPractica = 245,

        [System.ComponentModel.Description("Instructional activity")]
        VocrabIsland = 246,

        /// <summary>
        /// This name is spelled Silabas without an accent, while SílabasPicaPica, SílabasMusicales
        /// and SílabasYAplausos use í. Enum.Parse compares ordinally even with ignoreCase set, so
        /// Silabas and Sílabas never match each other; each name must be written exactly as
        /// declared.
        /// </summary>
        [System.ComponentModel.Description("Single syllable practice")]
        SilabasPractica = 247,

        [System.ComponentModel.Description("Multiple syllable practice")]
        SilabasPracticaAvanzada = 248,

        [System.ComponentModel.Description("Rhyming Intro")]
        RimasIntroduccion = 249,

        [System.ComponentModel.Description("Multiple Choice Rhyming Practice")]
        RimasPractica = 250,

        [System.ComponentModel.Description("Syllable Commercials")]
        SilabasIntroduccion = 251,

        [System.ComponentModel.Description("Solve It")]
        SolveIt = 252,

        [System.ComponentModel.Description("What's the Problem")]
        WhatsTheProblem = 253,

        [System.ComponentModel.Description("AP Articles: Comprehension")]
        NewsbreakComprehension = 254,

        [System.ComponentModel.Description("Determines each student's Lexile score")]
        LexileTests = 255,

        /// <summary>
        /// This is the first id above 255. It fits because Activity is short-backed. An unchecked
        /// cast of this value to byte would wrap 256 to 0, and 0 is not a member, so ids must not
        /// be narrowed below 16 bits.
        /// </summary>
        [System.ComponentModel.Description("Vowel sounds practice")]
        VocalesPractica = 256,

        [System.ComponentModel.Description("Video introducing the concepts of points and reasons, and explaining how reasons support a point.")]
        IntroductionToPointsAndReasons = 257,

        [System.ComponentModel.Description("Identify key words and main ideas in recordings")]
        ListeningWithAPurpose = 258,

        [System.ComponentModel.Description("Listening Comprehension")]
        TuneIn = 259,

        [System.ComponentModel.Description("Identifying figurative language in context")]
        FigurativeFinds = 260,

        /// <summary>
        /// This shares the text Instructional activity with VocrabIsland = 246, so the description
        /// cannot tell the two apart.
        /// </summary>
        [System.ComponentModel.Description("Instructional activity")]
        FigurativelySpeaking = 261,

        [System.ComponentModel.Description("Compound Word Introduction")]
        PalabrasCompuestasIntroduccion = 262,

        [System.ComponentModel.Description("Compound Word Practice")]
        PalabrasCompuestasPractica = 263,

        [System.ComponentModel.Description("Spanish compound word assessment")]
        PalabrasCompuestasPrueba = 264,

        [System.ComponentModel.Description("Matching Syllable Activity")]
        SilabasRepaso = 265,

        [System.ComponentModel.Description("AConjugarIntroduccion")]
        AConjugarIntroduccion = 266,

        [System.ComponentModel.Description("Identify Cause and Effect in a Passage")]
        LostCause = 267,

        /// <summary>
        /// The text is identical to the one on LostCause = 267, so these two members differ only by
        /// name and value.
        /// </summary>
        [System.ComponentModel.Description("Identify Cause and Effect in a Passage")]
        SpecialEffects = 268,

        [System.ComponentModel.Description("Spanish Sorting Practice")]
        AClasificarPractica = 269,

        [System.ComponentModel.Description("Practice for students to say words and sentences out loud")]
        ALeer = 270,

        /// <summary>
        /// This text ends with a trailing space, which DescriptionAttribute.Description returns
        /// unchanged. An exact comparison against the words without it fails unless the text is
        /// trimmed first.
        /// </summary>
        [System.ComponentModel.Description("Inherits from Brilliant Bugs English Activity ")]
        PalabrasFrecuentesIntroduccion = 271,

        [System.ComponentModel.Description("Spanish reskinning of Blaster activity")]
        PalabrasFrecuentesPractica = 272,

        [System.ComponentModel.Description("Demonstrate Oral Reading Fluency")]
        FluentReader = 273,

        [System.ComponentModel.Description("Identify and blend letter sounds")]
        LetsBounce = 274,

        [System.ComponentModel.Description("Blend letter sounds to recognize and produce single-syllable words")]
        BouncyBlends = 275,

        [System.ComponentModel.Description("Cartilla Prep (Spanish version of MegaMazels)")]
        PreparacionParaLeerPractica = 276,

        [System.ComponentModel.Description("Manipulating Syllables")]
        QuitandoSilabasPractica = 277,

        [System.ComponentModel.Description("Deleting Sounds Practice")]
        QuitandoSonidosPractica = 278,

        [System.ComponentModel.Description("Vocabulario académico Introducción")]
        VocabularioAcademicoIntroduccion = 279,

        [System.ComponentModel.Description("Vocabulario Académico Práctica")]
        VocabularioAcademicoPractica = 280,

        [System.ComponentModel.Description("Learn Story Sequencing")]
        FirstNextLast = 281,

        [System.ComponentModel.Description("Demonstrate Comprehension Through Story Sequencing")]
        PutItInOrder = 282,

        [System.ComponentModel.Description("Identify Images with Same Beginning Sound")]
        SoundTrain = 283,

        /// <summary>
        /// This is the highest id in the type. A member appended after it without an explicit value
        /// would get 285, because C# gives an unassigned member its predecessor's value plus one.
        /// </summary>
        [System.ComponentModel.Description("Sort Court")]
        SortCourt = 284,
    }

    /// <summary>
    /// A byte-backed code with values 1 to 5 and no member for 0, so default(ActivitySkippedType)
    /// names no member. By name, Skipped and ShiftSkipped pair with SimulatedSkipped and
    /// SimulatedShiftSkipped, while SimulatedNormal has no non-simulated counterpart here.
    /// </summary>
    public enum ActivitySkippedType : byte
    {
        Skipped             = 1,
        ShiftSkipped        = 2,
        /// <summary>
        /// The three Simulated codes come after both non-simulated codes. Among named members, a
        /// test of value &gt;= 3 therefore selects exactly SimulatedSkipped, SimulatedShiftSkipped
        /// and SimulatedNormal, and value &lt;= 2 selects Skipped and ShiftSkipped.
        /// </summary>
        SimulatedSkipped    = 3,
        SimulatedShiftSkipped = 4,
        SimulatedNormal     = 5
    }

    /// <summary>
    /// Two outcomes are coded 1 and 2, and 0 is left unnamed. A zero-initialized BranchOutcome
    /// therefore equals neither Passed nor Failed, and a check such as outcome !=
    /// BranchOutcome.Passed is true both for that default and for Failed.
    /// </summary>
    public enum BranchOutcome : byte
    {
        Passed = 1,
        Failed = 2
    }

    /// <summary>
    /// Engine takes 0, so default(ComputerType) and any field never assigned both read as Engine.
    /// The value alone cannot show whether Engine was set deliberately or simply left at its
    /// default.
    /// </summary>
    public enum ComputerType : byte
    {
        Engine = 0,
        Client = 1
    }

    /// <summary>
    /// This type is byte-backed and has no Flags attribute. ToString prints 3 as All, but a
    /// combined value such as Level1 | Spanish, which is 5, prints as the digits 5 rather than a
    /// list of names. Numerically All = 3 equals Level1 | Level2, so a bit test such as (level
    /// &amp; ContentLevel.Level1) != 0 is true for Level1 and All but false for Level2 and Spanish,
    /// while == treats All as its own distinct value.
    /// </summary>
    public enum ContentLevel : byte
    {
        /// <summary>
        /// None is the zero value, so default(ContentLevel) and an unassigned field both read as
        /// None.
        /// </summary>
        None    = 0,
        Level1  = 1,
        Level2  = 2,
        /// <summary>
        /// All is 3, which has bits 1 and 2 set but not bit 4. Spanish &amp; All is therefore 4
        /// &amp; 3 = 0, so a bit test against All never matches Spanish.
        /// </summary>
        All     = 3,
        /// <summary>
        /// Spanish = 4 is the only value with bit 4 set. It is neither Level1 nor Level2 by value,
        /// and equality against All is false for it.
        /// </summary>
        Spanish = 4
    }
}
