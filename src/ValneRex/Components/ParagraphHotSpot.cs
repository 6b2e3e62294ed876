/*
 * Tracks one changeable span of paragraph text: its current and correct values, a clue, its start
 * offset and its on-screen rectangle. The end offset follows the current text's length, and
 * correctness is an exact string comparison. Marking the span correct locks it.
 */
namespace ValneRex.Components
{
    using QuaviTix;

    public class ParagraphHotSpot
    {
        public int Number { get; private set; }

        public string CorrectValue { get; private set; }

        public string CurrentValue = null;

        public string ContextClue { get; private set; }

        public int StartIndex = 0;
        /// <summary>
        /// Recomputed on each read and needs CurrentValue non-null; start 10 with "cat" gives 13.
        /// </summary>
        public int EndIndex { get { return StartIndex + CurrentValue.Length; } }

        public bool CanChange { get; private set; }

        /// <summary>
        /// Case-sensitive: "Cat" against "cat" counts as incorrect.
        /// </summary>
        public bool IsCorrect { get { return this.CurrentValue == this.CorrectValue; } }

        public Rect Rect;

        public bool ShowingContextWords = false;

        public ParagraphHotSpot(int number,
                                string value,
                                string correct,
                                string contextClue,
                                int startIndex,
                                Rect rect)
        {
            this.Number = number;
            this.CurrentValue = value;
            this.CorrectValue = correct;
            this.ContextClue = contextClue;
            this.Rect = rect;
            this.StartIndex = startIndex;
            this.CanChange = true;
        }

        /// <summary>
        /// Only clears CanChange; no member here sets it back.
        /// </summary>
        public void MarkAsCorrect() { this.CanChange = false; }
    }
}
