/*
 * Builds the summary data shown at the end of a session. EoSNet copies bit counts, activity counts
 * and elapsed time from the injected session services into an EoSData. It loads on Awake, and
 * again on request if the field is still null. EoSData works out each colour's share of the total
 * bits. The two mission progress values are fixed numbers rather than read from the session.
 */
using ValneRex.Framework;
using UnityEngine;
using Zenject;
using System;

public class EoSData
{
  public bool UnitBased = false;
  public float MissionProgress;
  public float OldMissionProgress;
  public bool CompletedPrevMission;
  public TimeSpan Duration;

  public int TotalBits;
  public int GreenBits;
  public int YellowBits;
  public int RedBits;
  public int BlueBits;

  public int ActivitiesCompleted;
  public int WordsLearned;
  public int BooksRead;

  public float GreenPercent
  {
    get
    {
      // A zero total returns 0 instead of dividing by zero, and the yellow and red shares use the
      // same guard. For example, 70 green bits out of 100 gives 0.7.
      if(TotalBits == 0)
      {
        return 0;
      }

      return (float)GreenBits / TotalBits;
    }
  }

  public float YellowPercent
  {
    get
    {
      if(TotalBits == 0)
      {
        return 0;
      }

      return (float)YellowBits / TotalBits;
    }
  }

  public float RedPercent
  {
    get
    {
      if(TotalBits == 0)
      {
        return 0;
      }

      return (float)RedBits / TotalBits;
    }
  }
}

public class EoSNet : MonoBehaviour
{
  [Inject] public ISessionData _sessionData;
  [Inject] public ISessionTimes _sessionTime;

  public EoSData EndOfSessionData;

  public void Awake()
  {
    LoadData();
  }

  public EoSData GetData()
  {
    // Loads on demand when the field is still null, so a caller gets data even if the Awake load
    // has not set it.
    if (EndOfSessionData == null)
    {
      LoadData();
    }
    return EndOfSessionData;
  }

  public void LoadData()
  {
    LoadFromSession();
  }

  private void LoadFromSession()
  {
    Debug.Log("Session data is " + _sessionData);
    EndOfSessionInfo report = _sessionData.EndOfSessionInfo;

    EndOfSessionData = new EoSData
    {
      Duration = _sessionTime.SessionElapsedTime,
      GreenBits = report.GreenBits,
      YellowBits = report.YellowBits,
      RedBits = report.RedBits,
      BlueBits = report.BlueBits,
      OldMissionProgress = .15f,
      MissionProgress = .65f,
      CompletedPrevMission = false,
      TotalBits = report.TotalBits,
      UnitBased = true,
      ActivitiesCompleted = report.ActivitiesCompleted,
      WordsLearned = report.WordsLearned,
      BooksRead = report.BooksRead
    };
  }

  /// <summary>
  /// Fills EoSData with fixed values: 70, 20 and 10 of 100 bits give shares of 0.7, 0.2 and 0.1.
  /// </summary>
  private void MockData()
  {
    EndOfSessionData = new EoSData
    {
      Duration = new TimeSpan(0, 27, 0),
      GreenBits = 70,
      YellowBits = 20,
      RedBits = 10,
      BlueBits = 2,
      OldMissionProgress = .15f,
      MissionProgress = .85f,
      TotalBits = 100,
      UnitBased = true,
      ActivitiesCompleted = 5,
      WordsLearned = 3,
      BooksRead = 5
    };
  }
}
