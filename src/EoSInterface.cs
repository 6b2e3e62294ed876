/*
 * Plays the end-of-session summary screen as a timed chain of coroutines. The category counts
 * appear one after another, then the three bit bars fill together, then the bit counter fills, and
 * finally the exit button animates in. A separate coroutine fills the mission bar, first
 * completing the previous mission with fireworks when that flag is set.
 */
using System.Collections;
using UnityEngine;

public class EoSInterface : MonoBehaviour
{
  public EoSButton ActivitiesCompleted;
  public EoSButton WordsLearned;
  public EoSButton BooksRead;

  public Animator ExitButton;

  public FireworkController Fireworks;
  public EoSFillBar MissionBar;

  public EoSFillBar GreenBitBar;
  public EoSFillBar YellowFillBar;
  public EoSFillBar RedFillBar;

  public EoSFillBar BitCount;
  public UnityEngine.UI.Text TimeText;

  public float MinPopupDelay = 0.5f;
  public float MaxPopupDelay = 0.75f;

  public void UpdateScreen(EoSData data)
  {
    StartCoroutine(DoTheScreenThing(data));
  }

  public IEnumerator DoTheScreenThing(EoSData data)
  {
    MissionBar.FillBar.fillAmount = data.OldMissionProgress;
    // Hours is the hour part of the TimeSpan, not the total hours, so 27 minutes shows as 00:27.
    TimeText.text = string.Format("{0:D2}:{1:D2}", data.Duration.Hours, data.Duration.Minutes);

    // Waits for the 3.5 seconds of staggered category reveals before any bar starts.
    yield return StartCoroutine(DoCategories(data));

    GreenBitBar.DoFill(data.GreenBits, data.GreenPercent);
    YellowFillBar.DoFill(data.YellowBits, data.YellowPercent);
    RedFillBar.DoFill(data.RedBits, data.RedPercent);

    yield return new WaitForSeconds(3f);

    // A target of 1 makes the counter run from 0 up to the full BlueBits value.
    BitCount.DoFill(data.BlueBits, 1);

    yield return new WaitForSeconds(3f);

    if(ExitButton != null)
    {
      ExitButton.Play("ExitButtonDeploy");
    }
  }

  public IEnumerator DoCategories(EoSData data)
  {
    ActivitiesCompleted.DoInfo(data.ActivitiesCompleted);
    yield return new WaitForSeconds(1f);
    WordsLearned.DoInfo(data.WordsLearned);
    yield return new WaitForSeconds(1f);
    BooksRead.DoInfo(data.BooksRead);
    yield return new WaitForSeconds(1.5f);
  }

  public IEnumerator DoMissionProgress(EoSData data)
  {
    if(data.CompletedPrevMission)
    {
      // Fills from the bar's current amount to full and waits FillTime for it to finish. It then
      // resets the bar to zero, so the new progress fills from empty.
      MissionBar.DoFill(0, 1, true);
      yield return new WaitForSeconds(MissionBar.FillTime);
      Fireworks.DoFireworks();
      yield return new WaitForSeconds(2f);
      MissionBar.FillBar.fillAmount = 0;
    }
    MissionBar.DoFill(0, data.MissionProgress, true);
    yield return new WaitForSeconds(2.5f);
  }
}
