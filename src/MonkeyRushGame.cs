using System;
using QuaviTix.Extensions;
using UnityEngine;

/// <summary>
/// The Monkey Rush game's settings and mode. A change of mode raises ModeChange; a new round
/// (AboutToPlay) also raises Reset, so the gems and bananas are refilled.
/// </summary>
public class MonkeyRushGame : MonoBehaviour
{
    public event Action ModeChange;
    public event Action Reset;

    /// <summary>
    /// Bananas in a full clip.
    /// </summary>
    public int BananaCount = 3;
    /// <summary>
    /// Seconds the reload meter takes to fill.
    /// </summary>
    public float ReloadTime = 3f;
    /// <summary>
    /// Gems the monkeys can steal in a round.
    /// </summary>
    public int GemCount = 3;

    private GameMode _mode = GameMode.AboutToPlay;

    public GameMode Mode
    {
        get { return _mode; }
        set
        {
            _mode = value;
            ModeChange.RaiseAction();

            if (_mode == GameMode.AboutToPlay)
                Reset.RaiseAction();
        }
    }

    /// <summary>
    /// Called when the last gem is stolen; the round ends with the results.
    /// </summary>
    public void GemsDepleted()
    {
        Mode = GameMode.Results;
    }
}
