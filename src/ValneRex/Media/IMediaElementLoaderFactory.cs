/*
 * Creates media element loaders from media, audio, graphic, animation and video records, each type
 * with an extra overload that takes creation flags. It also creates a recording loader from an
 * audio record and a clip, removes entries by media record and reports bytes downloaded.
 */
using System;
using ValneRex.Enum;
using ValneRex.Primitives;

namespace ValneRex.Media
{
    public interface IMediaElementLoaderFactory : IDisposable
    {
        IMediaElementLoader Create(MediaRecord mediaRecord);

        IMediaElementLoader Create(MediaRecord mediaRecord, MediaElementCreationFlags flags);

        IMediaElementLoader Create(AudioRecord audioRecord);

        IMediaElementLoader Create(AudioRecord audioRecord, MediaElementCreationFlags flags);

        IMediaElementLoader CreateRecording(AudioRecord audioRecord, IAudioClip clip);

        IMediaElementLoader Create(GraphicRecord graphicRecord);

        IMediaElementLoader Create(GraphicRecord graphicRecord, MediaElementCreationFlags flags);

        IMediaElementLoader Create(AnimationRecord animationRecord);

        IMediaElementLoader Create(AnimationRecord animationRecord, MediaElementCreationFlags flags);

        IMediaElementLoader Create(VideoRecord videoRecord);

        IMediaElementLoader Create(VideoRecord videoRecord, MediaElementCreationFlags flags);

        void Remove(MediaRecord mediaRecord);

        /// <summary>
        /// Redeclares IDisposable.Dispose with the same signature, so one public Dispose method in
        /// a class satisfies both.
        /// </summary>
        void Dispose();

        int GetBytesDownloaded();
    }
}
