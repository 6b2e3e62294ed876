namespace SelvoVel.MatchItUp
{
    /// <summary>
    /// One example sentence of the game, by the index of its word and its index among that word's
    /// examples, with whether it was matched on the first try and in the review.
    /// </summary>
    public class ExampleTuple
    {
        public ExampleTuple(int wordIndex, int exampleIndex)
        {
            WordIndex = wordIndex;
            ExampleIndex = exampleIndex;
        }

        public int WordIndex { get; private set; }

        public int ExampleIndex { get; private set; }

        public bool Correct { get; set; }

        public bool ReviewCorrect { get; set; }
    }
}
