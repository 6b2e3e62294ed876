/*
 * Reads one dataset's "QuestionData" entries through IDynamicDataProvider and turns each entry
 * into a typed question with a sentence, context strings, a jagged set of clues and a word list.
 * UnderstandingContextData then serves lookups by question index. Its list getters return fresh
 * copies, while its single-value getters return stored array elements directly.
 */
using System.Collections.Generic;
using ValneRex.Framework;

namespace SelvoVel.UnderstandingContext
{
    public class UnderstandingContextDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public UnderstandingContextDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public UnderstandingContextData GetDatasetData(int dataset)
        {
            // Each element is a dictionary; every question must supply the "Sentence", "Context",
            // "Clues" and "Words" keys.
            var questionDataObject = _dynamicDataProvider.ToArrayOfDictionaries(_dynamicDataProvider.GetDatasetJson(dataset)["QuestionData"]);
            var questions = new List<UnderstandingContextData.UnderstandingContextQuestion>();
            foreach (var question in questionDataObject)
            {
                var sentence = question["Sentence"].ToString();
                var context = _dynamicDataProvider.ToStringArray(question["Context"]);
                var cluesObject = _dynamicDataProvider.ToObjectArray(question["Clues"]);
                var clues = new List<string[]>();
                // Clues is an array of arrays, so each inner entry is converted on its own,
                // keeping one string array per clue index.
                foreach (var clue in cluesObject) clues.Add(_dynamicDataProvider.ToStringArray(clue));
                var cluesArray = clues.ToArray();
                var words = _dynamicDataProvider.ToStringArray(question["Words"]);
                var q = new UnderstandingContextData.UnderstandingContextQuestion(sentence, context, cluesArray, words);
                questions.Add(q);
            }
            // Questions keep their dataset order, so index s in the getters is the zero-based
            // position in QuestionData.
            return new UnderstandingContextData(questions.ToArray());
        }
    }

    public class UnderstandingContextData
    {
        private UnderstandingContextQuestion[] questions;

        public int Count
        {
            get { return questions.Length; }
        }

        public UnderstandingContextData(params UnderstandingContextQuestion[] q)
        {
            questions = q;
        }

        /// <summary>
        /// An out-of-range s or c throws IndexOutOfRangeException from the array access.
        /// </summary>
        public string GetSentence(int s)
        {
            return questions[s].Sentence;
        }

        public string GetContext(int s, int c)
        {
            return questions[s].Context[c];
        }

        public string GetWord(int s, int w)
        {
            return questions[s].Words[w];
        }

        /// <summary>
        /// Copying the array means callers can edit the returned list without changing the stored
        /// words.
        /// </summary>
        public List<string> GetWords(int s)
        {
            return new List<string>(questions[s].Words);
        }

        public List<string> GetClues(int s, int c)
        {
            return new List<string>(questions[s].Clues[c]);
        }

        public class UnderstandingContextQuestion
        {
            public string Sentence { get; private set; }
            public string[] Context { get; private set; }
            public string[] Words { get; private set; }
            public string[][] Clues { get; private set; }

            public UnderstandingContextQuestion(string sentence, string[] context, string[][] clues, string[] words)
            {
                Sentence = sentence;
                Context = context;
                Words = words;
                Clues = clues;
            }
        }
    }
}
