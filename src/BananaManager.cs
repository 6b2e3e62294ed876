/*
 * Tracks a clip of bananas shown as a row of images. Firing greys out the last coloured image and
 * lowers the count, and emptying the clip starts the injected reload meter. When the meter's
 * Filled event fires, the images are recoloured and the count is restored. Each game reset
 * re-reads the clip size and reload time from the game and hides images beyond the clip size.
 * Leaving the Playing mode pauses the meter.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class BananaManager : MonoBehaviour
{
    [Inject]
    private TimedMeter _reloadMeter;
    [Inject]
    private MonkeyRushGame _game;
    public Image[] DisplayBananas;
    public Sprite BananaColor;
    public Sprite BananaGray;
    public int BananaCount { private set; get; }
    private int _clipCapacity;

    public void Start()
    {
        _game.ModeChange += ModeChange;
        _game.Reset += Reset;
        _reloadMeter.Filled += Reload;
        // Runs the reset once at Start, so the first state already matches the game's clip size
        // and reload time.
        Reset();
    }

    private void Reset()
    {
        _clipCapacity = _game.BananaCount;
        _reloadMeter.Reset();
        _reloadMeter.TimeToFill = _game.ReloadTime;
        BananaCount = DisplayBananas.Length;
        foreach (Image i in DisplayBananas)
        {
            i.sprite = BananaColor;
            i.gameObject.SetActive(true);
        }
        // Hides images from the end so only the first clip-capacity images stay visible. For
        // example, 5 images and a clip of 3 leave a count of 3, with images 3 and 4 hidden. If the
        // capacity is at least the image count, the count stays at the image count.
        while (BananaCount > _clipCapacity)
        {
            BananaCount--;
            DisplayBananas[BananaCount].gameObject.SetActive(false);
        }
    }

    private void ModeChange()
    {
        if (_game.Mode != GameMode.Playing)
        {
            _reloadMeter.Pause();
        }
    }

    /// <summary>
    /// Called when the meter fills. Restores the count to the clip size, capped at the number of images, and recolours every image,
    /// including hidden ones.
    /// </summary>
    private void Reload()
    {
        BananaCount = Mathf.Min(_clipCapacity, DisplayBananas.Length);
        foreach (Image i in DisplayBananas)
        {
            i.sprite = BananaColor;
        }
    }

    /// <summary>
    /// Greys the rightmost still-coloured image, at index BananaCount - 1, and then lowers the
    /// count. The shot that brings the count to zero starts the reload meter.
    /// </summary>
    public void BananaFired()
    {
        DisplayBananas[BananaCount - 1].sprite = BananaGray;
        BananaCount--;
        if (BananaCount <= 0)
        {
            _reloadMeter.StartMeter();
        }
    }
}
