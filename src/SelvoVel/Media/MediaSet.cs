/*
 * Holds the media records of one dataset in five dictionaries, one per media kind. They are filled
 * through AddRecord and read back through the Lookup methods or GetMediaRecords. Graphics, videos,
 * animations and asset bundles are keyed by name. Audio is keyed by name plus oral language, and a
 * null language is reported as Sfx. Most lookups that miss log an error and return a placeholder
 * from IStub rather than null; asset bundles are the exception.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Static;

namespace SelvoVel.Media
{
    public class MediaSet : IDisposable, IMediaSet
    {
        private readonly ILogger _logger;
        private readonly IStub _stub;
        private bool _disposed;

        public MediaSet(ILogger logger, IStub stub)
        {
            _logger = logger;
            _stub = stub;

            // All five dictionaries start empty, so lookups and GetMediaRecords work before
            // anything is added.
            Audios = new Dictionary<AudioLookup, AudioRecord>();
            Graphics = new Dictionary<string, GraphicRecord>();
            Videos = new Dictionary<string, VideoRecord>();
            Animations = new Dictionary<string, AnimationRecord>();

            AssetBundles = new Dictionary<string, AssetBundleRecord>();
        }

        public Dictionary<AudioLookup, AudioRecord> Audios { get; set; }

        public int Dataset { get; set; }

        public Dictionary<string, GraphicRecord> Graphics { get; set; }

        public Dictionary<string, VideoRecord> Videos { get; set; }

        public Dictionary<string, AnimationRecord> Animations { get; set; }

        public Dictionary<string, AssetBundleRecord> AssetBundles { get; set; }

        /// <summary>
        /// Orders records by ascending Priority and puts null entries ahead of all non-null ones.
        /// </summary>
        private static int MediaRecordComparer(MediaRecord mr1, MediaRecord mr2)
        {
            if (mr1 == null && mr2 == null)
                return 0;
            if (mr1 == null)
                return -1;
            if (mr2 == null)
                return 1;
            return mr1.Priority.CompareTo(mr2.Priority);
        }

        /// <summary>
        /// Gathers every record from all five dictionaries into a new list and sorts it by
        /// Priority. List.Sort is not stable, so records with equal priority come back in no
        /// guaranteed order.
        /// </summary>
        public IEnumerable<MediaRecord> GetMediaRecords()
        {
            var records = new List<MediaRecord>();

            foreach (var audio in Audios.Values)
            {
                records.Add(audio);
            }

            foreach (var graphic in Graphics.Values)
            {
                records.Add(graphic);
            }

            foreach (var video in Videos.Values)
            {
                records.Add(video);
            }

            foreach (var animation in Animations.Values)
            {
                records.Add(animation);
            }

            foreach (var assetBundle in AssetBundles.Values)
            {
                records.Add(assetBundle);
            }

            records.Sort(MediaRecordComparer);
            return records;
        }

        /// <summary>
        /// Lookup a graphic record using the provided media name
        /// </summary>
        /// <param name="mediaName">The name of the graphic</param>
        /// <returns>If no media of the provided name is found, return 
        /// the stub graphic record
        /// </returns>
        public GraphicRecord LookupGraphic(string mediaName)
        {
            GraphicRecord result;

            if(!Graphics.TryGetValue(mediaName, out result))
            {
                _logger.Error(string.Format("No record for graphic {0}", mediaName));
                return _stub.Graphic;
            }

            return result;
        }

        public VideoRecord LookupVideo(string mediaName)
        {
            VideoRecord result;

            if(!Videos.TryGetValue(mediaName, out result))
            {
                _logger.Error(string.Format("No record for video {0}", mediaName));
                return _stub.Video;
            }

            return result;
        }

        public AssetBundleRecord LookupAssetBundle(String mediaName)
        {
            AssetBundleRecord result;

            // Unlike the other lookups there is no stub for asset bundles: a miss logs an error
            // and returns null, so callers must check the result.
            if(!AssetBundles.TryGetValue(mediaName, out result))
            {
                _logger.Error(string.Format("No record for asset bundle {0}", mediaName));
            }

            return result;
        }

        /// <summary>
        /// First tries the exact name and language. On a miss, required audio with no language or
        /// with a language other than Student.L2 is retried in English. Anything else, or a failed
        /// retry, falls back to the stub audio.
        /// </summary>
        public AudioRecord LookupAudio(string mediaName, Language? oralLanguage, AudioRequirement requirement)
        {
            AudioRecord result;
            var useError = false;
            if (!Audios.TryGetValue(new AudioLookup(mediaName, oralLanguage),
                                    out result))
            {
                // Example: required audio intro in a language that isn't Student.L2, with no
                // record, is served by the English intro record if one exists. A required sound
                // effect with no language takes the same English retry. The same request in
                // Student.L2, or any optional request, goes straight to the stub.
                if ((oralLanguage.GetValueOrDefault() != Student.L2 || !oralLanguage.HasValue) && requirement == AudioRequirement.Required)
                {
                    if (!Audios.TryGetValue(new AudioLookup(mediaName, Language.English), out result))
                    {
                        useError = true;
                    }
                    else
                    {
                        _logger.DebugFormat("Using English audio for {0} because no translation exists", mediaName);
                    }
                } else
                {
                    useError = true;
                }
            }

            if (useError)
            {
                var errorString = string.Format("No record for {0} audio {1}",
                                                !oralLanguage.HasValue ? "Sfx" : oralLanguage.ToString(), mediaName);

                // Missing optional audio is logged only at debug level, while missing required
                // audio is logged as an error.
                if (requirement == AudioRequirement.Required)
                {
                    _logger.Error(errorString);
                }
                else
                {
                    _logger.Debug(errorString);
                }
                
                // Translations are considered second class citizens
                // and therfore don't need to exist.
                result = _stub.Audio;
            }

            return result;
        }

        public AnimationRecord LookupAnimation(string mediaName)
        {
            AnimationRecord result = null;

            if(!Animations.TryGetValue(mediaName, out result))
            {
                _logger.Error(string.Format("No record for animation {0}", mediaName));
                result = _stub.Animation;
            }

            return result;
        }

        /// <summary>
        /// Records are added one at a time, so the first record with a given key wins and later
        /// duplicates are dropped without logging.
        /// </summary>
        public void AddMediaRecords(IEnumerable<MediaRecord> mediaRecords)
        {
            foreach (var mediaRecord in mediaRecords)
            {
                AddRecord(mediaRecord);
            }
        }

        public void AddRecord(MediaRecord record)
        {
            // A record is accepted only if its runtime class matches its MediaType. A mismatched
            // record, or a MediaType with no case here, is ignored without logging.
            switch (record.MediaType)
            {
                case MediaType.Animation:
                    var animation = record as AnimationRecord;

                    if (animation != null && !Animations.ContainsKey(animation.Name))
                        Animations.Add(animation.Name, animation);

                    break;
                case MediaType.Audio:
                    var audio = record as AudioRecord;

                    // The key combines Name and OralLanguage, so one name can appear once per
                    // language plus once with no language.
                    if (audio != null && !Audios.ContainsKey(new AudioLookup(audio.Name, audio.OralLanguage)))
                        Audios.Add(new AudioLookup(audio.Name, audio.OralLanguage), audio);

                    break;
                case MediaType.Graphic:
                    var graphic = record as GraphicRecord;

                    if (graphic != null && !Graphics.ContainsKey(graphic.Name))
                        Graphics.Add(graphic.Name, graphic);

                    break;
                case MediaType.Video:
                    var video = record as VideoRecord;

                    if (video != null && !Videos.ContainsKey(video.Name))
                        Videos.Add(video.Name, video);

                    break;
                case MediaType.AssetBundle:
                    var assetBundle = record as AssetBundleRecord;

                    if (assetBundle != null && !AssetBundles.ContainsKey(assetBundle.Name))
                        AssetBundles.Add(assetBundle.Name, assetBundle);

                    break;
            }
        }

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing. The dictionaries are cleared only when
        /// disposing is true, which is how the public Dispose calls this.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Audios.Clear();
                    Graphics.Clear();
                    Videos.Clear();
                    Animations.Clear();
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
