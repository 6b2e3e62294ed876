/*
 * Accumulates one session's tallies: words learned, books read, activities completed and booster
 * bits by color, plus why the session ended. The constructor calls Reset to zero every counter,
 * and AddBoosterBit, CompleteActivity and SkillEarned then raise them.
 */
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;

namespace ValneRex.Framework
{
  public class EndOfSessionInfo
  {
    public int WordsLearned { get; protected set; }   
    public int BooksRead { get; protected set; }
    public int ActivitiesCompleted { get; protected set; }   
    public int TotalBits { get; protected set; }
    public int GreenBits { get; protected set; }
    public int YellowBits { get; protected set; }
    public int RedBits { get; protected set; }
    public int BlueBits { get; protected set; }
    public SessionEndingStatus EndReason { get; set; }


    public EndOfSessionInfo()
    {
      Reset();
    }

    public void Reset()
    {
      BlueBits = RedBits = YellowBits = GreenBits = TotalBits = ActivitiesCompleted = BooksRead = WordsLearned = 0;
    }

    /// <summary>
    /// Blue bits skip TotalBits; e.g. Green 3 then Blue 2 gives TotalBits 3, BlueBits 2. Colors
    /// without a case change nothing.
    /// </summary>
    public void AddBoosterBit(BoosterBitColor color, int amount)
    {
      switch (color)
      {
      case BoosterBitColor.Green:
        TotalBits += amount;
        GreenBits += amount;
        break;
      case BoosterBitColor.Red:
        TotalBits += amount;
        RedBits += amount;
        break;
      case BoosterBitColor.Yellow:
        TotalBits += amount;
        YellowBits += amount;
        break;
      case BoosterBitColor.Blue:
        BlueBits += amount;
        break;
      }
    }

    public void CompleteActivity(string activityName)
    {
      ActivitiesCompleted++;
      // Every activity counts once, and only these three names also count a book.
      switch(activityName)
      {
      case "ListenToAStory":
      case "DecodableBooks":
      case "Newsbreak":
        BooksRead++;
        break;
      }
    }

    public void SkillEarned()
    {
      WordsLearned++;
    }
  }
}
