using System;
using QuaviTix.Extensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A meter that fills over TimeToFill seconds once started and raises Filled when full, for
/// example while the bananas reload.
/// </summary>
public class TimedMeter : MonoBehaviour
{
    public event Action Filled;

    public float TimeToFill = 1f;
    /// <summary>
    /// Shows how full the meter is. It may be left unset.
    /// </summary>
    public Image FillImage;

    private float _elapsed;
    private bool _running;

    public void StartMeter()
    {
        _running = true;
    }

    /// <summary>
    /// Holds the meter where it is; StartMeter goes on from there.
    /// </summary>
    public void Pause()
    {
        _running = false;
    }

    /// <summary>
    /// Stops the meter and empties it.
    /// </summary>
    public void Reset()
    {
        _running = false;
        _elapsed = 0;
        ShowFill();
    }

    public void Update()
    {
        if (!_running)
            return;

        _elapsed += Time.deltaTime;
        if (_elapsed >= TimeToFill)
        {
            _elapsed = 0;
            _running = false;
            ShowFill();
            Filled.RaiseAction();
            return;
        }

        ShowFill();
    }

    private void ShowFill()
    {
        if (FillImage != null)
            FillImage.fillAmount = TimeToFill > 0 ? _elapsed / TimeToFill : 0;
    }
}
