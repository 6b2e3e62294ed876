/*
 * Wraps an audio clip as a media element with its cue data. CuePoints is never null: it is an
 * empty list when none is given. Disposing frees the clip.
 */
using System.Collections.Generic;
using SelvoVel.Media.AudioFiles;
using ValneRex.Media;
using ValneRex.Primitives;

namespace SelvoVel.Media
{
    /// <summary>
    /// A loaded audio clip with the cue points that come with it (none unless given).
    /// </summary>
    public class AudioElement : MediaElement, IAudioFile
    {
        public AudioElement(IAudioClip audioClip, string cueJson = null, List<CuePoint> cuePoints = null)
        {
            AudioClip = audioClip;
            CueJson = cueJson;
            CuePoints = cuePoints ?? new List<CuePoint>();
        }

        public IAudioClip AudioClip { get; private set; }

        public string CueJson { get; private set; }

        public List<CuePoint> CuePoints { get; private set; }

        protected override void Dispose(bool disposing)
        {
            // Clearing AudioClip after disposing it makes a second Dispose do nothing; with
            // disposing false nothing is freed here.
            if (disposing && AudioClip != null)
            {
                AudioClip.Dispose();
                AudioClip = null;
            }
        }
    }
}
