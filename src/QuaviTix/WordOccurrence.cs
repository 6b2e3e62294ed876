namespace QuaviTix
{
    /// <summary>
    /// One occurrence of a word in a text: the word and which occurrence of it is meant. Two
    /// values with the same word and occurrence are equal, so they can serve as keys.
    /// </summary>
    public class WordOccurrence
    {
        public WordOccurrence(string word, int occurrence)
        {
            Word = word;
            Occurrence = occurrence;
        }

        public string Word { get; private set; }

        public int Occurrence { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as WordOccurrence;
            return other != null && other.Word == Word && other.Occurrence == Occurrence;
        }

        public override int GetHashCode()
        {
            return (Word == null ? 0 : Word.GetHashCode()) ^ (Occurrence * 397);
        }
    }
}
