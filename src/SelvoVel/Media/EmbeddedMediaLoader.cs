using System;
using QuaviTix.Extensions;
using Uniject.Impl;
using UnityEngine;
using ValneRex.Event;
using ValneRex.Media;

namespace SelvoVel.Media
{
    /// <summary>
    /// Loads media that ships with the program instead of coming from a media server: a stub
    /// record's blank placeholder (a blank image, a second of silence, an animation of one empty
    /// frame, a video without a movie). The load completes at once.
    /// </summary>
    public class EmbeddedMediaLoader : IMediaElementLoader
    {
        /// <summary>
        /// A blank image is small, as missing art is (the letter tracing tests allow for art up to
        /// 25 wide), but can still be pressed, dragged and dropped on.
        /// </summary>
        private const int PlaceholderSize = 20;
        private const int PlaceholderFrequency = 44100;
        private const string PlaceholderAnimationJson =
            "{\"FrameRate\":1,\"Width\":20,\"Height\":20,\"Instances\":[],\"SpriteAtlases\":[],\"Sounds\":[],\"Frames\":[{\"Instances\":[]}]}";

        private readonly MediaRecord _record;

        public event EventHandler<MediaLoadCompletedEventArgs> LoadCompleted;

        public EmbeddedMediaLoader(MediaRecord record)
        {
            _record = record;
        }

        public MediaElement MediaElement { get; private set; }

        public int DownloadedSize
        {
            get { return 0; }
        }

        public bool Disposed { get; private set; }

        public void Load()
        {
            if (MediaElement == null)
            {
                MediaElement = CreatePlaceholder();
            }
            LoadCompleted.RaiseEvent(this, new MediaLoadCompletedEventArgs { MediaElement = MediaElement });
        }

        private MediaElement CreatePlaceholder()
        {
            switch (_record.MediaType)
            {
                case MediaType.Graphic:
                    return new GraphicElement(new UnityTexture2D(_record.Width ?? PlaceholderSize, _record.Height ?? PlaceholderSize));
                case MediaType.Audio:
                    return new AudioElement(new UnityAudioClip(AudioClip.Create(_record.Name, PlaceholderFrequency, 1, PlaceholderFrequency, false), false));
                case MediaType.Animation:
                    return new AnimationElement(PlaceholderAnimationJson, new UnityTexture2D(PlaceholderSize, PlaceholderSize), null);
                case MediaType.Video:
                    return new VideoElement(null, null);
                default:
                    return new AssetBundleElement(null);
            }
        }

        public void MarkForRedownload()
        {
            MediaElement = null;
        }

        public bool CheckDownloadStatus()
        {
            return MediaElement != null;
        }

        public void ClearLoadCompleted()
        {
            LoadCompleted = null;
        }

        public void Dispose()
        {
            Disposed = true;
            LoadCompleted = null;
        }
    }
}
