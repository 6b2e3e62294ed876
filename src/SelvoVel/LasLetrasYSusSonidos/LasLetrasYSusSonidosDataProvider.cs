/*
 * Supplies tracing data for the Spanish letters-and-sounds activity by extending the shared letter
 * shapes-and-sounds provider with two lookups. IsLetterVowel lowercases its argument and tests
 * only its first character against a fixed vowel set. GetAdditionalCrossPoints maps a
 * case-sensitive letter and an index to a hard-coded array of points. It returns an empty array
 * whenever no case matches.
 */
using System.Linq;
using SelvoVel.LetterShapesAndSounds;
using QuaviTix;
using ValneRex.Framework;

namespace SelvoVel.LasLetrasYSusSonidos {
  public class LasLetrasYSusSonidosDataProvider : LetterShapesAndSoundsDataProvider {

    /// <summary>
    /// Only the five unaccented lowercase vowels, so an accented letter such as 'á' is not counted
    /// as a vowel.
    /// </summary>
    private readonly char[] _vowels = new[] { 'a', 'e', 'i', 'o', 'u' };

    public LasLetrasYSusSonidosDataProvider(IDynamicDataProvider dynamicDataProvider)
      : base(dynamicDataProvider) {
    }

    public bool IsLetterVowel(string letter) {
      // A null letter throws here, and an empty string throws at the [0] index below.
      var idealLetter = letter.ToLower();
      // Only the first character is checked, so "Ele" lowercases to "ele" and returns true because
      // of 'e'.
      return _vowels.Contains(idealLetter[0]);
    }

    public override Point[] GetAdditionalCrossPoints(string letter, int index) {
      Point[] ret = null;
      // Matching is case-sensitive, so "O" and "o" get different points. A letter and index pair
      // with no entry, such as "q" with index 2, leaves ret null.
      switch (letter) {
        case "B":
          if (index == 1)
            ret = new[] { new Point(29, 227) };
          break;

        case "O":
          if (index == 0)
            ret = new[] { new Point(253, 484) };
          break;

        case "o":
          if (index == 0)
            ret = new[] { new Point(190, 353) };
          break;

        case "e":
          if (index == 1)
            ret = new[] { new Point(46, 192) };
          break;

        case "a":
          if (index == 0)
            ret = new[] { new Point(324, 35) };
          break;

        case "Q":
          if (index == 0)
            ret = new[] { new Point(475, 207) };
          break;

        case "q":
          switch (index) {
            case 0:
              ret = new[] { new Point(234, 167) };
              break;

            case 1:
              ret = new[] { new Point(545, 350) };
              break;
          }
          break;


        case "P":
          if (index == 1)
            ret = new[] { new Point(276, 134) };
          break;

        case "p":
          if (index == 1)
            ret = new[] { new Point(347, 187) };
          break;

        case "n":
          if (index == 1)
            ret = new[] { new Point(163, 29) };
          break;

        case "S":
          if (index == 0)
            ret = new[] { new Point(164, 248), new Point(223, 451) };
          break;

        case "s":
          if (index == 0)
            ret = new[] { new Point(123, 191), new Point(172, 331) };
          break;

        case "m":
          if (index == 1)
            ret = new[] { new Point(163, 33), new Point(398, 34) };
          break;

        case "t":
          if (index == 1)
            ret = new[] { new Point(81, 127) };
          break;

        case "d":
          if (index == 1)
            ret = new[] { new Point(35, 318) };
          break;

        case "R":
          if (index == 1)
            ret = new[] { new Point(277, 130) };
          break;

        case "g":
          if (index == 0)
            ret = new[] { new Point(305, 305) };
          break;

        case "b":
          if (index == 1)
            ret = new[] { new Point(353, 325) };
          break;
      }

      // A non-matching letter or index yields an empty array rather than null, so callers can
      // iterate the result without a null check.
      return ret ?? new Point[0];
    }
  }
}
