using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.Passage
{
    /// <summary>
    /// A passage read as a book: its pages in the passage markup (the page with &lt;title&gt; is the
    /// title page; &lt;p&gt; begins a paragraph, &lt;pc&gt; continues the one the page before ended
    /// with), and its glossary. Page 0 shows alone; after it two pages face each other, pages 1
    /// and 2 being spread 0. Each new paragraph has its audio clip, paragraph1, paragraph2 and so
    /// on; a spread plays those of the paragraphs that begin on its pages.
    /// A glossary entry is "word|definition" or "word|word as in the text|definition".
    /// </summary>
    public class PassageData
    {
        private static readonly Regex ParagraphStart = new Regex("<p>");
        private static readonly Regex Question = new Regex("<question>.*?</question>", RegexOptions.Singleline);

        public PassageData()
        {
            PageInfo = new List<string>();
            PageHasText = new List<bool>();
            StartingParagraphNums = new List<int>();
            EndingParagraphNums = new List<int>();
            GlossaryInfo = new List<GlossaryWord>();
        }

        public PassageData(int dataset, string title, List<string> pages, List<string> glossaryWords)
            : this()
        {
            DataSet = dataset;
            Title = title;
            FooterTitle1 = title;
            PageInfo = pages;
            for (var i = 0; i < glossaryWords.Count; i++)
            {
                var parts = glossaryWords[i].Split('|').Select(x => x.Trim()).ToArray();
                GlossaryInfo.Add(new GlossaryWord
                {
                    Index = i,
                    WordString = parts[0],
                    WordInTextString = parts.Length > 2 ? parts[1] : parts[0],
                    DefString = parts[parts.Length - 1],
                    WordAudio = "glossary_word_" + i,
                    DefAudio = "glossary_word_" + i + "_def",
                });
            }
            CountParagraphs();
        }

        public int DataSet { get; set; }

        public int Grade { get; set; }

        public PassageType Type { get; set; }

        public PassageDifficulty Difficulty { get; set; }

        public bool OmitTitle { get; set; }

        /// <summary>
        /// The title as the title page has it, from its &lt;title&gt; tag.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The title the pages' footers show until a page with a title of its own: the passage's.
        /// </summary>
        public string FooterTitle1 { get; set; }

        public string FooterTitle2 { get; set; }

        public List<string> PageInfo { get; set; }

        public List<bool> PageHasText { get; set; }

        /// <summary>
        /// Per spread, the index of the first paragraph clip it plays.
        /// </summary>
        public List<int> StartingParagraphNums { get; set; }

        /// <summary>
        /// Per spread, the index after the last paragraph clip it plays.
        /// </summary>
        public List<int> EndingParagraphNums { get; set; }

        public int NumParagraphAudios { get; set; }

        public List<GlossaryWord> GlossaryInfo { get; set; }

        public List<string> GetGlossaryWords()
        {
            return GlossaryInfo.Select(x => x.WordString).ToList();
        }

        /// <summary>
        /// The entry of a glossary word, or of the form the passage's text gives it; null if none.
        /// </summary>
        public GlossaryWord GetGlossaryObject(string word)
        {
            return GlossaryInfo.FirstOrDefault(x => Matches(x.WordString, word)) ??
                   GlossaryInfo.FirstOrDefault(x => Matches(x.WordInTextString, word));
        }

        public bool ContainsGlossaryWord(string word)
        {
            return GetGlossaryObject(word) != null;
        }

        /// <summary>
        /// The glossary word a word of the text stands for ("hives" for "hive"), or the word itself.
        /// </summary>
        public string GetGlossaryWordFromTextWord(string textWord)
        {
            var entry = GetGlossaryObject(textWord);
            return entry != null ? entry.WordString : textWord;
        }

        /// <summary>
        /// Takes the questions (&lt;question&gt;...&lt;/question&gt;) out of the pages, for readers
        /// that ask their own.
        /// </summary>
        public void RemoveQuestions()
        {
            PageInfo = PageInfo.Select(x => Question.Replace(x, string.Empty)).ToList();
            CountParagraphs();
        }

        private static bool Matches(string entry, string word)
        {
            return entry != null && word != null && string.Equals(entry.Trim(), word.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private void CountParagraphs()
        {
            PageHasText = PageInfo.Select(x => Regex.Replace(x, "<[^>]*>", string.Empty).Trim().Length > 0).ToList();
            StartingParagraphNums = new List<int>();
            EndingParagraphNums = new List<int>();
            var count = 0;
            for (var page = 1; page < PageInfo.Count; page += 2)
            {
                StartingParagraphNums.Add(count);
                count += ParagraphStart.Matches(PageInfo[page]).Count;
                if (page + 1 < PageInfo.Count)
                {
                    count += ParagraphStart.Matches(PageInfo[page + 1]).Count;
                }
                EndingParagraphNums.Add(count);
            }
            NumParagraphAudios = count;
        }
    }
}
