using System.Collections.Generic;

namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// Brilliant Bugs Data POCO.
    /// </summary>
    public class BrilliantBugsData
    {
        /// <summary>
        /// Gets or sets the Dataset.
        /// </summary>
        /// <value>The Dataset.</value>
        public int Dataset { get; set; }

        /// <summary>
        /// Gets or sets the Words.
        /// </summary>
        /// <value>The Words.</value>
        public List<Word> Words { get; set; }

        /// <summary>
        /// The word class.
        /// </summary>
        public class Word
        {
            /// <summary>
            /// Gets or sets the Text.
            /// </summary>
            /// <value>The Text.</value>
            public string Text { get; set; }

            /// <summary>
            /// Gets or sets the Sentence.
            /// </summary>
            /// <value>The Sentence.</value>
            public string Sentence { get; set; }

            /// <summary>
            /// Gets or sets the SkillName.
            /// </summary>
            /// <value>The SkillName.</value>
            public string SkillName { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="QuaviTix.DynamicDataPOCOs.BrilliantBugsData.Word"/> class.
            /// </summary>
            public Word()
            {
                // Every field starts as null. Questions whose items never supply a given type keep
                // that field null, so consumers must allow a null word text, sentence or skill
                // name.
                Text = default(string);
                Sentence = default(string);
                SkillName = default(string);
            }
        }

        /// <summary>
        /// Gets or sets the tags.
        /// </summary>
        /// <value>The tags.</value>
        public string[] Tags { get; set; }

        /// <summary>
        /// Gets or sets the skills.
        /// </summary>
        /// <value>The skills.</value>
        public object[][] Skills { get; set; }

        /// <summary>
        /// Gets or sets the AlreadyLearnedText.
        /// </summary>
        /// <value>The AlreadyLearnedText.</value>
        public string AlreadyLearnedText { get; set; }

        /// <summary>
        /// Gets or sets the AlreadyLearnedSound.
        /// </summary>
        /// <value>The AlreadyLearnedSound.</value>
        public string AlreadyLearnedSound { get; set; }

        /// <summary>
        /// Gets or sets the EnterValues values.
        /// </summary>
        /// <value>The EnterValues.</value>
        public object[] EnterValues { get; set; }

        /// <summary>
        /// Gets or sets the strings.
        /// </summary>
        /// <value>The strings.</value>
        public Dictionary<int, string> Strings { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuaviTix.DynamicDataPOCOs.BrilliantBugsData"/> class.
        /// </summary>
        public BrilliantBugsData()
        {
            // GetDatasetData always overwrites this with the dataset number read from the data, so
            // zero only remains on instances built by hand.
            Dataset = default(int);
            // Words is the only collection created here, so the provider can add to it straight
            // away. Callers may rely on it being non-null, but an instance with no questions keeps
            // it empty.
            Words = new List<Word>();
            // The remaining members start null and GetDatasetData never assigns them. Code reading
            // tags, skills, enter values or strings from a provider result must expect null.
            Tags = default(string[]);
            Skills = default(object[][]);
            AlreadyLearnedText = default(string);
            AlreadyLearnedSound = default(string);
            EnterValues = default(object[]);
            Strings = default(Dictionary<int, string>);
        }

    }
}
