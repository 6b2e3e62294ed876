/*
 * A downloadable, disposable, visible hotspot that can be enabled or disabled and exposes a
 * graphic and an audio.
 */
using System;
using ValneRex.Sprites;

namespace ValneRex.Framework
{
    public interface IHotSpot : IDownloadable, IDisposable, IVisibleComponent
    {
        void Enable();
        void Disable();
        IGraphic Graphic { get; }
        IAudio Audio { get; }
    }
}
