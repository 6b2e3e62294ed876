namespace QuaviTix
{
    /// <summary>
    /// A text of an ordering task with the place it belongs at, counted from 0.
    /// </summary>
    public class StringOrderPair
    {
        public StringOrderPair(string text, int correctIndex)
        {
            Text = text;
            CorrectIndex = correctIndex;
        }

        public string Text { get; private set; }

        public int CorrectIndex { get; private set; }
    }
}
