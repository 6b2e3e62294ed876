/*
 * Animates a UI fill bar and its number from a start fraction up to a target fraction over
 * FillTime seconds, with an optional sound that plays while it fills. DoFill sets the total,
 * target and start point, and Update then moves the fill forward each frame until it reaches the
 * target.
 */
using UnityEngine;
using UnityEngine.UI;

public class EoSFillBar : MonoBehaviour
{
  public Text FillText;
  public Image FillBar;
  public int FillTime;

  float _targetPercent;
  float _percent;

  bool _doFill;
  int _total;

  public AudioSource FillSound;

  public void DoFill(int total, float percent, bool useBase = false)
  {
    _total = total;
    _targetPercent = percent;
    _percent = 0;
    if (_targetPercent > 0)
    {
      _doFill = true;
      if(FillSound)
      {
        FillSound.Play();
      }
    }
    if(useBase && FillBar != null)
    {
      _percent = FillBar.fillAmount;
    }
    if(FillText)
    {
      FillText.text = "0";
      FillText.gameObject.SetActive(true);
    }
  }

  public void Update()
  {
    if(!_doFill)
    {
      return;
    }
    // The rate is target divided by FillTime per second. For example, a target of 0.7 with
    // FillTime 2 rises by 0.35 per second. When the fill starts from the bar's existing amount,
    // the rate stays the same, so the remaining gap takes less time.
    _percent += (_targetPercent / FillTime) * Time.deltaTime;

    if(_percent >= _targetPercent)
    {
      if(FillSound)
      {
        FillSound.Stop();
      }
      _percent = _targetPercent;
      _doFill = false;
    }

    if(FillBar != null)
    {
      FillBar.fillAmount = _percent;
    }

    if(FillText != null)
    {
      // Shows the total scaled by progress toward the target. For example, a total of 70 at half
      // the target shows 35.
      FillText.text = string.Format("{0:0}", (_total * (_percent / _targetPercent)));
    }
  }
}
