/*
 * Builds one word as a row of separately drawn text pieces, one per syllable, so that a single
 * syllable can be coloured on its own. The constructor creates the pieces through the activity,
 * setting the location lays them out left to right, and the highlight, visibility and dispose
 * methods act on the pieces.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Sprites;
using Point = QuaviTix.Point;

namespace SelvoVel.SyllableCount
{
    public class AssessmentWord : IDisposable
    {
        private const int Fontsize = 72;
        /// <summary>
        /// Fixed at construction and used as the loop bound for building the pieces, laying them
        /// out and measuring them.
        /// </summary>
        private readonly int _syllableCount;
        public IText[] Syllables { get; set; }

        public Point Location
        {
            set
            {
                SetLocation(value);
            }
        }

        public double Width
        {
            get
            {
                return CalculateWidth();
            }
        }

        /// <summary>
        /// syllableTexts must hold at least syllableCount entries; any extra entries are ignored.
        /// </summary>
        public AssessmentWord(SyllableCount activity, IList<string> syllableTexts, int syllableCount)
        {
            _syllableCount = syllableCount;
            Syllables = new IText[_syllableCount];
            for (int i = 0; i < _syllableCount; i++)
            {
                // A null syllable text becomes an empty piece, so every slot in Syllables holds a
                // text object.
                Syllables[i] = activity.InitializeText(syllableTexts[i] ?? "", null);
                Syllables[i].FontSize = Fontsize;
            }
        }

        /// <summary>
        /// Only the piece at the given index is recoloured and the others keep their colour, so an
        /// index outside the array changes nothing. Even indexes turn blue and odd ones orange, so
        /// index 2 turns blue and index 1 orange.
        /// </summary>
        public void HighlightSyllable(int syllable)
        {
            for (int i = 0; i < Syllables.Length; i++)
            {
                if (i == syllable)
                {
                    Syllables[i].SetColor(
                        i % 2 == 0
                            ? Colors.Blue
                            : Colors.Orange);
                }
            }
        }

        public void UnhighlightSyllable()
        {
            foreach (IText syllable in Syllables)
            {
                syllable.SetColor(Colors.Black);
            }
        }

        /// <summary>
        /// Each piece is placed right after the previous one, at the running total of earlier
        /// widths. With widths 40 and 30 and X = 100, the pieces start at 100, 140 and 170.
        /// </summary>
        void SetLocation(Point value)
        {
            double leftmostLocation = 0;
            for (int i = 0; i < _syllableCount; i++)
            {
                Syllables[i].Location = new Point(value.X + leftmostLocation, value.Y);
                leftmostLocation += Syllables[i].Width;
            }
        }

        double CalculateWidth()
        {
            double result = 0;
            for (int i = 0; i < _syllableCount - 1; i++)
            {
                result += Syllables[i].Width;
            }
            // The last piece adds its NaturalWidth where the earlier pieces add Width, so the
            // total matches the span that SetLocation lays out and then the natural extent of the
            // final piece.
            return result + Syllables[_syllableCount - 1].NaturalWidth;
        }

        public void MakeVisible()
        {
            foreach (IText syllable in Syllables)
            {
                syllable.Visible = true;
            }
        }

        public void MakeInvisible()
        {
            foreach (IText syllable in Syllables)
            {
                syllable.Visible = false;
            }
        }

        public void Dispose()
        {
            foreach (IText syllable in Syllables)
            {
                syllable.Dispose();
            }
        }
    }
}
