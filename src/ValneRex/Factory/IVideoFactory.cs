/*
 * Creates a video from an audio manager, a media set and a video name, under an optional parent.
 */
using ValneRex.Media;
using ValneRex.Sprites;
using SelvoVel;

namespace ValneRex.Factory
{
    public interface IVideoFactory
    {
        IVideo Create(IAudioManager audioManager, IMediaSet mediaSet, string videoName, ISprite parent=null);
	}
}
