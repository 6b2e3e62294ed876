/*
 * Declares a paragraph text with hotspots that take dropped words, compared against
 * CorrectParagraph. For a pressed point and held word, DropWord returns a bool and DropWordHitTest
 * an int. Words are added, removed or added only if correct by hotspot index. IsFull and IsCorrect
 * summarize the state, and further calls highlight, lock or clear answers.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IParagraphWithHotspots : IVisibleComponent, IDisposable
    {
        event EventHandler<WordRemovedEventArgs> WordRemoved;

        IText CurrentParagraph { get; set; }
        string CorrectParagraph { get; }

        Color HighlightColor { get; set; }

        List<ParagraphHotSpot> HotSpots { get; }

        string ParagraphBlank { get; }

        int BlankWidth { get; set; }
        Rect getHotspotRectAtIndex(int i);

        bool IsFull { get; }
        bool IsCorrect { get; }

        void Enable();

        void Disable();

        bool DropWord(Point pressedPoint, string heldWord);

        int DropWordHitTest(Point pressedPoint, string heldWord);

        /// <summary>
        /// correctParagraph defaults to null.
        /// </summary>
        void SetParagraphToCorrect(string correctParagraph = null);

        void AddWord(int hotSpot, string word);

        void RemoveWord(int hotSpot);

        void AddWordIfCorrect(int hotSpot, string word);

        void SetUpHotSpots();

        void HighlightWrongWords();

        void HighlightContextWordsAndCorrectlyPlacedWords();

        void Unhighlight();

        void LockCorrectAnswers();

        void RemoveAllIncorrects();

        void ClearRectangles();

        bool ClickParagraph(Point point);

        void HighlightText(string currWord, int i);
    }
}
