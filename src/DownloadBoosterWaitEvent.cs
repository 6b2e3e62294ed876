/*
 * Finishes only when the booster has a media set and every media element loader reports its
 * download done. Interrupt does nothing, so only download completion ends this wait.
 */
using System.Linq;
using ValneRex.Sprites;

public class DownloadBoosterWaitEvent : ValneRex.Event.DownloadWaitEvent
{
    private readonly IBooster _booster;
    public DownloadBoosterWaitEvent(IBooster booster) : base(booster)
    {
        _booster = booster;
    }

    public override bool IsFinished
    {
        get
        {
            if (_booster.MediaSet == null) return false;
            // All returns true for an empty sequence, so a media set with no loaders finishes at
            // once.
            return _booster.MediaElementLoaders.All(ml => ml.CheckDownloadStatus());
        }
    }

    public override void Interrupt()
    {
    }
}
