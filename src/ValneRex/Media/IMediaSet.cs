using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;

namespace ValneRex.Media
{
    /// <summary>
    /// The media records of one activity and dataset, looked up by name; audio is looked up by
    /// name and language.
    /// </summary>
    public interface IMediaSet : IDisposable
    {
        Dictionary<AudioLookup, AudioRecord> Audios { get; }

        Dictionary<string, GraphicRecord> Graphics { get; }

        Dictionary<string, VideoRecord> Videos { get; }

        Dictionary<string, AnimationRecord> Animations { get; }

        IEnumerable<MediaRecord> GetMediaRecords();

        void AddMediaRecords(IEnumerable<MediaRecord> mediaRecords);

        GraphicRecord LookupGraphic(string mediaName);

        AnimationRecord LookupAnimation(string mediaName);

        VideoRecord LookupVideo(string mediaName);

        AssetBundleRecord LookupAssetBundle(string mediaName);

        AudioRecord LookupAudio(string mediaName, Language? oralLanguage, AudioRequirement requirement = AudioRequirement.Required);
    }
}
