using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace QuaviTix.DynamicDataPOCOs.English
{
    /// <summary>
    /// A SolveIt dataset: its number and its passages, each describing a problem and its
    /// solutions.
    /// </summary>
    public class ProblemSolutionData
    {
        public ProblemSolutionData()
        {
            Passages = new List<Passage>();
        }

        public int Dataset { get; set; }
        public List<Passage> Passages { get; set; }

        /// <summary>
        /// Splits each passage's text into its sentences; those that are neither its problem nor
        /// one of its solutions become its distractors, each once, in text order.
        /// </summary>
        public void AddDistractors()
        {
            foreach (var passage in Passages)
            {
                // A sentence ends at '.', '!', '?' or ':' followed by whitespace and a capital.
                passage.Sentences = new List<string>(Regex.Split(passage.FullText, @"(?<=[.!?:])\s+(?=[A-Z])"));
                var nonDistractors = new HashSet<string>(passage.Solutions) { passage.Problem };
                passage.Distractors.AddRange(passage.Sentences.Where(sentence => nonDistractors.Add(sentence)));
            }
        }

        /// <summary>
        /// One passage: its title, text and picture caption, the sentence that states the problem
        /// and those that state its solutions (each also in a simpler wording), and the other
        /// sentences, which serve as distractors. The problem and solutions are sentences of the
        /// text, word for word.
        /// </summary>
        public class Passage
        {
            public Passage()
            {
                Solutions = new List<string>();
                SimplifiedSolutions = new Dictionary<string, string>();
                Sentences = new List<string>();
                Distractors = new List<string>();
            }

            public string Title { get; set; }
            public string FullText { get; set; }
            public string ImageCaption { get; set; }
            public string Problem { get; set; }
            public string SimplifiedProblem { get; set; }
            public List<string> Solutions { get; private set; }

            /// <summary>
            /// The simpler wording of each solution, keyed by the solution.
            /// </summary>
            public Dictionary<string, string> SimplifiedSolutions { get; private set; }

            public string Skillname { get; set; }
            public bool ShouldShowIntro { get; set; }
            public List<string> Sentences { get; set; }
            public List<string> Distractors { get; private set; }

            public bool isProblem(string sentence)
            {
                return sentence == Problem;
            }

            public bool isDistractor(string sentence)
            {
                return Distractors.Contains(sentence);
            }

            /// <summary>
            /// The simpler wording of the given solution; a sentence that is not a solution throws
            /// KeyNotFoundException.
            /// </summary>
            public string GetSimplifiedSolution(string solution)
            {
                return SimplifiedSolutions[solution];
            }

            /// <summary>
            /// The sentence's position in the text, or -1.
            /// </summary>
            public int SentenceIndex(string sentence)
            {
                return Sentences.IndexOf(sentence);
            }
        }
    }
}
