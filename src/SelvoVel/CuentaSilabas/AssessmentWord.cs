/*
 * Builds one word as a row of syllable text sprites, each created through the activity at font
 * size 72. Assigning Location lays the syllables out left to right, and Width measures the row.
 * Highlighting, visibility and disposal act on the whole syllable array.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.CuentaSilabas
{
   public class AssessmentWord : System.IDisposable
   {
      private const int Fontsize = 72;
      private readonly int _syllableCount;

      public IText[] Syllables { get; set; }

      public Point Location
      {
         set { SetLocation(value); }
      }

      public double Width
      {
         get { return CalculateWidth(); }
      }

      /// <summary>
      /// Reads the first syllableCount entries of the list, so the list must hold at least that
      /// many; a null entry becomes empty text.
      /// </summary>
      public AssessmentWord(CuentaSilabas activity, List<string> syllableTextAndAudio, int syllableCount)
      {
         _syllableCount = syllableCount;
         Syllables = new IText[_syllableCount];
         for (var i = 0; i < _syllableCount; i++)
         {
            Syllables[i] = activity.InitializeText(syllableTextAndAudio[i] ?? "", null);
            Syllables[i].FontSize = Fontsize;
         }
      }

      /// <summary>
      /// Only the syllable at the given index is recolored, blue at even indexes and orange at odd
      /// ones; the others keep their color, and an index out of range changes nothing.
      /// </summary>
      public void HighlightSyllable(int syllable)
      {
         for (var i = 0; i < Syllables.Length; i++)
         {
            if (i == syllable)
            {
               if (i%2 == 0)
               {
                  Syllables[i].SetColor(Colors.Blue);
               }
               else
               {
                  Syllables[i].SetColor(Colors.Orange);
               }
            }
         }
      }

      public void UnhighlightSyllable()
      {
         foreach (var syllable in Syllables)
            syllable.SetColor(Colors.Black);
      }

      /// <summary>
      /// Each syllable starts where the previous one ended: at X 100 with widths 40 and 60, the
      /// syllables go to 100 and 140.
      /// </summary>
      private void SetLocation(Point value)
      {
         var xLoc = 0.0;
         
         for (var i = 0; i < _syllableCount; i++)
         {
            Syllables[i].Location = new Point(value.X + xLoc, value.Y);
            xLoc += Syllables[i].Width;
         }
      }

      /// <summary>
      /// Sums Width for every syllable but the last, then adds the last one's NaturalWidth; it
      /// expects at least one syllable.
      /// </summary>
      private double CalculateWidth()
      {
         double width = 0;
         for (int i = 0; i < _syllableCount - 1; i++)
         {
            width += Syllables[i].Width;
         }
         return width + Syllables[_syllableCount - 1].NaturalWidth;
      }

      public void MakeVisible()
      {
         foreach (var syllable in Syllables)
            syllable.Visible = true;
      }

      public void MakeInvisible()
      {
         foreach (var syllable in Syllables)
            syllable.Visible = false;
      }

      public void Dispose()
      {
         foreach (var syllable in Syllables)
            syllable.Dispose();
      }
   }
}
