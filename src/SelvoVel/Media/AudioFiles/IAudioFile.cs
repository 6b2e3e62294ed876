/*
 * Audio file cue data, given both as a JSON string and as a CuePoint list.
 */
using System.Collections.Generic;

namespace SelvoVel.Media.AudioFiles
{
    public interface IAudioFile
    {
        string CueJson { get; }

        List<CuePoint> CuePoints { get; }
    }
}
